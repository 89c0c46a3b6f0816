/*
 * Keeps one looping title-music object alive across scene loads: the first instance to start
 * stores itself in a static field and survives loads, and later copies sync it and then destroy
 * themselves. Playback follows the BGM setting, pausing and deactivating the object when the
 * setting is off, and Delete removes it.
 */
using UnityEngine;

public class TitleBgm : MonoBehaviour {
	public AudioClip g_SND_BGM_TITLE;
	private AudioSource mpAudioSource = null;

	private static TitleBgm gpInst = null;

	public static void Delete() {
		//----------
		// BGM削除処理
		if (gpInst != null) {
			gpInst.Exit();
			Destroy(gpInst.gameObject);
			gpInst = null;
		}
	}

	public static void UpdatePlaying() {
		if (gpInst != null) {
			gpInst.UpdatePlayingCore();
		}
	}

	private void UpdatePlayingCore() {
		if (mpAudioSource != null) {
			bool setting_bgm = GlobalDataManage.CheckSettingBGM();

			if (mpAudioSource.isPlaying) {
				if (!setting_bgm) {
					//停止
					mpAudioSource.Pause();
					gameObject.SetActive(false);
				}
			} else {
				if (setting_bgm) {
					//再生
					gameObject.SetActive(true);
					mpAudioSource.Play();
				}
			}
		}
	}

	void Start() {
		//----------
		// インスタンスチェック
		if (gpInst != null) {
			UpdatePlaying();
			// A copy from a reloaded scene checks the setting against the surviving instance, then
			// removes itself.
			Destroy(gameObject);
		} else {
			gpInst = this;

			DontDestroyOnLoad(gpInst.gameObject);

			AudioSource comp = gameObject.AddComponent<AudioSource>();
			comp.clip = g_SND_BGM_TITLE;
			comp.loop = true;

			////音声ON/OFFの判定
			if (GlobalDataManage.CheckSettingBGM()) {
				comp.Play();
			} else {
				gameObject.SetActive(false);
			}

			mpAudioSource = comp;
		}
	}

	void Update () {
	}
	
	void Exit() {
	}

	void OnDestroy() {
	}
}
