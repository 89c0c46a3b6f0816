/*
 * Premium upsell screen: scales its textures to the screen, pulses the premium button, and runs a
 * purchase through ShopManage before returning to the main menu. Update drives a state machine of
 * fade-in, a button-pulse wait, a wait for back, the purchase request, polling the shop, and
 * fade-out to "KiwiMainMenu". OnClick_Prm is the only way into the purchase states, and only from
 * BackWait or Wait.
 */
using UnityEngine;

public class PrmGuide : MonoBehaviour {

	//状態管理.
	enum eMode {
		Start,
		BackWait,
		Wait,
		Premium,
		Shop,
		Out,
		End,
	};

	//公開変数宣言.
	public GameObject		m_Panel;
	public GameObject		m_PrmBtn;
	public GameObject		m_BackBtn;
	public Texture			m_BGTexture;
	public Texture			m_PageTexture;
	public Texture			m_TextTexture;

	//テクスチャを取得用.
	UITexture		mBGTexture;
	UITexture		mPageTexture;
	UITexture		mTextTexture;

	//内部で使うメンバ集.
	Material		mBGMaterial;
	Material		mPageMaterial;
	Material		mTextMaterial;
	float			base_scale;
	float			anime_time;
	MainMenuBackBtn mBackBtn;
	eMode			mMode;

	//フレームレート設定.
	void Awake()
	{
		Application.targetFrameRate = 60;
	}

	// Use this for initialization
	void Start ()
	{
		//テクスチャ取得.
		mBGTexture 		= m_Panel.transform.Find ("TextureBG").GetComponent<UITexture> ();
		mPageTexture 	= m_Panel.transform.Find ("TexturePage").GetComponent<UITexture> ();
		mTextTexture 	= m_Panel.transform.Find ("TextureText").GetComponent<UITexture> ();
		
		//UIシステムスケール取得.
		float rate_w = (float)Screen.width / 1024.0f;
		float rate_h = (float)Screen.height / 768.0f;
		float rate = (rate_w < rate_h) ? rate_w : rate_h;//小さい方に合わせる.
		
		//UI系拡大率設置.
		mBGTexture.transform.localScale 	= new Vector3(m_BGTexture.width * rate, m_BGTexture.height * rate, 1.0f);
		mPageTexture.transform.localScale 	= new Vector3(m_PageTexture.width * rate, m_PageTexture.height * rate, 1.0f);
		mTextTexture.transform.localScale 	= new Vector3(m_TextTexture.width * rate, m_TextTexture.height * rate, 1.0f);
		//表示座標を調整.
		m_PrmBtn.transform.localScale = new Vector3(rate, rate, 1.0f);
		//プレミアムボタンの配置座標.
		m_PrmBtn.transform.localPosition = new Vector3((Screen.width*0.3f), -(Screen.height*0.5f), 0);
		
		// The last argument 1 is passed through to BookScene unchanged.
		BookScene.UpdatePage(mBGTexture, mPageTexture, mTextTexture, m_BGTexture, m_PageTexture, m_TextTexture, 1);
		
		//テキスト画像を配置.
		mTextTexture.transform.localPosition = new Vector3(0.0f, -Screen.height * 0.3f, -0.5f);
		
		//色々初期化.
		base_scale = rate;
		anime_time = 0;
		
		//メインメニューに戻るボタン.
		mBackBtn = new MainMenuBackBtn(m_BackBtn);
		mBackBtn.AddOnClick(this.gameObject, "OnClick_Back");	//ボタンを押した時の処理を登録する.
		
		//プレミアムボタンのクリック.
		MainMenuUtil.AddOnClick(m_PrmBtn, this.gameObject, "OnClick_Prm");
		
		// The Start state waits for this fade before any input is accepted.
		Fader.ReqFadeIn(0.5f);

		mMode = eMode.Start;
	}
	
	// Update is called once per frame
	void Update () {
		//タイトルに戻るﾎﾞﾀﾝ制御.
		mBackBtn.Exec ();
		
		switch(mMode)
		{
		case eMode.Start:
			if(Fader.IsEnd()){
				mMode = eMode.BackWait;
			}
			break;
		case eMode.BackWait:
			// anime_time advances only here, in BackWait and Wait, so the 3-second delay counts
			// only time spent in those states.
			UpdateButton();
			// After a failed or cancelled purchase anime_time is already past 3, so the back
			// button's MoveIn runs again on the next frame.
			if( 3.0f < anime_time ){
				mBackBtn.MoveIn();
				mMode = eMode.Wait;
			}
			break;
		case eMode.Wait:
			UpdateButton();
			if(mBackBtn.mBtnFlag){
				mMode = eMode.Out;
			}
			break;
		case eMode.Premium:
			// A refused request plays sound 26 and returns to waiting without entering Shop.
			if(ShopManage.RequestBuy(ShopManage.eItem.FullGame))
			{
				mMode = eMode.Shop;
			}else{
				CSoundManage.Play(26);
				mMode = eMode.BackWait;
			}
			break;
		case eMode.Shop:
			// ExecBuy is polled each frame until it reports completion; only then is the result
			// read.
			if(ShopManage.ExecBuy()){
				if(ShopManage.GetBuyResult()) {
					GlobalDataManage.OpenFullGame();
					GlobalDataManage.SaveAll();
					MyAdAdapter.SetDestroy();
					
					mMode = eMode.Out;
				}else{
					mMode = eMode.BackWait;
				}
			}
			break;
		case eMode.Out:
			// The fade-out is requested once; End then waits for it before loading the menu.
			Fader.ReqFadeOut(0.5f);
			mMode = eMode.End;
			break;
		case eMode.End:
			if(Fader.IsEnd())
			{
				//ﾒｲﾝﾒﾆｭｰへ.
				Application.LoadLevel("KiwiMainMenu");
			}
			break;
		}
	}

	//表示ﾎﾞﾀﾝ制御.
	void UpdateButton(){
		anime_time += Time.deltaTime;
		// The pulse swings scale by ±0.05 around base_scale, with a period of 2π/5, about 1.26
		// seconds.
		float tmp = base_scale + 0.05f * Mathf.Sin(anime_time * 5.0f);
		m_PrmBtn.transform.localScale = new Vector3(tmp, tmp, 1.0f);
	}
	
	public void OnClick_Back(GameObject p_obj){
		if (mBackBtn != null){
			mBackBtn.OnClick();	//ボタンクリック時の処理.
		}
	}
	public void OnClick_Prm (GameObject p_obj)
	{
		// Clicks during fades, purchase or exit are ignored.
		if(mMode == eMode.BackWait || mMode == eMode.Wait)
		{
			mMode = eMode.Premium;
		}
	}
}
