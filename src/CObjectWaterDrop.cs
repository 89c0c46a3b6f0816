/*
 * Drives a water drop that appears at a fixed ceiling spot, waits, falls under gravity, and
 * splashes when it meets a string or the ground below, then starts over. A mode machine cycles
 * Ceiling, Fall and Ground, and Fall goes back to Ceiling if it lasts too long. Landing is
 * detected by CollisionString and CollisionMap, which only set mHitGround; the Fall check turns
 * that into the mode change. The constructor scans the map below the spawn point to choose between
 * a plain height test and full map collision and to size the culling box.
 */
using UnityEngine;
using TaskEnum;

///////////////////////////////////////////////////////////////
// CObjectWaterDrop
class CObjectWaterDrop : CObjectChipBase, IActModeInterface, ICollisionObject
{
	enum eMode
	{
		e_eMode_Ceiling,
		e_eMode_Fall,
		e_eMode_Ground,
		e_eMode_Max,
	};
	enum eMotion
	{
		e_eMotion_Pop,
		e_eMotion_Wait,
		e_eMotion_DropStart,			// "dropstart"
		e_eMotion_Drop,
		e_eMotion_Max,
	};
	
	/// <summary>
	/// Indexed by eMotion values; the order must match that enum.
	/// </summary>
	static readonly string[]	gMotionNameTbl =
	{
		"pop",
		"wait",
		"dropstart",
		"drop"
	};
	
	const float	CEILING_SEC			= 2.0f;				// 天井に出現してから落下開始までの時間
	const float	FALL_MAX_SEC		= 30.0f;			// 落下状態から検知面まで落下していない時に消えるまでの時間
	const float	GROUND_SEC			= 1.0f;				// 着地エフェクト開始から消えるまでの時間
	const float	COL_RADIUS			= 0.2f;
	const float COL_STRING_RADIUS	= 0.4f;
	const float COL_OFFSET_Y		= 0.1f;
	const float MAP_SIZE			= CMap.CHIP_SIZE;	// 1チップの大きさ

	/// <summary>
	/// Public copies of the eMode and eMotion values for outside code.
	/// </summary>
	public const int eMode_Ceiling		= 0;
	public const int eMode_Fall			= 1;
	public const int eMode_Ground		= 2;
	public const int eMode_Max			= 3;
	public const int eMotion_Pop		= 0;
	public const int eMotion_Wait		= 1;
	public const int eMotion_DropStart	= 2;
	public const int eMotion_Drop		= 3;
	public const int eMotion_Max		= 4;
	
	/// <summary>
	/// Terminal speed in units per second; Fall divides it by PROJECT_FRAMERATE_F to get a
	/// per-frame cap.
	/// </summary>
	const float SPD_MAX	= (-20.0f);	// 終端速度
	const float GRAVITY_FRAME		= -0.0027240694f;	// 1フレームあたりの重力加速度
	const float	SOUND_LEN_MAX		= 25.0f;			//　余韻
	const float	SOUND_LEN_MIN		= 10.0f;			//　最小
	const float	SOUND_LEN_MAX_SQ	= 25.0f*25.0f;
	const float	SOUND_LEN_MIN_SQ	= 10.0f*10.0f;

	Vector3				mIniPos;
	float				mVelocityY;
	CActMode			mActMode;
	uint				mCount;
	int					mMotionID;
	bool				mHitGround;

	CHARACOLLI_ID		mCharaColliID;
	CEffectHandle		mEffect;
	CEffectHandle       mEffectBlot;
	Vector3				mCullBasePos;		// カリング用座標
	Vector2				mCullRange;			// カリング範囲
	/// <summary>
	/// Landing height used when mCheckAll is false, set by CheckDropLen.
	/// </summary>
	float				mGroundHeight;
	/// <summary>
	/// When true, CollisionMap runs full map collision instead of comparing against mGroundHeight.
	/// </summary>
	bool				mCheckAll;

	//////////////////////////////
	// 関数
	//////////////////////////////
	// コンストラクタ
	public CObjectWaterDrop(CTask pParent, SObjectParam obj_param)
		: base (pParent, obj_param)
	{
		// Registration here is undone in Dispose with ReleaseObjectEx.
		CCollisionObjectManage.EntryObjectEx(this);

		// 各変数初期化
		mVelocityY = 0.0f;
		mHitGround = false;
		mMotionID = (int)eMotion.e_eMotion_Max;
		mGroundHeight = 0.0f;
		mCheckAll = false;

		// タスクＩＤの設定
		SetTaskID();
		
		// モデル生成
		mModel.MakeModel(KiwiResource.GetPref(KiwiResource.ePref_Water));
		
		// animation の wrapMode を Clamp に変更
		Animation	anime = mModel.mpMdl.GetComponentInChildren<Animation>();
		if (null != anime)
		{
			// Pop and dropstart are set to clamp so they stop at their end, which lets the mode
			// code detect CheckMotionEnd and move on to wait or drop.
			anime[gMotionNameTbl[(int)eMotion.e_eMotion_Pop]].wrapMode		= WrapMode.Clamp;
			anime[gMotionNameTbl[(int)eMotion.e_eMotion_DropStart]].wrapMode	= WrapMode.Clamp;
		}
		
		// 出現位置セット
		mIniPos		= mPosition;
		
		// カリングの初期化
		mCullBasePos	= mPosition;
		// Without a map, the drop kills itself before any collision or mode setup.
		CMap map = CKiwiGame.GetMap(mPlayerID);
		if (null == map) {
			Kill();
			return;
		}
		int len_int_under = map.GetUnderGroundY(obj_param.x, obj_param.y);
		// len is the drop height in world units. Example: 6 chips above the underground row makes
		// len 6 chips, so the cull center moves down 3 chips and the vertical range grows by 3
		// chips to cover the whole fall.
		float len = MAP_SIZE * (obj_param.y - len_int_under);
		mCullRange.x	= DEF_CULL_LEN_X;
		if (2 == CRenderManage.GetDivideNum()) {
			mCullRange.x *= 2;
		}
		mCullRange.y	= DEF_CULL_LEN_Y + len * 0.5f;
		mCullBasePos.y	-= len * 0.5f;
		
		// 当たり判定球を登録
		SEntryColliInfo pei = CCM_SHAPE_SPHERE(mPosition.x, mPosition.y, mPosition.z, COL_RADIUS, 1.0f);
		// The sphere is registered but its search stays disabled until Fall mode turns it on.
		mCharaColliID = NCharaColliSystem.EntryCharacterCollision(pei, GetTaskID(), CHARACOLLI_CATEGORY.CHARACOLLI_CATEGORY_GIMMICK);

		// OBJ用処理
		NCharaColliUtil.SetValid_Search(mPlayerID, mCharaColliID, false);
		
		// 行動管理初期化
		mActMode.Clear();
		// Starting in Ceiling runs its Init: reset position, show the model and play pop.
		mActMode.Init(this, (int)eMode.e_eMode_Ceiling);

		// ドロップ処理チェック
		CheckDropLen(obj_param.x, obj_param.y);
	}
	
	public bool	CheckHitGround() { return mHitGround; }
	
	// デストラクタ
	~CObjectWaterDrop()
	{
	}
	
	// 解放
	override public void	Dispose()
	{
		// Exits the current mode first, so its Exit step (KillChild on Ground) still runs before
		// collision and the model are released.
		mActMode.Exit(this);
		NCharaColliSystem.ReleaseCharacterCollision(mCharaColliID);
		mModel.ReleaseModel();
		CCollisionObjectManage.ReleaseObjectEx(this);
		base.Dispose();
	}
	
	//-------------------------------------
	// 実行
	// 引数：なし
	// 戻り値：なし
	override public void	Exec()
	{		
		// カリング（中で終了なし）
		if (CheckCullPosRange(mCullBasePos, mCullRange, mPlayerID)) {
			// Outside the cull box, the mode machine and all its counters are frozen.
			return;
		}
		
		mActMode.Exec(this);
	}
	
	//-------------------------------------
	// 描画
	// 引数：なし
	// 戻り値：なし
	override public void	Disp()
	{
		CalcMatrix(false);
		
		// 終了時以外にカリングを解除しておく
		if ((int)eMode.e_eMode_Ground != mActMode.GetMode())
		{
			ExecCull();
		}
	}
	
	
	public void	CollisionString()
	{
		// A hit with any string allowed by ExecCollisionObject counts as landing. The push and
		// velocity results are written to local copies and discarded, so the drop's own motion is
		// not changed.
		if (((int)eMode.e_eMode_Ground == mActMode.GetMode()) || (mHitGround)) {
			return;
		}
		
		Vector2	pull		= new Vector2(0.0f, mVelocityY);
		Vector2	pushBack	= new Vector2(0.0f, 0.0f);
		Vector2	offset      = new Vector2(0.0f, 0.0f);
		Vector2 position	= new Vector2(mPosition.x, mPosition.y);
		position.y += COL_OFFSET_Y;
		if (CObjectStringManage.ExecCollisionObject(mPlayerID, ref pull, ref pushBack, ref offset, ref position, COL_STRING_RADIUS))
		{
			mHitGround = true;
			NCharaColliUtil.SetValid_Search(mPlayerID, mCharaColliID, false);
		}
	}
	
	public void	CollisionMap()
	{
		if (((int)eMode.e_eMode_Ground == mActMode.GetMode()) || (mHitGround)) {
			return;
		}
		
		bool	IsHit = false;
		// Goal-type chips below the drop use the map's Y collision; other cases compare the offset
		// position against the precomputed mGroundHeight and snap mPosition.y to it.
		if (true == mCheckAll) {
			CMap map = CKiwiGame.GetMap(mPlayerID);
			if (null == map) {
				return;
			}
			Vector3 position = mPosition;
			position.y += COL_OFFSET_Y;

			Vector2 vec2Vel = new Vector2(0f, mVelocityY);
			int type = 0;
			
			if (0 < map.CollisionObjectY(position, ref position, ref vec2Vel, COL_RADIUS, COL_RADIUS, ref type))
				IsHit = true;
		} else {
			float y = mPosition.y + COL_OFFSET_Y;
			
			if (y < mGroundHeight) {
				mPosition.y = mGroundHeight;
				IsHit = true;
			}
		}
		
		if (IsHit) {
			mHitGround = true;
			NCharaColliUtil.SetValid_Search(mPlayerID, mCharaColliID, false);
		}
	}

	//------------------------------------------------------
	// 行動
	//------------------------------------------------------
	
	//-------------------------------------
	// 行動関数
	public void ActExec(int mode, PjGlobal.EActModeID act)
	{
		// Called by mActMode with the current mode and phase (Init, Check, Exec or Exit); unknown
		// modes are ignored.
		switch (mode)
		{
			case (int)eMode.e_eMode_Ceiling: ActExec_Ceiling(act); break;
			case (int)eMode.e_eMode_Fall: ActExec_Fall(act); break;
			case (int)eMode.e_eMode_Ground: ActExec_Ground(act); break;
		}
	}
	
	// 天井
	private void ActExec_Ceiling(PjGlobal.EActModeID act)
	{
		switch (act)
		{
		// 初期化
		case PjGlobal.EActModeID.e_eAct_Init:
			//----------------------
			mPosition	= mIniPos;		// 座標
			mCount		= 0;
			// モデル表示
			mModel.SetDrawSwitch(true);
			// モーション
			ChangeMotion((int)eMotion.e_eMotion_Pop);
		break;

		// チェック
		case PjGlobal.EActModeID.e_eAct_Check:
			// mCount rises once per Exec, so Fall starts once the frame count passes
			// PROJECT_SEC_COUNT(CEILING_SEC).
			if (PROJECT_SEC_COUNT(CEILING_SEC) < mCount)
			{
				mActMode.ChangeReq((int)eMode.e_eMode_Fall);
			}
		break;

		// 実行
		case PjGlobal.EActModeID.e_eAct_Exec:
			// モーション
			if ( ((int)eMotion.e_eMotion_Pop == mMotionID) && (mModel.CheckMotionEnd()) )
			{
				ChangeMotion((int)eMotion.e_eMotion_Wait);
			}
			// カウンタ加算
			mCount++;
		break;

		// 終了
		case PjGlobal.EActModeID.e_eAct_Exit:
		break;
		}
	}

	// 落下
	private void ActExec_Fall(PjGlobal.EActModeID act)
	{
		switch (act)
		{
		// 初期化
		case PjGlobal.EActModeID.e_eAct_Init:
			// mHitGround is cleared here, so each fall starts undetected even though
			// CollisionString and CollisionMap return early while it is set.
			mCount = 0;
			mVelocityY = 0.0f;
			mHitGround	= false;
			// 当たり判定有効
			NCharaColliUtil.SetValid_Search(mPlayerID, mCharaColliID, true);
			// モーション
			ChangeMotion((int)eMotion.e_eMotion_DropStart);
			// 落下光
			SObjectParam	param = new SObjectParam();
			param.Init();
			param.position = mIniPos;
			param.position.y += -0.5f;
			param.mPlayerID = mPlayerID;
			// The ceiling effect is created as a child of this drop, half a unit below the spawn
			// point.
			CObjectWaterDropCeiling effCeiling = new CObjectWaterDropCeiling(this, param);
			if (null == effCeiling)
			{
				PjGlobal.PROJECT_ASSERT("can't create ground model.");
			}
		break;

		// チェック
		case PjGlobal.EActModeID.e_eAct_Check:
			// A landing wins over the timeout. If neither happens within FALL_MAX_SEC, the drop
			// resets to the ceiling without a splash.
			if (mHitGround)
			{
				mActMode.ChangeReq((int)eMode.e_eMode_Ground);
			}
			else if (PROJECT_SEC_COUNT(FALL_MAX_SEC) < mCount)
			{
				mActMode.ChangeReq((int)eMode.e_eMode_Ceiling);
			}
		break;

		// 実行
		case PjGlobal.EActModeID.e_eAct_Exec:
			// カウンタ加算
			mCount++;
			// モーション
			if ( ((int)eMotion.e_eMotion_DropStart == mMotionID) && (mModel.CheckMotionEnd()) )
			{
				ChangeMotion((int)eMotion.e_eMotion_Drop);
			}
			// ジャンプ
			{
				// Adds half a frame of gravity to the current velocity for this frame's step, then
				// adds a full frame of gravity to the velocity.
				float jump = mVelocityY + GRAVITY_FRAME * 0.5f;
				float spd_max = SPD_MAX / PROJECT_FRAMERATE_F;
				if (spd_max > jump)
				{
					mPosition.y += spd_max;
					// Past the cap, the drop moves exactly spd_max, and the velocity becomes
					// 2*spd_max minus its old value, mirroring it around the cap; e.g. cap -0.5
					// and velocity -0.49 give -0.51.
					mVelocityY += (spd_max - mVelocityY) * 2.0f;			//加速度
				}
				else
				{
					mPosition.y += jump;
					mVelocityY += GRAVITY_FRAME;
				}
				// 当たり判定の更新
				Vector3 vPos = mPosition;
				vPos.y += COL_OFFSET_Y;
				// The collision sphere follows the drop with the same COL_OFFSET_Y used by
				// CollisionString and CollisionMap.
				NCharaColliSystem.SetPositionSingle(mCharaColliID, vPos, false);
			}
		break;

		// 終了
		case PjGlobal.EActModeID.e_eAct_Exit:
			NCharaColliUtil.SetValid_Search(mPlayerID, mCharaColliID, false);
		break;
		}
	}
	
	// 着地
	private void ActExec_Ground(PjGlobal.EActModeID act)
	{
		switch (act)
		{
		// 初期化
		case PjGlobal.EActModeID.e_eAct_Init:
			// モデル非表示
			mModel.SetDrawSwitch(false);
			// Hides the model and restarts the count for the GROUND_SEC wait, then fires the
			// splash effect and sound once at the landing point.
			mCount	= 0;
			
			//-------------
			new CEffectOneShot(CTaskSystem.TL_TEMP, (int)CEffectOneShot.eTYPE.SPLASH, mPosition, 90.0f);
			
		 	//---------	
			AudioSource source = CSoundManage.PlayOneShot(SND_OBJ_WARTER_DROP);
			if (null != source)
			{
				// The clip is also played again at the drop's world position.
				AudioSource.PlayClipAtPoint(source.clip, mPosition);
			}
		break;

		// チェック
		case PjGlobal.EActModeID.e_eAct_Check:
			// After GROUND_SEC, the drop goes back to Ceiling, whose Init restores the start
			// position and shows the model.
			if (PROJECT_SEC_COUNT(GROUND_SEC) < mCount)
			{
				mActMode.ChangeReq((int)eMode.e_eMode_Ceiling);
			}
		break;

		// 実行
		case PjGlobal.EActModeID.e_eAct_Exec:
			// カウンタ加算
			mCount++;
		break;

		// 終了
		case PjGlobal.EActModeID.e_eAct_Exit:
			// Runs on every exit from Ground, including the one made from Dispose.
			KillChild();
		break;
		}
	}

	//------------------------------------------------------
	// 関数
	//------------------------------------------------------

	//-------------------------------------
	void ChangeMotion(int motion_id)
	{
		// Ids at or above e_eMotion_Max are ignored. mMotionID starts at that value, so no motion
		// counts as active until the first valid change.
		if (((int)eMotion.e_eMotion_Max) <= motion_id)
		{
			return;
		}
		mModel.ChangeMotion(gMotionNameTbl[motion_id]);
		mMotionID = motion_id;
	}
	
	void CheckDropLen(int x, int y)
	{
		int	search_y;
		
		// Scans chips from the one below the spawn downward to row 0 and stops at the first stop
		// or damage block or goal-type chip.
		for (search_y = y - 1 ; 0 <= search_y ; search_y--)
		{
			// Chip types are read from map 0.
			byte map_type = CKiwiGame.GetMap(0).GetMapChipType(x, search_y);
			
			if ((byte)CObjectMapManage.eObjectMapManageMapType.e_STOP_DAMAGE_TOP	== map_type ||
				(byte)CObjectMapManage.eObjectMapManageMapType.e_STOP_DAMAGE_BOTTOM	== map_type ||
				(byte)CObjectMapManage.eObjectMapManageMapType.e_STOP_DAMAGE_LEFT	== map_type ||
				(byte)CObjectMapManage.eObjectMapManageMapType.e_STOP_DAMAGE_RIGHT	== map_type ||
				(byte)CObjectMapManage.eObjectMapManageMapType.e_STOP_BLOCK			== map_type)
			{
				// Solid stop and damage chips can be handled by the simple height comparison.
				mCheckAll = false;
				break;
			}
			if ((byte)CObjectMapManage.eObjectMapManageMapType.e_GOAL_BROKEN_ROCK	== map_type ||
				(byte)CObjectMapManage.eObjectMapManageMapType.e_GOAL_HARD_ROCK		== map_type ||
				(byte)CObjectMapManage.eObjectMapManageMapType.e_GOAL_ITEM_BLOCK	== map_type ||
				(byte)CObjectMapManage.eObjectMapManageMapType.e_GOAL_KEY_HEDGE		== map_type ||
				(byte)CObjectMapManage.eObjectMapManageMapType.e_GOAL				== map_type)
			{
				// Goal-type chips switch CollisionMap to full map collision.
				mCheckAll = true;
				break;
			}
		}
	
		// Top of the found chip; if nothing was found, search_y ends at -1 and the height is 0.
		// Example: a stop block found at row 4 gives 5 * MAP_SIZE.
		mGroundHeight = (search_y + 1) * MAP_SIZE;
	}
}
