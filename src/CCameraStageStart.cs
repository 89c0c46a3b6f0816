/*
 * Start-of-stage camera that begins at the goal and pans to the player. Init places the target at
 * the goal with the camera CAM_DIST behind it. Begin arms the pan after a wait given in seconds
 * and counted in frames. Update then moves the target toward the player each unpaused frame until
 * it arrives or A is pressed. Arrival sets the end flag that CheckEnd reports.
 */
using UnityEngine;

class CCameraStageStart : PjGlobal, ICameraAlgorithm
{
	private const float MOVE_RATE = 0.5f;
	/// <summary>
	/// 10 units per 15 frames, stored per second, so Update divides it back by the frame rate to
	/// get the per-frame step.
	/// </summary>
	private const float CAM_SPEED_MPS = (10.0f / 15.0f) * PjGlobal.PROJECT_FRAMERATE_F; // 10ドット / 15フレーム.
	private const float CAM_DIST = PjGlobal.SCALE_1 * -10.0f;
	private const float DEF_FOVY = 54f;
	private const float CAM_CHASE_LEN = 2f;
	private const float CAM_CHASE_LENSQ = CAM_CHASE_LEN * CAM_CHASE_LEN;
	private const float CAM_SPEED_SCL_LEN = 30f;
	private const float CAM_SPEED_SCL_MIN = 0.15f;

	private uint mPlayerID;
	private uint mStatus;
	private float mWaitCount;

	private const uint eStat_Begin = (1 << 0);
	private const uint eStat_End = (1 << 1);

	public CCameraStageStart()
	{
		mStatus = 0;
		mWaitCount = 0;

		SetPlayerID(0);
	}

	public void SetPlayerID(uint pl)
	{
		mPlayerID = pl;
	}

	~CCameraStageStart()
	{
	}

	public void Begin(float wait_sec)
	{
		PjGlobal.PSTM_SET_BIT(ref mStatus, eStat_Begin);
		mWaitCount = PjGlobal.PROJECT_SEC_COUNT_F(wait_sec);
	}

	public bool CheckEnd()
	{
		return PjGlobal.PSTM_TEST_BIT(mStatus, eStat_End);
	}
	
	public void Init(SCameraInfo camera)
	{
		camera.mFovyAngDeg = DEF_FOVY;
		if (CRenderManage.GetDivideNum() == 2)
		{
			camera.mFovyAngDeg = camera.mFovyAngDeg * 0.5f;
		}
		Vector3 player_pos = Vector3.zero;
		CKiwiGame.GetGoalPos(mPlayerID, ref player_pos);
		
		camera.mTgtPos = player_pos;
		camera.mTgtPos.z = 0;
		
		camera.mCamPos = camera.mTgtPos;
		camera.mCamPos.z += 
			CAM_DIST * (CRenderManage.GetDivideNum() == 2 ? 2.0f : 1.0f);
	}
	
	public void Update(SCameraInfo camera)
	{
		if (CKiwiGame.CheckPause())
		{
			return;
		}
		
		// The wait counts down only on unpaused frames, since a pause returns earlier.
		if (0 < mWaitCount) {
			mWaitCount--;
			return;
		}
			
		if (PjGlobal.PSTM_TEST_BIT(mStatus, eStat_Begin))
		{
			if (!PjGlobal.PSTM_TEST_BIT(mStatus, eStat_End))
			{
				bool enableSkip = false;
				// An A press clears block cull-check intervals and, further down, forces the
				// arrival branch, so the target jumps straight to the player.
				if (PjGlobal.PSTM_TEST_BIT(CInputDevice.GetButtonTrigger(), CInputDevice.INP_A))
				{
					enableSkip = true;
				}
				
				if (enableSkip)
				{
					CBlockManage.ClearCullCheckInterval();
				}

				Vector3 player_pos = Vector3.zero;
				if (CKiwiGame.GetPlayerPos(mPlayerID, ref player_pos))
				{
					float move_len = CAM_SPEED_MPS * (1.0f / PjGlobal.PROJECT_FRAMERATE_F);

					Vector3 vec = player_pos - camera.mTgtPos;
					// 移動ベクトルの正規化.
					float len = PjGlobal.Vec3NormalizeLen(ref vec);

					// Slows near the end: within 30 units the step scales from 0.15 up to 1. At 15
					// units away, scl = 0.5 * 0.85 + 0.15 = 0.575 of the full step.
					if (CAM_SPEED_SCL_LEN > len)
					{
						float scl = len / CAM_SPEED_SCL_LEN;
						scl = scl * 0.85f + CAM_SPEED_SCL_MIN;
						move_len *= scl;
					}

					if (enableSkip)
					{
						len = 0;
					}
					
					// Arrives when the step would reach or pass the player. The end flag then
					// stops further movement, while the target is still reported each frame.
					if (move_len > len)
					{
						camera.mTgtPos = player_pos;
						PjGlobal.PSTM_SET_BIT(ref mStatus, eStat_End);
					}
					else
					{
						PjGlobal.Vec3Scale(out vec, vec, move_len);
						PjGlobal.Vec3Add(out camera.mTgtPos, camera.mTgtPos, vec);	
					}			

					camera.mTgtPos.z = player_pos.z;

					camera.mCamPos = camera.mTgtPos;
					
					camera.mCamPos.z += 
						CAM_DIST * (CRenderManage.GetDivideNum() == 2 ? 2.0f : 1.0f);
				}
				camera.mFovyAngDeg = DEF_FOVY;
				if (CRenderManage.GetDivideNum() == 2)
				{
					camera.mFovyAngDeg = camera.mFovyAngDeg * 0.5f;
				}
			}
		}

		CKiwiGame.SetCameraTargetPos(mPlayerID, camera.mTgtPos);
	}
};
