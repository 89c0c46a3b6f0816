/*
 * Runs the main menu scene as a per-frame state machine. Start builds the title, back, main,
 * costume, setting and more-button helpers on the inspector panels and registers this object's
 * OnClick_ methods as their click callbacks. Update ticks every helper and then acts on the
 * current mode. The callbacks only record clicks inside the helpers; Update reads their flags,
 * moves panels in or out, starts purchases through ShopManage and polls them until they finish,
 * and after a game choice fades out and loads the next scene. The static g_ReturnFlag outlives
 * scene loads, so the title screen is shown only on the first visit.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour
{
	/// <summary>
	/// Reference resolution; screen size is divided by these to get the scale factors used across
	/// the menu helpers.
	/// </summary>
	public const float BASE_SCREEN_WIDTH  = 1024.0f;
	public const float BASE_SCREEN_HEIGHT =  768.0f;

	public GameObject m_BGScreen_A = null;
	public GameObject m_BGScreen_B = null;
	public GameObject m_PanelMain = null;
	public GameObject m_PanelTitle = null;
	public GameObject m_PanelBack = null;
	public GameObject m_PanelCostume = null;
	public GameObject m_PanelSetting = null;
	public GameObject m_PrefButton = null;
	public GameObject m_PrefCostume = null;
	public GameObject m_PrefKiwi = null;
	public GameObject m_PanelMore = null;
	
	// サブ
	private MainMenuTitle		mTitle = null;
	private MainMenuBackBtn		mBackBtn = null;
	private MainMenuMain		mMain = null;
	private MainMenuCostume		mCostume = null;
	private MainMenuSetting		mSetting = null;
	private MainMenuMoreBtn		mMoreBtn = null;
	
	// 超会議課金用 [ステージ解放用]
	private	bool				mExtraOpen = false;

	// ステート
	private enum eMode
	{
		Title,
		Main_Title,
		Main,				// モード 1
		Main_ShopExtraStage,// 課金シーケンス 超会議課金用 [ステージ解放用]
		Main_ShopFullGame,	// 課金シーケンス
		Costume,			// モード 2
		Setting,			// モード 3
		FadeOut,			// フェードアウト
	};
	/// <summary>
	/// Starts at the first enum value, Title, until Start sets Title or Main.
	/// </summary>
	private eMode mMode = 0;
	
	// ボタン選択後のステート
	private enum eNext
	{
		Title = 0,
		Normal,
		Extra,
		Book,
	}
	/// <summary>
	/// Read only in FadeOut to choose the scene to load; the Main mode buttons set it just before
	/// the fade begins.
	/// </summary>
	private eNext mNext = eNext.Title;
	
	// 次のシーン
	public static bool g_ReturnFlag = false;		// TITLE→MAIN_MENU
	
	// 解像度から拡大率を計算
	public static void CalcScale( out float ss, out float ss_w, out float ss_h )
	{
		// The uniform factor is the smaller of the two axis ratios, so content fits both ways: at
		// 1136x640, ss_w is about 1.11, ss_h is 0.83, and ss is 0.83.
		ss_w = (float)Screen.width / BASE_SCREEN_WIDTH;
		ss_h = (float)Screen.height / BASE_SCREEN_HEIGHT;
		ss = ss_w < ss_h ? ss_w : ss_h;
	}

	// Use this for initialization
	void Awake()
	{
		Application.targetFrameRate = 60;	// フレームレート固定(ややこしくなるのでハマるまでしない方針で)
	}

	// Use this for initialization
	void Start()
	{
		// 背景の初期化
		m_BGScreen_A.SetActive( true );
		float scrw = Screen.width;
		float scrh = Screen.height;
		// Stretches the background's y scale by the aspect ratio, for example 1.33 at 1024x768;
		// the z scale is zero.
		m_BGScreen_A.transform.localScale = new Vector3( 1.0f, scrw/scrh, 0.0f );
		
		mTitle = new MainMenuTitle( m_PanelTitle, m_BGScreen_B.GetComponent<GUITexture>() );
		
		// バックボタン
		mBackBtn = new MainMenuBackBtn( m_PanelBack.transform.Find("Button").gameObject );
		mBackBtn.AddOnClick( gameObject, "OnClick_Back" );
		
		// メイン
		mMain = new MainMenuMain( m_PanelMain, m_PrefButton );
		mMain.AddOnClick( gameObject, "OnClick_Main" );

		// 衣装
		mCostume = new MainMenuCostume( m_PanelCostume, m_PrefCostume, m_PrefKiwi, gameObject, "OnClick_Costume" );
		
		// 設定
		mSetting = new MainMenuSetting( m_PanelSetting, this.gameObject, "OnClick_Setting" );
		
		// 超会議課金用 [ステージ解放用]
		mExtraOpen = GlobalDataManage.CheckExtraStageOpen();

		// 他のアプリボタン
		mMoreBtn = new MainMenuMoreBtn( m_PanelMore.transform.Find("Button").gameObject );
		mMoreBtn.AddOnClick( gameObject, "OnClick_More" );		

		mNext = eNext.Title;
		// The first entry after launch sets the flag and shows the title with the more button.
		// Every later entry skips straight to the main panel behind a fade-in and hides the more
		// button.
		if( !g_ReturnFlag )
		{
			g_ReturnFlag = true;
			mMode = eMode.Title;
			Fader.ReqKill();
			mMoreBtn.MoveIn(0.5f);
		}
		else
		{
			mMode = eMode.Main;
			mTitle.SetOff();
			mBackBtn.MoveIn();
			mMain.MoveIn( true );
			Fader.ReqFadeIn(0.5f);
			mMoreBtn.MoveOut();
		}
		
		// お試し解除
		TrialManage.SetTrialGame( false );
	}

	// Update is called once per frame
	void Update()
	{
		// Common
		mTitle.Exec();
		// Every helper is ticked each frame before the mode logic, so tweens and the click flags
		// set by the callbacks are current when read below.
		mBackBtn.Exec();
		mMain.Exec();
		mCostume.Exec();
		mSetting.Exec();
		mMoreBtn.Exec();
		
		// Mode Description
		switch( mMode )
		{
		case eMode.Title:
			// A tap is ignored until ShopManage reports it is initialized, so the title stays up
			// while the shop is still starting.
			if( Input.GetMouseButtonDown(0) )
			{
				// 画面を押したら
				if( ShopManage.IsInitialized() )
				{
					mTitle.ChangeOff();
					mBackBtn.MoveIn();
					mMain.MoveIn( true );
					mMoreBtn.MoveOut();
					mMode = eMode.Main;
					CSoundManage.Play( PjGlobal.SND_JNG_GAME_START );
				}
			}
			break;
			
			
		case eMode.Main:
			// The back button is checked first; after it, the chain acts on at most one button per
			// frame, in this order.
			if( mBackBtn.mBtnFlag )
			{
				// 戻るボタンが押されたら
				mBackBtn.MoveOut();
				mMain.MoveOut();
				mMoreBtn.MoveIn();
				mMode = eMode.Main_Title;
				CSoundManage.Play( (int)CSoundManage.PlayId.S24_Back );
			}
			else
			{
				// flg marks a choice that leaves the scene; after the chain it starts the fade-out
				// and switches the mode to FadeOut.
				bool flg = false;
				if( mMain.mBtnNormal )
				{
					// ノーマルボタンが押されたら
					mNext = eNext.Normal;
					TrialManage.SetTrialGame( false );
					flg = true;
					CSoundManage.Play( (int)CSoundManage.PlayId.S25_Menu00 );
				}
				else if( mMain.mBtnExtra )
				{
					// While the extra stage is locked, the button starts a purchase instead. A
					// refused request only plays the buy sound, and the mode stays Main.
					if( mExtraOpen )
					{
						// エクストラボタンが押されたら
						mNext = eNext.Extra;
						TrialManage.SetTrialGame( false );
						flg = true;
						CSoundManage.Play( (int)CSoundManage.PlayId.S25_Menu00 );
					}
					else if( ShopManage.RequestBuy(ShopManage.eItem.ExtraStage) )
					{
						mMode = eMode.Main_ShopExtraStage;
					}
					else		// タイム切れへの対応
					{
						CSoundManage.Play( (int)CSoundManage.PlayId.S26_MenuBuy );
					}
				}
				else if( mMain.mBtnTrial )
				{
					// おためしボタンが押されたら
					mNext = eNext.Normal;
					// The trial path goes to the same Normal scene as the full game and differs
					// only in the trial flag set here.
					TrialManage.SetTrialGame( true );
					flg = true;
					CSoundManage.Play( (int)CSoundManage.PlayId.S25_Menu00 );
				}
				else if( mMain.mBtnFull )
				{
					// フルゲームボタンが押されたら
					// RequestBuy が失敗するのは通信下、
					// もしくは既に開始しているのに、
					// もう一度ボタンをクリックしている
					if( ShopManage.RequestBuy( ShopManage.eItem.FullGame ) )
					{
						mMode = eMode.Main_ShopFullGame;
					}
					else		// タイム切れへの対応
					{
						CSoundManage.Play( (int)CSoundManage.PlayId.S26_MenuBuy );
					}
				}
				else if( mMain.mBtnBook )
				{
					// 生態図鑑ボタンが押されたら
					mNext = eNext.Book;
					flg = true;
					CSoundManage.Play( (int)CSoundManage.PlayId.S25_Menu00 );
				}
				else if( mMain.mBtnCostume )
				{
					// きれる！ボタンが押されたら
					mMain.MoveOut();
					mCostume.MoveIn();
					mMode = eMode.Costume;
					CSoundManage.Play( (int)CSoundManage.PlayId.S25_Menu00 );
				}
				else if( mMain.mBtnSetting )
				{
					// 設定ボタンが押されたら
					mMain.MoveOut();
					mSetting.MoveIn();
					mMode = eMode.Setting;
					CSoundManage.Play( (int)CSoundManage.PlayId.S25_Menu00 );
				}
				else if( mMain.mBtnLeaderBoard )
				{
					// リーダーボードボタンが押されたら
					GameCenter.OpenLeaderBoard();
				}
				else if( mMain.mBtnAchievement )
				{
					// 実績ボタンが押されたら
					GameCenter.OpenAchievement();
				}
				else if( mMain.mBtnChallenge )
				{
					// チャレンジボタンが押されたら
					GameCenter.OpenChallenge();
				}
						
				if( flg )
				{
					Fader.ReqFadeOut( 0.5f );
					mMode = eMode.FadeOut;
				}
			}
			break;
			
			
		// Lasts one frame: it starts the title animation and hands over to Title, where the next
		// tap returns to Main.
		case eMode.Main_Title:
			// 戻るボタンが押されたので、タイトルへ戻る
			mTitle.ChangeOn();
			mMode = eMode.Title;
			break;
			
		 
		// 超会議課金用 [ステージ解放用]
		case eMode.Main_ShopExtraStage:
			// ExecBuy is polled each frame until it returns true; whatever the purchase result,
			// the mode then returns to Main.
			if( ShopManage.ExecBuy() )
			{
				// 課金処理が終了した
				if( ShopManage.GetBuyResult() )
				{
					// 課金に成功したので、有料アイテム有効にする処理を記述
					mExtraOpen = true;				// 超会議課金用 [ステージ解放用]
					// The open state is kept in this field, which the Extra button checks, and in
					// saved data, which Start reads on the next visit.
					GlobalDataManage.OpenExtraStage();// 超会議課金用 [ステージ解放用]
					GlobalDataManage.SaveAll();

					mMain.UpdateExtraButton();
				}
				mMode = eMode.Main;
			}
			break;
		
		
		case eMode.Main_ShopFullGame:
			// Polls the same way as the extra stage purchase. On success the full game is saved as
			// open, the mode buttons are refreshed and ads are removed.
			if( ShopManage.ExecBuy() )
			{
				// 課金処理が終了した
				if( ShopManage.GetBuyResult() )
				{
					// 課金に成功したので、フルゲームが使えるようにRMSに書き込む
					GlobalDataManage.OpenFullGame();
					GlobalDataManage.SaveAll();
					
					// 超会議課金用 [フルゲーム版用]
					mMain.UpdateGameModeButton();
					
					// 広告も削除する
					MyAdAdapter.SetDestroy();
				}
				mMode = eMode.Main;
			}
			break;
			
			
		case eMode.Costume:
			// Leaving the costume panel saves the costume choice, which MainMenuCostume sets only
			// in memory.
			if( mBackBtn.mBtnFlag )
			{
				// 戻るボタンが押されたら
				mMain.MoveIn( false );
				mCostume.MoveOut();
				mMode = eMode.Main;
				GlobalDataManage.SaveCostume();
				CSoundManage.Play( (int)CSoundManage.PlayId.S24_Back );
			}
			break;
			
			
		case eMode.Setting:
			if( mBackBtn.mBtnFlag )
			{
				// 戻るボタンが押されたら
				mMain.MoveIn( false );
				mSetting.MoveOut();
				mMode = eMode.Main;
				// Settings are saved only when the panel is left.
				GlobalDataManage.SaveSetting();
				CSoundManage.Play( (int)CSoundManage.PlayId.S24_Back );
			}
			break;
		
		
		case eMode.FadeOut:
			// Waits for the fade-out begun in Main to finish. For Normal and Extra, StageSelect2
			// is told which start to use and then the same stage select scene is loaded.
			if( Fader.IsEnd() )
			{
				if( mNext == eNext.Normal )
				{
					StageSelect2.SetStartNormal();
					Application.LoadLevel("KiwiStageSelect2");
				}
				else if( mNext == eNext.Extra )
				{
					StageSelect2.SetStartExtra();
					Application.LoadLevel("KiwiStageSelect2");
				}
				else if( mNext == eNext.Title )
				{
					Application.LoadLevel("KiwiTitle");
				}
				else if( mNext == eNext.Book )
				{
					TitleBgm.Delete();				// ここであんまり実装したくなかったが良い方法が見つからない
					// The book scene receives the current scene name.
					BookScene.ChangeBookScene( Application.loadedLevelName );
				}
			}
			break;
		}
	}
	
	// コールバック
	public void OnClick_Back( GameObject p_obj )
	{
		// Each callback only forwards to its helper, which records the click for its own Exec or
		// for this Update to act on.
		if( mBackBtn != null ) mBackBtn.OnClick();
	}

	// コールバック
	public void OnClick_Main( GameObject p_obj )
	{
		if( mMain != null ) mMain.OnClick( p_obj );
	}
	
	// コールバック
	public void OnClick_Costume( GameObject p_obj )
	{
		if( mCostume != null ) mCostume.OnClick( p_obj );
	}
	
	// コールバック
	public void OnClick_Setting( GameObject p_obj )
	{
		if( mSetting != null ) mSetting.OnClick( p_obj );
	}

	// コールバック
	public void OnClick_More( GameObject p_obj )
	{
		if( mMoreBtn != null )
		{
			// Opens one of two pages, chosen by whether the language setting is Japanese.
			if( GlobalDataManage.IsLanguageJP() )
			{
				Application.OpenURL( "http://www.gamestudio.example/index_j.html#lineup" );
			}
			else
			{
				Application.OpenURL( "http://www.gamestudio.example/index.html#lineup" );
			}
		}
	}
	
	// GUI
	void OnGUI()
	{
		// During the layout event only the GUI depth is set before returning, so the settings
		// panel draws on the other GUI events.
		if( Event.current.type == EventType.Layout )
		{
			// フェードのデプスを設定
			GUI.depth = 1;
			return;
		}
		mSetting.OnGUI();
	}
}
