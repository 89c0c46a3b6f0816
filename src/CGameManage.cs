/*
 * Holds the current game's stage info and play mode in one static struct and exposes getters and
 * setters over it, while forwarding stage-unlock and clear queries to GlobalDataManage. Initialize
 * resets the stage ID and option to 0 and the play mode to 2. The multiplayer, player-count,
 * score, time and item-completion queries return fixed values.
 */
using UnityEngine;

struct SGameStageInfo{
	public int mID;
	public int mOpt;
	
	public SGameStageInfo(int a_id, int a_opt){
		mID = a_id;
		mOpt = a_opt;
	}
	
	public void Init(){
		mID = 0;
		mOpt = 0;
	}
}

struct SGameGameInfo
{
	public SGameStageInfo mStageInfo;
	public int mPlayMode;
	
	public void Init(){
		mStageInfo.Init();
		mPlayMode = 2;
	}
}

class CGameManage : PjGlobal{
	public static SGameGameInfo sGameInfo;
	
	public static bool Initialize() {
		sGameInfo.Init ();
		return true;
	}
	public static void FinalizeEx(){
	}
	
	public static bool CheckPlayModeMulti(){
		return false;
	}
	public static uint GetPlayerNum(){
		return 1;
	}
	
	
	/// <summary>
	/// SGameStageInfo is a struct, so the caller receives a copy, and changing it has no effect
	/// until it is passed back to SetStageInfo.
	/// </summary>
	public static SGameStageInfo GetStageInfo() {
		return sGameInfo.mStageInfo;
	}
	public static void SetStageInfo(SGameStageInfo stage_info) {
		sGameInfo.mStageInfo = stage_info;
	}
	
	
	public static bool CheckExtraStageOpen(){
		return GlobalDataManage.CheckExtraStageOpen();
	}
	
	public static bool CheckExtraStage(){
		// Extra stages are the IDs from STAGE_EXTRA_START inclusive up to STAGE_MAX exclusive.
		return (STAGE_EXTRA_START <= sGameInfo.mStageInfo.mID) && (STAGE_MAX > sGameInfo.mStageInfo.mID);
	}
	
	public static bool CheckStageAllClear(){
		return GlobalDataManage.CheckNormalStageAllClear();
	}
	
	public static bool SetUnlockedStageMax(int no){
		return GlobalDataManage.UpdateOpenStageMax(no);
	}
	
	public static int GetStageNo() {
		return sGameInfo.mStageInfo.mID;
	}
	public static void SetStageNo(int no){
		sGameInfo.mStageInfo.mID = no;
	}
	public static int GetPlayMode() {
		return sGameInfo.mPlayMode;
	}
	public static void SetPlayMode(int md) {
		sGameInfo.mPlayMode = md;
	}
	public static uint GetHighScore(uint stage_no)
	{
		return 0;
	}
	public static uint GetBestTime(uint stage_no)
	{
		return 0;
	}
	
	public static bool CheckItemComplete(uint stage_no){
		return false;
	}
	
	public static bool CheckItemCompleteAllStage()
	{
		return false;
	}
	
	
	
	
	public static void ConvertChapterStage(out int chap_idx, out int stg_idx, int stg_no){
		// The chapter index wraps modulo CHAPTER_MAX, while the stage index is the position within
		// its chapter.
		chap_idx = stg_no / CHAPTER_STAGE_MAX;
		chap_idx = chap_idx % CHAPTER_MAX;
		stg_idx = stg_no % CHAPTER_STAGE_MAX;
	}
	
}
