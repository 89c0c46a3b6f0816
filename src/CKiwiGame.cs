/*
 * Runs the main game as a single task: a static layer finds the live instance through the task id
 * stored in sTaskID, and every static helper quietly does nothing, or returns a default, when no
 * instance exists. The constructor builds one player object per active player, then the per-player
 * maps, the background model task and the string manager. Each Exec call either counts down a
 * timed pause or runs input, players, strings, the countdown timer and the retire counter, in that
 * order. Goal, timer, pause and 1UP state live in instance fields, while the win counts are static
 * and outlive the task.
 */
using System;
using UnityEngine;

class CKiwiGame : CTask
{
	// ---------------------------------------------------------
	private enum eKiwiGameStatus
	{
		e_bStatus_DispPlayerInfo      = (1 << 0),		// プレイヤーデバッグ情報を表示する
		e_bStatus_PlayerGoal          = (1 << 1),		// 全プレイヤーがゴールした
	}
	public const int bStatus_DispPlayerInfo		= 1;		// プレイヤーデバッグ情報を表示する
	public const int bStatus_PlayerGoal			= 2;		// 全プレイヤーがゴールした
	// ---------------------------------------------------------
	public static uint[] gPlayerWinCount = new uint[GameGlobal.ITEM_PLAYER_MAX];
	/// <summary>
	/// The handle that GetInstance and GetRootTask resolve; TASK_ID_NONE here means no game task is
	/// registered.
	/// </summary>
	public static TASK_ID sTaskID = TASK_ID.TASK_ID_NONE;

	// public method
	// ---------------------------------------------------------
    /// <summary>
    /// タスク生成
    /// </summary>
    public static bool Create()
	{
		// A second game is refused while one is registered, so the instance stays unique.
		CKiwiGame pclObject = CKiwiGame.GetInstance();
		if (pclObject != null) {
			return false;
		}
		pclObject = new CKiwiGame( CTaskSystem.TL_MAINGAME );
		if (pclObject == null) {
			return false;
		}
		// The static accessors reach the game only through this id, so it must be stored before
		// any of them is used.
		sTaskID = pclObject.SetTaskID();

		return true;
	}
    /// <summary>
    /// タスク削除
    /// </summary>
    public static void Delete()
	{
		CKiwiGame pclObject = CKiwiGame.GetInstance();
		if (pclObject != null) {
			pclObject.Kill();
			pclObject = null;
		}
		// The id is reset even when no instance was found, so later lookups stop resolving the
		// killed task.
		sTaskID = TASK_ID.TASK_ID_NONE;
	}
	/// <summary>
	/// タスク有無チェック
	/// </summary>
	/// <returns></returns>
	public static bool IsCreated()
	{
		return (null != CKiwiGame.GetInstance());
	}
	/// <summary>
	/// マップオブジェクト生成
	/// </summary>
	/// <returns></returns>
	public static void CreateMap()
	{
		CKiwiGame pclObject = CKiwiGame.GetInstance();
		if (pclObject != null) {
			// Old maps, the background model and string data are removed first, so calling
			// CreateMap again replaces them instead of adding a second set.
			CKiwiGame.DeleteMap();
			if (!pclObject.CreateMapObject()) {
				PjGlobal.PROJECT_ASSERT("can't create map object.\n");
				return;
			}
		}
	}
	/// <summary>
	/// マップオブジェクト削除
	/// </summary>
	public static void DeleteMap()
	{
		CKiwiGame pclObject = CKiwiGame.GetInstance();
		if (pclObject != null) {
			pclObject.DeleteMapObject();
		}
	}
	/// <summary>
	/// 実行処理をポーズ(true指定)
	/// </summary>
	public static void Pause()
	{
		CKiwiGame pclObject = CKiwiGame.GetInstance();
		if (pclObject) {
			pclObject.PauseExec();
		}
	}
	/// <summary>
	/// 実行処理をポーズ解除(false指定)
	/// </summary>
	public static void UnPause()
	{
		CKiwiGame pclObject = CKiwiGame.GetInstance();
		if (pclObject) {
			pclObject.UnPauseExec();
		}
	}
	/// <summary>
	/// 実行処理のポーズ状態取得
	/// </summary>
	public static bool CheckPause()
	{
		CKiwiGame pclObject = CKiwiGame.GetInstance();
		if (pclObject) {
			return (pclObject.CheckPauseExec());
		}
		return false;
	}
	/// <summary>
	/// ゲーム全体のポーズ
	/// </summary>
	public static void PauseGameResult()
	{
		CKiwiGame pclObject = CKiwiGame.GetInstance();
		if (pclObject) {
			// Sets three status flags on each existing player; UnPauseGameResult clears exactly
			// these three, and Start_TutorialScene and Exit_TutorialScene use the pair.
			for (uint i = 0; i < GameGlobal.ITEM_PLAYER_MAX; i++) {
				if (pclObject.mpKiwi[i] != null) {
					pclObject.mpKiwi[i].SetStatus((int)CObjectKiwi.eKiwiStatus.e_bStat_RemoteControl);
					pclObject.mpKiwi[i].SetStatus((int)CObjectKiwi.eKiwiStatus.e_bStat_RemoteSensor);
					pclObject.mpKiwi[i].SetStatus((int)CObjectKiwi.eKiwiStatus.e_bStat_NoDrawByScreenID);
				}
			}
		}
	}
	/// <summary>
	/// ゲーム全体のポーズ解除
	/// </summary>
	public static void UnPauseGameResult()
	{
		CKiwiGame pclObject = CKiwiGame.GetInstance();
		if (pclObject) {
			for (uint i = 0; i < GameGlobal.ITEM_PLAYER_MAX; i++) {
				if (pclObject.mpKiwi[i] != null) {
					pclObject.mpKiwi[i].ClearStatus((int)CObjectKiwi.eKiwiStatus.e_bStat_RemoteControl);
					pclObject.mpKiwi[i].ClearStatus((int)CObjectKiwi.eKiwiStatus.e_bStat_RemoteSensor);
					pclObject.mpKiwi[i].ClearStatus((int)CObjectKiwi.eKiwiStatus.e_bStat_NoDrawByScreenID);
				}
			}
		}
	}
	/// <summary>
	/// プレイヤーのポーズ
	/// </summary>
	public static void PausePlayer()
	{
		CKiwiGame pclObject = CKiwiGame.GetInstance();
		if (pclObject)
		{
			// Sets only the player pause flag, which is independent of the three flags set by
			// PauseGameResult.
			for (uint i = 0; i < GameGlobal.ITEM_PLAYER_MAX; i++)
			{
				if (pclObject.mpKiwi[i] != null)
				{
					pclObject.mpKiwi[i].SetStatus((int)CObjectKiwi.eKiwiStatus.e_bStat_Pause);    // プレイヤーのポーズ
				}
			}
		}
	}
	/// <summary>
	/// プレイヤーのポーズ解除
	/// </summary>
	public static void UnPausePlayer()
	{
		CKiwiGame pclObject = CKiwiGame.GetInstance();
		if (pclObject)
		{
			for (uint i = 0; i < GameGlobal.ITEM_PLAYER_MAX; i++)
			{
				if (pclObject.mpKiwi[i] != null)
				{
					pclObject.mpKiwi[i].ClearStatus((int)CObjectKiwi.eKiwiStatus.e_bStat_Pause);
				}
			}
		}
	}
	/// <summary>
	/// プレイヤーのカメラのポーズ
	/// </summary>
	public static void PausePlayerCamera()
	{
		CKiwiGame pclObject = CKiwiGame.GetInstance();
		if (pclObject)
		{
			// This is the same RemoteControl flag that PauseGameResult sets, so
			// UnPausePlayerCamera also clears that part of a game-result pause.
			for (uint i = 0; i < GameGlobal.ITEM_PLAYER_MAX; i++)
			{
				if (pclObject.mpKiwi[i] != null)
				{
					pclObject.mpKiwi[i].SetStatus((int)CObjectKiwi.eKiwiStatus.e_bStat_RemoteControl);
				}
			}
		}
	}
	/// <summary>
	/// プレイヤーのカメラのポーズ解除
	/// </summary>
	public static void UnPausePlayerCamera()
	{
		CKiwiGame pclObject = CKiwiGame.GetInstance();
		if (pclObject)
		{
			for (uint i = 0; i < GameGlobal.ITEM_PLAYER_MAX; i++)
			{
				if (pclObject.mpKiwi[i] != null)
				{
					pclObject.mpKiwi[i].ClearStatus((int)CObjectKiwi.eKiwiStatus.e_bStat_RemoteControl);
				}
			}
		}
	}
	/// <summary>
	/// 実行処理をポーズ(指定時間)
	/// </summary>
	/// <param name="sec"></param>
	public static void UnlockPause(float sec)
	{
		// Zero or negative durations are ignored, so no pause is started that Exec would never
		// end.
		if (sec <= 0.0f)
		{
			return;
		}
		CKiwiGame pclObject = CKiwiGame.GetInstance();
		if (pclObject)
		{
			// The seconds become an Exec count; Exec lowers it by one per call and, on reaching
			// zero, undoes every pause step below.
			pclObject.mPauseCount = PjGlobal.PROJECT_SEC_COUNT(sec);
			CRenderManage.Pause(true);                  // 描画処理をポーズ
			CCollisionObjectManage.SetPause(true);                  // 当たり判定処理をポーズ
			pclObject.PauseExecChild();     // 実行処理をポーズ
			PausePlayer();
			PausePlayerCamera();
		}
	}
	/// <summary>
	/// 実行処理のポーズ状態取得(指定時間)
	/// </summary>
	public static void UnlockUnPause()
	{ 
		CKiwiGame pclObject = CKiwiGame.GetInstance();
		// Acts only while a timed pause is running, so it does not release a render or collision
		// pause that UnlockPause did not start.
		if (pclObject && 0 < pclObject.mPauseCount)
		{
			pclObject.mPauseCount = 0;
			CRenderManage.Pause(false);
			CCollisionObjectManage.SetPause(false);
			pclObject.UnPauseExecChild();
			UnPausePlayer();
			UnPausePlayerCamera();
		}
	}
	/// <summary>
	/// プレイヤーデバッグ情報表示フラグ設定
	/// </summary>
	/// <param name="sw"></param>
	public static void DebugDispPlayerInfo(bool sw)
	{
		CKiwiGame pclObject = CKiwiGame.GetInstance();
		if (pclObject) {
			if (sw) {
				// Disp is the only reader of this bit.
				PjGlobal.PSTM_SET_BIT(ref pclObject.mStatus, bStatus_DispPlayerInfo);
			} else {
				PjGlobal.PSTM_CLEAR_BIT(ref pclObject.mStatus, bStatus_DispPlayerInfo);
			}
		}
	}
	/// <summary>
	/// プレイヤー無敵設定
	/// </summary>
	public static void DebugPlayerUndead(bool sw)
	{
		CKiwiGame pclObject = CKiwiGame.GetInstance();
		if (pclObject) {
			for (uint i = 0; i < GameGlobal.ITEM_PLAYER_MAX; i++) {
				if (pclObject.mpKiwi[i] != null) {
					if (sw) {
						// Applied to each existing player at call time; players created later do
						// not get the flag.
						pclObject.mpKiwi[i].SetStatus((int)CObjectKiwi.eKiwiStatus.e_bStat_Undead);
					} else {
						pclObject.mpKiwi[i].ClearStatus((int)CObjectKiwi.eKiwiStatus.e_bStat_Undead);
					}
				}
			}
		}
	}
	/// <summary>
	/// プレイヤーの位置取得
	/// </summary>
	/// <param name="idx"></param>
	/// <param name="vec"></param>
	public static bool GetPlayerPos(uint pc_index, ref Vector3 pos)
	{
		CObjectKiwi pPlayer = CKiwiGame.GetPlayer(pc_index);
		if (pPlayer == null) {
			return false;
		}
		pos = pPlayer.GetPosition();
		return true;
	}
	/// <summary>
	/// プレイヤー位置初期化
	/// </summary>
	/// <param name="vec"></param>
	public static void InitPlayer( Vector3 pos )
	{
		CKiwiGame pclObject = CKiwiGame.GetInstance();
		if (pclObject == null) {
			return;
		}
		// Every slot gets the same start position; the loop returns at the first missing player,
		// so later slots of mPlayerIniPos keep their old values.
		for (uint i = 0; i < GameGlobal.ITEM_PLAYER_MAX; i++) {
			Vector3 vec = pos;
			pclObject.mPlayerIniPos[i] = vec;

			CObjectKiwi pPlayer = CKiwiGame.GetPlayer(i);
			if (pPlayer == null) {
				return;
			}
			pPlayer.SetPosition(vec.x, vec.y, vec.z);
			pPlayer.Init();
		}
	}
	/// <summary>
	/// プレイヤー位置初期化位置取得
	/// </summary>
	/// <param name="vec"></param>
	public static bool GetPlayerInitPos(uint pc_index, ref Vector3 pos)
	{
		CKiwiGame pclObject = CKiwiGame.GetInstance();
		if (pclObject == null) {
			return false;
		}
		// Out-of-range indexes return false and leave pos unchanged.
		if (pc_index >= GameGlobal.ITEM_PLAYER_MAX) {
			return false;
		}
		pos = pclObject.mPlayerIniPos[pc_index];
		return true;
	}

	/// <summary>
	/// プレイヤーごールタイム
	/// </summary>
	/// <param name="idx"></param>
	/// <returns></returns>
	public static uint GetPlayerGoalTimeCount(uint pc_index)
	{
		CKiwiGame pclObject = CKiwiGame.GetInstance();
		if (pclObject == null) {
			return 0;
		}
		if (pc_index >= GameGlobal.ITEM_PLAYER_MAX) {
			return 0;
		}
		// Holds the mPastTimeCount snapshot taken by SetPlayerGoal; Reset does not clear it, so it
		// keeps the last stored goal time.
		return pclObject.mGoalTimeCount[pc_index];
	}
	/// <summary>
	/// プレイヤーゴール
	/// </summary>
	/// <param name="idx"></param>
	public static void SetPlayerGoal(uint pc_index)
	{
		if (pc_index >= GameGlobal.ITEM_PLAYER_MAX) {
			return;
		}
		CKiwiGame pclObject = CKiwiGame.GetInstance();
		if (pclObject) {
			// The elapsed-frame counter at this moment becomes the player's goal time.
			pclObject.mGoalFlag[pc_index] = true;
			pclObject.mGoalTimeCount[pc_index] = pclObject.mPastTimeCount;
			// With two players, the first goal makes the count 1 and the second makes it 2, which
			// equals GetPlayerNum and sets the all-goal bit; the bit then stays set until Reset.
			pclObject.mGoalPlayerNum++;
			/* 全員がゴールしたか？ */
			if (pclObject.mGoalPlayerNum == CGameManage.GetPlayerNum() &&
				!PjGlobal.PSTM_TEST_BIT(pclObject.mStatus, bStatus_PlayerGoal)){
				PjGlobal.PSTM_SET_BIT( ref pclObject.mStatus, bStatus_PlayerGoal );
			}
		}
	}
	/// <summary>
	/// プレイヤーゴール確認
	/// </summary>
	/// <param name="idx"></param>
	public static bool CheckPlayerGoal(uint pc_index)
	{
		if (pc_index >= GameGlobal.ITEM_PLAYER_MAX) {
			return false;
		}
		CKiwiGame pclObject = CKiwiGame.GetInstance();
		if (pclObject) {
			return pclObject.mGoalFlag[pc_index];
		}
		return false;
	}
	/// <summary>
	/// 全プレイヤーがゴールしたかチェック
	/// </summary>
	/// <returns></returns>
	public static bool CheckPlayerGoalAll()
	{
		CKiwiGame pclObject = CKiwiGame.GetInstance();
		if (pclObject) {
			return PjGlobal.PSTM_TEST_BIT(pclObject.mStatus, bStatus_PlayerGoal);
		}
		return false;
	}
	/// <summary>
	/// プレイヤー死亡確認 (0番)
	/// </summary>
	/// <param name="idx"></param>
	public static bool CheckPlayerDead()
	{
		// Shortcut for player index 0.
		return CKiwiGame.CheckPlayerDead(0);
	}
	/// <summary>
	/// プレイヤー死亡確認
	/// </summary>
	/// <param name="idx"></param>
	public static bool CheckPlayerDead(uint pc_index)
	{
		CObjectKiwi pPlayer = CKiwiGame.GetPlayer(pc_index);
		if (pPlayer == null) {
			return false;
		}
		// A missing player, or an index outside the range, counts as not dead.
		return (pPlayer.GetLife() <= 0);
	}

	/// <summary>
	/// ゴールポスション
	/// </summary>
	/// <param name="idx"></param>
	/// <param name="pos"></param>
	public static void GetGoalPos(uint pc_index, ref Vector3 pos)
	{
		if (pc_index >= GameGlobal.ITEM_PLAYER_MAX) {
			return;
		}
		CKiwiGame pclObject = CKiwiGame.GetInstance();
		if (pclObject && pclObject.mpMap[pc_index] != null) {
			// pos stays unchanged when there is no game or no map for this index.
			pclObject.mpMap[pc_index].GetGoalPos(out pos);
		}
	}
	/// <summary>
	/// 無敵数を増加
	/// </summary>
	public static void AddInvincibleNum()
	{
		CKiwiGame pclObject = CKiwiGame.GetInstance();
		if (pclObject) {
			// The counter has no floor or ceiling here; Reset sets it back to zero.
			pclObject.mInvincibleNum++;
		}
	}
	/// <summary>
	/// 無敵数を減少
	/// </summary>
	public static void DecInvincibleNum()
	{
		CKiwiGame pclObject = CKiwiGame.GetInstance();
		if (pclObject) {
			pclObject.mInvincibleNum--;
		}
	}
	/// <summary>
	/// 無敵数を取得
	/// </summary>
	public static int GetInvincibleNum()
	{
		CKiwiGame pclObject = CKiwiGame.GetInstance();
		if (pclObject == null) {
			return 0;
		}
		return pclObject.mInvincibleNum;
	}

	/// <summary>
	/// カメラ更新位置設定
	/// </summary>
	/// <param name="pos"></param>
	public static void SetCameraTargetPos(uint pc_index, Vector3 pos)
	{
		if (pc_index >= GameGlobal.ITEM_PLAYER_MAX) {
			return;
		}
		CKiwiGame pclObject = CKiwiGame.GetInstance();
		if (pclObject) {
			// Only stored here; GetCameraTargetPos is the reader, and this class does not use the
			// value itself.
			pclObject.mCamTargetPos[pc_index] = pos;
		}
	}

	/// <summary>
	/// カメラ更新位置取得
	/// </summary>
	/// <param name="idx"></param>
	public static Vector3 GetCameraTargetPos(uint pc_index)
	{
		if (pc_index < GameGlobal.ITEM_PLAYER_MAX) {
			CKiwiGame pclObject = CKiwiGame.GetInstance();
			if (pclObject) {
				return pclObject.mCamTargetPos[pc_index];
			}
		}
		// Vector3.zero is returned for a bad index or when no game exists.
		return Vector3.zero;
	}
	/// <summary>
	/// 優勝ポイント取得
	/// </summary>
	/// <param name="idx"></param>
	public static uint GetWinPlayer()
	{
		CKiwiGame pclObject = CKiwiGame.GetInstance();
		if (pclObject) {
			return pclObject.mWinPlayer;
		}
		return GameGlobal.ITEM_PLAYER_NUM_NONE;
	}
	/// <summary>
	/// 優勝ポイント取得
	/// </summary>
	/// <param name="idx"></param>
	public static uint GetWinCount( uint pc_index )
	{
		if (pc_index >= GameGlobal.ITEM_PLAYER_MAX) {
			return 0;
		}
		// Reads the static table, so it works even when no game task exists.
		return CKiwiGame.gPlayerWinCount[pc_index];
	}

	/// <summary>
	/// 優勝ポイント加算
	/// </summary>
	/// <param name="idx"></param>
	public static void AddWinCount( uint pc_index, uint point )
	{
		if (pc_index >= GameGlobal.ITEM_PLAYER_MAX) {
			return;
		}
		// Points add up and are capped at the project maximum.
		CKiwiGame.gPlayerWinCount[pc_index] += point;
		if (CKiwiGame.gPlayerWinCount[pc_index] > PjGlobal.KIWI_GAME_DEF_MULTI_WIN_COUNT_MAX) {
			CKiwiGame.gPlayerWinCount[pc_index] = PjGlobal.KIWI_GAME_DEF_MULTI_WIN_COUNT_MAX;
		}
	}
	public static void ClearWinCount()
	{
		for (int i = 0; i < gPlayerWinCount.Length; i++) {
			gPlayerWinCount[i] = 0;
		}
	}
	/// <summary>
	/// ゲームスタート時カメラを生成
	/// </summary>
	public static void CreateStageStartCamera()
	{
		// Players that are missing are skipped, so the camera calls reach only existing slots.
		for (uint i = 0; i < GameGlobal.ITEM_PLAYER_MAX; i++) {
			CObjectKiwi pPlayer = CKiwiGame.GetPlayer(i);
			if (pPlayer != null) {
				pPlayer.CreateStageStartCamera();
			}
		}
	}
	/// <summary>
	/// ゲームスタート時カメラを削除
	/// </summary>
	public static void ReleaseStageStartCamera()
	{
		for (uint i = 0; i < GameGlobal.ITEM_PLAYER_MAX; i++) {
			CObjectKiwi pPlayer = CKiwiGame.GetPlayer(i);
			if (pPlayer != null) {
				pPlayer.DeleteStageStartCamera();
			}
		}
	}
	/// <summary>
	/// ゲームスタート時カメラ動作開始
	/// </summary>
	public static void Begin_StageStartCamera(float wait_sec)
	{
		for (uint i = 0; i < GameGlobal.ITEM_PLAYER_MAX; i++) {
			CObjectKiwi pPlayer = CKiwiGame.GetPlayer(i);
			if (pPlayer != null) {
				pPlayer.BeginStageStartCamera(wait_sec);
			}
		}
	}
	/// <summary>
	/// ゲームスタート時カメラが動作終了したか
	/// </summary>
	/// <returns></returns>
	public static bool CheckStageStartCameraEnd()
	{
		// Returns true when no player exists, so a caller waiting on this does not hang with an
		// empty game.
		for (uint i = 0; i < GameGlobal.ITEM_PLAYER_MAX; i++) {
			CObjectKiwi pPlayer = CKiwiGame.GetPlayer(i);
			if (pPlayer != null) {
				if (!pPlayer.CheckStageStartCameraEnd()) {
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// スタートシーン開始時
	/// </summary>
	public static void Init_StartScene()
	{
		// プレイヤー情報退避
		for (uint i = 0; i < GameGlobal.ITEM_PLAYER_MAX; i++) {
			// Saves each player's start data for RestartSetting; the loop stops at the first
			// missing slot.
			CObjectKiwi pPlayer = CKiwiGame.GetPlayer(i);
			if (pPlayer == null) {
				break;
			}
			pPlayer.StoreStartData();
		}
		CKiwiGame pclObject = CKiwiGame.GetInstance();
		if (pclObject) {
			// The 1UP permission is saved together with the players, so a restart can restore
			// both.
			pclObject.mOneUpItemEnableStore = pclObject.mOneUpItemEnable;
		}
	}
	/// <summary>
	/// スタートシーン終了時（終了演出完了時）
	/// </summary>
	public static void Exit_StartSceneEnd()
	{
		// プレイヤーモーション
		for (uint i = 0; i < GameGlobal.ITEM_PLAYER_MAX; i++) {
			CObjectKiwi pPlayer = CKiwiGame.GetPlayer(i);
			if (pPlayer == null) {
				break;
			}
			pPlayer.ChangeMotion_Run();
		}
	}
	/// <summary>
	/// チュートリアルシーン開始時
	/// </summary>
	public static void Start_TutorialScene()
	{
		// Players are switched to remote control and hidden by screen for the tutorial;
		// Exit_TutorialScene clears the same flags.
		CKiwiGame.PauseGameResult();
		// Clears pending string-chat button bits, so input from before the tutorial does not act
		// inside it.
		CKiwiInputManage.ClearButtonBitString();

		CObjectStringManage pStrObj = CObjectStringManage.GetInstance(0);
		if (pStrObj != null) {
			pStrObj.Input();
		}
		for (uint i = 0; i < GameGlobal.ITEM_PLAYER_MAX; i++) {
			CObjectKiwi pPlayer = CKiwiGame.GetPlayer(i);
			if (pPlayer == null) {
				return;
			}
			pPlayer.ChangeMotion_Wait();
		}
	}
	/// <summary>
	/// チュートリアルシーン終了時
	/// </summary>
	public static void Exit_TutorialScene()
	{
		// Undoes the flags set by Start_TutorialScene, then restarts running with zero velocity so
		// no movement from before the tutorial carries over.
		CKiwiGame.UnPauseGameResult();
		for (uint i = 0; i < GameGlobal.ITEM_PLAYER_MAX; i++) {
			CObjectKiwi pPlayer = CKiwiGame.GetPlayer(i);
			if (pPlayer == null) {
				return;
			}
			pPlayer.ChangeMotion_Run();
			pPlayer.SetVelocity(0,0);
		}
	}

	/// <summary>
	/// 1UPアイテム生成許可設定
	/// </summary>
	/// <param name="sw"></param>
	public static void SetOneUpItemEnable( bool sw )
	{
		CKiwiGame pclObject = CKiwiGame.GetInstance();
		if (pclObject) {
			pclObject.mOneUpItemEnable = sw;
		}
	}

	/// <summary>
	/// 1UPアイテム生成許可
	/// </summary>
	/// <param name="sw"></param>
	public static bool CheckOneUpItemEnable()
	{
		CKiwiGame pclObject = CKiwiGame.GetInstance();
		if (pclObject) {
			return pclObject.mOneUpItemEnable;
		}
		return false;
	}
	/// <summary>
	/// Returns the value saved by Init_StartScene or by the constructor, not the current
	/// permission.
	/// </summary>
	public static bool GetOneUpItemEnableStore()
	{
		CKiwiGame pclObject = CKiwiGame.GetInstance();
		if (pclObject) {
			return pclObject.mOneUpItemEnableStore;
		}
		return false;
	}
    /// <summary>
    /// ゲーム初期化処理
    /// </summary>
	public static bool ResetGame()
	{
		CKiwiGame pclObject = CKiwiGame.GetInstance();
		if (pclObject) {
			return pclObject.Reset();
		}
		return false;
	}
	/// <summary>
	/// 再スタート設定
	/// </summary>
	public static void RestartSetting()
	{
		// プレイヤー情報復活
		for (uint i = 0; i < GameGlobal.ITEM_PLAYER_MAX; i++) {
			// Restores the data saved by Init_StartScene, so that call must come first for the
			// restart to return to the stage start.
			CObjectKiwi pPlayer = CKiwiGame.GetPlayer(i);
			if (pPlayer != null) {
				pPlayer.LoadStartData();
			}
		}
		CKiwiGame pclObject = CKiwiGame.GetInstance();
		if (pclObject) {
			// The 1UP permission goes back to its stored value.
			CKiwiGame.SetOneUpItemEnable(pclObject.mOneUpItemEnableStore);
		} else {
			CKiwiGame.SetOneUpItemEnable(true);
		}
	}
	/// <summary>
	/// ゲーム親タスク取得
	/// </summary>
	public static CTask GetRootTask()
	{
		// The same lookup as GetInstance, but typed as CTask, so it can be used as a parent task
		// without the cast.
		return CTaskSystem.GetTaskPtr( (uint)sTaskID );
	}
	/// <summary>
	/// マップオブジェクト取得
	/// </summary>
	/// <returns></returns>
	public static CMap GetMap(uint id)
	{
		if (id >= GameGlobal.ITEM_PLAYER_MAX) {
			return null;
		}
		CKiwiGame pclObject = CKiwiGame.GetInstance();
		if (pclObject) {
			return pclObject.mpMap[id];
		}
		return null;
	}
	/// <summary>
	/// タイマー有効設定
	/// </summary>
	/// <param name="sw"></param>
	/// <param name="dec_enable"></param>
	public static void SetTimerEnable(bool sw, bool dec_enable = false)
	{
		CKiwiGame pclObject = CKiwiGame.GetInstance();
		if (pclObject) {
			// With sw set, Exec counts elapsed frames; dec_enable additionally makes the remaining
			// time run down. Calling SetTimerEnable(true) alone resets dec_enable to false.
			pclObject.mTimeEnable = sw;
			pclObject.mTimeDecEnable = dec_enable;
		}
	}
	public static uint GetRestTimeCount()
	{
		CKiwiGame pclObject = CKiwiGame.GetInstance();
		if (pclObject) {
			// A raw Exec count, not seconds; GetRestTimeSec converts it.
			return pclObject.mTimeCount;
		}
		return 0;
	}
	/// <summary>
	/// 残り時間取得
	/// </summary>
	/// <returns></returns>
	public static uint GetRestTimeSec()
	{
		CKiwiGame pclObject = CKiwiGame.GetInstance();
		if (pclObject) {
			// The count runs at 60 per second, for example 1800 gives 30.
			return (pclObject.mTimeCount / PjGlobal.PROJECT_FRAMERATE);
		}
		return 0;
	}
	/// <summary>
	/// 残り時間設定
	/// </summary>
	/// <returns></returns>
	public static void SetRestTimeSec(uint sec)
	{
		CKiwiGame pclObject = CKiwiGame.GetInstance();
		if (pclObject) {
			// The inverse of GetRestTimeSec; elapsed time is left as it is.
			pclObject.mTimeCount = sec * PjGlobal.PROJECT_FRAMERATE;
		}
	}

	public static void ResetTimeSec(uint sec)
	{
		CKiwiGame pclObject = CKiwiGame.GetInstance();
		if (pclObject) {
			// Unlike SetRestTimeSec, this also zeroes the elapsed counter that goal times are
			// taken from.
			pclObject.mTimeCount =  PjGlobal.PROJECT_FRAMERATE * sec;
			pclObject.mPastTimeCount = 0;
		}
	}

	/// <summary>
	/// 残機ゼロチェック
	/// </summary>
	/// <returns></returns>
	public static bool CheckRetireTimeUp()
	{
		CKiwiGame pclObject = CKiwiGame.GetInstance();
		if (pclObject)
		{
			// When retire counting is off the answer is always false; Reset turns counting off.
			if (!pclObject.mRetireCountEnable)
			{
				return false;
			}
			// The counter runs down in Exec, so this becomes true once it reaches zero.
			return (pclObject.mMultiRetireCount <= 0);
		}
		return false;
	}

	public static void StopSeAll()
	{
		CKiwiGame pclObject = CKiwiGame.GetInstance();
		if (pclObject) {
			pclObject.StopAllPlayerSE();
		}
	}
	/// <summary>
	/// プレイヤーオブジェクト取得
	/// </summary>
	/// <param name="idx"></param>
	/// <returns></returns>
	public static CObjectKiwi GetPlayer(uint pl_id)
	{
		// The central player accessor: it returns null for an index at or above ITEM_PLAYER_MAX,
		// for a slot with no player, or when no game exists.
		if (pl_id >= GameGlobal.ITEM_PLAYER_MAX) {
			return null;
		}

		CKiwiGame pclObject = CKiwiGame.GetInstance();
		if (pclObject) {
			return pclObject.mpKiwi[pl_id];
		}
		return null;
	}

	/// <summary>
	/// ポーズ時描画設定
	/// </summary>
	/// <param name="disable"></param>
	public static void DisableBgDraw(bool disable)
	{
	}

    /// <summary>
    /// タスクポインタ取得
    /// </summary>
	public static CKiwiGame GetInstance()
	{
		// Resolves the registered task and casts it, so sTaskID must name a CKiwiGame task.
		return (CKiwiGame)CTaskSystem.GetTaskPtr( (uint)sTaskID );
	}

    /// <summary>
    /// デストラクタ
    /// 明示的コールは禁止
    /// </summary>
    ~CKiwiGame()
	{
	}
    /// <summary>
    /// 解放処理
    /// </summary>
	public override void Dispose()
	{
		// Releases the UFO task, then the players, then the maps, strings and background model,
		// and only then the base task.
		DeleteUFO();
		for (uint i = 0; i < GameGlobal.ITEM_PLAYER_MAX; i++) {
			PjGlobal.PSTM_SAFE_DELETE(mpKiwi[i]);
			mpKiwi[i] = null;
		}
		DeleteMapObject();
		base.Dispose();
	}

    /// <summary>
    /// 実行処理
    /// </summary>
	public override void Exec()
	{
		// While a timed pause runs, each call only counts down; the early return keeps input,
		// players and timers frozen.
		if (0 < mPauseCount) {
			/* カウントは実行処理を行わない */
			mPauseCount--;
			if (mPauseCount <= 0) {
				mPauseCount = 0;
				// Resumes in the same steps that UnlockPause paused.
				CRenderManage.Pause(false);
				CCollisionObjectManage.SetPause(false);
				UnPauseExecChild();
				UnPausePlayer();
				UnPausePlayerCamera();
			}
			return;
		}
		// Input is read before the players run, so they see this frame's buttons.
		CKiwiInputManage.Exec();
		CObjectStringManage.ExecInput();

		for (uint i = 0; i < GameGlobal.ITEM_PLAYER_MAX; i++) {
			if (mpKiwi[i] != null) {
				mpKiwi[i].Exec();
			}
		}
		CObjectStringManage.Execute();
		if (mTimeEnable) {
			if (mTimeDecEnable)
			{
				if (0 < mTimeCount)
				{
					// Each call takes 2 off the count. For example SetRestTimeSec(30) with 60 per
					// second gives 1800, which reaches zero after 900 calls.
					mTimeCount -= 2;
					if (PjGlobal.PROJECT_SEC_COUNT(30) >= mTimeCount) {
						uint time_rem = (uint)(mTimeCount % PjGlobal.PROJECT_SEC_COUNT(1));
						if (time_rem == 0 && mTimeCount != 0) {
						}
					}
				} else {
					// Once the time is used up, every existing player is given a time-up death on
					// each call.
					for (uint i = 0; i < GameGlobal.ITEM_PLAYER_MAX; i++) {
						if (mpKiwi[i] != null) {
							mpKiwi[i].SetTimeUpDead();
						}
					}
				}
			}
			// Elapsed frames count whenever the timer is enabled, even when no countdown runs;
			// SetPlayerGoal records this value.
			mPastTimeCount++;
			// Keeps the elapsed counter below PAST_COUNT_MAX.
			PjGlobal.PSTM_CLAMP( ref mPastTimeCount, 0, PAST_COUNT_MAX );
		}
		if (mRetireCountEnable) {
			// The counter goes down by one per call until it drops below zero and stays at -1.
			if (0 <= mMultiRetireCount) {
				mMultiRetireCount--;
			}
		}
	}

	/// <summary>
	/// 描画処理
	/// </summary>
	public override void Disp()
	{
		/* カメラ毎に呼び出す */
		for (uint i = 0; i < GameGlobal.ITEM_PLAYER_MAX; i++) {
			// For each slot, the player is drawn, then the strings, then that slot's map; ExecDisp
			// runs once per slot, even for an empty one.
			if (mpKiwi[i] != null) {
				mpKiwi[i].Disp();
			}
			CObjectStringManage.ExecDisp();
			if (mpMap[i] != null) {
				mpMap[i].Disp();
			}
		}
		if (PjGlobal.PSTM_TEST_BIT(mStatus, bStatus_DispPlayerInfo)) {
			for (int i = 0; i < GameGlobal.ITEM_PLAYER_MAX; i++) {
				if (mpKiwi[i] != null) {
				}
			}
		}
	}
	/// <summary>
	///  マップオブジェクト生成
	/// </summary>
	/// <param name="id"></param>
	/// <returns></returns>
	public bool CreateMapObject()
	{
		// One map per active player, each loaded right after it is created; a failure asserts and
		// stops before the background model is made.
		for (uint i = 0; i < CGameManage.GetPlayerNum(); i++) {
			mpMap[i] = new CMap(i);
			if (mpMap[i] == null) {
				PjGlobal.PROJECT_ASSERT("CMap: create failed.\n");
				return false;
			}
			mpMap[i].Load();
		}
		{
			// The background model is a child task of this game; only its id is kept, and
			// DeleteMapObject finds and kills it through that id.
			CBgModel pTask = new CBgModel( this, CGameManage.GetStageInfo().mID );
			if (pTask == null) {
				return false;
			}
			mBgModelTaskID = pTask.SetTaskID();
		}
		// The string manager is set up for the current player count; DeleteMapObject undoes this
		// with FinalizeEx.
		CObjectStringManage.Initialize( CGameManage.GetPlayerNum() );

		return true;
	}
	/// <summary>
	/// マップオブジェクト削除
	/// </summary>
	/// <param name="id"></param>
	/// <returns></returns>
	public void DeleteMapObject()
	{
		// Every slot up to ITEM_PLAYER_MAX is cleared, not only the active ones, so a different
		// player count cannot leave a map behind.
		CObjectStringManage.FinalizeEx();
		for (uint i = 0; i < GameGlobal.ITEM_PLAYER_MAX; i++) {
			PjGlobal.PSTM_SAFE_DELETE( mpMap[i] );
			mpMap[i] = null;
		}
		CBgModel pBgModel = (CBgModel)CTaskSystem.GetTaskPtr( (uint)mBgModelTaskID );
		if (pBgModel != null) {
			pBgModel.ReleaseModel();
			pBgModel.Kill();
		}
		// Clearing the id keeps a second call from acting on a stale task.
		mBgModelTaskID = TASK_ID.TASK_ID_NONE;
	}
	/// <summary>
	/// ゲーム初期化
	/// </summary>
	/// <param name="level"></param>
	public bool Reset()
	{
		DeleteUFO();
		//---------------------------
		// プレイヤー初期化
		//---------------------------
		for (uint i = 0; i < GameGlobal.ITEM_PLAYER_MAX; i++) {
			if (mpKiwi[i] != null) {
				// Every player is placed at the first stored start position, which InitPlayer
				// fills with the same value for every slot.
				mpKiwi[i].SetPosition(mPlayerIniPos[0].x, mPlayerIniPos[0].y, mPlayerIniPos[0].z);
				mpKiwi[i].SetVelocity(0,0);
				mpKiwi[i].Init();
			}
			mGoalFlag[i] = false;
			mRetireFlag[i] = false;
		}
		// Clears the all-goal bit and the goal counters, so SetPlayerGoal can count again from
		// zero.
		PjGlobal.PSTM_CLEAR_BIT( ref mStatus, bStatus_PlayerGoal );
		mInvincibleNum = 0;
		mGoalPlayerNum = 0;
		mRetireCountEnable = false;
		return true;
	}
	/// <summary>
	/// UFO削除
	/// </summary>
	public void DeleteUFO()
	{
		// The id is cleared only when the task is found and killed.
		if (mUfoID != TASK_ID.TASK_ID_NONE) {
			CTask pTask = CTaskSystem.GetTaskPtr( (uint)mUfoID );
			if (pTask != null) {
				pTask.Kill();
				mUfoID = TASK_ID.TASK_ID_NONE;
			}
		}
	}
	/// <summary>
	/// プレイヤーリズムに鳴らしているSEを停める
	/// </summary>
	public void StopAllPlayerSE()
	{
		for (uint i = 0; i < GameGlobal.ITEM_PLAYER_MAX; i++) {
			if (mpKiwi[i] != null) {
				mpKiwi[i].StopSeAll();
			}
		}
	}
	// ---------------------------------------------------------
	// private member
	// ---------------------------------------------------------
	private TASK_ID	mBgModelTaskID = TASK_ID.TASK_ID_NONE;
	private TASK_ID	mUfoID = TASK_ID.TASK_ID_NONE;

	/// <summary>
	/// Both arrays are sized for the maximum, but only the first GetPlayerNum slots are filled; the
	/// rest stay null and the loops skip them.
	/// </summary>
	private CMap[]	mpMap = new CMap[GameGlobal.ITEM_PLAYER_MAX];
	private CObjectKiwi[] mpKiwi = new CObjectKiwi[GameGlobal.ITEM_PLAYER_MAX];

	private Vector3[] mCamTargetPos = new Vector3[GameGlobal.ITEM_PLAYER_MAX];	// カメラ更新位置
	private Vector3[] mPlayerIniPos = new Vector3[GameGlobal.ITEM_PLAYER_MAX];	// プレイヤー初期位置

	private uint[] mGoalTimeCount = new uint[GameGlobal.ITEM_PLAYER_MAX];		// プレイヤーゴールタイム
	private bool[] mGoalFlag = new bool[GameGlobal.ITEM_PLAYER_MAX];			// プレイヤーをゴールさせたか
	private bool[] mRetireFlag = new bool[GameGlobal.ITEM_PLAYER_MAX];			// リタイアフラグ

	/// <summary>
	/// Holds the bStatus_ bits; DispPlayerInfo is set by DebugDispPlayerInfo and PlayerGoal by
	/// SetPlayerGoal.
	/// </summary>
	private uint mStatus = 0;						// ステータス
	private uint mGoalPlayerNum = 0;				// ゴールしたプレイヤーの人数
	private int mInvincibleNum = 0;					// 無敵人数

	private uint mWinPlayer = GameGlobal.ITEM_PLAYER_NUM_NONE;// 優勝プレイヤー
	
	// [制限時間]
	private uint mTimeCount = 0;
	private bool mTimeEnable = false;
	private bool mTimeDecEnable = false;
	
	// [残機カウント]
	private bool mRetireCountEnable = false;
	/// <summary>
	/// Signed, so the Exec countdown can stop at -1 and CheckRetireTimeUp can test for zero or
	/// less.
	/// </summary>
	private int mMultiRetireCount = 0;
	
	// [1UPアイテムの生成許可]
	private bool mOneUpItemEnable = true;
	/// <summary>
	/// Copy of mOneUpItemEnable saved at construction and by Init_StartScene, and read back by
	/// RestartSetting.
	/// </summary>
	private bool mOneUpItemEnableStore = false;

	// [ポーズ]
	private int mPauseCount = 0;

	// [制限時間]
	private uint mPastTimeCount = 0;

	// [シーケンス]
	private const uint PAST_COUNT_MAX = 4026531840; // 0xf0000000

	// ---------------------------------------------------------
	// public member
	// ---------------------------------------------------------
	public CKiwiGame( CTask pParent ) : base(pParent)
	{
		// The fields are set again here, so a new task always starts from these values.
		mBgModelTaskID = TASK_ID.TASK_ID_NONE;
		mUfoID = TASK_ID.TASK_ID_NONE;
		mStatus = 0;
		mGoalPlayerNum = 0;
		mInvincibleNum = 0;
		mWinPlayer = GameGlobal.ITEM_PLAYER_NUM_NONE;
		// 制限時間カウントの設定
		mTimeCount = 0;
		mTimeEnable = false;
		mTimeDecEnable = false;
		// 残機カウント
		mRetireCountEnable = false;
		// 1UPアイテムの生成許可
		mOneUpItemEnable = true;
		// 多人数時複数機からのエントリした残機設定
		mMultiRetireCount = 0;
		// ポーズ
		mPauseCount = 0;
		// 制限時間
		mPastTimeCount = 0;
		// シーケンス
		sTaskID = SetTaskID();

		// Passed to every player as its initial data bits.
		UInt32 dat_bit = 0;			// データ初期化
		for (uint i = 0; i < CGameManage.GetPlayerNum(); i++) {
			mpKiwi[i] = new CObjectKiwi(i, dat_bit);
			if (mpKiwi[i] == null) {
				Kill();
				return;
			}
			// A fixed spawn point; InitPlayer and Reset later move the players to the stored start
			// positions.
			mpKiwi[i].SetPosition(19, 20, 0);
		}
		// If maps cannot be built, the task kills itself, so GetInstance must not be assumed to
		// succeed after construction.
		if (!CreateMapObject()) {
			Kill();
			return;
		}
		// Takes a baseline for RestartSetting in case Init_StartScene is never called.
		mOneUpItemEnableStore = mOneUpItemEnable;
	}
}
