/*
 * Runs a flying enemy that moves only along y, pauses briefly after each reversal and turns to
 * face the player position read in Exec. Exec damps velocity and, once the pause counter mCount
 * has run out, adds drive to mVelocity and mAccel. CollisionMap applies the y move, reverses on
 * blockage, restarts the pause and clears the per-frame fields. CollisionString runs
 * UpdateCharaColli for y push-out from player attacks and for death on touching the player's
 * vulnerable category.
 */
using UnityEngine;

class CEnemyYMover : CObjectBase, ICollisionObject
{
	const float SPEED =  0.0005f;
	const float ROT_SPEED = 0.2f;		// 回転速度

	const float VEL_ATT = 0.995f;

	const float RADIUS = 0.5f;
	const float ROT_Y = 65f;
	
	const float PUSH_RATE = 0f;
	const float VEL_RATE = 0.25f;
	const float WAIT_SEC = 0.333f;
	const float COL_RADIUS = 0.2f;

	const float DRAW_SCALE = 0.5f;

	const int eMotion_Fly = 0;
	const int eMotion_Dead = 1;
	const int eMotion_Max = 2;

	enum eMotion
	{
		e_eMotion_Fly = 0,
		e_eMotion_Dead,
		e_eMotion_Max
	};

    // メンバ変数
    CObjectModelEx mMdl;
	CHARACOLLI_ID mCharaColliID;
    
	Vector3	mPrevPos;
	Vector2	mVelocity;
	Vector2	mDirection;
	Vector2 mOffset;						// 壁から押されることによる位置補正
	Vector2	mAccel;
	float	mRotTarget;
	
	int	 mLife;
	/// <summary>
	/// Frames left before drive resumes; set from WAIT_SEC on each reversal and counted down in
	/// Exec.
	/// </summary>
	int	 mCount;

	// コンストラクタ
	public CEnemyYMover(CTask pParent, SObjectParam obj_param) : base(pParent, obj_param)
	{
		CCollisionObjectManage.EntryObjectEx(this);

        SetTaskID();
        
        mMdl = new CObjectModelEx();
        mMdl.MakeModel(KiwiResource.GetPref((int)NMap.eMap.eMap_Ingame_Mover_X));

		// キャラ当り判定を生成
		SEntryColliInfo sphere = PjGlobal.CCM_SHAPE_SPHERE(mPosition.x, mPosition.y, mPosition.z, COL_RADIUS, 1.0f);
		mCharaColliID = NCharaColliSystem.EntryCharacterCollision(sphere, GetTaskID(), CHARACOLLI_CATEGORY.ENEMY);
		NCharaColliUtil.SetValid_Search(mPlayerID, mCharaColliID, true);
		// 位置反映
		NCharaColliSystem.SetPositionSingle(mCharaColliID, mPosition);

		PjGlobal.Vec2Clear(out mVelocity);
		PjGlobal.Vec2Clear(out mAccel);
		PjGlobal.Vec2Clear(out mOffset);
		PjGlobal.Vec2Set(out mDirection, 0, 1);
		mRotation.y = ROT_Y;
		mRotTarget = ROT_Y;
		
        mLife 		= 1;
        mCount		= 0;
	}
	
	static readonly string[] sMotionNameTbl = {
	    "fly",
	    "dead"
	};
    
	// デストラクタ
	~CEnemyYMover()
	{
	}

    // インスタンス消滅時に呼ばれる
    public override void Dispose()
    {
        PjGlobal.PSTM_SAFE_DELETE(mMdl);
        mMdl = null;

		// キャラクター当り判定を解除
		NCharaColliSystem.ReleaseCharacterCollision(mCharaColliID);
		CCollisionObjectManage.ReleaseObjectEx(this);

		// 継承の一番上のクラスでは他の記述はしない
		base.Dispose();
    }
	
	// 実行
	public override void Exec()
	{
		if (mLife <= 0) {
			mLife = 0;
			if (mMdl.CheckMotionEnd()) {
				Kill();
			}
			return;
		}

		mPrevPos = mPosition;
		PjGlobal.Vec2Scale(out mVelocity, mVelocity, VEL_ATT);

		
		// Drive is skipped while the count is still non-negative after decrement: a count of N
		// gives N Exec calls with damping only, then drive on every call with mCount held at 0.
		mCount--;
		if (mCount < 0) {
			mAccel.y += mDirection.y * SPEED;
			mVelocity.y += mDirection.y * SPEED;
			mCount = 0;
			
		}
		
		
		Vector3 charaPos = Vector3.zero;
		CKiwiGame.GetPlayerPos(0, ref charaPos);
		
		// Faces with -ROT_Y when the player is at a smaller x than this enemy, otherwise with
		// +ROT_Y, eased 20% per call.
		if (charaPos.x < mPosition.x) {
			mRotTarget = -ROT_Y;
		} else {
			mRotTarget = ROT_Y;
		}
		
		mRotation.y += (mRotTarget - mRotation.y) * ROT_SPEED;
	}
	
	// 描画
	public override void Disp()
	{
		// カメラ外にい場合Culling処理
		bool isCull = CObjectChipBase.CheckCullPos(mPosition, mPlayerID);
		mMdl.SetDrawSwitch(!isCull);
		if (isCull) {
			return;
		}
				
		// Drawn at half scale and lowered by DRAW_SCALE, with the y rotation mirrored as 180 - y.
		Vector3 pos = new Vector3(mPosition.x, mPosition.y - DRAW_SCALE, mPosition.z);

		Vector3 scale;
		PjGlobal.Vec3Scale(out scale, mScale, DRAW_SCALE);
		Vector3 rot = mRotation;
		rot.y = 180 - rot.y;
		mMdl.SetMatrix(pos, rot, scale);
	}
	
	public void CollisionString()
	{
		if (mLife <= 0)
		{
			return;
		}
		
		UpdateCharaColli();
	}
	
	public void CollisionMap()
	{
		if (mLife <= 0)
		{
			return;
		}

		CMap map = CKiwiGame.GetMap(mPlayerID);
		if (map == null) {
			return;
		}
			
		int move 	= 0;	// 動いた量
		int chipKind = 0;
		
		// Only y is moved: velocity minus half the accumulated force plus push offset.
		mPosition.y += mVelocity.y - RADIUS * mAccel.y + mOffset.y;

		move = map.CollisionObjectY(mPrevPos, ref mPosition, ref mVelocity, RADIUS, RADIUS, ref chipKind);

		// 動かなかったらむきをかえる
		if (move * mDirection.y < 0 || (mPosition.y - mPrevPos.y) * mDirection.y < 0)
		{
			// Reverses when the chip check pushed against the travel direction, or when y went
			// backwards since last frame, then starts the WAIT_SEC pause read by Exec.
			mDirection.y = -mDirection.y;	

			mCount 		= PjGlobal.PROJECT_SEC_COUNT( WAIT_SEC );
		}
		
		// Cleared so that each frame's drive and push are applied once.
		PjGlobal.Vec2Clear(out mOffset);
		PjGlobal.Vec2Clear(out mAccel);
		
		// キャラ当り判定位置更新
		NCharaColliSystem.SetPositionSingle(mCharaColliID, mPosition);
	}

	void UpdateCharaColli()
	{
		if (mLife <= 0) {
			return;
		}
		
		// Only player attack spheres push this enemy, and only along y.
		uint hitNum = NCharaColliSystem.CheckHit(mCharaColliID, CHARACOLLI_CATEGORY.HIT_PLAYER_ATTACK, NCharaColliUtil.GetSearchTreeType(mPlayerID));
		if(0 < hitNum) {
			for (uint index = 0; index < hitNum; ++index) {
				// 当たり判定キャラクター情報
				NCharaColliSystem_Define.SCheckHitWork hitWork ;
				NCharaColliSystem.GetHitInfo(out hitWork, index);
				CSphere sphere0 = new CSphere();
				CSphere sphere1 = new CSphere();
				NCharaColliSystem.GetSphereInfoSingle(mCharaColliID, ref sphere1);
				NCharaColliSystem.GetSphereInfoSingle(hitWork.hit_id, ref sphere0);
				
				Vector3 vec = sphere1.C - sphere0.C;
				float len = PjGlobal.Vec3Len(vec);

				if (len == 0) {
					continue;
				}
				PjGlobal.Vec3Scale(out vec, vec, 1f / len);
				// vec is the unit direction from the other centre times the overlap r0 + r1 - len;
				// an overlap of 0.1 adds 0.05 to mOffset.y and 0.025 to mAccel.y and mVelocity.y.
				// Coincident centres are skipped.
				PjGlobal.Vec3Scale(out vec, vec, sphere0.r + sphere1.r - len);
				
				mOffset.y += vec.y * 0.5f;
				
				mAccel.y += vec.y * VEL_RATE;
				
				mVelocity.y += vec.y * VEL_RATE;
			}
		}
		
		uint hitNum1 = NCharaColliSystem.CheckHit(mCharaColliID, CHARACOLLI_CATEGORY.PLAYER_VULNERABLE, NCharaColliUtil.GetSearchTreeType(mPlayerID));
		if(0 < hitNum1)
		{
			// 死亡
			if (mLife > 0)
			{
				// Contact with the vulnerable category costs the single life and starts the death
				// sequence here; Exec then calls Kill when the dead motion ends.
				mLife--;
				mPosition.z = -1;

				ChangeMotion(eMotion.e_eMotion_Dead);
				NCharaColliUtil.SetValid_Search(mPlayerID, mCharaColliID, false);
				mRotation.y = mRotTarget;

				CSoundManage.Play(SND_OBJ_ENEMY_CROW);
				CObjectKiwi player = CKiwiGame.GetPlayer(mPlayerID);
				if (player != null) {
					player.GainScore(SCORE_BEAT_ENEMY);
				}
			}
		}
	}

    //========================================
    // モーションを変更する.
    // motion_id : モーションID.
    //========================================
    void ChangeMotion(eMotion motion_id)
    {
		// Out-of-range ids are ignored.
		if (!(0 <= (int)motion_id && (int)motion_id < sMotionNameTbl.Length)) {
			return;
		}
        mMdl.ChangeMotion(sMotionNameTbl[(int)motion_id]);
	}
}
