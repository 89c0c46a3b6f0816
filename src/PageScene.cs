/*
 * Shows a chapter's illustrated pages one at a time with fades, then loads a stored return scene.
 * ChangePageScene is called from outside to pick the chapter scene and record g_ChapIdx. Start
 * reads g_ChapIdx to load language-specific text textures, scales the forward button and shows
 * page 0. Update runs a FadeIn/Exec/FadeOut state machine that consumes the click flag set by
 * OnClick_Left.
 */
using UnityEngine;

public class PageScene : MonoBehaviour {

	//状態遷移.
	private enum eMode {
		FadeIn,
		Exec,
		FadeOut,
	};

	//フェード時間.
	public const float FADE_NEXT_TIME_SEC = 0.5f;
	public const float FADE_FWD_TIME_SEC = 0.1f;

	//インスペクタ指定.
	public Texture mBGTexture;
	public Texture[] mPageTextures;
	public Texture[] mTextTextures;

	public AudioClip	m_SND_BGM_ENDING;	//エンディングBGM

	public GameObject	m_Panel;

	//内部状態.
	private eMode		mMode;
	private bool		mBtnFwdFlag;
	private int			mPageIdx;
	private UITexture	mTexBG;
	private UITexture	mTexImg;
	private UITexture	mTexText;

	//戻り先シーン.
	private static string g_ReturnSceneName = "KiwiMainGame";

	//戻り先のシーンを指定する.
	public static void SetReturnScene(string scene_name)
	{
		g_ReturnSceneName = scene_name;
	}

	//指定ステージからページシーンへの遷移
	public static bool ChangePageScene(int next_stage_idx)
	{
		// Trial builds allow only the chapter before stage 0.
		if(TrialManage.IsTrialGame()){
			if(next_stage_idx != 0){
				return false;
			}
		}

		// Only every fifth stage opens a chapter: stage 15 gives chapter 4, and stages 0-45 cover
		// chapters 1-10.
		if(next_stage_idx % 5 == 0){
			int chap_no = (next_stage_idx / 5) + 1;
			if(1 <= chap_no && chap_no <= 10){
				string next_scene = "KiwiPage" + chap_no;
				g_ChapIdx = (chap_no -1);

				if(GlobalDataManage.IsLanguageJP()){
					next_scene += "JP";
				}

				Application.LoadLevel(next_scene);

				// The return scene is reset here, so any earlier SetReturnScene value is replaced
				// for page scenes opened this way.
				SetReturnScene("KiwiMainGame");	//今回は指定ｽﾃｰｼﾞへ戻る.

				return true;
			}
		}
		return false;
	}
	//表示中の章.
	private static int g_ChapIdx = 0;

	//フレームレート設定.
	void Awake()
	{
		Application.targetFrameRate = 60;
	}
	// Use this for initialization
	void Start () {
		mPageIdx = 0;
		mBtnFwdFlag = false;

		// With no fade active the page is usable immediately; otherwise input waits for the
		// fade-in to finish.
		if(Fader.IsOff()){
			mMode = eMode.Exec;
		}else{
			Fader.ReqFadeIn(FADE_NEXT_TIME_SEC);
			mMode = eMode.FadeIn;
		}

		//裏面を言語毎のﾃｷｽﾄに変更.
		GlobalDataManage.eLangID lang_id = GlobalDataManage.GetLangID();
		// Japanese and English use the inspector's mTextTextures; other languages replace them
		// from Resources.
		if(lang_id != GlobalDataManage.eLangID.JP && lang_id != GlobalDataManage.eLangID.EN)
		{
			//章毎のページ数.
			int num;
			int offs;
			// Chapter index 0 uses two text pages at offsets 00-01, and every other chapter uses
			// one page at offset 02.
			if(g_ChapIdx == 0){//1章プロローグ.
				num = 2;
				offs= 0;
			}else{//エピローグ.
				num = 1;
				offs= 2;
			}

			string lang_name;
			if(lang_id == GlobalDataManage.eLangID.FR){
				lang_name = "FR";
			}else if(lang_id == GlobalDataManage.eLangID.IT){
				lang_name = "IT";
			}else if(lang_id == GlobalDataManage.eLangID.GE){
				lang_name = "GE";
			}else{
				lang_name = "SP";
			}

			//テクスチャ取得.
			mTextTextures = new Texture[num];
			for(int i=0; i<num; i++){
				// For French in chapter 0 this loads "BookTexture/book_textFR00" and "...FR01".
				// UpdatePage indexes this array with the same mPageIdx as mPageTextures, so it
				// must be at least as long.
				mTextTextures[i] = Resources.Load(string.Format("BookTexture/book_text{0:s}{1:d2}",lang_name, offs)) as Texture;
				offs++;
			}
		}

		// BGM ENDING
		if(GlobalDataManage.CheckSettingBGM() && m_SND_BGM_ENDING != null)
		{
			AudioSource audio = this.gameObject.AddComponent<AudioSource>();
			audio.clip = m_SND_BGM_ENDING;
			audio.loop = true;
			audio.Play();
		}

		/****************************************.
		//UI系の初期化処理.
		/****************************************/
		//UIシステムスケール取得.
		float rate_w = (float)Screen.width / 1024.0f;
		float rate_h = (float)Screen.height / 768.0f;
		// Uniform scale for the 1024x768 layout, using the smaller axis so the button keeps its
		// shape; position is then scaled per axis.
		float rate = (rate_w < rate_h) ? rate_w : rate_h;//小さい方に合わせる.

		//戻るボタンの設置.
		Transform btn_tra = m_Panel.transform.Find("Button");
		//■拡大率:モニタサイズに追随.
		Vector3 scl = btn_tra.localScale;
		scl *= rate;
		btn_tra.localScale = scl;
		//■配置座標:モニタサイズに追随.
		Vector3 pos = btn_tra.localPosition;
		pos.x *= rate_w;
		pos.y *= rate_h;
		btn_tra.localPosition = pos;

		MainMenuUtil.AddOnClick(btn_tra.gameObject, this.gameObject, "OnClick_Left");

		//テクスチャ設定.
		mTexBG = m_Panel.transform.Find("TextureBG").GetComponent<UITexture>();
		mTexImg = m_Panel.transform.Find("TextureImg").GetComponent<UITexture>();
		mTexText= m_Panel.transform.Find("TextureText").GetComponent<UITexture>();

		UpdatePage();
	}
	
	// Update is called once per frame
	void Update () {

		switch(mMode)
		{
		case eMode.FadeIn:
			if(Fader.IsEnd()){
				mMode = eMode.Exec;
			}
			break;
		case eMode.Exec:
		// A click counts only while in Exec; clicks during fades are lost because the flag is
		// cleared at the end of every Update.
		if(mBtnFwdFlag){
			//表示ﾍﾟｰｼﾞ進める.
			if(mPageIdx < (mPageTextures.Length-1)){
				// Page turns use the short fade; the last page uses the longer one before leaving
				// the scene.
				Fader.ReqFadeOut(FADE_FWD_TIME_SEC);
			}else{
				Fader.ReqFadeOut(FADE_NEXT_TIME_SEC);
			}
			mMode = eMode.FadeOut;
		}
		break;
		case eMode.FadeOut:
			if(Fader.IsEnd()){
				//最終ページならｼｰﾝ遷移.
				if(mPageIdx >= (mPageTextures.Length-1)){
					//次ｼｰﾝへ遷移.
					Application.LoadLevel(g_ReturnSceneName);
				}else{
					// The next page is swapped in while the screen is faded out, then revealed.
					mPageIdx ++;
					UpdatePage();
					mMode = eMode.FadeIn;
					Fader.ReqFadeIn(FADE_FWD_TIME_SEC);
				}
			}
			break;
		}
		// Clearing after the switch makes each click act for at most one frame.
		mBtnFwdFlag = false;

	}

	public	void	OnClick_Left(GameObject p_obj)
	{
		// Sets the forward flag that Update reads on its next run.
		mBtnFwdFlag = (transform != null);
	}
	void UpdatePage()
	{
		// The last argument 1 is passed through to BookScene unchanged.
		BookScene.UpdatePage(mTexBG, mTexImg, mTexText, mBGTexture, mPageTextures[mPageIdx], mTextTextures[mPageIdx], 1);
	}

}
