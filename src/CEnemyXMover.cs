/*
 * Runs a flying enemy that moves only along x, with no gravity, and reverses when map chips stop
 * it. Exec damps velocity and adds drive to mVelocity and mAccel. CollisionMap applies the x move,
 * turns on blockage and clears the per-frame fields. CollisionString runs UpdateCharaColli, which
 * adds x push-out from player attacks and handles death on touching the player's vulnerable
 * category. After death, Exec waits for the dead motion to end and then calls Kill.
 */
using UnityEngine;

class CEnemyXMover : CObjectBase, ICollisionObject
{
	const float SPEED =  0.0005f;
	const float ROT_SPEED = 0.2f;		// 回転速度

	const float VEL_ATT = 0.995f;

	const float RADIUS = 0.5f;
	const float ROT_Y = 65f;
	
	const float PUSH_RATE = 0f;
	const float VEL_RATE = 0.25f;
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
    public CObjectModelEx mMdl;
	public CHARACOLLI_ID mCharaColliID;

	Vector3	mPrevPos;
	Vector2	mVelocity;
	Vector2	mDirection;
	Vector2 mOffset;						// 壁から押されることによる位置補正
	Vector2	mAccel;
	float	mRotTarget;
	
	int	 mLife;

	// コンストラクタ
	public CEnemyXMover(CTask pParent, SObjectParam obj_param) : base(pParent, obj_param)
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
		PjGlobal.Vec2Set(out mDirection, 1f, 0);
		mRotation.y = ROT_Y;
		mRotTarget = ROT_Y;
		
        mLife 		= 1;
	}
	
	static readonly string[] sMotionNameTbl = {
	    "fly",
	    "dead"
	};
	
	// デストラクタ
	~CEnemyXMover()
	{
	}

    // インスタンス消滅時に呼ばれる
    public override void Dispose()
    {
        PjGlobal.PSTM_SAFE_DELETE(mMdl);
        mMdl = null;

		// キャラクター当り判定を解除
		NCharaColliSystem.ReleaseCharacterCollision(ref mCharaColliID);
		CCollisionObjectManage.ReleaseObjectEx(this);

		// 継承の一番上のクラスでは他の記述はしない
		base.Dispose();
    }
	
	// 実行
	public override void Exec()
	{
		// Dead objects skip movement and only wait for the dead motion to end.
		if (mLife <= 0) {
			mLife = 0;
			if (mMdl.CheckMotionEnd()) {
				Kill();
			}
			return;
		}

		mPrevPos = mPosition;
		PjGlobal.Vec2Scale(out mVelocity, mVelocity, VEL_ATT);

		// Drive is added to both velocity and mAccel; CollisionMap subtracts RADIUS * mAccel, so
		// half of it shows in this frame's step.
		mAccel.x += mDirection.x * SPEED;
		mVelocity.x += mDirection.x * SPEED;

		// Eases 20% toward mRotTarget per call, so 65 toward -65 gives 39 on the first step.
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

		Vector3 pos = new Vector3(mPosition.x, mPosition.y - DRAW_SCALE, mPosition.z);
		Vector3 scale;
		PjGlobal.Vec3Scale(out scale, mScale, DRAW_SCALE);
		Vector3 rot = mRotation;
		// The y rotation is mirrored for drawing, so 65 draws as 115 and -65 as 245.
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
		
		// Only x is moved: velocity minus half the accumulated force plus push offset, e.g. 0.01 -
		// 0.5 * 0.0005 = 0.00975.
		mPosition.x += mVelocity.x - RADIUS * mAccel.x + mOffset.x;

		move = map.CollisionObjectX(mPrevPos, ref mPosition, ref mVelocity, RADIUS, RADIUS, ref chipKind);

		// 動かなかったらむきをかえる
		if (move * mDirection.x < 0 || (mPosition.x - mPrevPos.x) * mDirection.x < 0)
		{
			// Reverses when the chip check pushed against the walking direction, or when x went
			// backwards since last frame; the model turns through mRotTarget.
			mDirection.x = -mDirection.x;	

			mRotTarget = -mRotTarget;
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
		
		// Only player attack spheres push this enemy, and only along x.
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
				// vec becomes the unit direction from the other centre times the overlap; an
				// overlap of 0.1 adds 0.05 to mOffset.x and 0.025 to mAccel.x and mVelocity.x.
				PjGlobal.Vec3Scale(out vec, vec, sphere0.r + sphere1.r - len);
				
				mOffset.x += vec.x * 0.5f;
				
				mAccel.x += vec.x * VEL_RATE;
				
				mVelocity.x += vec.x * VEL_RATE;
			}
		}
		
		uint hitNum1 = NCharaColliSystem.CheckHit(mCharaColliID, CHARACOLLI_CATEGORY.PLAYER_VULNERABLE, NCharaColliUtil.GetSearchTreeType(mPlayerID));
		if(0 < hitNum1)
		{
			// 死亡
			if (mLife > 0)
			{
				// Contact with the vulnerable category costs the single life and starts the death
				// sequence directly: z moved to -1, dead motion, search off, rotation snapped,
				// sound and score.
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
