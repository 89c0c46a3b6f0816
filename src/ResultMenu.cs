/*
 * Runs the stage result screen. Open loads the figures and builds the sprites. Exec, called
 * repeatedly, then steps a state machine: an initial wait, count-ups of game score, time score and
 * total score, an optional high-score replacement, medals revealed one by one, and finally polling
 * of the select buttons. Holding the left mouse button skips each wait or count. Callers poll
 * IsAnmEnd, IsSelect and GetResult, and Dispose removes the menu; mCnt00, mCntFlt and mSoundCnt
 * are shared between states and reset at each handoff.
 */
using UnityEngine;

public class ResultMenu : System.IDisposable
{
	//カウントアップ速度
	private const float COUNT_UP_SPD = ( 0.5f / 15 );		//!< 0.033333335f
	//開始待ち時間
	private const float INIT_WAIT_SEC = 1.00f;				//!< 1.00f

	//終了待ち時間
	private const float WAIT_SEC = 0.50f;					//!< 0.50f
	//メダル待ち時間
	private const float MEDAL_WAIT_SEC = 0.25f;				//!< 0.25f

	/// <summary>
	/// Choice made on the result screen, read through GetResult once IsSelect reports true.
	/// </summary>
	public enum eResult
	{
		None = 0,		//〇●
		Restart,		//〇●
		StageSelect,	//〇●
		NextStage,		//〇●
		Challenge,		//●
	}
	/// <summary>
	/// Set together with mResult when a result button is pressed in Select mode.
	/// </summary>
	public bool	mSelectFlag;

	//ステージ情報
	int mChapterIdx;
	int mStageIdx;
	//リザルト
	int mScore;							//!< 獲得スコア
	int mItemNum;						//!< アイテム数
	int mTimeCnt;						//!< タイム
	int mTotalScore;					//!< トータルスコア
	int mOldHighScore;					//!< 今までのハイスコア
	int mMedalIdx;						//!< メダル数

	bool mScoreNewFlag;					//!< スコア新記録？
	bool mTimeNewFlag;					//!< タイム新記録？
	bool mBtnListFlag;					//!< リストボタン
	bool mBtnRetryFlag;					//!< リトライボタン
	bool mBtnNextStageFlag;				//!< ネクストステージボタン
	bool mBtnChallengeFlag;				//!< チャレンジボタン

	int	mSoundCnt;						//!< サウンドカウンタ

	//--------詰める物--------
	eResult	mResult;

	/// <summary>
	/// Current step of the Exec state machine; stays Wait until Open is called.
	/// </summary>
	eMode mMode;
	/// <summary>
	/// Sub-step of HighScore: 0 sets up the wait, 1 counts it down.
	/// </summary>
	int mSubMode;
	//--------------------

	int mCnt00;
	int mCnt01;
	float mCntFlt;

	/// <summary>
	/// Leaves the menu in Wait mode with no sprites, so Exec does nothing until Open builds the
	/// menu.
	/// </summary>
	public ResultMenu()
	{
		mSelectFlag = false;
		mResult = eResult.None;
		mChapterIdx = 0;
		mStageIdx = 0;
		mScore = 0;
		mItemNum = 0;
		mTimeCnt = 0;
		mTotalScore = 0;
		mOldHighScore = 0;
		mMedalIdx = 0;

		mScoreNewFlag = false;
		mTimeNewFlag = false;
		mBtnListFlag = true;
		mBtnRetryFlag = true;
		mBtnNextStageFlag = true;
		mBtnChallengeFlag = false;

		mSprChapBuf = null;
		mSprStageBuf = null;
		mSprItemBuf = null;
		mSprGameScoreBuf = null;
		mSprTimeBuf = null;
		mSprTimeScoreBuf = null;
		mSprTotalScoreBuf = null;
		mSprHighScoreBuf = null;
		mSprMedalBuf = null;
		mSprNewBuf = null;
		mAnimMedalBuf = null;
		mAnimNewBuf = null;

		mMode = eMode.Wait;
		mSubMode = 0;
		mCnt00 = 0;
		mCnt01 = 0;
		mCntFlt = 0;

		mSoundCnt = 0;
	}
	~ResultMenu()
	{
	}

	public virtual void Dispose()
	{
		DeleteMenu();
	}

	/// <summary>
	/// 開く処理
	/// </summary>
	public void Open(int score, int item_num, int time_cnt, int total_score
		, int high_score, int medal_idx
		, bool score_new_flag, bool time_new_flag
		, bool btn_list_flag, bool btn_retry_flag
		, bool btn_next_stage_flag, bool btn_challenge_flg )
	{
		// Splits the current stage number into chapter and stage indices, which are then raised by
		// one for display.
		CGameManage.ConvertChapterStage( out mChapterIdx, out mStageIdx
			, CGameManage.GetStageNo() );
		//番号を仕様に合うように補正
		mChapterIdx++;
		mStageIdx++;

		mScore = score;
		mItemNum = item_num;
		mTimeCnt = time_cnt;
		mTotalScore = total_score;
		mOldHighScore = high_score;
		mMedalIdx = medal_idx;

		mScoreNewFlag = score_new_flag;
		mTimeNewFlag = time_new_flag;
		mBtnListFlag = btn_list_flag;
		mBtnRetryFlag = btn_retry_flag;
		mBtnNextStageFlag = btn_next_stage_flag;
		mBtnChallengeFlag = btn_challenge_flg;

		mMode = eMode.Init;
		mSubMode = 0;
		// The initial wait is held as the count returned by PjGlobal.PROJECT_SEC_COUNT and
		// decremented once per Exec call.
		mCnt00 = PjGlobal.PROJECT_SEC_COUNT(INIT_WAIT_SEC);
		mCnt01 = 0;
		mCntFlt = 0;

		// CreateMenu must run after the fields above are set, because it writes chapter, stage,
		// item, time and the old high score into the sprites at once.
		CreateMenu();
	}
	
	/// <summary>
	/// 選択されているか
	/// </summary>
	public bool IsSelect()
	{
		return mSelectFlag;
	}

	public eResult GetResult()
	{
		return mResult;
	}
	/// <summary>
	/// True once all count-ups and medal reveals are done and the select buttons have been created.
	/// </summary>
	public bool IsAnmEnd()
	{
		return ( eMode.Select == mMode );
	}

	enum eMode
	{
		Wait = 0,
		Init,

		GameScore,
		TimeScore,
		TotalScore,

		HighScore,
		Medal,
		Select
	}
	enum eNew
	{
		Score = 0,
		Time,
	}

	/// <summary>
	/// 実行
	/// </summary>
	public void Exec()
	{
		// A held left mouse button acts as the skip input for every timed step in this call.
		bool skip_flag = Input.GetMouseButton(0);

		switch (mMode)
		{
		case eMode.Wait:
			break;
		case eMode.Init:
			mCnt00--;
			if (mCnt00 <= 0 || skip_flag)
			{
				mCnt00 = 0;
				mMode = eMode.GameScore;
			}
			break;
		case eMode.GameScore:
			// Game score counts up first; when it ends, the Time NEW marker appears so it is
			// visible while the time score counts.
			if (execCountUp(mSprGameScoreBuf, mScore, skip_flag))
			{
				mMode = eMode.TimeScore;
				if (mTimeNewFlag)
				{
					//NEW付き
					SetActive_New(eNew.Time);
				}
			}
			break;
		case eMode.TimeScore:
			// Time score is shown as the total minus the game score; for example, a total of 1500
			// and a score of 1200 count up to 300.
			if (execCountUp(mSprTimeScoreBuf, mTotalScore - mScore, skip_flag))
			{
				mMode = eMode.TotalScore;
			}
			break;
		case eMode.TotalScore:
			if (execCountUp(mSprTotalScoreBuf, mTotalScore, skip_flag))
			{
				mMode = eMode.HighScore;
				mSubMode = 0;
			}
			break;
		case eMode.HighScore:	//トータルスコアとハイスコアを入れ替え
			{
				// On the first call, a new record overwrites the displayed high score with the
				// total, shows the Score NEW marker and waits WAIT_SEC; otherwise the wait is
				// zero, and the next call moves straight to Medal.
				if (mSubMode == 0)
				{
					mSubMode = 1;
					if (mScoreNewFlag)
					{
						mCnt00 = PjGlobal.PROJECT_SEC_COUNT(WAIT_SEC);
						GameMenu.SetNumber(mSprHighScoreBuf, mTotalScore);
						SetActive_New(eNew.Score);
					}
					else
					{
						mCnt00 = 0;
					}
				}
				else
				{
					mCnt00--;
					if (mCnt00 <= 0 || skip_flag)
					{
						mMode = eMode.Medal;
						mCnt00 = 0;
						// With mCnt00 at zero the first medal appears on the next call.
						mCnt01 = 0;
						mSubMode = 0;
					}
				}
			}
			break;
		case eMode.Medal:
			mCnt00--;
			if (mCnt00 <= 0 || skip_flag)
			{
				//メダルを左から表示
				if (mCnt01 < mMedalIdx)
				{
					// Medals appear in the order bronze, silver, gold, one every MEDAL_WAIT_SEC,
					// each with its sound, so mMedalIdx must not exceed the three medal sprites.
					SetActive(mSprMedalBuf[mCnt01], true);
					mAnimMedalBuf[mCnt01].Init(mSprMedalBuf[mCnt01].transform);
					mCnt01++;
					mCnt00 = PjGlobal.PROJECT_SEC_COUNT(MEDAL_WAIT_SEC);
					CSoundManage.Play(PjGlobal.SND_SYS_SCORE_COUNT);
				}
				else
				{
					// The buttons are created only here, so Select-mode polling has something to
					// check only after the medal step.
					mMode = eMode.Select;
					GameMenu.CreateResultSelectMenu(
						mBtnListFlag, mBtnRetryFlag,
						mBtnNextStageFlag, mBtnChallengeFlag);
				}
			}
			break;
		case eMode.Select:
			// Buttons are checked in the order Next, Retry, Select, Challenge; the first one
			// pressed in this call sets the result.
			if (GameMenu.CheckButton(GameMenu.eBtn.Result_Next))
			{
				mSelectFlag = true;
				mResult = eResult.NextStage;
			}
			else if (GameMenu.CheckButton(GameMenu.eBtn.Result_Retry))
			{
				mSelectFlag = true;
				mResult = eResult.Restart;
			}
			else if (GameMenu.CheckButton(GameMenu.eBtn.Result_Select))
			{
				mSelectFlag = true;
				mResult = eResult.StageSelect;
			}
			else if (GameMenu.CheckButton(GameMenu.eBtn.Result_Challenge))
			{
				mSelectFlag = true;
				mResult = eResult.Challenge;
			}
			break;
		}

		//アニメーション
		if (mMode != eMode.Wait)
		{
			// Every medal and NEW animation advances on each call once the menu is open, whether
			// or not its sprite has been shown yet.
			if (mAnimMedalBuf != null)
			{
				for (int i = 0; i < mAnimMedalBuf.Length; i++)
				{
					mAnimMedalBuf[i].Exec();
				}
			}
			if (mAnimNewBuf != null)
			{
				for (int i = 0; i < mAnimNewBuf.Length; i++)
				{
					mAnimNewBuf[i].Exec();
				}
			}
		}
	}
	//終了待ち演出
	//演出が終われば true を返す
	bool execCountUp(UISprite[] p_spr_buf, int val, bool skip_flag)
	{
		// One tick of a count-up into p_spr_buf; it returns true only after the count has finished
		// and the WAIT_SEC pause after it has run out or been skipped. While mCntFlt is below 1
		// the shown value is (int)(mCntFlt * val), so 1200 at 0.5 shows 600. Reaching 1, a skip,
		// or a val of zero or less jumps to the full value.
		if (mCntFlt < 1.0f)
		{
			mCntFlt += COUNT_UP_SPD;
			if ((mCntFlt >= 1.0f) || skip_flag || (val <= 0) )
			{
				mCntFlt = 1.0f;
				mCnt00 = PjGlobal.PROJECT_SEC_COUNT(WAIT_SEC);
			}
			else
			{
				val = (int)(mCntFlt * val);
			}
			GameMenu.SetNumber(p_spr_buf, val);
			
			//サウンド
			if (mSoundCnt == 0)
			{
				// Plays on every fourth tick, since mSoundCnt cycles from 0 to 3 below.
				CSoundManage.Play(PjGlobal.SND_SYS_SCORE_COUNT);
			}
			mSoundCnt++;
			if (mSoundCnt > 3)
			{
				mSoundCnt = 0;
			}
		}
		else
		{
			mCnt00--;
			if (mCnt00 <= 0 || skip_flag)
			{
				// Resetting the shared progress, wait and sound counters lets the next score field
				// start its own count-up from zero.
				mCntFlt = 0.0f;
				mCnt00 = 0;
				mSoundCnt = 0;
				return true;
			}
		}
		return false;
	}

	UISprite[] mSprChapBuf;
	UISprite[] mSprStageBuf;
	UISprite[] mSprItemBuf;			//!< アイテム数[2]
	UISprite[] mSprGameScoreBuf;	//!< ゲームスコア[5]
	UISprite[] mSprTimeBuf;			//!< 時間[3]
	UISprite[] mSprTimeScoreBuf;	//!< タイムスコア[5]
	UISprite[] mSprTotalScoreBuf;	//!< トータルスコア[5]
	UISprite[] mSprHighScoreBuf;	//!< ハイスコア[5]
	UISprite[] mSprMedalBuf;		//!< メダル[3]
	UISprite[] mSprNewBuf;			//!< 新記録[2]

	//メダルアニメ
	ResultMenuMedalAnim[] mAnimMedalBuf;
	/// <summary>
	/// One animation per NEW sprite, indexed by eNew, so the order Score then Time must match
	/// mSprNewBuf.
	/// </summary>
	ResultMenuNewAnim[] mAnimNewBuf;

	/// <summary>
	/// スプライト[番号]作成
	/// </summary>
	UISprite[] getSprite(Transform p_tra, string p_name_body, int num)
	{
		// Looks up children named p_name_body followed by the index; for example, five "ScoreG_"
		// digits are ScoreG_0 to ScoreG_4.
		UISprite[] p_spr = new UISprite[num];
		for (int i = 0; i < num; i++)
		{
			p_spr[i] = p_tra.Find( p_name_body + i ).GetComponent<UISprite>();
			if( p_spr[i] == null ){
			}
		}
		return p_spr;
	}
	/// <summary>
	/// スプライト作成
	/// </summary>
	UISprite[] getSprite(Transform p_tra, string[] p_name_buf)
	{
		// Same lookup with explicit child names; the result keeps the order of p_name_buf.
		UISprite[] p_spr = new UISprite[p_name_buf.Length];
		for (int i = 0; i < p_name_buf.Length; i++)
		{
			p_spr[i] = p_tra.Find( p_name_buf[i]).GetComponent<UISprite>();
			if( p_spr[i] == null ){
			}
		}
		return p_spr;
	}

	//表示フラグ処理
	void SetActive( UISprite p_spr, bool flg )
	{
		p_spr.gameObject.SetActive( flg );
	}
	void SetActiveAll( UISprite[] p_spr_buf, bool flg )
	{
		for( int i=0;i<p_spr_buf.Length;i++ ){
			p_spr_buf[i].gameObject.SetActive( flg );
		}
	}
	void SetActive_New( eNew new_idx )
	{
		// The eNew value indexes both mSprNewBuf and mAnimNewBuf, which relies on CreateMenu
		// listing New_Score before New_Time.
		int idx = (int)new_idx;
		SetActive( mSprNewBuf[idx], true );
		mAnimNewBuf[idx].Init( mSprNewBuf[idx] );
	}

	/// <summary>
	/// メニュー作成
	/// </summary>
	private void CreateMenu()
	{
		// The menu root returned here is the parent searched by name for every sprite below.
		GameObject obj = GameMenu.CreateResultMenu();
		Transform tra = obj.transform;

		mSprChapBuf = getSprite( tra, "Chap_", 2);
		mSprStageBuf = getSprite( tra, new string[]{"Chap_Stage"});
		mSprItemBuf = getSprite(tra, "Item_", 2);
		mSprGameScoreBuf = getSprite(tra, "ScoreG_", 5);
		mSprTimeBuf = getSprite(tra, "Time_", 3);
		mSprTimeScoreBuf = getSprite(tra, "ScoreT_", 5);
		mSprTotalScoreBuf = getSprite(tra, "ScoreA_", 5);
		mSprHighScoreBuf = getSprite(tra, "ScoreH_", 5);
		mSprNewBuf = getSprite( tra, new string[]{ "New_Score", "New_Time" } );
		// The bronze, silver, gold order here is the left-to-right reveal order used in Exec.
		mSprMedalBuf = getSprite(tra, new string[] { "Medal_Bronze", "Medal_Silver", "Medal_Gold" });

		mAnimMedalBuf = new ResultMenuMedalAnim[ mSprMedalBuf.Length ];
		for( int i=0;i<mAnimMedalBuf.Length;i++ ){
			mAnimMedalBuf[i] = new ResultMenuMedalAnim();
		}

		mAnimNewBuf = new ResultMenuNewAnim[ mSprNewBuf.Length ];
		for( int i=0;i<mAnimNewBuf.Length;i++ ){
			mAnimNewBuf[i] = new ResultMenuNewAnim();
		}

		GameMenu.SetNumber(mSprChapBuf, mChapterIdx );
		GameMenu.SetNumber(mSprStageBuf, mStageIdx );
		GameMenu.SetNumber(mSprItemBuf, mItemNum);
		// Score fields start at zero because Exec counts them up; the high score shows the
		// previous record until the HighScore step.
		GameMenu.SetNumber(mSprGameScoreBuf, 0 );
		GameMenu.SetNumber(mSprTimeBuf, mTimeCnt);
		GameMenu.SetNumber(mSprTimeScoreBuf, 0 );
		GameMenu.SetNumber(mSprTotalScoreBuf, 0 );
		GameMenu.SetNumber(mSprHighScoreBuf, mOldHighScore);

		// NEW markers and medals stay hidden until Exec reveals them.
		SetActiveAll( mSprNewBuf, false );
		SetActiveAll( mSprMedalBuf, false );
	}

	/// <summary>
	/// メニュー削除
	/// </summary>
	void DeleteMenu()
	{
		// Drops the sprite and animation references, then asks GameMenu to remove both the result
		// menu and the select menu.
		mSprChapBuf = null;
		mSprItemBuf = null;
		mSprGameScoreBuf = null;
		mSprTimeBuf = null;
		mSprTimeScoreBuf = null;
		mSprTotalScoreBuf = null;
		mSprHighScoreBuf = null;
		mSprNewBuf = null;
		mSprMedalBuf = null;
		mAnimMedalBuf = null;
		mAnimNewBuf = null;
		
		GameMenu.DeleteResultMenu();
		GameMenu.DeleteResultSelectMenu();
	}
}
