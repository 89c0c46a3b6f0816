/*
 * Runs a walking enemy that falls under gravity, moves left or right, turns back at obstacles and
 * dies on one hit. Exec damps mVelocity and adds gravity and walking drive to it and to mAccel.
 * CollisionString and CollisionMap then resolve that motion against strings and map chips, and
 * CollisionMap moves the position and clears mAccel and mOffset. UpdateCharaColli adds sphere
 * push-out into those same fields and handles death. mAnmId tracks the current motion so that run,
 * landing, bata and dead switch only when needed.
 */
using UnityEngine;

class CEnemyMouse : CObjectBase, ICollisionObject
{
	const float SPEED =  0.0005f;
	const float GRAVITY = 0.0027222224f;
	const float ROT_SPEED = 0.2f;		// 回転速度
	const float LANDING_SPEED = -0.06f;	// 接地モーション移行速度
	
	const float VEL_ATT = 0.995f;

	const float RADIUS = 0.5f;
	const float ROT_Y = 65f;
	
	const float PUSH_RATE = 0.5f;
	const float VEL_RATE = 0.25f;
	const float COL_RADIUS = 0.2f;

	const float BATA_SEC = 0.1f;

	const float DRAW_SCALE = 0.5f;

	const int eMotion_Run = 0;
	const int eMotion_Bata = 1;
	const int eMotion_Landing = 2;
	const int eMotion_Dead = 3;
	const int eMotion_Max = 4;

	enum eMotion
	{
		e_eMotion_Run = 0,
		e_eMotion_Bata,
		e_eMotion_Landing,		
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
	/// <summary>
	/// Per-frame force accumulator filled by Exec and UpdateCharaColli; CollisionMap subtracts
	/// RADIUS times it from the move and then clears it.
	/// </summary>
	Vector2	mAccel;
	float	mRotTarget;
	
	int mAnmId;

	int	 mLife;
	int  mCountBata;	// 着陸しなくなってからバタバタモードに入った時間カウント
	
	bool mLanding;
	bool mHitStr;

	// コンストラクタ
	public CEnemyMouse(CTask pParent, SObjectParam obj_param) : base(pParent, obj_param)
	{
		CCollisionObjectManage.EntryObjectEx(this);

        SetTaskID();
        
        mMdl = new CObjectModelEx();
        mMdl.MakeModel(KiwiResource.GetPref((int)NMap.eMap.eMap_Ingame_Mouse));
        ChangeMotion(eMotion_Run);

		// キャラ当り判定を生成
		SEntryColliInfo sphere = PjGlobal.CCM_SHAPE_SPHERE(mPosition.x, mPosition.y, mPosition.z, COL_RADIUS, 1.0f);
		mCharaColliID = NCharaColliSystem.EntryCharacterCollision(sphere, GetTaskID(), CHARACOLLI_CATEGORY.HATE_PLAYER);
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
        mLanding 	= false;
        mCountBata  = 0;
	}
	
	// デストラクタ
	~CEnemyMouse()
	{
	}

	static readonly string[] sMotionNameTbl = {
		"run",
		"bata",
		"landing",
		"dead"
	};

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
		if (mLife <= 0) {
			mLife = 0;
			if (mMdl.CheckMotionEnd()) {
				Kill();
			}
			return;
		}

		mPrevPos = mPosition;
		PjGlobal.Vec2Scale(out mVelocity, mVelocity, VEL_ATT);

		// The move in CollisionMap is velocity minus RADIUS * mAccel, so only half of this frame's
		// gravity shows in this frame's step: from rest, y moves about -0.00136, not -0.00272.
		mAccel.y -= GRAVITY;
		mVelocity.y -= GRAVITY;

		mAccel.x += mDirection.x * SPEED;
		mVelocity.x += mDirection.x * SPEED;

		// Eases 20% of the way toward mRotTarget per call; turning from 65 toward -65 gives 39 on
		// the first step.
		mRotation.y += (mRotTarget - mRotation.y) * ROT_SPEED;

		if (eMotion_Landing == mAnmId && mMdl.CheckMotionEnd()) {
			ChangeMotion(eMotion_Run);
		}
		mMdl.CalcMotion();
	}
	
	// 描画
	public override void Disp()
	{
		// カメラ外にいる場合Culling処理
		bool isCull = CObjectChipBase.CheckCullPos(mPosition, mPlayerID);
		mMdl.SetDrawSwitch(!isCull);
		if (isCull) {
			return;
		}

		// Drawn at half scale and lowered by DRAW_SCALE, with the y rotation mirrored as 180 - y,
		// so 65 draws as 115.
		Vector3 scale;
		PjGlobal.Vec3Scale(out scale, mScale, DRAW_SCALE);
		Vector3 pos = new Vector3(mPosition.x, mPosition.y - DRAW_SCALE, mPosition.z);
		Vector3 rot = mRotation;
		rot.y = 180 - rot.y;
		mMdl.SetMatrix(pos, rot, scale);
	}
	
	/// <summary>
	/// Works from the previous-frame position. A string hit counts as ground, and a first touchdown
	/// faster than LANDING_SPEED starts the landing motion. mHitStr keeps the result for the ground
	/// test in CollisionMap.
	/// </summary>
	public void CollisionString()
	{
		if (mLife <= 0)
		{
			return;
		}

		Vector2 posxy;
		PjGlobal.Vec2Set(out posxy, mPrevPos.x, mPrevPos.y);
		if (CObjectStringManage.ExecCollisionObject(mPlayerID, ref mVelocity, ref mAccel, ref mOffset, ref posxy, RADIUS, RADIUS, VEL_RATE))
		{
			if ((mVelocity.y < LANDING_SPEED) && (eMotion_Landing != mAnmId) && !mLanding)
			{
				ChangeMotion(eMotion_Landing);
			}
			mLanding = true;
			mHitStr = true;
		}
		else
		{
			mHitStr = false;
		}

		UpdateCharaColli();
	}
	
	/// <summary>
	/// Moves x then y against map chips, detects turning, landing and airborne time, applies chip
	/// damage and syncs the collision sphere. Example: velocity.x 0.01 with mAccel.x 0.0005 moves x
	/// by 0.00975 before the chip check.
	/// </summary>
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
		bool chipDamageFlag = false;
		
		mPosition.x += mVelocity.x - RADIUS * mAccel.x + mOffset.x;

		move = map.CollisionObjectX(mPrevPos, ref mPosition, ref mVelocity, RADIUS, RADIUS, ref chipKind);

		// 動かなかったらむきをかえる
		if (move * mDirection.x < 0 || (mPosition.x - mPrevPos.x) * mDirection.x < 0)
		{
			// Turns when the chip check pushed against the walking direction, or when x went
			// backwards since last frame; velocity still opposing the new direction is zeroed.
			mDirection.x = -mDirection.x;
			mRotTarget = -mRotTarget;
			if (mDirection.x * mVelocity.x < 0) {
				mVelocity.x = 0f;
			}
		}
		if (0 != move && CMapChip.TYPE_DAMAGE == chipKind) {
			chipDamageFlag	= true;
		}
		mPosition.y += mVelocity.y - RADIUS * mAccel.y + mOffset.y;

		
		// Y軸が動いてるか
		Vector3 posx = mPrevPos;
		Vector3 posxy = mPosition;
		// Saved before CollisionObjectY can change mVelocity, so the landing test sees the speed
		// at impact.
		float 	tmpVy = mVelocity.y;
		int move1 = map.CollisionObjectY (mPrevPos, ref mPosition, ref mVelocity, RADIUS, RADIUS, ref chipKind);
		// 着地チェック 
		if (move1 > 0)
		{
			if (tmpVy < LANDING_SPEED && eMotion_Landing != mAnmId && !mLanding)
			{
				ChangeMotion(eMotion_Landing);
			}
			mLanding = true;
		}
		else if (!mHitStr)
		{
			mLanding = false;
		}
		if (0 != move1 && CMapChip.TYPE_DAMAGE == chipKind) {
			chipDamageFlag	= true;
		}
		// A second Y check runs from points one RADIUS ahead in the walking direction; if it
		// returns 0 while grounded, the mouse turns back and returns to its previous x.
		posx.x 		+= mDirection.x*RADIUS;
		posxy.x		+= mDirection.x*RADIUS;
		
		// 移動ブロック用
		move = map.CollisionObjectY(posx, ref posxy, ref mVelocity, RADIUS, RADIUS, ref chipKind);
		if(move == 0 && move1 > 0)
		{
			mDirection.x = -mDirection.x;
			mPosition.x = mPrevPos.x;
			mVelocity.x = 0;
			mRotTarget = -mRotTarget;

		}
		

		// バタバタ
		mCountBata++;
		// mCountBata counts airborne CollisionMap calls; once it reaches the frame count for
		// BATA_SEC, the bata motion starts with a 0.05 blend.
		if (mLanding) {
			mCountBata = 0;
		}
		if (mCountBata >= PjGlobal.PROJECT_SEC_COUNT( BATA_SEC ) && !mLanding && (eMotion_Bata != mAnmId)) {
			ChangeMotion(eMotion_Bata, 0.05f);
			mMdl.SetMotionUpdateRate(1f);
		}
		
		// モーション変更
		if (mLanding && (eMotion_Run != mAnmId) && (eMotion_Landing != mAnmId)) {
			ChangeMotion(eMotion_Run);
		}

		// Both are rebuilt each frame, so clearing them keeps a push or force from being applied
		// twice.
		PjGlobal.Vec2Clear(out mOffset);
		PjGlobal.Vec2Clear(out mAccel);
		
		// キャラ当り判定位置更新
		NCharaColliSystem.SetPositionSingle(mCharaColliID, mPosition);
		
		if (chipDamageFlag) {
			SetLife(mLife - 1);	
		}
	}

	void UpdateCharaColli()
	{
		if (mLife <= 0) {
			return;
		}
		
		uint hitNum = NCharaColliSystem.CheckHit(mCharaColliID, CHARACOLLI_CATEGORY.HIT_PLAYER_ATTACK | CHARACOLLI_CATEGORY.HATE_PLAYER, NCharaColliUtil.GetSearchTreeType(mPlayerID));
		if(0 < hitNum) {
			for (uint index = 0; index < hitNum; ++index) {
				// 当たり判定キャラクター情報
				NCharaColliSystem_Define.SCheckHitWork hitWork ;
				NCharaColliSystem.GetHitInfo(out hitWork, index);
				CSphere sphere0 = new CSphere();
				CSphere sphere1 = new CSphere();
				NCharaColliSystem.GetSphereInfoSingle(mCharaColliID, ref sphere1);
				NCharaColliSystem.GetSphereInfoSingle(hitWork.hit_id, ref sphere0);
				
				// Push is the unit vector from the other centre to this one, times the overlap r0
				// + r1 - len. Radii of 0.2 each at distance 0.3 give an overlap of 0.1, adding
				// 0.05 to mOffset and mAccel and 0.025 to mVelocity. Coincident centres have no
				// direction and are skipped.
				Vector3 vec = sphere1.C - sphere0.C;
				float len = PjGlobal.Vec3Len(vec);
				if (len == 0) {
					continue;
				}
				
				PjGlobal.Vec3Scale(out vec, vec, 1f / len);
				PjGlobal.Vec3Scale(out vec, vec, sphere0.r + sphere1.r - len);
				mOffset.x += vec.x * PUSH_RATE;
				mOffset.y += vec.y * PUSH_RATE;
				
				mAccel.x += vec.x * PUSH_RATE;
				mAccel.y += vec.y * PUSH_RATE;
				
				mVelocity.x += vec.x * VEL_RATE;
				mVelocity.y += vec.y * VEL_RATE;
			}
		}
		
		uint hitNum1 = NCharaColliSystem.CheckHit(mCharaColliID, CHARACOLLI_CATEGORY.PLAYER_VULNERABLE, NCharaColliUtil.GetSearchTreeType(mPlayerID));
		if(0 < hitNum1)
		{
			// 死亡
			if (mLife > 0)
			{
				SetLife(mLife - 1);
				mPosition.z = -1;
			}
		}
	}

    //========================================
    // モーションを変更する.
    // motion_id : モーションID.
    // 直ぐに切り替える.
    //========================================
	public void ChangeMotion(int motion_id)
    {
		ChangeMotion(motion_id, 0, false);
	}

    //========================================
    // モーションを変更する.
    // motion_id : モーションID.
    // link_sec : 補間秒数.
    //========================================
	public void ChangeMotion(int  motion_id, float link_sec)
    {
		ChangeMotion(motion_id, link_sec, false);
	}
	
    //========================================
    // モーションを変更する.
    // motion_id : モーションID.
    // link_sec : 補間秒数.
    // sync : true=同期させる, false=同期させない.
    //========================================
    public void ChangeMotion(int motion_id, float link_sec, bool sync)
    {
		// Out-of-range ids are ignored and leave mAnmId unchanged.
		if (!(0 <= motion_id && motion_id < sMotionNameTbl.Length)) {
			return;
		}
        mMdl.ChangeMotion(sMotionNameTbl[motion_id], link_sec, sync);
		mAnmId = motion_id;
	}

	/// <summary>
	/// Life at or below zero starts the death: dead motion, search off, rotation snapped, sound and
	/// score. Exec then calls Kill once the motion ends.
	/// </summary>
	void SetLife(int life)
	{
		mLife = life;
		if (mLife <= 0) {
			ChangeMotion(eMotion_Dead);
			NCharaColliUtil.SetValid_Search(mPlayerID, mCharaColliID, false);
			mRotation.y = mRotTarget;

			CSoundManage.Play(SND_OBJ_ENEMY_MOUSE);
			
			CObjectKiwi player = CKiwiGame.GetPlayer(mPlayerID);
			if (player != null) {
				player.GainScore(SCORE_BEAT_ENEMY);
			}
		}
	}
}
