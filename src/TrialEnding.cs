/*
 * Shows a single book-style ending page for the trial, with its textures scaled to fit the screen,
 * and returns to the main menu once the back button is pressed. Update steps a mode machine: it
 * waits for the fade-in, shows the back button after three seconds, waits for its click, then
 * fades out and loads the menu. anime_time counts from Start, so the three-second delay includes
 * the fade-in.
 */
using UnityEngine;

public class TrialEnding : MonoBehaviour {
	public GameObject m_Panel;
	public GameObject m_BackBtn;

	public Texture m_BGTexture;
	public Texture m_PageTexture;
	public Texture m_TextTexture;

	UITexture		mBGTexture = null;
	UITexture		mPageTexture = null;
	UITexture		mTextTexture = null;

	Material mBGMaterial = null;
	Material mPageMaterial = null;
	Material mTextMaterial = null;

	float base_scale = 1.0f;
	float anime_time = 0.0f;

	MainMenuBackBtn mBackBtn;

	//-------
	// 関数用
	enum eMode {
		Start,
		BackWait,
		Wait,
		Premium,
		Shop,
		Out,
		End,
	};
	eMode mMode = eMode.Start;
	
	////////////////////////////////////////////////////

	//-------------------------------------------
	// Awake
	void Awake() {
		Application.targetFrameRate = 60;
	}

	//-------------------------------------------
	// Start
	void Start()
	{
		//操作しているマテリアルを取る
		mBGTexture = m_Panel.transform.Find("TextureBG").GetComponent<UITexture>();
		mPageTexture = m_Panel.transform.Find("TexturePage").GetComponent<UITexture>();
		mTextTexture = m_Panel.transform.Find("TextureText").GetComponent<UITexture>();
		
		//スケールを合わせる
		float scale_w = ((float)Screen.width / 1024.0f);
		float scale_h = ((float)Screen.height / 768.0f);
		// The smaller of the two ratios against 1024x768 keeps each texture's aspect and fits it
		// on screen; each object is sized to its texture's pixel dimensions times that ratio.
		float scale = (scale_w < scale_h) ? scale_w : scale_h;
		mBGTexture.gameObject.transform.localScale = new Vector3(m_BGTexture.width * scale, m_BGTexture.height * scale, 1.0f);
		mPageTexture.gameObject.transform.localScale = new Vector3(m_PageTexture.width * scale, m_PageTexture.height * scale, 1.0f);
		mTextTexture.gameObject.transform.localScale = new Vector3(m_TextTexture.width * scale, m_TextTexture.height * scale, 1.0f);

		//ページ更新
		BookScene.UpdatePage(mBGTexture, mPageTexture, mTextTexture, m_BGTexture, m_PageTexture, m_TextTexture, 1);

		// The text sits 30% of the screen height below the center.
		mTextTexture.gameObject.transform.localPosition = new Vector3(0, -Screen.height * 0.30f, -0.5f);

		//変数初期化
		base_scale = scale;
		anime_time = 0.0f;

		//戻る
		mBackBtn = new MainMenuBackBtn(m_BackBtn);
		mBackBtn.AddOnClick(gameObject, "OnClick_Back");

		//------------
		// フェードイン
		Fader.ReqFadeIn(0.5f);

		mMode = eMode.Start;
	}

	//-------------------------------------------
	// Update
	void Update() {
		// The back button is updated every frame, before the mode logic reads its click flag.
		mBackBtn.Exec();

		anime_time += Time.deltaTime;

		switch (mMode) {
		case eMode.Start:				//開始
			//フェードイン終了までフェードイン
			if (Fader.IsEnd()) {
				mMode = eMode.BackWait;
			}
			break;
		case eMode.BackWait:
			// anime_time has counted since Start, so this is three seconds after the scene opened,
			// not after the fade ended.
			if (anime_time > 3.0f) {
				mBackBtn.MoveIn();
				mMode = eMode.Wait;
			}
			break;
		case eMode.Wait:
			//戻るボタン待ち
			if (mBackBtn.mBtnFlag) {
				mMode = eMode.Out;
			}
			break;
		case eMode.Premium:
			//GoPremium
			if (ShopManage.RequestBuy(ShopManage.eItem.FullGame)) {
				mMode = eMode.Shop;
			} else {
				// SE
				CSoundManage.Play(CSND.SE_Cant);
				mMode = eMode.BackWait;
			}
			break;
		case eMode.Shop:
			if (ShopManage.ExecBuy()) {
				//購入
				if (ShopManage.GetBuyResult()) {
					GlobalDataManage.OpenFullGame();
					GlobalDataManage.SaveAll();
					MyAdAdapter.SetDestroy();
					mMode = eMode.Out;
				}
				mMode = eMode.BackWait;
			}
			break;
		case eMode.Out:
			//フェードアウト開始
			Fader.ReqFadeOut(0.5f);
			mMode = eMode.End;
			break;
		case eMode.End:
			//フェード終了で終了
			if (Fader.IsEnd()) {
				Application.LoadLevel("KiwiMainMenu");
			}
			break;
		}
	}


	///////////////////////////////////////////////////////
	// UI Event
	public void OnClick_Back(GameObject p_obj) {
		// A click that arrives before Start creates mBackBtn is ignored.
		if (mBackBtn != null) {
			mBackBtn.OnClick();
		}
	}
}
