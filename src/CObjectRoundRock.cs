/** @file      CObjectRoundRock.cs
 *  @version   0.0
 *  @date      2015.5.31
 *  @brief     
 */

/* ======================================================================= */
/* include                                                                 */
/* ======================================================================= */
using UnityEngine;

/* ---------------------------------------------------------------
    class CObjectRoundRock
    @brief : CObjectRoundRockクラス
*/
class CObjectRoundRock : CObjectBase, ICollisionObject {
	// 半径
	public const float RADIUS = 0.5f;
	// 重力
	public const float GRAVITY = 0.0027222224f;
	// 移動量減衰
	const float VEL_ATT = 0.98f;
	// ボードからの押し出し量
	const float PUSH_RATE = 0.5f;
	// 移動量レート
	const float VEL_RATE = 0.25f;
	// キャラクター押し出し用の半径
	private const float COL_RADIUS = 0.5f;
	// 当たり範囲の最低速さ
	private const float COL_SPEED = 0.00001f;
	// モデル
	private CObjectModelEx mMdl;
	// 当たり情報
	private CHARACOLLI_ID mCharaColliID;
	// 攻撃当たり
	private CHARACOLLI_ID mCC_Attack;
	// 前回の位置
	private Vector3 mPrevPos;
	// 移動量
	private Vector2 mVelocity;
	/// <summary>
	/// One-shot displacement pushed in by collisions; CollisionMap(CMap) adds it to the position
	/// once and then clears it.
	/// </summary>
	private Vector2 mOffset;
	private Vector2 mAccel;  // 加速度(方向性つき)

	/*
	    関数名   CObjectRoundRock
	    @brief  : コンストラクタ
	    @return : なし
	    @param  : なし
	*/
	public CObjectRoundRock(CTask pParent, SObjectParam obj_param) : base(pParent, obj_param) {
		// あたり判定対象として登録
		CCollisionObjectManage.EntryObjectEx(this);
		// タスクIDを割り当てます
		SetTaskID();
		// モデル
		mMdl = new CObjectModelEx();
		if (mMdl != null) {
			mMdl.MakeModel(KiwiResource.GetPref((int)KiwiResource.Path.OBJ_ROUND_ROCK));
		}
		// 当たり情報登録
		SEntryColliInfo Shp = CCM_SHAPE_SPHERE(mPosition.x, mPosition.y, mPosition.z, RADIUS, 1f);
		// キャラとの当たり
		mCharaColliID = NCharaColliSystem.EntryCharacterCollision(Shp, GetTaskID(), CHARACOLLI_CATEGORY.cv_CC_CATEGORY_ROUNDROCK);
		// The body sphere stays searchable for the rock's whole life, while the attack sphere
		// registered below is switched on and off by speed in Exec.
		NCharaColliUtil.SetValid_Search(mPlayerID, mCharaColliID, true);
		NCharaColliSystem.SetPushLevel(mCharaColliID, NCharaColliSystem_Define.EPushLevel.cv_CC_PUSHLEVEL_MIDDLE);
		// 攻撃判定
		SEntryColliInfo Shp_Attack = CCM_SHAPE_SPHERE(mPosition.x, mPosition.y, mPosition.z, RADIUS, 1f);
		mCC_Attack = NCharaColliSystem.EntryCharacterCollision(Shp_Attack, GetTaskID(), CHARACOLLI_CATEGORY.cv_CC_CATEGORY_ROUNDROCK_ATK);
		NCharaColliUtil.SetValid_Search(mPlayerID, mCC_Attack, true);
		NCharaColliSystem.SetPushLevel(mCC_Attack, NCharaColliSystem_Define.EPushLevel.cv_CC_PUSHLEVEL_MIDDLE);
		// 加速度
		Vec2Clear(out mAccel);
	}
	/// <summary>
	/// Private accessors over the rock's own velocity and offset fields.
	/// </summary>
	Vector2 GetVelocity() {
		return mVelocity;
	}
	Vector2 GetOffset() {
		return mOffset;
	}
	/*
	    関数名   ~CObjectRoundRock
	    @brief  : デストラクタ
	    @return : なし
	    @param  : なし
	*/
	~CObjectRoundRock() {
	}
	/*
	    関数名   Dispose
	    @brief  : 廃棄処理
	    @return : なし
	    @param  : なし
	*/
	public override void Dispose() {
		// SAFE_DELETE
		PSTM_SAFE_DELETE(mMdl);
		mMdl = null;
		// キャラクター当たり解放
		NCharaColliSystem.ReleaseCharacterCollision(ref mCharaColliID);
		NCharaColliSystem.ReleaseCharacterCollision(ref mCC_Attack);
		// あたり判定オブジェクトから除去
		CCollisionObjectManage.ReleaseObjectEx(this);
		// 継承クラスの廃棄処理
		base.Dispose();
	}
	/*
	    関数名   Exec
	    @brief  : 実行
	    @return : なし
	    @param  : なし
	*/
	public override void Exec() {
		// Snapshot taken before any movement this frame; map collision, the rolling rotation, the
		// sound checks and string collision all measure against it.
		mPrevPos = mPosition;
		// 重さ
		// ある程度の速さになると攻撃当たりに
		float LenSq = Vec2LenSq(mVelocity);
		// The threshold is on squared speed, so 0.00001 means about 0.0032 units per frame; slower
		// rocks cannot hurt anything.
		if (LenSq > COL_SPEED) {
			NCharaColliUtil.SetValid_Search(mPlayerID, mCC_Attack, true);
		} else {
			NCharaColliUtil.SetValid_Search(mPlayerID, mCC_Attack, false);
		}
		// 永久に動くと気持ち悪いので減速しましょう
		Vec2Scale(out mVelocity, mVelocity,  VEL_ATT);
		// Gravity goes into both accel and velocity. From rest: velocity.y becomes -G and accel.y
		// becomes -G, so CollisionMap moves y by -G + 0.5G = -0.5G, the average of the old and new
		// speeds.
		mAccel.y -= GRAVITY;
		mVelocity.y -= GRAVITY;
	}
	/*
	    関数名   Disp
	    @brief  : 描画
	    @return : なし
	    @param  : なし
	*/
	public override void Disp() {
		// Drawing only pushes the transform to the model; no culling runs here.
		mMdl.SetMatrix(mPosition, mRotation, mScale);
	}
	/*
	    関数名   CollisionString
	    @brief  : 文字と当たり
	    @return : なし
	    @param  : なし
	*/
	public void CollisionString() {
		// The string manager works in 2D, so only x and y of the previous position are passed.
		Vector2 prev_pos = new Vector2();
		Vec2Set(out prev_pos, mPrevPos.x, mPrevPos.y);
		// プレイヤー別に処理を分けて実行
		CObjectStringManage.ExecCollisionObject(mPlayerID,
			ref mVelocity,
			ref mAccel,
			ref mOffset,
			ref prev_pos,
			COL_RADIUS,
			RADIUS,
			VEL_RATE
		);
		// 文字との衝突で発生したずれを、キャラクター当たりへ反映させる
		UpdateCharaColli();
	}
	/*
	    関数名   CollisionMap
	    @brief  : マップとの当たり
	    @return : なし
	    @param  : なし
	*/
	public void CollisionMap() {
		// Position changes only inside CollisionMap(CMap), so with no map for this player the rock
		// does not move at all this frame.
		CMap map = CKiwiGame.GetMap(mPlayerID);
		if (map != null) {
			CollisionMap(map);
		}
	}
	/*
	    関数名   CollisionMap
	    @brief  : マップとの当たり
	    @return : なし
	    @param  : なし
	*/
	public void CollisionMap(CMap map) {
		// chip_type is filled by each axis test and read right after it.
		int hit = 0;
		float keep;
		int chip_type = 0;
		// 横
		// 座標を動かします
		mPosition.x += mVelocity.x - 0.5f * mAccel.x + mOffset.x;
		keep = mPosition.x;
		// If the hit chip is a broken block and the rock is still fast enough, the position the
		// map pushed back is undone, so the rock keeps the moved position.
		hit = map.CollisionObjectX(mPrevPos, ref mPosition, ref mVelocity, RADIUS, 0.5f, ref chip_type);
		if ((chip_type == CMapChip.TYPE_BROKEN_BLOCK) && (Vec2LenSq(mVelocity) > COL_SPEED)) {
			// 値が戻ってしまったので、戻す
			mPosition.x = keep;
		}
		// 回転も変えておく
		float angl = (mPosition.x - mPrevPos.x) * 180f / 3.14159f;
		mRotation.z -= angl;
		// The rolling sound needs both a map hit and real movement on this axis since the
		// snapshot.
		if ((hit != 0) && mPosition.x != mPrevPos.x) {
			// 回転サウンド再生
			CSoundManage.Play((int)CSoundDefine.SOUND_GLOBAL_ID.GLB_SE_OBJ_MOVE);
		}
		// 縦
		// 座標を動かします
		mPosition.y += mVelocity.y - 0.5f * mAccel.y + mOffset.y;
		keep = mPosition.y;
		hit = map.CollisionObjectY(mPrevPos, ref mPosition, ref mVelocity, RADIUS, 0.5f, ref chip_type);
		if ((chip_type == CMapChip.TYPE_BROKEN_BLOCK) && (Vec2LenSq(mVelocity) > COL_SPEED)) {
			// 値が戻ってしまったので、戻す
			mPosition.y = keep;
		}
		if ((hit != 0) && mPosition.y != mPrevPos.y) {
			// 回転サウンド再生
			CSoundManage.Play((int)CSoundDefine.SOUND_GLOBAL_ID.GLB_SE_OBJ_MOVE);
		}
		// Offset and accel are per-frame inputs; clearing them here keeps them from being applied
		// again next frame.
		Vec2Clear(out mOffset);
		Vec2Clear(out mAccel);
		// キャラクター当たり
		NCharaColliSystem.SetPositionSingle(mCharaColliID, mPosition, false);
		NCharaColliSystem.SetPositionSingle(mCC_Attack, mPosition, false);
	}
	/*
	    関数名   UpdateCharaColli
	    @brief  : キャラクターの当たりへ反映
	    @return : なし
	    @param  : なし
	*/
	void UpdateCharaColli() {
		// Only overlaps with string and other round-rock spheres are resolved here.
		uint hit_num = NCharaColliSystem.CheckHit(mCharaColliID, CHARACOLLI_CATEGORY.cv_CC_CATEGORY_STRING | CHARACOLLI_CATEGORY.cv_CC_CATEGORY_ROUNDROCK, NCharaColliUtil.GetSearchTreeType(mPlayerID));
		if (0 < hit_num) {
			NCharaColliSystem_Define.SCheckHitWork hit_work = new NCharaColliSystem_Define.SCheckHitWork();
			uint hit_loop = 0;
			for (; hit_loop < hit_num; hit_loop++) {
				CSphere tgt_sp = new CSphere();
				CSphere my_sp = new CSphere();
				NCharaColliSystem.GetHitInfo(out hit_work, hit_loop);
				// tmp points away from the other sphere.
				NCharaColliSystem.GetSphereInfoSingle(mCharaColliID, ref my_sp);
				// 形状タイプ確認
				NCharaColliSystem_Define.EShapeType type = NCharaColliSystem_Define.EShapeType.e_CC_SHAPETYPE_MAX;
				// A hit whose shape cannot be read or is not a sphere ends the whole loop, so
				// later hits are left unresolved this frame.
				if (!NCharaColliSystem.GetShapeTypeSingle(hit_work.hit_id, out type)) {
					return;
				}
				if (type != NCharaColliSystem_Define.EShapeType.e_CC_SHAPETYPE_SPHERE) {
					return;
				}
				NCharaColliSystem.GetSphereInfoSingle(hit_work.hit_id, ref tgt_sp);
				// Example: own center (1,0) and other center (0.8,0), both radius 0.5. The
				// distance is 0.2 and the overlap is 0.8. That adds 0.4 to offset.x and 0.2 to
				// both accel.x and velocity.x. Coincident centers (distance 0) are skipped.
				Vector3 tmp = my_sp.C - tgt_sp.C;
				float len3 = Vec3Len(tmp);
				if (len3 != 0f) {
					Vec3Scale(out tmp, tmp, 1f / len3);
					Vec3Scale(out tmp, tmp,(tgt_sp.r + my_sp.r - len3));
					mOffset.x += tmp.x * 0.5f;
					mOffset.y += tmp.y * 0.5f;
					mAccel.x += tmp.x * VEL_RATE;
					mAccel.y += tmp.y * VEL_RATE;
					mVelocity.x += tmp.x * VEL_RATE;
					mVelocity.y += tmp.y * VEL_RATE;
				}
			}
		}
	}
}
