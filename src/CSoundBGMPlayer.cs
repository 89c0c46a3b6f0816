/*
 * Plays background music through one task that owns a GameObject with an AudioSource. Initialize
 * creates that task once and stores its ID, and the static helpers find the instance through
 * CTaskSystem by that ID and do nothing when none exists. mSoundIDSrc holds the ID last passed to
 * CSoundManage.Play, and -1 means nothing is playing.
 */
using System;
using UnityEngine;

class CSoundBGMPlayer : CTask
{
	/// <summary>
	/// TASK_ID_NONE marks "no task registered"; Initialize, GetInstance and FinalizeEx all test for
	/// it.
	/// </summary>
	static TASK_ID sTaskID = TASK_ID.TASK_ID_NONE;
	
	/// <summary>
	/// Maps a chapter index to a BGM sound ID, and its ten entries cover the indices ReqStart
	/// computes from non-negative stage IDs.
	/// </summary>
	static readonly int[] chapter_bgm_tbl = {
		1,
		4,
		1,
		2,
		3,
		2,
		4,
		3,
		5,
		5,
	};
	
	/// <summary>
	/// A second call while an ID is held creates nothing, and the result tells whether a player is
	/// registered.
	/// </summary>
	public static bool Initialize()
	{
		if (sTaskID == TASK_ID.TASK_ID_NONE)
		{
			CSoundBGMPlayer pTask = new CSoundBGMPlayer();
			
			if(pTask)
			{
				sTaskID = pTask.SetTaskID();
			}
		}
		return (sTaskID != TASK_ID.TASK_ID_NONE);
	}
	public static void FinalizeEx(){
		CSoundBGMPlayer pTask = GetInstance ();
		
		if(pTask){
			pTask.Kill();
		}
		
		// The ID is cleared even when no task was found, so a later Initialize can create a fresh
		// player.
		sTaskID = TASK_ID.TASK_ID_NONE;
	}
	public static CSoundBGMPlayer GetInstance(){
		if (sTaskID == TASK_ID.TASK_ID_NONE){
			return null;
		}
		
		CTask pTask = CTaskSystem.GetTaskPtr((uint)sTaskID);
		return pTask ? (CSoundBGMPlayer)pTask : null;
	}
	
	public static void Change(int soundID, float fade_sec){
		CSoundBGMPlayer pTask = GetInstance();
		if(pTask){
			pTask.ReqChange(soundID, fade_sec);
		}
	}
	
	public static void ChangeRestart(int soundID, float fade_sec, bool loop){
		CSoundBGMPlayer pTask = GetInstance();
		if(pTask){
			pTask.ReqChangeRestart(soundID, fade_sec, loop);
		}
	}
	
	public static void Stop(){
		Stop(0f);
	}
	
	public static void Stop(float fade_sec){
		CSoundBGMPlayer pTask = GetInstance();
		if(pTask){
			pTask.ReqStop(fade_sec);
		}
	}
	
	public static void RestartStageBGM(){
		RestartStageBGM(0f);
	}
	
	public static void RestartStageBGM(float fade_sec){
		CSoundBGMPlayer pTask = GetInstance();
		if(pTask){
			pTask.ReqStart(fade_sec);
		}
	}
	
	
	float mInter;
	int mSoundIDSrc;
	int mSoundIDDst;
	
	GameObject mpGObj;
	AudioSource mpHandle;
	
	
	/// <summary>
	/// The task is parented to TL_MAINGAME, which MainGame.Start creates by initializing
	/// CTaskSystem before this player.
	/// </summary>
	public CSoundBGMPlayer() : base(CTaskSystem.TL_MAINGAME)
	{
		mInter = -1f;
		mSoundIDSrc = -1;
		mSoundIDDst = -1;
		
		mpGObj = new GameObject("BGMPlayer");
		if(mpGObj)
		{
			mpHandle = mpGObj.AddComponent<AudioSource>();
		}
	}
	
	/// <summary>
	/// Reads the registered instance rather than this object, and a missing player or AudioSource
	/// counts as stopped.
	/// </summary>
	public bool CheckStop(){
		CSoundBGMPlayer pTask = CSoundBGMPlayer.GetInstance();
		if(pTask==null){
			return true;
		}
		
		if(null==pTask.mpHandle){
			return true;
		}
		
		return !pTask.mpHandle.isPlaying;
	}

	public void ReqStart(){
		ReqStart(0f);
	}
	public void ReqStart(float fade_sec)
	{
		SGameStageInfo stg_info = CGameManage.GetStageInfo();
		
		int stg_no = stg_info.mID;
		// Example: stage ID 63 gives 63 % 50 = 13, then 13 / 5 = 2, and chapter_bgm_tbl[2] is 1,
		// so sound 1 is requested.
		stg_no = stg_no % 50;
		
		int chap_idx = stg_no / 5;
		int type = chapter_bgm_tbl[chap_idx];
		
		ReqChange(type, fade_sec);
	}
	
	/// <summary>
	/// An ID of -1 stops playback; otherwise the track plays looped unless its ID already matches
	/// mSoundIDSrc.
	/// </summary>
	public void ReqChange(int soundID, float fade_sec)
	{
		if(soundID==-1){
			ReqStop();
		}else{
			mSoundIDDst = soundID;
			
			if(mSoundIDSrc==-1){
				CSoundManage.Play((int)CSoundManage.eDevice.eDev_BGM, soundID, mpHandle, true);
				
				mSoundIDSrc = soundID;
			}else{
				if(mSoundIDDst == mSoundIDSrc){
					//すでに再生している音だった場合は再生し直さない
					
					return;
				}
				
					CSoundManage.Play((int)CSoundManage.eDevice.eDev_BGM, soundID, mpHandle, true);
					mSoundIDSrc = soundID;
			}
		}
	}
	
	/// <summary>
	/// Unlike ReqChange, a request for the ID that is already current still calls Play again, using
	/// the given loop setting.
	/// </summary>
	public void ReqChangeRestart(int soundID, float fade_sec, bool loop){
		if(soundID==-1){
			ReqStop();
		}else{
			mSoundIDDst = soundID;
			
			if(mSoundIDSrc==-1){
				CSoundManage.Play((int)CSoundManage.eDevice.eDev_BGM, soundID, mpHandle, loop);
				
				mSoundIDSrc = soundID;
			}else{
				if(mSoundIDDst == mSoundIDSrc){
					CSoundManage.Play((int)CSoundManage.eDevice.eDev_BGM, soundID, mpHandle, loop);
					mSoundIDSrc = soundID;
					
					return;
				}
				
					CSoundManage.Play((int)CSoundManage.eDevice.eDev_BGM, soundID, mpHandle, loop);
					mSoundIDSrc = soundID;
			}
		}
	}
	
	public void ReqChangeVolume(float volume){
		if(volume<0f || volume>1f){
			return;
		}
		
		if(mpHandle){
			mpHandle.volume = volume;
		}
	}
	
	public void ReqPause(){
		if(mpHandle){
			mpHandle.Pause();
		}
	}
	
	public void ReqUnPause(){
		if(mpHandle){
			mpHandle.Play();
		}
	}
	
	public void ReqStop()
	{
		ReqStop(0f);
	}
	public void ReqStop(float fade_sec){
		if(mpHandle){
			
				mpHandle.Stop();
		}
		// With both IDs reset, the next ReqChange plays even the track that was just stopped.
		mSoundIDSrc = -1;
		mSoundIDDst = -1;
	}
	
	
	public override void Exec()
	{
		// SetupFadeParam sets mInter to 0, and each Exec then adds 0.05 until it caps at 1, while
		// a negative value stays unchanged.
		if(mInter>=0){
			mInter += 0.05f;
			if(mInter>1f){
				mInter = 1f;
			}
		}
	}
	
	~CSoundBGMPlayer(){
	}
	
	public override void Dispose()
	{
		if(mpGObj)
		{
			// Destroying the GameObject also removes its AudioSource, so both references are
			// cleared.
			UnityEngine.Object.Destroy(mpGObj);
			
			mpGObj = null;
			mpHandle = null;
		}
		
		base.Dispose();
	}
	
	public void SetupFadeParam(int soundID){
		mInter = 0f;
		mSoundIDSrc = mSoundIDDst;
		mSoundIDDst = soundID;
	}	
}
