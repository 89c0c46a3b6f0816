/*
 * Shows a paged picture book and lets the player page through it with left and right buttons, open
 * a shop dialog from the title page, or fade back to the scene that opened it. A single instance
 * holds two texture buffers, one for page pictures and one for page text. LoadPage requests a
 * window of nearby pages, and the static AddPageTexture fills the buffers as they arrive. Update
 * runs a small mode machine (FadeIn, Exec, Shop, FadeOut) driven by flags that the NGUI click
 * callbacks set. The static UpdatePage sizes and places the background, picture and text to fit
 * the screen.
 */
using UnityEngine;

/// <summary>
/// ブックシーン
/// </summary>

public class BookScene : MonoBehaviour
{
    /// <summary>
    /// Title is page 0 and has no buffer slot, so page index p uses buffer slot p-1. Max counts the
    /// 15 pages from Title to BackCover.
    /// </summary>
    public enum ePage
    {
        Title = 0,
        Page00,
        Page01,
        Page02,
        Page03,
        Page04,
        Page05,
        Page06,
        Page07,
        Page08,
        Page09,
        Page10,
        Page11,
        Epilogue,
        BackCover,
        Max,
    };

    /// <summary>
    /// Equals 15, the page count including Title and BackCover.
    /// </summary>
    public const int PAGE_MAX = (int)ePage.Max;

    /// <summary>
    /// Set by the first Awake; the static AddPageTexture writes through it and does nothing while
    /// it is null.
    /// </summary>
    private static BookScene gpInst = null;

    public Texture mPageTextureTopJP = null;
    public Texture mPageTextureTopEN = null;
    public Texture mBGTexture00 = null;
    public AudioClip m_SND_SYS_MENU_CANCEL = null;
    public AudioClip m_SND_BGM_ENDING = null;
    public GameObject m_TopPanel = null;

    public GameObject m_NGUITextureBG = null;
    public GameObject m_NGUITextureImg = null;
    public GameObject m_NGUITextureText = null;

    /// <summary>
    /// Static so it survives the scene load started by ChangeBookScene; the FadeOut mode loads it
    /// once the fade ends.
    /// </summary>
    private static string s_BackSceneName = "KiwiStageSelect2";

    private Texture mPageTextureTop = null;
    /// <summary>
    /// Indexed by page index minus one, so each has ePage.Max-1 = 14 slots; a null slot means that
    /// page is not loaded.
    /// </summary>
    private Texture[] mPageTextureBuf = null;
    private Texture[] mTextTextureBuf = null;

    private enum eMode
    {
        FadeIn = 0,
        Exec,
        Shop,
        FadeOut,
    };

    private eMode mMode;
    private int mPageIdx = 0;
    /// <summary>
    /// Number of pages the player can reach; smaller than PAGE_MAX until enough stages are open.
    /// </summary>
    private int mPageMax = 0;
    /// <summary>
    /// Page whose picture is still loading, or -1 when nothing is pending.
    /// </summary>
    private int mNextIdx = -1;

    /// <summary>
    /// Set by the click callbacks, read in Update's Exec mode and cleared at the end of every
    /// Update.
    /// </summary>
    private bool mBtnLeftFlag = false;
    private bool mBtnRightFlag = false;
    private bool mBtnBackFlag = false;
    private bool mBtnBuyFlag = false;

    private GameObject mAnchor_Left = null;
    private GameObject mAnchor_Right = null;
    private UITexture mPageTextureBG = null;
    private UITexture mPageTextureImg = null;
    private UITexture mPageTextureText = null;
    private GameObject mBuyBtn = null;
    /// <summary>
    /// True for languages other than JP and EN; text textures then come from Resources, and
    /// AddPageTexture ignores its text argument.
    /// </summary>
    private bool mResourceTextFlag = false;

    public static void ChangeBookScene()
    {
        ChangeBookScene(string.Empty);
    }
    /// <summary>
    /// An empty name makes the book return to the main menu; any other name is stored as the return
    /// scene.
    /// </summary>
    public static void ChangeBookScene(string back_scene_name)
    {
        Application.LoadLevel("KiwiLoading");

        if (back_scene_name != string.Empty) {
            s_BackSceneName = back_scene_name;
        } else {
            s_BackSceneName = "KiwiMainMenu";
        }
    }

    /// <summary>
    /// idx is a buffer slot (page index minus one); an out-of-range idx, or a call while no
    /// instance exists, changes nothing.
    /// </summary>
    public static void AddPageTexture(int idx, Texture p_img_tex, Texture p_text_tex )
    {
        if (gpInst != null)
        {
            if (idx >= 0 && idx < gpInst.mPageTextureBuf.Length)
            {
                gpInst.mPageTextureBuf[idx] = p_img_tex;
                if (gpInst.mResourceTextFlag == false)
                {
                    gpInst.mTextTextureBuf[idx] = p_text_tex;
                }
            }
        }
    }

	/// <summary>
	/// The first instance becomes the singleton and allocates the buffers; a later duplicate
	/// destroys its own GameObject.
	/// </summary>
	void Awake() {
		if (gpInst == null) {
			gpInst = this;

			mPageTextureBuf = new Texture[(int)ePage.Max-1];		//タイトルはリソース読まないので
            mTextTextureBuf = new Texture[(int)ePage.Max - 1];		//タイトルはリソース読まないので
			for (int i = 0; i < mPageTextureBuf.Length; ++i) {
				mPageTextureBuf[i] = null;
                mTextTextureBuf[i] = null;
			}
		} else {
			Destroy(this.gameObject);
		}
	}

	void Start() {

        if (GlobalDataManage.IsLanguageJP())
        {
            mPageTextureTop = mPageTextureTopJP;
        }
        else
        {
            mPageTextureTop = mPageTextureTopEN;
        }

		mPageIdx = 0;
		mPageMax = PAGE_MAX;
        mNextIdx = -1;

		mBtnLeftFlag = false;
		mBtnRightFlag = false;
		mBtnBackFlag = false;
        mBtnBuyFlag = false;

		// When the fader is already off there is nothing to fade in, so paging starts at once.
		if (Fader.IsOff())
		{
			mMode = eMode.Exec;
		}
		else
		{
			Fader.ReqFadeIn(1.0f);
			mMode = eMode.FadeIn;
		}

        // Must run before LoadPage(0), which reads mResourceTextFlag to decide where text textures
        // come from.
        GlobalDataManage.eLangID lang_id = GlobalDataManage.GetLangID();
        if (lang_id == GlobalDataManage.eLangID.JP || lang_id == GlobalDataManage.eLangID.EN) {
            mResourceTextFlag = false;
        } else {
            mResourceTextFlag = true;
        }

        // 最終ページの位置を確定させる
        if( GlobalDataManage.CheckNormalStageAllClear() == true || GlobalDataManage.CheckExtraStageOpen() == true ) {
            mPageMax = PAGE_MAX;
        } else {
            // Worked case: open_max 7 gives map_max 1 + 7/5 = 2 and mPageMax 4, so only pages 0 to
            // 3 can be reached.
            int open_max = GlobalDataManage.GetOpenStageMax_Normal();
            int map_max = 1 + (open_max / 5);
            mPageMax = 2 /* Title + BackCover */ + map_max;
        }

        // For page 0 the load window covers slots -3 to 1, so slots 0 and 1 are requested in
        // advance.
        LoadPage(0);

        mAnchor_Left = m_TopPanel.transform.Find("Anchor_Left").gameObject;
        mAnchor_Right = m_TopPanel.transform.Find("Anchor_Right").gameObject;

        mPageTextureBG = m_NGUITextureBG.GetComponent<UITexture>();
        mPageTextureImg = m_NGUITextureImg.GetComponent<UITexture>();
        mPageTextureText = m_NGUITextureText.GetComponent<UITexture>();

        float scale_x, scale_w, scale_h;
        MainMenu.CalcScale(out scale_x, out scale_w, out scale_h);

        // Every top-panel child whose name starts with "Anchor" is scaled uniformly by scale_x.
        foreach (Transform child_tr in m_TopPanel.transform)
        {
            if (child_tr.gameObject.name.StartsWith("Anchor"))
            {
                Vector3 v = child_tr.localScale;
                v *= scale_x;
                child_tr.localScale = v;
            }
        }

        // ボタンハンドラ設定
        Transform panel_tra = null;

        panel_tra = m_TopPanel.transform;
        MainMenuUtil.AddOnClick(panel_tra.Find("Anchor_Back").Find("Button_Back").gameObject, this.gameObject, "OnClick_Back");
        MainMenuUtil.AddOnClick(panel_tra.Find("Anchor_Left").Find("Button_Left").gameObject, this.gameObject, "OnClick_Left");
        MainMenuUtil.AddOnClick(panel_tra.Find("Anchor_Right").Find("Button_Right").gameObject, this.gameObject, "OnClick_Right");

        mBuyBtn = panel_tra.Find("Anchor_Shop").Find("Button_Buy").gameObject;
        MainMenuUtil.AddOnClick(mBuyBtn, this.gameObject, "OnClick_Buy");
        // Outside the full game, the buy button is moved to x = 180 - Screen.width/scale_x; with a
        // width of 960 and a scale_x of 1 that is -780.
        if( GlobalDataManage.IsFullGame() == false ) {
            Vector3 v = mBuyBtn.transform.localPosition;
            v.x = -(Screen.width/scale_x) + 180;
            mBuyBtn.transform.localPosition = v;
        }


        // The title uses textures assigned in the inspector, so it can be drawn before any page
        // has loaded.
        UpdatePage();

        // The ending music plays looped on an AudioSource added here, and only when the BGM
        // setting is on.
        if (GlobalDataManage.CheckSettingBGM()) {
            AudioSource audio_src = this.gameObject.AddComponent<AudioSource>();
            audio_src.clip = m_SND_BGM_ENDING;
            audio_src.loop = true;
            audio_src.Play();
        }
	}

    //unity4.X系ではResources.Load()でやった方が良いが、UnityEngine.Texture型が古いUnity4.1と完全互換性がないので、
    //このやり方で行く
	public void LoadPage( int page_idx )
    {
        // The window spans slots page_idx-3 to page_idx+1, which are pages page_idx-2 to
        // page_idx+2. For page 5 that is slots 2 to 6; slots below 2 and from 7 up to mPageMax-2
        // are cleared.
        int page_start = page_idx - 2 - 1;
        int page_end = page_idx + 2 - 1;
        for (int i = 0; i < page_start; ++i )
        {
            mPageTextureBuf[i] = null;
            mTextTextureBuf[i] = null;
        }
        for (int i = page_end + 1; i < mPageMax - 1; ++i)
        {
            mPageTextureBuf[i] = null;
            mTextTextureBuf[i] = null;
        }

        // Runs after the slots are cleared, so the textures they held can be freed before new
        // pages load.
        System.GC.Collect();
        Resources.UnloadUnusedAssets();

        if (mResourceTextFlag)
        {
            GlobalDataManage.eLangID lang_id = GlobalDataManage.GetLangID();
            string lang_name;
            // Any language other than FR, IT or GE uses the SP text files.
            if (lang_id == GlobalDataManage.eLangID.FR){
                lang_name = "FR";
            }else if(lang_id == GlobalDataManage.eLangID.IT){
                lang_name = "IT";
            }else if(lang_id == GlobalDataManage.eLangID.GE){
                lang_name = "GE";
            }else{
                lang_name = "SP";
            }
            for (int i = page_start; i <= page_end; ++i)
            {
                if (i >= 0 && i < mPageTextureBuf.Length)
                {
                    string fname;
                    fname = string.Format("BookTexture/book_text{0:s}{1:d2}", lang_name, i);
                    mTextTextureBuf[i] = Resources.Load(fname) as Texture;
                }
            }
        }
        for (int i = page_start; i <= page_end; ++i)
        {
            if (i >= 0 && i < mPageTextureBuf.Length)
            {
                string fname;
                if (GlobalDataManage.IsLanguageJP())
                {
                    fname = string.Format("KiwiBookPage{0:d2}JP", i);
                }
                else
                {
                    fname = string.Format("KiwiBookPage{0:d2}", i);
                }
                // Starts an additive, asynchronous scene load for each slot in the window, with a
                // JP-suffixed scene name in Japanese. The picture slot may stay null for several
                // frames, so Update waits for it before showing the page.
                Application.LoadLevelAdditiveAsync(fname);
            }
        }
    }

	#region NGUI_Callback

	/// <summary>
	/// The callbacks only raise flags; Update acts on them in the Exec mode, and a click in any
	/// other mode is dropped.
	/// </summary>
	public void OnClick_Back( GameObject p_obj ) {
		mBtnBackFlag = true;
	}

	public void OnClick_Left( GameObject p_obj ) {
		mBtnLeftFlag = true;
	}
	
	public void OnClick_Right( GameObject p_obj ) {
		mBtnRightFlag = true;
	}
    public void OnClick_Buy(GameObject p_obj)
    {
        mBtnBuyFlag = true;
    }
	#endregion

    /// <summary>
    /// 各ダイアログからの更新
    /// </summary>

    public static void UpdatePage(UITexture ui_bg,UITexture ui_img,UITexture ui_text, Texture tex_bg, Texture tex_img, Texture tex_text,int page_idx)
    {
        Texture tex;
        Vector3 scale;

        //画面サイズ取得。背景テクスチャの縦横比は全ての英語とであわせている
        float screen_w = Screen.width;
        float screen_h = Screen.height;
        {
            tex = tex_bg;
            float ratio_h = screen_h / tex.height;
            float ratio_w = screen_w / tex.width;
            float ratio = (ratio_h < ratio_w) ? ratio_h : ratio_w;

            tex = tex_img;
            scale = new Vector3(tex.width * ratio, tex.height * ratio, 1);
            Material mat = new Material(ui_img.material);
            mat.mainTexture = tex;
            ui_img.material = mat;
            // Title, BackCover and Epilogue centre the picture. Other pages place it from its size
            // difference with the background, shifted by fixed pixel amounts, and then scale the
            // result by ratio.
            if (page_idx == (int)ePage.Title || page_idx == (int)ePage.BackCover || page_idx == (int)ePage.Epilogue)
            {
                ui_img.transform.localPosition = Vector3.zero;
            }
            else
            {
				//# BGを表示部にあわせて移動
				//なおImgはページ毎にtex.height,tex.widthがページ毎に異なるのでちょっとややこしくなる。12/22
                float offset_x = (tex_bg.width - tex.width) * 0.5f;
                float offset_y = (tex_bg.height - tex.height) * 0.5f;
				offset_x -= 209;
				offset_y -= 10;
                ui_img.transform.localPosition = new Vector3(offset_x * ratio, offset_y * ratio, 0);
            }
            ui_img.transform.localScale = scale;

            tex = tex_bg;
            scale = new Vector3(tex.width * ratio, tex.height * ratio, 1);
			Material mat2 = new Material(ui_bg.material);
            mat2.mainTexture = tex;
            ui_bg.material = mat2;
            ui_bg.transform.localScale = scale;
            // Title and BackCover hide the text; other pages require a non-null text texture.
            if (page_idx == (int)ePage.Title || page_idx == (int)ePage.BackCover)
            {
                ui_text.gameObject.SetActive(false);
            }
            else
            {
                ui_text.gameObject.SetActive(true);
                tex = tex_text;
                // nx scales the text to 960 background pixels wide; text 480 wide gives nx 2.
                float nx = 960.0f / tex.width;
                scale = new Vector3(tex.width*ratio*nx, tex.height*ratio*nx, 1);
                Material mat3 = new Material(ui_text.material);
                mat3.mainTexture = tex;
                ui_text.material = mat3;
                float offset_y;
                if (page_idx == (int)ePage.Epilogue)
                {
                    offset_y = 0;
                }
                else
                {
                    // Puts the text at the bottom edge of the background; on the Epilogue it stays
                    // centred vertically.
                    offset_y = (tex_bg.height - tex.height * nx) * 0.5f;
                }

				ui_text.transform.localPosition = new Vector3(0, -offset_y * ratio, -0.5f);
                ui_text.transform.localScale = scale;
            }
        }
    }

	/// <summary>
	/// 各ダイアログからの更新
	/// </summary>
	private void UpdatePage() {
 		{
            Texture tex_bg;
            Texture tex_img;
            Texture tex_text;
            if (mPageIdx == (int)ePage.Title)
            {
                tex_bg = mBGTexture00;
                tex_img = mPageTextureTop;
                tex_text = null;
            }
            else
            {
                tex_bg = mBGTexture00;
                tex_img = mPageTextureBuf[mPageIdx - 1];
                tex_text = mTextTextureBuf[mPageIdx - 1];
            }
            BookScene.UpdatePage(mPageTextureBG,mPageTextureImg,mPageTextureText,tex_bg,tex_img,tex_text,mPageIdx);

			MainMenuUtil.SetActiveRecursively(mAnchor_Left, ( mPageIdx > 0 ) );
			MainMenuUtil.SetActiveRecursively(mAnchor_Right, ( mPageIdx < mPageMax-1 ) );
            MainMenuUtil.SetActiveRecursively(mBuyBtn, mPageIdx == (int)ePage.Title );
		}
	}

    /// <summary>
    /// Back is checked before Buy, and Buy before paging, so at most one of them acts per frame.
    /// </summary>
    void Update()
    {
        switch (mMode)
        {
            case eMode.FadeIn:
                if (Fader.IsEnd())
                {
                    mMode = eMode.Exec;
                }
                break;

            case eMode.Exec:
                {
                    if (mBtnBackFlag)
                    {
                        Fader.ReqFadeOut(1.0f);
                        mMode = eMode.FadeOut;
                        if (GlobalDataManage.CheckSettingSE())
                        {
                            AudioSource.PlayClipAtPoint(m_SND_SYS_MENU_CANCEL, Vector3.zero);
                        }
                    }
                    else if (mBtnBuyFlag)
                    {
                        // The mode changes only if the shop dialog could be opened; otherwise the
                        // press is lost.
                        if (ShopManage.RequestDialog())
                        {
                            mMode = eMode.Shop;
                        }
                    }
                    else
                    {
                        // New paging input is taken only when no page is pending, and the result
                        // is clamped to 0 to mPageMax-1.
                        if (mNextIdx < 0)
                        {
                            int idx = mPageIdx;
                            if (mBtnLeftFlag)
                            {
                                --idx;
                                if (idx < 0) idx = 0;
                            }
                            else if (mBtnRightFlag)
                            {
                                ++idx;
										if( idx >= mPageMax ) idx = mPageMax-1;
                            }

                            if (idx != mPageIdx)
                            {
                                mNextIdx = idx;
                                LoadPage(mNextIdx);
                            }
                        }
                        if (mNextIdx >= 0)
                        {
                            // Only the picture slot is checked, not the text slot; page 0 has no
                            // slot and switches at once.
                            if (mNextIdx == 0 || mPageTextureBuf[mNextIdx-1] != null)
                            {
                                mPageIdx = mNextIdx;
                                mNextIdx = -1;
                                UpdatePage();
                            }
                        }
                    }
                }
                break;

            case eMode.Shop:
                {
                    // Waits until the dialog finishes; a true result opens an external store page,
                    // and control then returns to Exec.
                    if (ShopManage.ExecDialog())
                    {
                        if (ShopManage.GetDialogResult())
                        {
                            Application.OpenURL("http://www.amazon.co.jp/gp/product/4990521404?ie=UTF8&tag=ASSOCIATE_TAG&link_code=as3&camp=767&creative=3999&creativeASIN=4990521404");
                            
                        }
                        mMode = eMode.Exec;
                    }
                }
                break;

            case eMode.FadeOut:
                if (Fader.IsEnd())
                {
                    Application.LoadLevel( s_BackSceneName );
                }
                break;

        }

        // Clearing every frame means that a click made while fading, in the shop or while a page
        // loads is never queued.
        mBtnBackFlag = false;
        mBtnLeftFlag = false;
        mBtnRightFlag = false;
        mBtnBuyFlag = false;
    }
}
