/*
 * Runs the game scene. Start brings up the managers and the game sequence, and Update services
 * input and sound, advances the sequence, and after a fade tears everything down and loads the
 * scene the sequence chose. Update also watches frame times: when a counter raised by slow frames
 * and lowered by fast ones passes ten, it drops to 30 fps and runs an extra non-display step each
 * frame until frames are fast again.
 */
using UnityEngine;

class MainGameInfo{
	public static int mSelectStageNo = 0;
	public static bool mSelectStageFlag = false;
	public static bool mSelectChallenge = false;
}

public class MainGame : MonoBehaviour {
	
	public Camera mpCamera;
	public int mStageNo;
	
	public Texture mUITexture;
	public GUISkin mUIGUISkin;
	
	private float mUpdateTimeFrame;
	private float mUpdateTimePrevFrame;
	
	private float mUpdateTimeTop;
	private float mUpdateTimeBottom;
	private float mUpdateTimeExec;
	private float mUpdateTimeExec_Server;
	private float mUpdateTimeExec_Seq;
	
	private bool mUpdateOverEnable;
	private int mUpdateOverCnt;
	private int mUpdateOverWaitCnt;
	private bool mUpdateOverMode;
	private float mUpdateOverTime;
	
	private int mUpdateGUICnt;
	private float mUpdateGUITime00;
	private float mUpdateGUITime01;
	private float mUpdateGUITime02;
	
	private int mMode;
	private const int eMode_Game = 0;
	private const int eMode_Fade = 1;
	private const int eMode_End = 2;
	
	
	void Awake(){
		Application.targetFrameRate = PjGlobal.PROJECT_FRAMERATE;
	}
	
	void Start () {
		if(MainGameInfo.mSelectStageFlag) {
			mStageNo = MainGameInfo.mSelectStageNo;
		}
		Fader.ReqFadeIn(0.5f);
		
		MenuUtilEx.mTexture = mUITexture;
		
		// Managers start in dependency order, with CTaskSystem before the BGM player that
		// registers a task in it, and the stage number is set only after CGameManage.Initialize
		// has reset the stage info.
		CInputDevice.Initialize();
		CSoundManage.Initialize();
		CRenderManage.Initialize();
		CTaskSystem.Initialize();
		CSoundBGMPlayer.Initialize();
		NCharaColliSystem.Initialize(640, 64);
		CGameManage.Initialize();
		CMapSetLoader.Initialize();
		CCollisionObjectManage.Initialize();
		CGameManage.SetStageNo(mStageNo);
		
		CKiwiInputManage.Initialize();
		
		CRenderManage.SetCamera(this.mpCamera);
		
		CSequenceGame.Initialize();
		
		mUpdateTimeFrame = 0;
		mUpdateTimePrevFrame = 0;
		
		mUpdateTimeTop = 0;
		mUpdateTimeBottom = 0;
		mUpdateTimeExec = 0;
		
		mUpdateOverEnable = true;
		mUpdateOverMode = false;
		mUpdateOverCnt = 0;
		mUpdateOverWaitCnt = 0;
		mUpdateOverTime = 0;
		
		mUpdateTimeExec += 1;
		mUpdateOverCnt += 1;
		mUpdateOverWaitCnt += 1;
    	mUpdateOverTime += 1;

    	mUpdateGUITime02 += 1;
		
		mMode = eMode_Game;
	}
	
	
	void Update()
	{
		mUpdateTimePrevFrame = mUpdateTimeFrame;
		mUpdateTimeFrame = Time.time;
		
		mUpdateTimeTop = Time.realtimeSinceStartup;
		
		CInputDevice.Server();
		CSoundManage.Server();
		
		mUpdateTimeExec_Server = Time.realtimeSinceStartup;
		
		// eMode_Game waits for the sequence to request a change and starts a half-second fade out,
		// and eMode_Fade waits for that fade before tearing down and loading.
		switch(mMode){
		case eMode_Game:
			if(CSequenceGame.CheckNextSequence()){
				Fader.ReqFadeOut(0.5f);
				mMode = eMode_Fade;
			}
			break;
			
		case eMode_Fade:
			if(Fader.IsEnd()){
				CSequenceGame.eNextSeq next_seq;
				next_seq = CSequenceGame.GetNextSequence();
				
				CSequenceGame.FinalizeEx();
				
				CCollisionObjectManage.FinalizeEx();
				CMapSetLoader.FinalizeEx();
				CGameManage.FinalizeEx();
				NCharaColliSystem.FinalizeEx();
				CSoundBGMPlayer.FinalizeEx();
				CTaskSystem.FinalizeEx();
				CRenderManage.FinalizeEx();
				
				Time.timeScale = 1;
				switch(next_seq){
				default:
					StageSelect2.SetReturnStageIdx(CGameManage.GetStageNo());
					Application.LoadLevel("KiwiStageSelect2");
					break;
					
				case CSequenceGame.eNextSeq.NextStage:
					// Falls back to reloading this scene when no page scene is switched to for the
					// selected stage.
					if(!PageScene.ChangePageScene(MainGameInfo.mSelectStageNo)){
						Application.LoadLevel("KiwiMainGame");
					}
					break;
				case CSequenceGame.eNextSeq.Restart:
					Application.LoadLevel("KiwiMainGame");
					break;
				case CSequenceGame.eNextSeq.Ending:
					BookScene.ChangeBookScene();
					break;
				case CSequenceGame.eNextSeq.PrmGuide:
					
					bool full_game_res_dl_f = GlobalDataManage.IsFullGame();
					
					if(full_game_res_dl_f){
						Application.LoadLevel("TrialEnding");
					}else{
						Application.LoadLevel("PrmGuide");
					}
					break;
				}
				return;
			}
			break;
		}
		
		
		// This is the time between the last two frames; with slow-frame detection disabled it is
		// treated as 0 and never counts as slow.
		float diftim = mUpdateTimeFrame - mUpdateTimePrevFrame;
		
		if (!mUpdateOverEnable){
			diftim = 0;
		}
		
		if (!mUpdateOverMode){
			// 0.018 s is about 55.6 frames per second; each slower frame raises mUpdateOverCnt and
			// each faster one lowers it, never below 0.
			if (diftim > 0.018f){
				mUpdateOverCnt++;
				// More than ten net slow frames switch to slow mode at 30 fps and reset the
				// counters.
				if (mUpdateOverCnt > 10){
					Application.targetFrameRate = 30;
					
					mUpdateOverMode = true;
					mUpdateOverCnt = 0;
					mUpdateOverWaitCnt = 0;
					mUpdateOverTime = 0;
				}
			}else{
				mUpdateOverCnt--;
				if (mUpdateOverCnt < 0){
					mUpdateOverCnt = 0;
				}
			}
		}else{
			if (mUpdateOverWaitCnt<30){
				mUpdateOverWaitCnt++;
			}
			else{
				// The time spent on the extra non-display step is subtracted, so only the
				// remaining frame time is tested against 0.018 s.
				diftim -= mUpdateOverTime;
				if (diftim < 0.018f){
					mUpdateOverCnt++;
					if (mUpdateOverCnt > 10){
						Application.targetFrameRate = PjGlobal.PROJECT_FRAMERATE;
						mUpdateOverMode = false;
						mUpdateOverCnt = 0;
						mUpdateOverWaitCnt = 0;
					}
				}else{
					mUpdateOverCnt--;
					if (mUpdateOverCnt < 0){
						mUpdateOverCnt = 0;
					}
				}
			}
		}
		
		if (!mUpdateOverMode){
			CSequenceGame.Server();
		}else{
			// In slow mode the sequence runs a non-display step and a kill pass before the normal
			// step, and that step's duration is stored for the recovery test.
			float prev_time = Time.realtimeSinceStartup;
			
			CSequenceGame.Server_NoDisp();
			CTaskSystem.End();
			
			mUpdateOverTime = Time.realtimeSinceStartup - prev_time;
			
			CSequenceGame.Server();
		}
		
		mUpdateTimeExec_Seq =  Time.realtimeSinceStartup;
		
		CTaskSystem.End();
		
		mUpdateTimeBottom =  Time.realtimeSinceStartup;
		mUpdateTimeExec =  mUpdateTimeBottom - mUpdateTimeTop;
		
		mUpdateGUICnt = 0;
	}
	
	public void OnGUI()
	{
		if(mUpdateGUICnt==0){
			mUpdateGUITime00 = Time.realtimeSinceStartup;
		}else if(mUpdateGUICnt==1){
			mUpdateGUITime01 = Time.realtimeSinceStartup;
		}else if(mUpdateGUICnt==2){
			mUpdateGUITime02 = Time.realtimeSinceStartup;
		}
		
		mUpdateGUICnt++;
		
		CSequenceGame.OnGUI();
	}
	
}
