/*
 * Runs one game stage through a single static instance. Each Exec frame updates the menus and
 * then, unless the pause menu is open, runs the mode machine. The machine calls ActExec with the
 * current mode and a phase (Init, Check, Exec, Exit), followed by tasks, collisions and, when
 * asked, drawing, before the HUD is fed. Modes go Init, StartScene, Play, then either Goal and
 * GoalSelect or Dead and DeadSelect. Menu choices set mNextSeq, which outside code polls to leave
 * the sequence; a Restart choice reaches the next instance through a static flag.
 */
using UnityEngine;

/// <summary>
/// ゲームのシーケンス
/// </summary>
internal class CSequenceGame : PjGlobal, System.IDisposable, IActModeInterface
{
    /// <summary>
    /// モード
    /// </summary>
    private enum eMode
    {
        /// <summary>
        /// These values match the int constants eMode_Init through eMode_DeadSelect (0 to 6); the
        /// mode machine and ActExec work with those ints, so both lists must stay in step.
        /// </summary>
        e_eMode_Init,                   // 初期化
        e_eMode_StartScene,             // スタート演出
        e_eMode_Play,                   // プレイ
        e_eMode_Goal,                   // ゴール
        e_eMode_GoalSelect,             // ゴール後の選択
        e_eMode_Dead,                   // ゲームオーバー
        e_eMode_DeadSelect,             // ゲームオーバー後の選択
        e_eMode_Max,
    };

    /// <summary>
    /// Where to go once this sequence ends, with None meaning stay. It is set only by the pause,
    /// result and game-over menus, and read through CheckNextSequence and GetNextSequence.
    /// </summary>
    public enum eNextSeq
    {
        None,
        NextStage,
        StageSelect,
        Restart,
        Ending,
        PrmGuide,
    };

    /// <summary>
    /// Mode numbers are given to mActMode.Init and ChangeReq and handed back to ActExec; a number
    /// outside 0 to 6 matches no case there, so nothing would run for it.
    /// </summary>
    public const int            eMode_Init          = 0;                                // 初期化
    public const int            eMode_StartScene    = 1;                                // スタート演出
    public const int            eMode_Play          = 2;                                // プレイ
    public const int            eMode_Goal          = 3;                                // ゴール
    public const int            eMode_GoalSelect    = 4;                                // ゴール後の選択
    public const int            eMode_Dead          = 5;                                // ゲームオーバー
    public const int            eMode_DeadSelect    = 6;                                // ゲームオーバー後の選択

    /// <summary>
    /// Holds the current mode and drives ActExec through each mode's phases; every mode change here
    /// is requested with ChangeReq from a Check phase.
    /// </summary>
    private CActMode            mActMode;                                               // アクトモード
    private InfoMenu            mInfoMenu       = new InfoMenu();
    private PauseMenu           mPauseMenu      = new PauseMenu();
    private ResultMenu          mResultMenu     = new ResultMenu();
    private GameOverMenu        mGameOverMenu   = new GameOverMenu();
    /// <summary>
    /// Step counter shared by the modes: StartScene walks 4 to 9, Play holds 0, 1 (goal) or 2
    /// (dead), and Dead walks 0 to 3.
    /// </summary>
    private int                 mCnt            = 0;                                    // カウンター
    /// <summary>
    /// Second counter; in Dead it first counts frames up to one second, then counts two seconds
    /// down.
    /// </summary>
    private int                 mCnt01          = 0;                                    // カウンター01

    private int                 mStageIdx       = 0;                                    // ステージ番号
    private int                 mChapter_ChapterIdx = 0;                                // チャプターのチャプター番号
    private int                 mChapter_StageIdx   = 0;                                // チャプターのステージ番号
    private int                 mStageScoreItemNum;                                     // ステージアイテム数

    // ゴールのステータス
    private int                 mGoalGameScore      = 0;
    private int                 mGoalTotalScore     = 0;
    private int                 mGoalItemNum        = 0;
    private bool                mGoalItemComplete   = false;
    /// <summary>
    /// Whole seconds left on the clock at the goal, shown by the result menu.
    /// </summary>
    private int                 mGoalTimeRestCnt    = 0;
    /// <summary>
    /// Elapsed time at the goal, passed to the time record and the medal rank; Goal Init holds the
    /// formula.
    /// </summary>
    private int                 mGoalTimeMilliSec   = 0;
    private int                 mGoalOldHighScore   = 0;
    private int                 mGoalMedalIdx       = 0;
    private bool                mGoalUpdateScoreFlag = false;
    private bool                mGoalUpdateTimeFlag  = false;
    /// <summary>
    /// Whether the result menu offers a next stage. Goal Init sets it from stage opening, and
    /// GoalSelect Init can only clear it further.
    /// </summary>
    private bool                mGoalNextStageFlag   = false;
    private bool                mGoalEndingFlag      = false;
    /// <summary>
    /// True on the last trial stage, where the next-stage choice leads to PrmGuide.
    /// </summary>
    private bool                mGoalTrialLast       = false;

    private eNextSeq            mNextSeq                = eNextSeq.None;                // 次シーケンス

    /// <summary>
    /// Copied from g_RestartFlag at construction; when true, the start scene skips the tutorial.
    /// </summary>
    private bool                mRestartFlag     = false;

    /// <summary>
    /// Carries a restart across instances. Dispose sets it when mNextSeq is Restart, and the next
    /// constructor copies and clears it, so only that one instance sees it.
    /// </summary>
    private static bool g_RestartFlag = false;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public CSequenceGame()
    {
        mActMode.Clear();
        mCnt            = 0;
        mCnt01          = 0;
        mStageIdx       = 0;
        mChapter_ChapterIdx = 0;
        mChapter_StageIdx   = 0;
        mStageScoreItemNum = 10;

        // 数値情報の初期化
        mGoalGameScore        = 0;
        mGoalTotalScore       = 0;
        mGoalItemNum          = 0;
        mGoalItemComplete     = false;
        mGoalTimeRestCnt      = 0;
        mGoalTimeMilliSec     = 0;
        mGoalOldHighScore     = 0;
        mGoalMedalIdx         = 0;
        mGoalUpdateScoreFlag  = false;
        mGoalUpdateTimeFlag   = false;
        mGoalNextStageFlag    = false;
        mGoalEndingFlag       = false;
        mGoalTrialLast        = false;
        mNextSeq        = eNextSeq.None;

        // Starts the mode machine in eMode_Init, whose Init phase loads the stage set.
        mActMode.Init(this, eMode_Init);
        CRenderManage.SetEnableFlexFramerate(true);

        // mStageScoreItemNum ends as 11 here; StartScene Init replaces it with the map's item
        // count, or 10 when there is no map.
        mStageScoreItemNum += 1;

        mRestartFlag = g_RestartFlag;
        g_RestartFlag = false;
    }

    /// <summary>
    /// 時間の取得
    /// </summary>
    /// <param name="idx"></param>
    /// <returns></returns>
    public static float GetTime(int idx)
    {
        // Returns 0 for every idx.
        return 0.0f;
    }

    /// <summary>
    /// メニューの表示の切り替え
    /// </summary>
    public static void ChangeMenuDrawSwitch()
    {
    }

    private static CSequenceGame gpInst = null;

    /// <summary>
    /// Creates the instance only once, and later calls keep the existing one; the result is true in
    /// every case.
    /// </summary>
    public static bool Initialize()
    {
        if (gpInst == null)
        {
            gpInst = new CSequenceGame();
        }
        return true;
    }

    /// <summary>
    /// Dispose runs before the instance is dropped, so a Restart choice is already stored in
    /// g_RestartFlag before any later Initialize.
    /// </summary>
    public static void FinalizeEx()
    {
        if (gpInst != null)
        {
            gpInst.Dispose();
            gpInst = null;
        }
    }

    public static void Server()
    {
        if (gpInst != null)
        {
            // Full frame: logic, tasks, collisions and drawing.
            gpInst.Exec(true);
        }
    }

	public static void Server_NoDisp()
	{
		if( gpInst != null )
		{
			// Same frame without CRenderManage.Disp and CTaskSystem.Disp, so the camera is not
			// updated and tasks are not drawn.
			gpInst.Exec( false );
		}
	}

	public static bool CheckNextSequence()
	{
        if (gpInst != null)
        {
            // True once any menu has chosen where to go; false when there is no instance.
            return (gpInst.mNextSeq != eNextSeq.None);
        }
        return false;
	}

    public static eNextSeq GetNextSequence()
    {
        if (gpInst != null)
        {
            return gpInst.mNextSeq;
        }
        // None when there is no instance.
        return eNextSeq.None;
    }

    public static void OnGUI()
    {
        if (gpInst != null)
        {
            gpInst.DrawGUI();
        }
    }

    /// <summary>
    /// デストラクタ
    /// </summary>
	~CSequenceGame()
	{
	}

	/// <summary>
	/// 削除
	/// </summary>
	public virtual void Dispose()
	{ 
		if( mNextSeq == eNextSeq.Restart )
		{
			g_RestartFlag = true;
		}

		CRenderManage.SetEnableFlexFramerate( true );
		// Teardown order: map, then game, then stage-set data, then the mode machine's exit with
		// this instance, then the BGM.
		CKiwiGame.DeleteMap();
		CKiwiGame.Delete();
		CMapSetLoader.UnLoad();
		mActMode.Exit( this );
        CSoundBGMPlayer.Stop();
	}

    /// <summary>
    /// ステージアイテム獲得状態のチェック
    /// </summary>
    /// <param name="item_num"></param>
    /// <returns></returns>
    private bool CheckItemComplete( ref int item_num )
    {
        // Reads the player's stage item count into item_num and reports whether it reaches the
        // map's total: with 5 items on the map, 5 gives true and 4 gives false. Without a player,
        // item_num becomes 0; with a player but no map, item_num is set and the result is false.
        CObjectKiwi player = CKiwiGame.GetPlayer(0);
        if( player != null )
        {
            item_num = (int)player.GetScoreItemNumStage();
            CMap map = CKiwiGame.GetMap(0);
            if( map != null )
            {
                if( map.GetScoreItemNum() <= item_num )
                {
                    return true;
                }
            }
        }
        else
        {
            item_num = 0;
        }

        return false;
    }

    /// <summary>
    /// チュートリアルのインデックスを取得
    /// </summary>
    /// <returns></returns>
    private int GetTutorialIdx()
    {
        // Stages 0, 10 and 50 carry tutorials 0, 1 and 2; any other stage gives -1, meaning no
        // tutorial.
        int idx = CGameManage.GetStageNo();
        if( idx == 0 )
        {
            return 0;
        }
        else if( idx == 10 )
        {
            return 1;
        }
        else if( idx == 50 )
        {
            return 2;
        }
        return -1;
    }

    /// <summary>
    /// 実行
    /// </summary>
    /// <param name="disp_flag">描画実行フラグ</param>
    public void Exec( bool disp_flag )
    {
        // The menus run on every frame, even while paused, so the pause menu keeps working while
        // the game step is stopped.
        GameMenu.Exec();
        mPauseMenu.Exec();
        if (mPauseMenu.IsSelect())
        {
            // Only StageSelect and Restart end the sequence; other pause results leave mNextSeq
            // alone.
            if (mPauseMenu.GetResult() == PauseMenu.eResult.StageSelect)
            {
                mNextSeq = eNextSeq.StageSelect;
            }
            else if (mPauseMenu.GetResult() == PauseMenu.eResult.Restart)
            {
                mNextSeq = eNextSeq.Restart;
            }
        }
        mResultMenu.Exec();

        if (mPauseMenu.IsOpen())
        {
            // With the pause menu open, the whole game step and the HUD updates below are skipped.
            // CRenderManage.Disp sets the time scale again on the first drawing frame after the
            // menu closes.
            Time.timeScale = 0.0f;
            return;
        }
        else
        {
            // アクト実行
            mActMode.Exec(this);

            // タスク実行
            CTaskSystem.Exec();

            // 衝突オブジェクト群の更新
            CCollisionObjectManage.Server();

            // Drawing runs after the logic, tasks and collisions, so the camera and tasks show
            // this frame's state.
            if (disp_flag)
            {
                // 描画制御実行
                CRenderManage.Disp();

                //タスクの描画
                CTaskSystem.Disp();
            }
        }

        {
            // The indices are zero-based and +1 gives display numbers, so chapter index 0 with
            // stage index 2 shows as chapter 1, stage 3.
            GameMenu.UpdateChapStage(mChapter_ChapterIdx + 1, mChapter_StageIdx + 1);
        }

        GameMenu.UpdateTime((int)CKiwiGame.GetRestTimeSec());
        int Score = 0;
        int item = 0;
        {
            CObjectKiwi player = CKiwiGame.GetPlayer(0);
            // Without a player, the score and item count show 0.
            if( player != null )
            {
                Score = (int)player.GetScore();
                item = (int)player.GetScoreItemNumStage();
            }

        }
        GameMenu.UpdateScore(Score);
        GameMenu.UpdateItemCnt(item);

        if (MainGameInfo.mSelectChallenge)
        {
            // In challenge play the HUD compares the score plus the time bonus (SCORE_BONUS_SEC
            // per second left) against the opponent's buffered score. The normal score display
            // above gets no bonus.
            int other_score = GameCenter.mChallengeBuffer_Score;

            Score += SCORE_BONUS_SEC * (int)CKiwiGame.GetRestTimeSec();
            GameMenu.UpdateChallengeScore(Score, other_score);
        }
    }

    /// <summary>
    /// アクト実行
    /// </summary>
    /// <param name="mode"></param>
    /// <param name="act"></param>
    public void ActExec(int mode, EActModeID act)
    {
        // Called back by mActMode with the current mode and phase; a mode with no case does
        // nothing.
        switch (mode)
        {
            case eMode_Init:                // 初期化
                ActExec_Init(act);
                break;
            case eMode_StartScene:          // スタート演出
                ActExec_StartScene(act);
                break;
            case eMode_Play:                // プレイ
                ActExec_Play(act);
                break;
            case eMode_Goal:                // ゴール
                ActExec_Goal(act);
                break;
            case eMode_GoalSelect:          // ゴール後の選択
                ActExec_GoalSelect(act);
                break;
            case eMode_Dead:                // ゲームオーバー
                ActExec_Dead(act);
                break;
            case eMode_DeadSelect:          // ゲームオーバー後の選択
                ActExec_DeadSelect(act);
                break;
        }
    }

    /// <summary>
    /// アクト実行_初期化
    /// </summary>
    /// <param name="act"></param>
    private void ActExec_Init(EActModeID act)
    {
        switch (act)
        {
            case EActModeID.e_eAct_Init:
                {
                    // ステージの読み込み
                    SGameStageInfo stage_info = CGameManage.GetStageInfo();
                    // The Init phase loads the stage set by the stage's id, and the pause menu
                    // stays off until this mode's Exit.
                    CMapSetLoader.Load((uint)stage_info.mID);

                    mPauseMenu.SetEnable(false);
                    break;
                }
            case EActModeID.e_eAct_Check:
                {
                    // Check moves on at once, so this mode lasts only until the machine switches
                    // to StartScene.
                    mActMode.ChangeReq(eMode_StartScene);
                    break;
                }
            case EActModeID.e_eAct_Exec:
                {
                    break;
                }
            case EActModeID.e_eAct_Exit:
                {
                    // The pause menu is available from here until Play's Exit turns it off; no
                    // later mode turns it back on.
                    mPauseMenu.SetEnable(true);
                    break;
                }
        }
    }

    /// <summary>
    /// アクト実行_スタート演出
    /// </summary>
    /// <param name="act"></param>
    private void ActExec_StartScene(EActModeID act)
    {
        switch (act)
        {
            case EActModeID.e_eAct_Init:
                {
                    // When the game already exists, only the map is built; otherwise the whole
                    // game is created.
                    if (CKiwiGame.IsCreated())
                    {
                        CKiwiGame.CreateMap();
                    }
                    else
                    {
                        CKiwiGame.Create();
                    }
                    CMap map = CKiwiGame.GetMap(0);
                    if (map != null)
                    {
                        mStageScoreItemNum = (int)map.GetScoreItemNum();
                    }
                    else
                    {
                        mStageScoreItemNum = 10;
                    }
                    mStageIdx = CGameManage.GetStageNo();
                    // The stage number is split into zero-based chapter and stage indices, which
                    // Exec shows with +1.
                    CGameManage.ConvertChapterStage(out mChapter_ChapterIdx, out mChapter_StageIdx, mStageIdx);
                    // The challenge HUD needs both a challenge stage and a challenge selection.
                    if (GameCenter.CheckChallengeStage(mStageIdx) && MainGameInfo.mSelectChallenge)
                    {
                        GameMenu.SetChallengeEnable(true);
                    }

                    // Extra stages get KIWI_GAME_DEF_TIME_EX seconds and others get
                    // KIWI_GAME_DEF_TIME; Goal Init makes the same choice when it works out the
                    // elapsed time.
                    CKiwiGame.ResetTimeSec((uint)(CGameManage.CheckExtraStage() ? KIWI_GAME_DEF_TIME_EX : KIWI_GAME_DEF_TIME));
                    // The player and the timer stay stopped during the intro; Exit unpauses the
                    // player and Play Init starts the timer.
                    CKiwiGame.PausePlayer();

                    // タイマー
                    CKiwiGame.SetTimerEnable(false);

                    // BGM

					CSoundBGMPlayer bgm = CSoundBGMPlayer.GetInstance();
					if( bgm )
					{
		                bgm.ReqStart();
					}

                    // Intro steps: 4 starts the camera, 5 waits for it, 6 waits for a click on the
                    // tutorial, 7 runs the ready display, 8 plays the start jingle, and 9 lets
                    // Check switch to Play.
                    mCnt = 4;
                    mCnt01 = 0;

                    // カメラをターゲットに見せる
                    CKiwiGame.CreateStageStartCamera();
                    // Each player's start camera aims at that player's goal position.
                    for (uint player_no = 0; player_no < CGameManage.GetPlayerNum(); ++player_no)
                    {
                        Vector3 goal_pos = Vector3.zero;
                        CKiwiGame.GetGoalPos(player_no, ref goal_pos);
                        CKiwiGame.SetCameraTargetPos(player_no, goal_pos);
                    }

                    CKiwiGame.Init_StartScene();

                    // The string and pull buttons are blocked during the intro; Exit clears both.
                    CKiwiInputManage.SetDisableButtonBit( SKiwiInputStatus.BUTTON_STRING );
                    CKiwiInputManage.SetDisableButtonBit( SKiwiInputStatus.BUTTON_PULL );

                    break;
                }
            case EActModeID.e_eAct_Check:
                {
                    if (mCnt == 9)
                    {
                        mActMode.ChangeReq(eMode_Play);
                    }
                    break;
                }
            case EActModeID.e_eAct_Exec:
                {
                    switch (mCnt)
                    {
                        case 4:
                            {
                                float cam_time = 0.5f;
                                CKiwiGame.Begin_StageStartCamera(cam_time);
                                mCnt = 5;
                                break;
                            }
                        case 5:
                            {
                                // The cull check interval is cleared on every frame while the
                                // start camera moves.
                                CBlockManage.ClearCullCheckInterval();
                                if (CKiwiGame.CheckStageStartCameraEnd())
                                {
                                    int tutorial_idx = GetTutorialIdx();
                                    // The tutorial shows only on a first entry to stages 0, 10 or
                                    // 50; after a restart, play goes straight to the ready
                                    // display.
                                    if (!mRestartFlag && tutorial_idx >= 0)
                                    {
                                        mCnt = 6;
                                        GameMenu.CreateTutorial(tutorial_idx);
                                    }
                                    else
                                    {
                                        mCnt = 7;
                                        mInfoMenu.Start_ReadyStart();
                                    }
                                }
                                break;
                            }
                        case 6:
                            {
                                // A left mouse press closes the tutorial and starts the ready
                                // display.
                                if (Input.GetMouseButtonDown(0))
                                {
                                    mCnt = 7;
                                    mInfoMenu.Start_ReadyStart();
                                    GameMenu.DeleteTutorial();
                                }
                                break;
                            }
                        case 7:
                            {
                                if (mInfoMenu.Exec())
                                {
                                    mCnt = 8;
                                }
                                break;
                            }
                        case 8:
                            {
                                // The jingle plays once, since step 8 lasts a single Exec.
                                CSoundManage.Play(SND_JNG_GAME_START);
                                mCnt = 9;
                                break;
                            }
                    }
                    break;
                }
            case EActModeID.e_eAct_Exit:
                {

                    // Both blocked buttons are cleared here, and Play Init clears the string bit
                    // again.
                    CKiwiInputManage.ClearDisableButtonBit(SKiwiInputStatus.BUTTON_PULL);
                    CKiwiInputManage.ClearDisableButtonBit(SKiwiInputStatus.BUTTON_STRING);
                    CBlockManage.ClearCullCheckInterval();
                    CKiwiGame.UnPausePlayer();
                    CKiwiGame.Exit_StartSceneEnd();
                    break;
                }
        }
    }

    /// <summary>
    /// アクト実行_プレイ
    /// </summary>
    /// <param name="act"></param>
    private void ActExec_Play(EActModeID act)
    {
        switch (act)
        {
            case EActModeID.e_eAct_Init:
                {
                    CKiwiInputManage.ClearDisableButtonBit(SKiwiInputStatus.BUTTON_STRING);
                    // mCnt at 0 means play goes on; Exec sets 1 or 2, and Check then changes the
                    // mode.
                    mCnt = 0;
                    CKiwiGame.SetTimerEnable(true, true);
                    break;
                }
            case EActModeID.e_eAct_Check:
                {
                    switch (mCnt)
                    {
                        case 1:
                            { //クリア時
                                mActMode.ChangeReq(eMode_Goal);
                                break;
                            }
                        case 2:
                            {
                                mActMode.ChangeReq(eMode_Dead);
                                break;
                            }
                    }
                    break;
                }
            case EActModeID.e_eAct_Exec:
                {
                    // Goal is checked first, so a frame where every player has reached the goal
                    // and a death is also reported counts as a goal.
                    if( CKiwiGame.CheckPlayerGoalAll() )
                        {
                            mCnt = 1;
                        }
                    else if(CKiwiGame.CheckPlayerDead())
                        {
                            mCnt = 2;
                        }

                    break;
                }
            case EActModeID.e_eAct_Exit:
                {
                    mPauseMenu.SetEnable(false);
                    break;
                }
        }
    }

    /// <summary>
    /// アクト実行_ゴール
    /// </summary>
    /// <param name="act"></param>
    private void ActExec_Goal(EActModeID act)
    {
        switch (act)
        {
            case EActModeID.e_eAct_Init:
                {
                    mCnt = 0;
                    mCnt01 = 0;
                    // The game is paused for the result, and the timer and string button stop.
                    // Every result value is then computed and saved here before the goal display
                    // starts.
                    CKiwiGame.PauseGameResult();

                    CKiwiGame.SetTimerEnable(false);
                    CKiwiInputManage.SetDisableButtonBit( SKiwiInputStatus.BUTTON_STRING );

                    CSoundManage.Play(SND_JNG_GOAL);

                    

                    SGameStageInfo stage_info = CGameManage.GetStageInfo();
                    int stage_no = stage_info.mID;

                    // ゲームスコア
                    CObjectKiwi player = CKiwiGame.GetPlayer(0);
                    if (player != null)
                    {
                        // Stage score only; the time bonus is added next.
                        mGoalGameScore = (int)player.GetScoreStage();
                    }
                    else
                    {
                        mGoalGameScore = 0;
                    }
                    // Total = stage score + seconds left × SCORE_BONUS_SEC. For example, 800 with
                    // 25 seconds left and a bonus of 10 gives 1050.
                    mGoalTotalScore   = mGoalGameScore + (int)CKiwiGame.GetRestTimeSec() * SCORE_BONUS_SEC;
                    // The old high score is read before UpdateScore so the result menu can show
                    // the previous best; UpdateScore's return value becomes the new-score flag.
                    mGoalOldHighScore = GlobalDataManage.GetScore(stage_no);
                    mGoalUpdateScoreFlag = GlobalDataManage.UpdateScore(stage_no, mGoalTotalScore);

                    mGoalTimeRestCnt = (int)CKiwiGame.GetRestTimeSec();
                    int limitTimeSec = (CGameManage.CheckExtraStage() ? KIWI_GAME_DEF_TIME_EX : KIWI_GAME_DEF_TIME);
                    int limitTimeCount = limitTimeSec * PROJECT_FRAMERATE;
                    // Elapsed count = limit × PROJECT_FRAMERATE − counts left. At 60, a 120-second
                    // limit gives 7200, and 4800 left means 2400 elapsed.
                    int restTimeCount = limitTimeCount - (int)CKiwiGame.GetRestTimeCount();
                    // Integer math runs left to right: 2400 × SCORE_REST_LIFE is divided by the
                    // frame rate and then by 2, truncating at each division.
                    mGoalTimeMilliSec = restTimeCount * SCORE_REST_LIFE / PROJECT_FRAMERATE / 2;

                    // CheckItemComplete fills mGoalItemNum. The completion flag goes to the time
                    // record, and a medal rank is looked up only when all items were taken,
                    // otherwise 0.
                    mGoalItemComplete = CheckItemComplete(ref mGoalItemNum);
                    mGoalUpdateTimeFlag = GlobalDataManage.UpdateTime(stage_no, mGoalItemComplete, mGoalTimeMilliSec);
                    if (mGoalItemComplete)
                    {
                        mGoalMedalIdx = (int)MedalTimeData.GetRank(stage_no, mGoalTimeMilliSec);
                    }
                    else
                    {
                        mGoalMedalIdx = 0;
                    }

                    // エキストラステージのオープンの判定
                    if (!GlobalDataManage.CheckExtraStageOpen() && GlobalDataManage.CheckNormalStageAllClear())
                    {
                        GlobalDataManage.OpenExtraStage();
                        GlobalDataManage.SaveAll();
                    }

                    // 次ステージのオープン判定
                    mGoalEndingFlag = false;
                    if (TrialManage.IsTrialGame())
                    {
                        if (stage_no == TrialManage.GetTrialStageNo(4))
                        {
                            mGoalNextStageFlag = false;
                        }
                        else
                        {
                            int next_stage_no = TrialManage.GetTrialNextStageNo(stage_no);
                            mGoalNextStageFlag = GlobalDataManage.UpdateOpenTrialStage(next_stage_no);
                        }
                    }
                    else if (stage_no == STAGE_NORMAL_LAST)
                    {
                        if (!GlobalDataManage.CheckEndingFinish())
                        {
                            mGoalEndingFlag = true;
                            mGoalNextStageFlag = true;
                        }
                        else
                        {
                            mGoalNextStageFlag = false;
                        }
                    }
                    else if (stage_no == STAGE_EXTRA_LAST)
                    {
                        mGoalNextStageFlag = false;
                    }
                    else
                    {
                        mGoalNextStageFlag = GlobalDataManage.UpdateOpenStageMax(stage_no + 1);
                    }

                    // Stage data is saved after the open state above is updated.
                    GlobalDataManage.SaveStage(stage_no);

                    mInfoMenu.Start_Goal();

                    // The clear count rises on every goal; GoalSelect uses it to ask for a review
                    // on every 15th clear.
                    GlobalDataManage.AddStageClearNum();
                    GlobalDataManage.SaveClearNum();
                    break;
                }
            case EActModeID.e_eAct_Check:
                {
                    // GoalSelect follows once the goal display reports that it is done.
                    if (mInfoMenu.Exec())
                    {
                        mActMode.ChangeReq(eMode_GoalSelect);
                    }
                    break;
                }
            case EActModeID.e_eAct_Exec:
                {
                    break;
                }
            case EActModeID.e_eAct_Exit:
                {
                    CKiwiGame.UnPauseGameResult();
                    break;
                }
        }
    }

    /// <summary>
    /// アクト実行_ゴール後の選択
    /// </summary>
    /// <param name="act"></param>
    private void ActExec_GoalSelect(EActModeID act)
    {
        switch (act)
        {
            case EActModeID.e_eAct_Init:
                {
                    mCnt01 = 0;
                    // GoalSelect Init works from CGameManage.GetStageNo. The ending is offered
                    // only on the normal last stage, with all normal stages clear and the ending
                    // not yet seen.
                    mGoalEndingFlag = false;

                    // 次のステージがあるか
                    int stage_no = CGameManage.GetStageNo();
                    if (stage_no == STAGE_NORMAL_LAST)
                    {
                        if (GlobalDataManage.CheckNormalStageAllClear() && !GlobalDataManage.CheckEndingFinish())
                        {
                            mGoalEndingFlag = true;
                        }
                        else
                        {
                            mGoalNextStageFlag = false;
                        }
                    }
                    if (stage_no == STAGE_EXTRA_LAST)
                    {
                        mGoalNextStageFlag = false;
                    }

                    mGoalTrialLast = false;
                    // The last trial stage means the trial stage at index 4, as in Goal Init.
                    if (TrialManage.IsTrialGame() && stage_no == TrialManage.GetTrialStageNo(4))
                    {
                        mGoalTrialLast = true;
                    }

                    // 次にいけるかチェック
                    if (mGoalNextStageFlag)
                    {
                        if (TrialManage.IsTrialGame())
                        {
                            if (!TrialManage.CheckTrialNextStageOK(stage_no))
                            {
                                mGoalNextStageFlag = false;
                            }
                        }
                        else
                        {
                            if (!GlobalDataManage.CheckNextStageOK(stage_no))
                            {
                                mGoalNextStageFlag = false;
                            }
                        }
                    }

                    // The challenge flag depends only on the stage, not on whether challenge mode
                    // was chosen.
                    bool challenge_flag = GameCenter.CheckChallengeStage(stage_no);
                    // On the last trial stage, the ninth and tenth flags are false until the guide
                    // has been shown once, and the eleventh is true. Otherwise the ninth is false
                    // while the ending is pending, and the eleventh follows mGoalNextStageFlag.
                    if (mGoalTrialLast)
                    {
                        bool prm_guide_first = (0 == GlobalDataManage.GetPrmGuideNum());
                        mResultMenu.Open(mGoalGameScore, mGoalItemNum, mGoalTimeRestCnt, mGoalTotalScore, mGoalOldHighScore, mGoalMedalIdx, 
                            mGoalUpdateScoreFlag, mGoalUpdateTimeFlag, !prm_guide_first, !prm_guide_first, true, challenge_flag);
                    }
                    else
                    {
                        mResultMenu.Open(mGoalGameScore, mGoalItemNum, mGoalTimeRestCnt, mGoalTotalScore, mGoalOldHighScore, mGoalMedalIdx, 
                            mGoalUpdateScoreFlag, mGoalUpdateTimeFlag, !mGoalEndingFlag, true, mGoalNextStageFlag, challenge_flag);
                    }

                    // The score HUD is turned off while the results are shown.
                    GameMenu.SetScoreEnable(false);

                    // ランキングにデータ送信
                    bool begin_result_flag = false;
                    bool begin_review_flag = false;

                    // The result prompt comes only when playing a challenge and the opponent's
                    // buffered score beats this total.
                    if (MainGameInfo.mSelectChallenge && GameCenter.mChallengeBuffer_Score > mGoalTotalScore)
                    {
                        begin_result_flag = true;
                    }

                    // The review prompt comes on every 15th clear (15, 30, ...), unless the result
                    // prompt is due or costume 2 is enabled.
                    if (!begin_result_flag && !GlobalDataManage.CheckCostumeEnable(2))
                    {
                        int cnt = GlobalDataManage.GetStageClearNum();
                        begin_review_flag = (0 == cnt % 15);
                    }

                    GameCenter.InitShowResult(begin_result_flag, mGoalTotalScore);
                    GameCenter.InitShowReview(begin_review_flag);
					// The total goes to the challenge leaderboard and to the challenge send for
					// this stage.
					GameCenter.UploadLeaderboardChallenge(stage_no, mGoalTotalScore);
                    GameCenter.InitSendChallenge(stage_no, mGoalTotalScore);
				}
                break;
            case EActModeID.e_eAct_Check:
                {
                    // Nothing else is handled while a challenge is running. After the result
                    // animation ends, menu selection waits while ExecShowResult, then
                    // ExecShowReview, returns true.
                    if (GameCenter.CheckChallenge())
                        break;

                    if (mResultMenu.IsAnmEnd())
                    {
                        if (GameCenter.ExecShowResult())
                            break;

                        if (GameCenter.ExecShowReview())
                            break;
                    }

                    if (mResultMenu.IsSelect())
                    {
                        switch (mResultMenu.GetResult())
                        {
                            case ResultMenu.eResult.StageSelect:
                                {
                                    mNextSeq = eNextSeq.StageSelect;
                                    break;
                                }
                            case ResultMenu.eResult.Restart:
                                {
                                    mNextSeq = eNextSeq.Restart;
                                    break;
                                }
                            case ResultMenu.eResult.NextStage:
                                {
                                    // In the normal game the choice is NextStage, or Ending when
                                    // it is pending, which also marks the ending as seen and
                                    // saves. The stage number rises by one only when a next stage
                                    // is allowed and this is not a last stage, so 7 becomes 8;
                                    // otherwise the same stage is selected again.
                                    int stage_no = CGameManage.GetStageNo();
                                    if (!TrialManage.IsTrialGame())
                                    {
                                        mNextSeq = eNextSeq.NextStage;
                                        if (mGoalEndingFlag)
                                        {
                                            mNextSeq = eNextSeq.Ending;
                                            GlobalDataManage.SetEndingFinish(true);
                                            GlobalDataManage.SaveAll();
                                        }
                                        else if (stage_no != STAGE_NORMAL_LAST && stage_no != STAGE_EXTRA_LAST)
                                        {
                                            if (mGoalNextStageFlag)
                                            {
                                                ++stage_no;
                                            }
                                        }
                                    }
                                    else if (mGoalTrialLast)
                                    {
                                        // The last trial stage leads to PrmGuide and counts one
                                        // more showing, which later turns on the ninth and tenth
                                        // result-menu flags.
                                        mNextSeq = eNextSeq.PrmGuide;
                                        GlobalDataManage.AddPrmGuideNum();
                                        GlobalDataManage.SavePrmGuide();
                                    }
                                    else
                                    {
                                        mNextSeq = eNextSeq.NextStage;
                                        if (mGoalNextStageFlag)
                                        {
                                            // The trial order comes from TrialManage, not from
                                            // stage_no + 1.
                                            stage_no = TrialManage.GetTrialNextStageNo(stage_no);
                                        }
                                    }

                                    // The selection is handed on for every NextStage choice, and
                                    // challenge mode is switched off.
                                    MainGameInfo.mSelectStageNo = stage_no;
                                    MainGameInfo.mSelectStageFlag = true;
                                    MainGameInfo.mSelectChallenge = false;
                                    break;
                                }
                            case ResultMenu.eResult.Challenge:
                                {
                                    // Challenge keeps the menu open: the select flag is cleared so
                                    // another choice can be made.
                                    GameCenter.RequestChallenge();
                                    mResultMenu.mSelectFlag = false;
                                    break;
                                }
                        }
                    }
                    break;
                }
            case EActModeID.e_eAct_Exec:
                {
                    break;
                }
            case EActModeID.e_eAct_Exit:
                {
                    // Achievements and the leaderboard upload when the result screen is left.
                    GameCenter.UploadAchievement();
                    GameCenter.UploadLeaderboard();
                    break;
                }
        }
    }

    /// <summary>
    /// アクト実行_ゲームオーバー
    /// </summary>
    /// <param name="act"></param>
    private void ActExec_Dead(EActModeID act)
    {
        // Frame count for one second, used by step 0 below.
        int fcnt = (int)PjGlobal.PROJECT_SEC_COUNT(1.0f);
        switch (act)
        {
            case EActModeID.e_eAct_Init:
                {
                    CKiwiGame.SetTimerEnable(false);
                    mCnt = 0;
                    mCnt01 = 0;
                    CKiwiInputManage.SetDisableButtonBit( SKiwiInputStatus.BUTTON_STRING );

                    // The game, collisions and render are paused, and CRenderManage.Disp then
                    // holds Time.timeScale at 0 until step 0 resumes them.
                    CKiwiGame.Pause();
                    CCollisionObjectManage.SetPause(true);
                    CRenderManage.Pause(true);
                    break;
                }
            case EActModeID.e_eAct_Check:
                {
                    if (mCnt == 3)
                    {
                        mActMode.ChangeReq(eMode_DeadSelect);
                    }
                    break;
                }
            case EActModeID.e_eAct_Exec:
                {
                    switch (mCnt)
                    {
                        case 0:
                            {
                                // Because of the post-increment, the test sees 0, 1, and so on, so
                                // if fcnt is 60 the resume happens on the 61st Exec.
                                if (fcnt == mCnt01++)
                                {
                                    CKiwiGame.UnPause();
                                    CRenderManage.Pause(false);
                                    CCollisionObjectManage.SetPause(false);

                                    mCnt = 1;
                                    // mCnt01 now counts two seconds down for step 1.
                                    mCnt01 = (int)PjGlobal.PROJECT_SEC_COUNT(2.0f);

                                    CObjectKiwi player = CKiwiGame.GetPlayer(0);
                                    // The player's motion rate goes back to 1.0 as play resumes.
                                    if(player!=null)
                                        player.SetMotionUpdateRate(1.0f);

                                    // With no time left the time-up display is shown, otherwise
                                    // the miss display.
                                    if (CKiwiGame.GetRestTimeSec() <= 0)
                                    {
                                        mInfoMenu.Start_Timeup();
                                    }
                                    else
                                    {
                                        mInfoMenu.Start_Miss();
                                    }
                                }
                                break;
                            }
                        case 1:
                            {
                                --mCnt01;
                                // mInfoMenu.Exec is evaluated first, so the display runs every
                                // frame; the step ends only when the display is done and two
                                // seconds have passed.
                                if (mInfoMenu.Exec() && mCnt01 <= 0)
                                {
                                    CSoundManage.Play(SND_JNG_MISS);
                                    mCnt = 2;
                                }
                                break;
                            }
                        case 2:
                            {
                                // Step 2 moves to 3 on the next Exec, which lets Check change to
                                // DeadSelect.
                                mCnt = 3;
                                break;
                            }
                    }
                    break;
                }
            case EActModeID.e_eAct_Exit:
                {
                    break;
                }
        }
    }

    /// <summary>
    /// アクト実行_ゲームオーバー後の選択
    /// </summary>
    /// <param name="act"></param>
    private void ActExec_DeadSelect(EActModeID act)
    {
        switch (act)
        {
            case EActModeID.e_eAct_Init:
                {
                    // The timer and string button stay off while the game-over menu is up.
                    CKiwiGame.SetTimerEnable(false);
                    CKiwiInputManage.SetDisableButtonBit( SKiwiInputStatus.BUTTON_STRING );

                    mCnt = 0;
                    mGameOverMenu.Open();
                    break;
                }
            case EActModeID.e_eAct_Check:
                {
                    mGameOverMenu.Exec();
                    // Any result other than StageSelect means Restart.
                    if (mGameOverMenu.IsSelect())
                    {
                        if( mGameOverMenu.GetResult() == GameOverMenu.eResult.StageSelect )
                        {
                            mNextSeq = eNextSeq.StageSelect;
                        }
                        else
                        {
                            mNextSeq = eNextSeq.Restart;
                        }
                    }
                    break;
                }
            case EActModeID.e_eAct_Exec:
                {
                    break;
                }
            case EActModeID.e_eAct_Exit:
                {
                    // Leaving the game-over menu releases the start camera, unpauses everything
                    // and applies the restart setting before the menu closes.
                    CKiwiGame.ReleaseStageStartCamera();
                    CKiwiGame.UnPause();
                    CKiwiGame.RestartSetting();
                    CCollisionObjectManage.SetPause(false);
                    CRenderManage.Pause(false);

                    mGameOverMenu.Close();
                    break;
                }
        }
    }

    private void DrawGUI()
    {
        // Nothing is drawn while in eMode_Init; every other mode goes to DrawGUI_Game.
        int mode = mActMode.GetMode();

        if (mode != eMode_Init)
        {
            DrawGUI_Game();
        }
    }

    private void DrawGUI_Game()
    {
    
    }
}
