/*
 * Camera that follows a player with a look-ahead taken from smoothed movement. Update smooths the
 * per-frame movement, clamps it, eases an offset toward it and adds that offset to the player
 * position. It moves the camera in X and Y only when that point lies beyond CAM_CHASE_LEN, and
 * eases Z toward a table distance. Init and SetPos seed the stored positions that the next Update
 * measures from.
 */
using UnityEngine;

class CCameraScroll : PjGlobal, ICameraAlgorithm
{
	private const float MOVE_RATE = 0.5f;
	private const float DEF_FOVY = 54f;
	private const float CAM_CHASE_LEN = 0.5f;
	private const float CAM_CHASE_LENSQ = CAM_CHASE_LEN * CAM_CHASE_LEN;

	/// <summary>
	/// Camera Z distances indexed by mCameraDist, which the constructor sets to 1.
	/// </summary>
	private float[] camera_dist_tbl = {
		PjGlobal.SCALE_1 * -8.0f,
		PjGlobal.SCALE_1 * -10.0f,
		PjGlobal.SCALE_1 * -26.0f,
	};
	
	private uint mPlayerID;
	private Vector3 mPlayerMoveOffset;
	private Vector3 mPlayerPosOld;
	private Vector3 mPosition;
	private uint mCameraDist;
	private Vector3 mOldPosSub;

	public CCameraScroll()
	{
		mCameraDist = 1;
		PjGlobal.Vec3Clear(out mPosition);
		PjGlobal.Vec3Clear(out mPlayerMoveOffset);
		PjGlobal.Vec3Clear(out mPlayerPosOld);
		PjGlobal.Vec3Clear(out mOldPosSub);

		SetPlayerID(0);
	}

	public void SetPlayerID(uint pl)
	{
		mPlayerID = pl;
	}

	~CCameraScroll()
	{
	}
	
	public void Init(SCameraInfo camera)
	{
		camera.mFovyAngDeg = DEF_FOVY;
		mPosition = camera.mCamPos;
		mPlayerPosOld = camera.mCamPos;
		return;
	}
	
	public void Update(SCameraInfo camera)
	{
		if (CKiwiGame.CheckPause())
		{
			CKiwiGame.SetCameraTargetPos(mPlayerID, camera.mTgtPos);
			return;
		}
		
		var pc = CKiwiGame.GetPlayer(mPlayerID);
		if (pc == null)
		{
			return;
		}
		
		if (pc.CheckStatus((int)CObjectKiwi.EKiwiStatusFlag.Dead))
		{
			return;
		}

		//--- カーソル速度計算.
		Vector3 pl_pos = pc.GetPosition();
		// Copying the camera Z keeps the movement and chase vectors in the XY plane.
		pl_pos.z = mPosition.z;
		Vector3 player_mspeed = pl_pos - mPlayerPosOld;
		if (!CheckStringWorkOn())
		{
			// Moves the smoothed movement 1.5 percent (0.30/20) of the way toward the raw movement
			// each frame; while string work is on, the last value is held instead.
			PjGlobal.Vec3Sub(out player_mspeed, player_mspeed, mOldPosSub);
			PjGlobal.Vec3Scale(out player_mspeed, player_mspeed, 0.30f / 20f);
			PjGlobal.Vec3Add(out player_mspeed, mOldPosSub, player_mspeed);
			mOldPosSub = player_mspeed;
		}
		else
		{
			player_mspeed = mOldPosSub;
		}

		Vector3 temp = player_mspeed;
		mPlayerPosOld = pl_pos;

		//--- 速度はNGでも（-mps～+mps）に丸め込む.
		float t = temp.x * PjGlobal.PROJECT_FRAMERATE;
		if (2.0f < PjGlobal.PSTM_ABS(t))
		{
			t = 0.0f > t ? -2.0f : 2.0f;
		}
		temp.x = t;
		t = temp.y * PjGlobal.PROJECT_FRAMERATE;
		if (2.5f < PjGlobal.PSTM_ABS(t))
		{
			t = 0.0f > t ? -2.5f : 2.5f;
		}
		temp.y = t;

		// The look-ahead offset closes 30 percent of its gap to the clamped value each frame.
		Vector3 diff = temp - mPlayerMoveOffset;
		PjGlobal.Vec3Scale(out diff, diff, 0.3f);
		PjGlobal.Vec3Add(out mPlayerMoveOffset, mPlayerMoveOffset, diff);
		PjGlobal.Vec3Add(out pl_pos, pl_pos, mPlayerMoveOffset);
		
		//--- チェイス移動.
		Vector3 chase_vec = pl_pos - mPosition;
		float chase_len = PjGlobal.Vec3NormalizeLen(ref chase_vec);
		if (CAM_CHASE_LEN < chase_len)
		{
			// Only the distance beyond the dead zone is closed, half of it per frame: at 2.5 away
			// the camera moves (2.5 - 0.5) * 0.5 = 1.0.
			chase_len -= CAM_CHASE_LEN;
			PjGlobal.Vec3Scale(out chase_vec, chase_vec, chase_len * MOVE_RATE);
			chase_vec.z = 0.0f;
			PjGlobal.Vec3Add(out mPosition, mPosition, chase_vec);
		}

		//--- ズームアウト対応.
		float camera_offset_z = camera_dist_tbl[mCameraDist];
		// With 2 render divisions the distance doubles, and further down the field of view halves.
		if (CRenderManage.GetDivideNum() == 2)
		{
			camera_offset_z = camera_offset_z * 2;
		}
		mPosition.z += (camera_offset_z - mPosition.z) * MOVE_RATE;
		
		//--- 現在の位置.
		Vector3 target_offset;
		Vector3 camera_offset;
		target_offset = mPosition;
		target_offset.z = 0f;

		camera_offset = mPosition;

		camera.mCamPos = camera_offset;
		camera.mTgtPos = target_offset;
		
		//--- ズームアウト対応.
		camera.mFovyAngDeg = DEF_FOVY;
		if (CRenderManage.GetDivideNum() == 2)
		{
			camera.mFovyAngDeg *= 0.5f;
		}
		
		CKiwiGame.SetCameraTargetPos(mPlayerID, camera.mTgtPos);
	}

	public void SetPos(Vector3 pos)
	{
		mPosition = pos;
		mPosition.z = camera_dist_tbl[mCameraDist];
		mPlayerPosOld = mPosition;
		PjGlobal.Vec3Clear(out mOldPosSub);
		PjGlobal.Vec3Clear(out mPlayerMoveOffset);
	}

	private bool CheckStringWorkOn()
	{
		return CObjectStringManage.CheckStringOnWork_World(mPlayerID);
	}
}
