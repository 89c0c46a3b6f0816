/*
 * Plays sound effects and BGM through Unity audio, looking up clips by integer ID from
 * KiwiResourceSE and gating each play on the SE or BGM setting read from GlobalDataManage. The
 * overloads taking uint, an enum or a category all lead into Play(int) or the private handle-based
 * Play. The category argument only matters in the four-argument overload, where it picks which
 * setting to check. The rock-breaking sound reuses one lazily created game object held in
 * g_BreakRock, while other IDs go through PlayClipAtPoint or a new temporary game object.
 * Initialize clears that shared reference; FinalizeEx, Server and PauseAll have empty bodies.
 */
using UnityEngine;

/// <summary>
/// サウンド管理
/// </summary>
class CSoundManage : PjGlobal
{
    /// <summary>
    /// 岩砕き用オーディオソース(cat_id指定が使用できないため)
    /// </summary>
    public static GameObject g_BreakRock = null;

    /// <summary>
    /// メニューのサウンドＩＤ
    /// </summary>
    public enum PlayId
    {
        /// <summary>
        /// Menu IDs equal the project's system menu constants, so they can be passed straight to
        /// Play(System.Enum).
        /// </summary>
        S24_Back    = SND_SYSTEM_SYS_MENU_CANCEL,
        S25_Menu00  = SND_SYSTEM_SYS_MENU_DECIDE,
        S26_MenuBuy = SND_SYSTEM_SYS_MENU_FAIL,
    };

    /// <summary>
    /// デバイス（サウンドカテゴリ）
    /// </summary>
    public enum eDevice
    {
        /// <summary>
        /// Equals E_SOUND_CATEGORY_BGM, the value the four-argument Play compares against to choose
        /// the BGM setting check.
        /// </summary>
        eDev_BGM    = E_SOUND_CATEGORY_BGM,
    };

    public enum eSeCategory
    {
        Btn_Decide  = SND_SYSTEM_SYS_MENU_DECIDE,
    };

    /// <summary>
    /// トグル音（専用の音がないのでメニューの音）
    /// </summary>
    public enum eSoundDesignerId
    {
        OnToggle    = SND_SYSTEM_SYS_MENU_DECIDE,
        OffToggle   = SND_SYSTEM_SYS_MENU_CANCEL,
    };

    public enum eSound_NormalEtc
    {
        /// <summary>
        /// Equals SND_PC_BREAKROCK, so playing it via Play(System.Enum) takes the shared break-rock
        /// source path.
        /// </summary>
        cue_SE_BALLBREAK    = SND_PC_BREAKROCK,
        cue_SE_RELEASE      = SND_PC_RELEASE_IVY,
    };

    /// <summary>
    /// 初期化
    /// </summary>
    public static bool Initialize()
    {
        // Drops the reference without destroying the object, so the next rock-break play builds a
        // fresh source.
        g_BreakRock = null;
        return true;
    }

    /// <summary>
    /// 後始末
    /// </summary>
    public static void FinalizeEx()
    {
    }

    /// <summary>
    /// 稼働
    /// </summary>
    public static void Server()
    {
    }

    /// <summary>
    /// 全ての音を一時停止（ポーズ）する
    /// </summary>
    /// <param name="flg">true:一時停止する</param>
    public static void PauseAll(bool flg)
    {
    }

    /// <summary>
    /// 再生
    /// </summary>
    public static void Play(int cat_id, int se_id)
    {
        // cat_id is not used; the sound goes through the SE setting check in Play(int) whatever
        // category is given.
        Play(se_id);
    }
    /// <summary>
    /// 再生（カテゴリをuintで指定）
    /// </summary>
    public static void Play(uint cat_id, int se_id) { Play((int)cat_id, se_id); }
    /// <summary>
    /// 再生（IDをuintで指定）
    /// </summary>
    public static void Play(uint se_id) { Play((int)se_id); }
    /// <summary>
    /// 再生（IDを列挙型で指定）
    /// </summary>
    public static void Play(System.Enum se_id) { Play(System.Convert.ToInt32(se_id)); }


    /// <summary>
    /// （UnityAudioでの実装）
    /// </summary>
    public static void Play(int se_id)
    {
        // When the SE setting is off, nothing is created or played.
        if (CheckEnableSE() == false)
        {
            return;
        }

        // The rock-break sound keeps one persistent AudioSource, so repeated breaks restart the
        // same source instead of stacking overlapping copies.
        if (se_id == SND_PC_BREAKROCK) {
            if(g_BreakRock == null)
            {
                g_BreakRock = new GameObject("KiwiAudioSource_BreakRock");
                AudioSource as_a = g_BreakRock.AddComponent<AudioSource>();
                // The clip is fetched and assigned once, when the object is first built.
                as_a.clip =  KiwiResourceSE.GetAudioClip(se_id);
            }
            // Uses the legacy Component.audio shortcut to reach the AudioSource added above.
            g_BreakRock.audio.Play();

        }
        else {
            AudioClip iClip = KiwiResourceSE.GetAudioClip(se_id);
            if (iClip != null)
            {
                // PlayClipAtPoint creates its own temporary source at the world origin and removes
                // it after the clip ends; a missing clip is skipped.
                AudioSource.PlayClipAtPoint(iClip, Vector3.zero);
            }
        }
    }

    /// <summary>
    /// 再生（3次元ポジションで再生する）
    /// </summary>
    public static void Play( int cat_id, int se_id, AudioSource p_hdl, bool loop_flg)
    {
        // The category only picks the gate: the BGM category checks the BGM setting, any other
        // value the SE setting.
        if (cat_id == E_SOUND_CATEGORY_BGM)
        {
            if (CheckEnableBGM() == false)
            {
                return;
            }
        }
        else
        {
            if (CheckEnableSE() == false)
            {
                return;
            }
        }
        // Playback happens on the caller's AudioSource, so its position, volume and lifetime stay
        // under the caller's control.
        Play(se_id,p_hdl,loop_flg);
    }

    /// <summary>
    /// 再生（3次元ポジションで再生する）
    /// </summary>
    private static void Play(int se_id, AudioSource p_hdl, bool loop_flg)
    {
        // The setting for the sound's category is checked by the caller.
        if (p_hdl != null)
        {
            // リソースデータ取得
            AudioClip iClip = KiwiResourceSE.GetAudioClip(se_id);
            // Otherwise the source's clip and loop flag are replaced before playing, cutting off
            // whatever it was playing.
            if (iClip != null)
            {
                p_hdl.clip = iClip;
                p_hdl.loop = loop_flg;
                p_hdl.Play();
            }
        }
    }

    /// <summary>
    /// BGM有効/無効をチェック
    /// </summary>
    public static bool CheckEnableBGM() {
        // Both checks read GlobalDataManage on each call, so a settings change applies to the next
        // play.
        return GlobalDataManage.CheckSettingBGM();

    }

    /// <summary>
    /// SE有効/無効をチェック
    /// </summary>
    public static bool CheckEnableSE()
    {
        return GlobalDataManage.CheckSettingSE();
    }

    /// <summary>
    /// （UnityAudioでの実装）
    /// </summary>
    public static AudioSource PlayOneShot(int se_id)
    {
        // Each call builds a new game object with its own source and schedules its destruction
        // after the clip length, so the returned AudioSource goes away once the clip has run.
        if(CheckEnableSE() == false)
        {
            return null;
        }

        AudioClip iClip = KiwiResourceSE.GetAudioClip(se_id);
        if (iClip != null)
        {
            GameObject o = new GameObject("SoundAudioSource");
            AudioSource as_a =  o.AddComponent<AudioSource>();
            as_a.clip = iClip;

            as_a.Play();
            // A delay of iClip.length removes the object when a normal-speed, non-looping play
            // ends.
            Object.Destroy(o, iClip.length);

            return as_a;
        }

        return null;
    }

    /// <summary>
    /// Like PlayOneShot but neither plays nor schedules destruction; starting and destroying the
    /// returned object is left to the caller.
    /// </summary>
    public static GameObject CreateSoundGameObject(int se_id)
    {
        if (CheckEnableSE() == false)
        {
            return null;
        }

        AudioClip iClip = KiwiResourceSE.GetAudioClip(se_id);
        if (iClip != null)
        {
            GameObject o = new GameObject("KiwiAudioSource");
            AudioSource as_a = o.AddComponent<AudioSource>();
            as_a.clip = iClip;

            return o;
        }

        return null;
    }

}
