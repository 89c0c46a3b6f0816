/*
 * Runs a stage-select screen that pages horizontally through chapters of five stage buttons each,
 * with a normal set and an extra set whose stage numbers start at 50. Start picks the first
 * chapter from static values kept across scene loads, builds a pool of six reusable stage buttons
 * and scales the panels to the screen. Each Update runs a mode machine: it fades in, then handles
 * taps, arrows and swipes while the page eases toward a target X, then fades out to a stage or to
 * the menu. mPosX, where chapter n sits at n times the screen width, is the scroll position that
 * the background, stage-name and button layout all read.
 */
using UnityEngine;

public class StageSelect2 : MonoBehaviour {
	
	//ステージタイプ
	private const int STAGE_TYPE_NORMAL	= 0;		//通常
	private const int STAGE_TYPE_EXTRA	= 1;		//エキストラ
	private const int STAGE_TYPE_MAX	= 2;		//タイプ数

	/// <summary>
	/// Size of the reusable button pool; during a scroll Exec_StageButton fills at most this many
	/// slots from the two visible chapters and parks the rest off screen.
	/// </summary>
	private const int STAGE_BUTTON_MAX	= 6;		//ボタン数

	/// <summary>
	/// Reference resolution; CalcScale divides the real screen size by these, so a 2048x1536 screen
	/// gives ss_w = ss_h = 2.
	/// </summary>
	public const float BASE_SCREEN_WIDTH	= 1024.0f;
	public const float BASE_SCREEN_HEIGHT	= 768.0f;
	private const float BASE_BUTTON_SIZE	= 185.0f;
	private const float BASE_BUTTON_IMG_SIZE	= 200.0f;
	private const float BASE_FOTTER_HEIGHT	= 281.0f;

	//チャプターボタンID
	private const int CHAPTER_BUTTON_ID_Left	= 0;
	private const int CHAPTER_BUTTON_ID_Right	= 1;

	//ステージ名
	private static string[] SPRITE_NAME_Stage	= {	"kiwi_stageName01",
													"kiwi_stageName02",
													"kiwi_stageName03",
													"kiwi_stageName04",
													"kiwi_stageName05",
													"kiwi_stageName06",
													"kiwi_stageName07",
													"kiwi_stageName08",
													"kiwi_stageName09",
													"kiwi_stageName10" };

	//-------
	// 記録用
	private static int g_ReturnStageIdx = -1;
	/// <summary>
	/// Chapter shown at the last fade-out, kept across scene loads; 10 and up means extra chapter
	/// value - 10, and -1 means nothing is recorded.
	/// </summary>
	private static int g_LastChapterIdx = -1;

	//-------
	// 外部設定用
	public static void SetReturnStageIdx(int stg_idx) {							//ステージ選択に戻ってきた場合
		// A stage number of 0 or more set here overrides g_LastChapterIdx on the next Start, which
		// reads it once and resets it to -1.
		g_ReturnStageIdx = stg_idx;
	}

	/// <summary>
	/// Only moves a remembered extra chapter back to normal chapter 0; a remembered normal chapter,
	/// or -1, is left unchanged.
	/// </summary>
	public static void SetStartNormal() {										//ノーマル編で起動する場合
		//エキストラからノーマルへ移行した場合
		if (g_LastChapterIdx >= 10) {
			g_LastChapterIdx = 0;
		}
	}

	public static void SetStartExtra() {										//エキストラ編で起動する場合
		// Any value below 10, including -1, becomes extra chapter 0; a remembered extra chapter is
		// kept.
		if (g_LastChapterIdx < 10) {
			g_LastChapterIdx = 10;
		}
	}

	//-------
	// 外部ユーティリティ
	public static void CalcScale(out float ss, out float ss_w, out float ss_h) {
		ss_w = (float)UnityEngine.Screen.width / BASE_SCREEN_WIDTH;
		ss_h = (float)UnityEngine.Screen.height / BASE_SCREEN_HEIGHT;
		// The smaller ratio makes uniformly scaled content fit both axes; e.g. 1280x768 gives ss_w
		// 1.25, ss_h 1 and ss 1.
		ss = (ss_w < ss_h) ? ss_w : ss_h;
	}

	//-------
	// 関数用構造体
	private enum eMode {
		FadeIn,
		Exec,
		ChangeType,
		FadeOut_Game,
		FadeOut_Back,
	};

	//-------
	// 関数用変数
	private bool mExtraOpen = false;
	private bool mTrialMode = false;
	private int mStageType = 0;									//現在のステージタイプ
	private int mChapterIdx = 0;								//現在のチャプター番号（チャプター内アイコンを操作して変えられるインデックス
	/// <summary>
	/// Highest chapter index the page can reach; arrows and swipes keep mChapterIdx within 0 to
	/// this value.
	/// </summary>
	private int mChapterOpenMax = 0;
	/// <summary>
	/// Current horizontal scroll in pixels; it is aligned on a chapter when it equals chapter times
	/// Screen.width.
	/// </summary>
	private float mPosX = 0;
	/// <summary>
	/// Progress from 0 to 1 of the type-change animation in Exec_ChangeType.
	/// </summary>
	private float mPosYOfs = 0.0f;

	/// <summary>
	/// Mouse position at press time; swipe distance is measured from here.
	/// </summary>
	private Vector2 mFirstMousePos;
	/// <summary>
	/// Position that mPosX eases toward each frame; it lies on a chapter boundary except while a
	/// drag is in progress.
	/// </summary>
	private float mMoveTgtPosX = 0.0f;
	/// <summary>
	/// Seconds the mouse has been held, used to turn the swipe distance into a speed on release.
	/// </summary>
	private float mMouseHoldSec = 0.0f;

	/// <summary>
	/// Click flags are set by the UI callbacks between frames and are read and then cleared only by
	/// the Exec case of Update, so clicks made during the fade-in wait until Exec.
	/// </summary>
	private bool mStageBtnFlag = false;
	private int mStageBtnIdx = 0;
	private bool mChapterBtnLeftFlag = false;
	private bool mChapterBtnRightFlag = false;
	private bool mBackBtnFlag = false;
	private bool mLockBtnFlag = false;

	private eMode mMode = eMode.FadeIn;
	/// <summary>
	/// Phase of Exec_ChangeType: 0 while mPosYOfs rises, 1 while it falls.
	/// </summary>
	private int mWorkCnt00 = 0;

	/// <summary>
	/// Button pool; Exec_StageButton reorders its entries so that slots fill left to right in
	/// display order.
	/// </summary>
	private StageButton[] mButtonBuf;

	//画面用オブジェクト
	public GameObject m_Pref_StageButton;
	public GameObject m_Pref_TotalScore;
	public GameObject m_BackPanel;
	public GameObject m_BottomPanel;
	public GameObject m_CenterPanel;
	public GameObject[] m_FotterBuf;

	public GameObject m_Button_Back;
	public GameObject m_Button_Left;
	public GameObject m_Button_Right;

	/// <summary>
	/// Two name and background pairs: entries 0-1 belong to the left visible chapter and 2-3 to the
	/// right one.
	/// </summary>
	private GameObject[] mStageNameBuf;
	private UISprite[] mStageNameSpriteBuf;
	private ChapterButton[] mChapterBtnBuf;
	/// <summary>
	/// Resting Y of the names; a pair whose chapter is outside 0 to mChapterOpenMax is moved below
	/// the screen instead.
	/// </summary>
	private float mStageNamePosY = 0.0f;
	/// <summary>
	/// Backgrounds for the left and right visible chapters; Exec_BG swaps them when a scroll
	/// carries a chapter from one side to the other.
	/// </summary>
	private StageSelectBG[] mBGBuf;

	///////////////////////////////////////////////////////////////////////////////////
	// 基本

	//-------------------------------------------------------
	// Awake
	private void Awake() {
		// Exec_Page and Exec_MovePosX measure speeds against a 60 fps frame of 0.016666668 s.
		Application.targetFrameRate = 60;
	}

	//-------------------------------------------------------
	// Start
	private void Start() {
		//フルゲーム判定
		mExtraOpen = GlobalDataManage.CheckExtraStageOpen();
		mTrialMode = TrialManage.IsTrialGame();

		//ステージインデックスをチャプターに置き換える
		mStageType = STAGE_TYPE_NORMAL;
		mChapterIdx = 0;

		//スタートするステージを判定
		if (g_ReturnStageIdx >= 0) {						//前回訪れていたステージへ遷移した
			int idx = g_ReturnStageIdx;
			// Return stages of 50 and up belong to the extra set, and the chapter is the stage
			// within its set divided by five; e.g. stage 57 gives extra chapter 1.
			if (idx >= 50) {
				mStageType = STAGE_TYPE_EXTRA;
				idx -= 50;
			} else {
				mStageType = STAGE_TYPE_NORMAL;
			}

			mChapterIdx = idx / 5;
			// Read once, so the next visit falls back to g_LastChapterIdx.
			g_ReturnStageIdx = -1;
		} else if (g_LastChapterIdx >= 0) {					//上下ステージ番号の確保があれば
			if (g_LastChapterIdx >= 10) {
				mStageType = STAGE_TYPE_EXTRA;
				mChapterIdx = g_LastChapterIdx - 10;
			} else {
				mStageType = STAGE_TYPE_NORMAL;
				mChapterIdx = g_LastChapterIdx;
			}
		}

		// An extra chapter remembered while the extra set is locked falls back to normal chapter
		// 0.
		if (!mExtraOpen && (mStageType == STAGE_TYPE_EXTRA)) {
			mStageType = STAGE_TYPE_NORMAL;
			mChapterIdx = 0;
		}

		mChapterOpenMax = 9;

		// Trial mode pins the page to chapter 0, and an open max of 0 keeps both arrows off.
		if (mTrialMode) {
			mChapterIdx = 0;
			mChapterOpenMax = 0;
		}

		//位置情報を更新
		mPosX = (float)UnityEngine.Screen.width * mChapterIdx;
		mPosYOfs = 0.0f;

		mFirstMousePos = Vector2.zero;
		mMoveTgtPosX = mPosX;
		mMouseHoldSec = 0.0f;

		//選択
		mStageBtnFlag = false;
		mStageBtnIdx = 0;
		mBackBtnFlag = false;
		mChapterBtnRightFlag = false;
		mChapterBtnLeftFlag = false;
		mLockBtnFlag = false;

		//モード
		mMode = eMode.FadeIn;
		mWorkCnt00 = 0;

		//フェードイン
		Fader.ReqFadeIn(0.5f);

		//クリック情報などをセットする
		//------------
		// ボタン
		AddOnClick(m_Button_Back, "OnClick_Back");
		// Both arrows share one handler, which tells them apart by comparing the sender with
		// m_Button_Left.
		AddOnClick(m_Button_Right, "OnClick_Arrow");
		AddOnClick(m_Button_Left, "OnClick_Arrow");

		mButtonBuf = new StageButton[STAGE_BUTTON_MAX];
		for (int i=0; i<mButtonBuf.Length; i++) {
			mButtonBuf[i] = new StageButton(m_Pref_StageButton, m_BottomPanel.transform);
			// Every pooled button gets the same handler; OnClick_StageButton finds the pressed one
			// by matching the sender.
			AddOnClick(mButtonBuf[i].mButtonButton, "OnClick_StageButton");
		}
		if (!mTrialMode) {
			//ステージ番号をバッファへ入れる
			int stg_no = mChapterIdx * 5;
			// Fills the first five slots with the start chapter's stages, e.g. 10 to 14 for
			// chapter 2; Exec_StageButton checks every slot again each frame.
			for (int i=0; i<5; i++) {
				mButtonBuf[i].Update(stg_no);
				stg_no++;
			}
		} else {
			// Trial mode fills the slots from the fixed trial stage list instead.
			for (int i=0; i<(TrialManage.GetTrialStageMax()); i++) {
				mButtonBuf[i].Update(TrialManage.GetTrialStageNo(i));
			}
		}

		//------------
		// ステージ名
		mStageNameBuf = new GameObject[4];
		// These child names must exist under m_CenterPanel; a missing one makes Find return null
		// and the .gameObject access throw.
		mStageNameBuf[0] = m_CenterPanel.transform.Find("StageName_A").gameObject;
		mStageNameBuf[1] = m_CenterPanel.transform.Find("StageBG_A").gameObject;
		mStageNameBuf[2] = m_CenterPanel.transform.Find("StageName_B").gameObject;
		mStageNameBuf[3] = m_CenterPanel.transform.Find("StageBG_B").gameObject;

		mStageNameSpriteBuf = new UISprite[4];
		for (int i=0; i<4; i++) {
			mStageNameSpriteBuf[i] = mStageNameBuf[i].GetComponent<UISprite>();
			// In trial mode the names and their backgrounds stay hidden for the whole visit.
			if (mTrialMode) {
				mStageNameSpriteBuf[i].gameObject.SetActive(false);
			}
		}
		mStageNamePosY = mStageNameBuf[0].transform.localPosition.y;

		//------------
		// チャプター
		mChapterBtnBuf = new ChapterButton[2];
		// Each arrow starts enabled only when a neighbouring chapter exists within 0 to
		// mChapterOpenMax.
		mChapterBtnBuf[CHAPTER_BUTTON_ID_Left] = new ChapterButton(m_Button_Left, (mChapterIdx > 0));
		mChapterBtnBuf[CHAPTER_BUTTON_ID_Right] = new ChapterButton(m_Button_Right, (mChapterIdx < mChapterOpenMax));


		//------------
		// 画面設定
		Start_Screen();

		// Background 0 draws the left visible chapter and background 1 the right one; Exec_BG
		// reassigns their chapters each frame.
		mBGBuf = new StageSelectBG[2];
		for (int i=0; i<2; i++) {
			mBGBuf[i] = new StageSelectBG();
			mBGBuf[i].Init(Camera.main, i);
		}
		Camera.main.clearFlags = CameraClearFlags.Nothing;


		// The total-score display is told once, at startup, whether the extra set and trial mode
		// are active.
		StageTotalScore.Create(m_Pref_TotalScore, m_BottomPanel, (mStageType == STAGE_TYPE_EXTRA), mTrialMode);
	}

	//-------------------------------------------------------
	// Start_Screen
	private void Start_Screen() {
		//表示倍率の設定
		float ss, ss_w, ss_h;
		CalcScale(out ss, out ss_w, out ss_h);

		//背景画像
		Vector3 pos;
		// Panels scale uniformly by the smaller ratio so their art keeps its aspect, while their
		// positions stretch per axis.
		Vector3 new_scale = new Vector3(ss, ss, 1);

		pos = m_BackPanel.transform.localPosition;
		pos.x *= ss_w;
		pos.y *= ss_h;
		m_BackPanel.transform.localPosition = pos;
		m_BackPanel.transform.localScale = new_scale;

		//ステージ名のスケール
		pos = m_CenterPanel.transform.localPosition;
		pos.x *= ss_w;
		pos.y *= ss_h;
		m_CenterPanel.transform.localPosition = pos;
		m_CenterPanel.transform.localScale = new_scale;

		//フッター画像
		for (int i=0; i<m_FotterBuf.Length; i++) {
			Vector3 tmp_scale = m_FotterBuf[i].transform.localScale;
			// Footers stretch to the full screen width in X and keep their height in proportion in
			// Y.
			tmp_scale.x = Screen.width;
			tmp_scale.y *= ss;
			m_FotterBuf[i].transform.localScale = tmp_scale;
		}

		//ステージボタンのスケール
		for (int i=0; i<STAGE_BUTTON_MAX; i++) {
			// Depends on mButtonBuf already being filled, so Start must build the pool before
			// calling Start_Screen.
			mButtonBuf[i].mButtonTop.transform.localScale = new_scale;
		}
	}
	
	//-------------------------------------------------------
	// AddOnClick
	private void AddOnClick(GameObject btn_obj, string func_name) {
		// Unassigned buttons are skipped rather than failing.
		if (btn_obj != null) {
			UIButtonMessage btn_msg = btn_obj.AddComponent<UIButtonMessage>();
			btn_msg.trigger = UIButtonMessage.Trigger.OnClick;
			btn_msg.target = gameObject;
			// On click the component sends functionName to this object with the clicked object as
			// argument, which is how the handlers receive p_obj.
			btn_msg.functionName = func_name;
		}
	}

	//-------------------------------------------------------
	// OnClick_Back
	public void OnClick_Back(GameObject p_obj) {
		mBackBtnFlag = true;
	}

	//-------------------------------------------------------
	// OnClick_Arrow
	public void OnClick_Arrow(GameObject p_obj) {
		// Any sender other than the left arrow counts as the right arrow.
		if (p_obj == m_Button_Left) {
			mChapterBtnLeftFlag = true;
		} else {
			mChapterBtnRightFlag = true;
		}
	}

	//-------------------------------------------------------
	// OnClick_StageButton
	public void OnClick_StageButton(GameObject p_obj) {
		float tmp = mMoveTgtPosX - mPosX;
		float abs_tmp = Mathf.Abs(tmp);
		// Taps are ignored while the page is more than 2 pixels from its target, the same distance
		// at which Exec_MovePosX snaps into place.
		if (abs_tmp > 2.0f) {
			//ページを移動中はボタンを押せない
			return;
		}

		for (int i=0; i<STAGE_BUTTON_MAX; i++) {
			if (mButtonBuf[i].mButtonButton == p_obj) {
				// A locked stage only raises mLockBtnFlag, and Update then plays the refusal
				// sound.
				if (mButtonBuf[i].mOpen) {
					mStageBtnFlag = true;
					// Stores the stage number the button shows, with the extra offset included,
					// not the slot index.
					mStageBtnIdx = mButtonBuf[i].mStageIdx;
				} else {
					mLockBtnFlag = true;
				}
				break;
			}
		}
	}

	//-------------------------------------------------------
	// Update
	private void Update() {
		// Backgrounds follow mPosX in every mode, including the fades.
		Exec_BG();

		switch (mMode) {
		case eMode.FadeIn:
			if (Fader.IsEnd()) {
				mMode = eMode.Exec;
			}
			// Buttons are laid out during the fade-in too, while taps wait until Exec.
			Exec_Button();
			break;
		case eMode.Exec:
			if (mLockBtnFlag) {
				// SE
				CSoundManage.Play(CSND.SE_Cant);
			}
			// A stage tap takes priority over back, and paging runs only when neither was pressed.
			if (mStageBtnFlag) {
				//選択
				MainGameInfo.mSelectStageFlag = true;
				MainGameInfo.mSelectChallenge = false;

				// SE
				CSoundManage.Play(CSND.SE_Touch);

				if (mStageType == STAGE_TYPE_NORMAL) {
					MainGameInfo.mSelectStageNo = mStageBtnIdx;
				} else {
					MainGameInfo.mSelectStageNo = mStageBtnIdx;
				}
				Fader.ReqFadeOut(0.5f);
				mMode = eMode.FadeOut_Game;
			} else if (mBackBtnFlag) {
				Fader.ReqFadeOut(0.5f);
				mMode = eMode.FadeOut_Back;

				// SE
				CSoundManage.Play(CSND.SE_TouchCancel);
			} else {
				Exec_Page();
				Exec_Button();
			}
			//------------
			mBackBtnFlag = false;
			mStageBtnFlag = false;
			mChapterBtnLeftFlag = false;
			mChapterBtnRightFlag = false;
			mLockBtnFlag = false;
			break;
		case eMode.ChangeType:
			Exec_ChangeType();
			break;
		case eMode.FadeOut_Game:
		case eMode.FadeOut_Back:
			if (Fader.IsEnd()) {
				//次の遷移に保持させるステージ情報を作る
				if (mStageType == STAGE_TYPE_NORMAL) {
					// Remembers the chapter for the next visit, with extra chapters stored as
					// index + 10, the form Start and SetStartNormal/SetStartExtra expect.
					g_LastChapterIdx = mChapterIdx;
				} else {
					g_LastChapterIdx = mChapterIdx + 10;
				}
				if (mMode == eMode.FadeOut_Game) {
					// PageScene.ChangePageScene gets the selected stage first; the main game scene
					// loads only when it returns false.
					if (!PageScene.ChangePageScene(MainGameInfo.mSelectStageNo)) {
						Application.LoadLevel("KiwiMainGame");		//ゲーム本編へ
					}
					// The title music is removed only when going to a stage; going back to the
					// menu keeps it playing.
					TitleBgm.Delete();
				} else {
					//メニューへ戻る
					Application.LoadLevel("KiwiMainMenu");
				}
			}
			break;
		}
	}

	//-------------------------------------------------------
	// Exec_BG
	private void Exec_BG() {
		//画面の幅を取る
		float sw = Screen.width;

		//基準位置から描画箇所を取る(離れていて見えていない箇所は-1へ)
		float tmp = Mathf.Floor(mPosX / sw);
		// Splits mPosX into a whole chapter and a pixel offset; e.g. on an 800-pixel screen mPosX
		// 1000 gives tmp 1 and draw_ofs 200, so chapter 1 is shifted 200 left and chapter 2 shows
		// on the right.
		float draw_ofs = mPosX - tmp * sw;

		//画像のインデックスを取る
		if (tmp < 0) {						//テキスト外
			// Before the first chapter the page stays aligned on chapter 0.
			tmp = 0;
			draw_ofs = 0.0f;
		} else if (tmp >= mChapterOpenMax) {	//テキスト外
			// At or past the last chapter the left background sits one screen to the left and the
			// right one, chapter mChapterOpenMax, fills the view; e.g. with max 9 the pair is 8
			// and 9.
			if (mChapterOpenMax > 0) {
				tmp = mChapterOpenMax - 1;
				draw_ofs = sw;
			} else {
				tmp = 0;
				draw_ofs = 0.0f;
			}
		}

		//背景インデックスをセット
		int idx_l = (int)tmp;
		int idx_r = idx_l + 1;
		// -1 hides the right background when it would pass the last chapter or the page is within
		// a pixel of alignment.
		if ((idx_r > mChapterOpenMax) || (Mathf.Abs(draw_ofs) < 1.0f)) {
			idx_r = -1;
		}

		// Backgrounds are rebuilt only when either side's chapter changed.
		if ((mBGBuf[0].mChapIdx != idx_l) || (mBGBuf[1].mChapIdx != idx_r)) {
			//===================
			// 再作成
			// ≫重なっていたら、それを利用する

			//クロスをチェック
			if (mBGBuf[0].mChapIdx == idx_r) {			//右に左のインスタンスがいた
				StageSelectBG temp = mBGBuf[0];
				mBGBuf[0] = mBGBuf[1];
				mBGBuf[1] = temp;
			} else if (mBGBuf[1].mChapIdx == idx_l) {	//左に右のインスタンスがいた
				StageSelectBG temp = mBGBuf[0];
				mBGBuf[0] = mBGBuf[1];
				mBGBuf[1] = temp;
			}

			mBGBuf[0].CreateMdl(idx_l);
			if (idx_r >= 0) {
				mBGBuf[1].CreateMdl(idx_r);
			} else {
				mBGBuf[1].SetDrawSwitch(false);
			}
		}

		//描画基準位置を更新
		float ofs = -draw_ofs;
		for (int i=0; i<2; i++) {
			mBGBuf[i].Move(ofs);
			ofs += sw;
		}
	}

	//-------------------------------------------------------
	// Exec_Page
	private void Exec_Page() {
		// Trial mode has a single page, so arrows, swipes and easing all stay off.
		if (mTrialMode) {
			return;
		}

		//画面の幅を取る
		float sw = Screen.width;

		
		//入力情報更新
		bool mouse_down = Input.GetMouseButtonDown(0);
		bool mouse_on = Input.GetMouseButton(0);
		bool mouse_up = Input.GetMouseButtonUp(0);
		Vector2 mouse_pos = Vector2.zero;
		mouse_pos.x = Input.mousePosition.x;
		mouse_pos.y = Input.mousePosition.y;

		//--------------
		bool push_arrow = false;
		// The left arrow wins if both flags were set in the same frame; a press at either end does
		// nothing and makes no sound.
		if (mChapterBtnLeftFlag) {
			if (mChapterIdx > 0) {
				mChapterIdx--;
				push_arrow = true;
			}
		} else if (mChapterBtnRightFlag) {
			if (mChapterIdx < mChapterOpenMax) {
				mChapterIdx++;
				push_arrow = true;
			}
		}
		// An arrow press sets a new target directly and skips swipe handling for this frame.
		if (push_arrow) {
			//SE
			CSoundManage.Play(CSND.SE_ChapterSelect);

			//移動
			mMoveTgtPosX = sw * mChapterIdx;
		}
		
		//======================
		if (mouse_down) {
			//押下情報のセットのみ
			mFirstMousePos = mouse_pos;
			// A new press only records its start; the page begins to move on the next frame.
			mMouseHoldSec = 0.0f;
			
		} else if (!push_arrow) {
			//スワイプ処理
			float tgt_x = mMoveTgtPosX;
			
			if (mouse_on) {
				//一定位置をなぞるように位置を決める
				float tmp = (mouse_pos.x - mFirstMousePos.x);
				// While held, the page follows the finger from the current chapter: a drag of 100
				// pixels to the right puts the target 100 pixels left of it, revealing the
				// previous chapter.
				tgt_x = sw * mChapterIdx - tmp;

				//スワイプ時間更新
				mMouseHoldSec += Time.deltaTime;

			} else if (mouse_up) {
				//弾いた感じを実現する（リリース時点での加速度でページ変更判定）
				float tmp = (mouse_pos.x - mFirstMousePos.x);
				// Average pixels per 60 fps frame over the hold, counting the release frame. A
				// 480 px drag held 0.5 s gives 16, right at the limit.
				mMouseHoldSec += Time.deltaTime;
				float speed = tmp / mMouseHoldSec * 0.016666668f;
				float speed_lim = 16;
				// A page turns when the release is fast enough or the drag covered 30% of the
				// screen width; e.g. on an 800-pixel screen a slow 250-pixel drag to the left
				// moves to the next chapter.
				float dist_lim = sw * 0.3f;

				//ページ移動
				if (speed < -speed_lim ||
					tmp < -dist_lim) {	//右方向へ
					// At the last chapter the swipe is refused with a sound and the page springs
					// back.
					if (mChapterIdx < mChapterOpenMax) {
						mChapterIdx++;
						//SE
						CSoundManage.Play(CSND.SE_ChapterSelect);
					} else {
						//SE
						CSoundManage.Play(CSND.SE_Cant);
					}
				} else if (speed > speed_lim ||
					tmp > dist_lim) {	//左方向へ
					if (mChapterIdx > 0) {
						mChapterIdx--;
						//SE
						CSoundManage.Play(CSND.SE_ChapterSelect);
					} else {
						//SE
						CSoundManage.Play(CSND.SE_Cant);
					}
				}
				Debug.Log(">>> Move Speed: " + speed + ", Move Dist: " + tmp);
				
				// On release the target always snaps to a chapter boundary, whether or not the
				// chapter changed.
				tgt_x = sw * mChapterIdx;
			}
			
			//移動情報セット
			mMoveTgtPosX = tgt_x;
		}
		
		//位置移動更新
		Exec_MovePosX();
	}

	//-------------------------------------------------------
	// Exec_MovePosX
	private void Exec_MovePosX() {
		//画面の幅を取る
		float sw = Screen.width;

		//-----------------
		float dist = mMoveTgtPosX - mPosX;
		float abs_tmp = Mathf.Abs(dist);
		// Ratio of this frame's smoothed duration to a 60 fps frame, which keeps the speed per
		// second roughly constant; at 30 fps it is about 2.
		float fps_mul = Time.smoothDeltaTime / 0.016666668f;
		// Within 2 pixels the page snaps onto the target, which also lets stage taps through
		// again.
		if (abs_tmp < 2.0f) {				//１度だけの処理場合
			mPosX = mMoveTgtPosX;
		} else {							//動画然としたイージングを２種作る
			float ff = 0.0f;
			float lm = 0.0f;

			//位置に応じて停止のイージングを使い分ける
			if (abs_tmp <= sw * 1.20f) {
				lm = sw * 0.04f * fps_mul;
				if (lm > abs_tmp) {
					lm = abs_tmp;
				}
				ff = dist * 0.2f * fps_mul;
			} else {
				// Farther away it moves half a screen width per 60 fps frame toward the target,
				// limited only by the remaining distance.
				lm = abs_tmp;
				ff = sw * 0.5f * fps_mul;
				if (dist < 0.0f) {
					ff *= -1.0f;
				}
			}

			//制限値を与える
			if (ff >= lm) {
				ff = lm;
			} else if (ff < -lm) {
				ff = -lm;
			}

			//情報更新
			mPosX += ff;
		}
	}

	//-------------------------------------------------------
	// Exec_ChangeType
	private void Exec_ChangeType() {
		//フェードイン／アウト
		if (mWorkCnt00 == 0) {
			// Rises by 0.08 per frame, so it reaches 1 in 13 frames, where the stage type flips
			// once; it then falls back to 0 and returns to Exec.
			mPosYOfs +=  0.08f;
			if (mPosYOfs >= 1.0f) {
				mPosYOfs=  1.0f;
				mWorkCnt00 = 1;

				//ステージテキストを変える
				if (mStageType == STAGE_TYPE_NORMAL) {
					mStageType = STAGE_TYPE_EXTRA;
				} else {
					mStageType = STAGE_TYPE_NORMAL;
				}
			}
		} else {
			mPosYOfs -=  0.08f;
			if (mPosYOfs <= 0.0f) {
				mPosYOfs =  0.0f;

				//終了
				mMode = eMode.Exec;
			}
		}

		//位置移動更新
		Exec_MovePosX();
	}

	//-------------------------------------------------------
	// Exec_Button
	private void Exec_Button() {
		Exec_StageButton();
		Exec_ChapterButton();
	}

	//-------------------------------------------------------
	// CalcStageNameAlpha
	private Color CalcStageNameAlpha(float xx) {
		Color tmp = Color.white;
		float half_width = Screen.width * 0.5f;
		float border_in = half_width * 0.2f;
		float border_out = half_width * 0.8f;

		float abs_tmp = Mathf.Abs(xx);
		if (abs_tmp < border_in) {
			//alpha == 1
		} else if (abs_tmp < border_out) {
			float alpha = 1.0f - (abs_tmp - border_in) / (border_out - border_in);
			if (alpha < 0.0f) {
				alpha = 0.0f;
			}
			tmp.a = alpha;
		} else {
			tmp.a = 0.0f;
		}

		return tmp;
	}

	//-------------------------------------------------------
	// Exec_StageButton
	private void Exec_StageButton() {
		//画面の幅を取る
		float sw = Screen.width;
		float sh = Screen.height;

		//一度に配置するボタン数（チャプター内のステージ数）
		int button_num = 5;
		
		//基準位置から描画箇所を取る(離れていて見えていない箇所は-1へ)
		float tmp = Mathf.Floor(mPosX / sw);
		// Same chapter and offset split as Exec_BG; idx is the left visible chapter, and the loop
		// below covers it and the one to its right.
		float draw_ofs = mPosX - tmp * sw;

		float ss, ss_w, ss_h;
		CalcScale(out ss, out ss_w, out ss_h);
		// Button spacing scales with the width ratio only, so the buttons spread with the screen
		// width.
		float new_button_size = BASE_BUTTON_SIZE * ss_w;
		float new_ofs_y = -370.0f * ss_w;
		float new_y_btm = 106.78f * ss;

		//インデックスを取る
		int idx = (int)tmp;

		//描画するボタンの「ステージ数」を取る
		int disp_stage_idx = idx * button_num;

		int button_idx = 0;

		float edge_x_l;
		float edge_x_r;
		float s_scale = 1.0f / ss;
		// A button gets a slot while its X is within half a screen plus half a button of the
		// center, so partly visible buttons at the edges still show.
		edge_x_l = (sw + new_button_size) * -0.5f;
		edge_x_r = -edge_x_l;

		//インデックスに「ノーマル・エキストラ」でオフセットを噛ませる
		if (mStageType == STAGE_TYPE_NORMAL) {
		} else {
			// Extra stages are numbered from 50, matching the offset Start reads.
			disp_stage_idx += 50;
		}

		// i = 0 handles the left visible chapter and i = 1 the right one, a screen width further
		// along.
		for (int i=0; i<2; i++) {
			//センター基準のオフセット
			float ofs2 = -draw_ofs + sw * i;
			
			//ステージ名とテキスト背景
			Vector3 tmp_pos;
			int name_idx = i * 2;
			for (int n=0; n<2; n++) {
				tmp_pos = mStageNameBuf[name_idx].transform.localPosition;
				// Names sit under m_CenterPanel, which Start_Screen scaled by ss, so X is divided
				// by ss to move them in screen pixels.
				tmp_pos.x = ofs2 * s_scale;
				bool stage_exist = false;
				if (idx >= 0 && idx <= mChapterOpenMax) {
					if (n == 0) {
						// Only the name sprite at n == 0 changes its sprite; its background at n
						// == 1 just moves with it.
						mStageNameSpriteBuf[name_idx].spriteName = SPRITE_NAME_Stage[idx];
					}
					stage_exist = true;
				}
				if (stage_exist) {
					tmp_pos.y = mStageNamePosY;
				} else {
					// Chapters outside the open range are moved a full screen height down, out of
					// view.
					tmp_pos.y = -sh * s_scale;
				}
				mStageNameBuf[name_idx].transform.localPosition = tmp_pos;
				name_idx++;
			}

			//フッター
			tmp_pos = m_FotterBuf[i].transform.localPosition;
			tmp_pos.x = ofs2;
			m_FotterBuf[i].transform.localPosition = tmp_pos;
			
			// X of the first button: the chapter's center offset plus a start offset scaled like
			// the spacing.
			ofs2 = new_ofs_y + ofs2;
			if (idx >= 0 && idx <= mChapterOpenMax) {
				if (mTrialMode) {
					// In trial mode every visible page lists the trial stages, starting from the
					// first entry.
					disp_stage_idx = TrialManage.GetTrialStageNo(0);
				}
				for (int j=0; j<button_num; j++) {
					if ((ofs2 >= edge_x_l) && (ofs2 <= edge_x_r) && (button_idx < STAGE_BUTTON_MAX)) {
						//見ている位置からオブジェクト表示をオフ→オンにする
						bool need_update = true;
						// A later slot that already shows this stage is swapped into the current
						// slot, so visible buttons keep their state instead of being updated
						// again.
						for (int k=button_idx; k<STAGE_BUTTON_MAX; k++) {
							if (mButtonBuf[k].mStageIdx == disp_stage_idx) {
								need_update = false;
								if (k != button_idx) {
									//状態入れ替え
									StageButton tmp_button = mButtonBuf[k];
									mButtonBuf[k] = mButtonBuf[button_idx];
									mButtonBuf[button_idx] = tmp_button;
									break;
								}
							}
						}
						if (need_update) {
							// Otherwise the current slot is pointed at this stage.
							mButtonBuf[button_idx].Update(disp_stage_idx);
						}
						mButtonBuf[button_idx].SetPosition(ofs2, new_y_btm);

						button_idx++;
					}

					ofs2 += new_button_size;

					if (mTrialMode) {
						disp_stage_idx = TrialManage.GetTrialStageNo(j+1);
					} else {
						disp_stage_idx++;
					}
				}
			} else {
				// A chapter outside the range still advances the stage number by a full chapter,
				// so the right chapter's numbers stay aligned.
				disp_stage_idx += button_num;
			}

			//チャプター番号を更新
			idx++;
		}

		//チャプターを移動した時に、画面外に出したボタンをリセット
		for (int i=button_idx; i<STAGE_BUTTON_MAX; i++) {
			//背後（画像）
			mButtonBuf[i].SetPosition(0, -sh);
		}
	}

	//-------------------------------------------------------
	// Exec_ChapterButton
	private void Exec_ChapterButton() {
		//チャプターボタンを更新
		mChapterBtnBuf[CHAPTER_BUTTON_ID_Left].Exec(mChapterIdx > 0);
		// Each arrow's enabled state is recomputed every frame from the current chapter against 0
		// and mChapterOpenMax.
		mChapterBtnBuf[CHAPTER_BUTTON_ID_Right].Exec(mChapterIdx < mChapterOpenMax);
	}

	//-------------------------------------------------------
	// OnGUI
	private void OnGUI() {
	}
}
