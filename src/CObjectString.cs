/*
 * Simulates a rope of twelve joints as a damped mass-spring chain in 2D, draws it with end-cap and
 * link models, and pushes a moving circular object out of it. The constructor allocates every
 * part, and Initialize stacks the joints on one point and builds the models. Exec runs each frame:
 * it applies the offsets that CollisionObject left on joints, saves the previous positions, checks
 * for snapping, damps the inner joints and integrates them through Stretch passes, then derives
 * per-link direction, scale, rotation, normals and bounding circles. CollisionObject reads those
 * results, and Disp places the models from them.
 */
using UnityEngine;

class CObjectString : PjGlobal, System.IDisposable
{
	///------------------------------------------------------------
	
	public const float GRAVITY = 0.0027222224f;
	
	/// <summary>
	/// Number of spring-then-integrate passes per Exec, so inner joints advance by their velocity
	/// three times a frame.
	/// </summary>
	public const uint STRETCH_COUNT = 3;
	/// <summary>
	/// Per-frame velocity multiplier on inner joints, e.g. a speed of 1.0 becomes 0.985 after one
	/// Exec.
	/// </summary>
	public const float VEL_ATT = 0.985f;
	/// <summary>
	/// Link rest length assigned to mLen at the moment the rope snaps.
	/// </summary>
	public const float DEFAULT_LEN = (0.5f);
	
	/// <summary>
	/// Margin added to the farthest joint distance to form mColRadius.
	/// </summary>
	public const float RADIUS = (0.5f);
	
	/// <summary>
	/// These bits are used both in mFlag and in each joint's mFlag; on a joint FLAG_CUT pins it
	/// against Stretch, and FLAG_KIRIMOMI on two neighbours disables the link between them.
	/// </summary>
	public const uint FLAG_CUT = 0x00000001u;
	public const uint FLAG_KIRIMOMI = 0x00000002u;
	public const uint FLAG_TAWAMI = 0x00000004u;
	public const uint FLAG_CREATE_END = 0x00000008u;
	public const uint FLAG_DISABLE = 0x00000010u;

	// ひものフラグ(SetFlag の byte に入るマスク).
	public enum eCObjectString_Flag : uint
	{
		e_Cut			= FLAG_CUT,			// 切れた.
		e_PullEnd		= FLAG_KIRIMOMI,	// 引っ張りを離した(きりもみ開始).
		e_CreateEnd		= FLAG_CREATE_END,	// 作成完了.
		e_Consolidation	= 0x00000020u,		// 接続済み(ひも側では立てない空きビット).
	};

	///------------------------------------------------------------
	
	public const uint JOINT_NUM = (12);
	
	/// <summary>
	/// Snap threshold for mLen, which is endpoint distance / JOINT_NUM * 0.5, so the rope snaps
	/// once its ends are over 0.72 * 12 * 2 = 17.28 apart.
	/// </summary>
	public const float LENGTH_MAX = (0.72f);

	/* ジョイント */
	public CObjectJoint[] mJoint = new CObjectJoint[JOINT_NUM];

	/* ジョイント間 */
	public CObjectJointBetween[] mJointBtwn = new CObjectJointBetween[JOINT_NUM-1];

	/* ひもモデル */
	public CObjectModelEx[] mMdlEdge = new CObjectModelEx[2];
	
	/* ジョイントモデル */
	public CObjectModelEx[] mMdlJoint = new CObjectModelEx[JOINT_NUM-1];	
	
	/* 中心点 */
	private Vector2 mCenter;

	/* ジョイント間の長さ */
	private float mLen;

	/* ひもの係数 */
	private float mKs;
	/* ひもの減衰係数 */
	private float mKd;

	/* 半径 */
	private float mRadius;		
	
	/* 当たり半径 */
	private float mColRadius;
	
	/* 振れ時間 */
	private int mCount;

	/* ひものワールドid */
	private uint mWorldID;

	/// <summary>
	/// Frames left before Exec calls Disable; the countdown runs only while this is above zero, so
	/// -1 means no limit.
	/// </summary>
	private int mLife;
	
	// フラグ
	private uint mFlag;

	// エフェクトハンドル
	private CEffectHandle mEffect;
	///------------------------------------------------------------
	
	public CObjectString(uint id)
	{
		// Stretch uses these as spring stiffness and damping; the negative damping turns a
		// separating relative velocity into a pull back together.
		mKs = (0.75f);
		mKd = (-2.0f / 10.0f);
		
		mFlag = 0;
		mWorldID = id;

		mLife = (-1);

		for (int i = 0; i < JOINT_NUM; ++i)
		{
			mJoint[i] = new CObjectJoint();
		}

		for (int i = 0; i < JOINT_NUM-1; ++i)
		{
			mJointBtwn[i] = new CObjectJointBetween();
		}

		for (int i = 0; i < mMdlEdge.Length; i++)
		{
			mMdlEdge[i] = new CObjectModelEx();
		}

		for (int i = 0; i < mMdlJoint.Length; i++)
		{
			mMdlJoint[i] = new CObjectModelEx();
		}

		// Pins both end joints so Stretch never changes their velocity.
		PSTM_SET_BIT(ref mJoint[0].mFlag, FLAG_CUT);
		PSTM_SET_BIT(ref mJoint[JOINT_NUM - 1].mFlag, FLAG_CUT);
	}

	public uint GetWorldID()
	{
		return mWorldID;
	}

	/// <summary>
	/// Out-of-range indices return null instead of throwing.
	/// </summary>
	public CObjectJoint GetJoint(uint idx)
	{
		if(idx >= JOINT_NUM)
		{
			return null;
		}

		return mJoint[idx];
	}

	public CObjectJointBetween GetJointBetween(uint idx)
	{
		if (idx >= JOINT_NUM-1)
		{
			return null;
		}

		return mJointBtwn[idx];
	}

	public float GetLength()
	{
		return mLen;
	}

	public uint GetFlag()
	{
		return mFlag;
	}

	public void SetKs(float ks)
	{
		mKs = ks;
	}

	public void SetKd(float kd)
	{
		mKd = kd;
	}

	/// <summary>
	/// Replaces the whole flag word, so every bit the byte leaves clear is cleared.
	/// </summary>
	public void SetFlag(byte flag)
	{
		mFlag = flag;
	}

	public void SetCount(int cnt)
	{
		mCount = cnt;
	}

	public void SetMotionFrame(float n)
	{
	}

	public void SetPullIdx(int idx)
	{
		if(idx > JOINT_NUM - 1)
		{
			return;
		}
	}

	/// <summary>
	/// Collapses all joints onto pos with zero velocity, clears every joint flag, re-pins the ends
	/// and clears mFlag; it also resets mLife to -1, so SetLifeFrame must come after it.
	/// </summary>
	public void Initialize(Vector3 pos, uint scene_id)
	{
		mLife	 = -1;
 		mWorldID = scene_id;

		// モデルを作る
		CreateModel();

		for (uint i = 0; i < JOINT_NUM; ++i)
		{
			mJoint[i].mpParentString = this;
			mJoint[i].mPosition = pos;
			mJoint[i].mPrevPos = pos;
			mJoint[i].mPrevDir = mJoint[i].mDirection;
		}

		for (uint i = 0; i < JOINT_NUM; ++i)
		{
			Vec2Clear(out mJoint[i].mVelocity);
		}

		for (uint i = 0; i < JOINT_NUM; i++)
		{
			mJoint[i].mFlag = 0;
		}

		PSTM_SET_BIT(ref mJoint[0].mFlag, FLAG_CUT);
		PSTM_SET_BIT(ref mJoint[JOINT_NUM - 1].mFlag, FLAG_CUT);

		mFlag = 0;
	}

	~CObjectString()
	{

	}

	/// <summary>
	/// The finalizer does nothing, so models are released only through Dispose or Disable.
	/// </summary>
	public virtual void Dispose()
	{
		ReleaseModel();
	}

	///------------------------------------------------------------
	// 生成時のライフをセット
	public void SetLifeFrame(int frame)
	{
		mLife = frame;
	}

	// 生成終了通知
	public void SetCreateEnd()
	{
		// The life countdown in Exec starts only after this bit is set.
		PSTM_SET_BIT(ref mFlag, FLAG_CREATE_END);
	}

	// ひもの切断
	public void Disable()
	{
		// FLAG_DISABLE makes CollisionObject return false at once, while Exec keeps simulating.
		PSTM_SET_BIT(ref mFlag, FLAG_DISABLE);
		this.ReleaseModel();
	}
	///------------------------------------------------------------

	/* ヒモのモデル作成 */
	public bool CreateModel()
	{
		// Edge 0 is the start cap and edge 1 the end cap, and the eleven link models share one
		// body prefab.
		mMdlEdge[0].MakeModel(KiwiResource.GetPref(KiwiResource.ePref_LineStart));
		mMdlEdge[1].MakeModel(KiwiResource.GetPref(KiwiResource.ePref_LineEnd));

		Transform prefab = KiwiResource.GetPref(KiwiResource.ePref_LineBody);	// ジョイントはすべて同じモデル
		
		for (int i = 0; i < JOINT_NUM - 1; i++)
		{
			mMdlJoint[i].MakeModel(prefab);
		}

		return true;
	}

	/* モデル削除 */
	void ReleaseModel()
	{
		// Each entry is nulled after release, so repeated calls skip models already released.
		for (int i = 0; i < 2; ++i)
		{
			if (mMdlEdge[i] != null)
			{
				mMdlEdge[i].ReleaseModel();
				mMdlEdge[i] = null;
			}
		}

		for (int i = 0; i < JOINT_NUM - 1; i++)
		{
			if (mMdlJoint[i] != null)
			{
				mMdlJoint[i].ReleaseModel();
				mMdlJoint[i] = null;
			}
		}
	}

	// Update is called once per frame
	public void Exec()
	{
		/* オフセットリセット	*/
		for (uint i = 1; i < JOINT_NUM; i++)
		{			
			// Offsets written by CollisionObject are applied once here and then cleared; joint 0
			// is skipped.
			mJoint[i].mPosition.x += mJoint[i].mOffset.x;
			mJoint[i].mPosition.y += mJoint[i].mOffset.y;	
			Vec2Clear(out mJoint[i].mOffset);
		}
		
		for (uint i = 0; i < JOINT_NUM; i++)
		{
			// This snapshot is taken before any movement, and CollisionObject compares it with the
			// current positions for its swept link test.
			mJoint[i].mPrevPos.x = mJoint[i].mPosition.x;
			mJoint[i].mPrevPos.y = mJoint[i].mPosition.y;
			Vec2Set(out mJoint[i].mPrevDir, mJoint[i].mDirection.x, mJoint[i].mDirection.y);
		}

		#region ひもの切断
			if (!PSTM_TEST_BIT(mFlag, FLAG_CUT))	// 切れてない
			{
				Vector2 dist;
				// While uncut, the rest length follows how far apart the ends are, e.g. ends 6
				// apart give 6 / 12 * 0.5 = 0.25.
				dist.x = mJoint[0].mPosition.x - mJoint[JOINT_NUM - 1].mPosition.x;
				dist.y = mJoint[0].mPosition.y - mJoint[JOINT_NUM - 1].mPosition.y;

				mLen = Vec2Len(dist) / JOINT_NUM * 0.5f;
				
				if (mLen > LENGTH_MAX)
				{
					// Flagging joints 5 and 6 makes Stretch skip the link between them and hides
					// its model, splitting the rope into two halves.
					PSTM_SET_BIT(ref mJoint[5].mFlag, FLAG_KIRIMOMI);
					PSTM_SET_BIT(ref mJoint[6].mFlag, FLAG_KIRIMOMI);
					PSTM_SET_BIT(ref mFlag, FLAG_CUT);
					mMdlJoint[5].SetDrawSwitch(false);
					mLen = DEFAULT_LEN;
	
					CSoundManage.Play(SND_PC_SNAP_IVY);
				}
			}
		#endregion

		// Only inner joints are damped and pulled down; the ends keep whatever velocity they have.
		for(uint i = 1; i < JOINT_NUM - 1; i++)
		{
			mJoint[i].mVelocity *= VEL_ATT;

			if (PSTM_TEST_BIT(mFlag, FLAG_CUT) || PSTM_TEST_BIT(mFlag, FLAG_TAWAMI))
			{
				mJoint[i].mVelocity.y -= GRAVITY;
			}
		}

		// Each pass runs Stretch over all eleven links from start to end and then moves the inner
		// joints.
		for (uint i = 0; i < STRETCH_COUNT; i++)
		{
			for(uint j = 0; j < JOINT_NUM-1; ++j)
			{
				Stretch(mJoint[j + 1], mJoint[j]);
			}
			for (uint k = 1; k < JOINT_NUM - 1; k++)
			{
				mJoint[k].mPosition.x += mJoint[k].mVelocity.x;
				mJoint[k].mPosition.y += mJoint[k].mVelocity.y;
			}
		}

		for (uint i = 0; i < JOINT_NUM - 1; ++i)
		{
			uint j = i + 1;
			// A joint's direction points to the next joint, so the last joint's direction is never
			// updated here.
			mJoint[i].mDirection.x = mJoint[j].mPosition.x - mJoint[i].mPosition.x;
			mJoint[i].mDirection.y = mJoint[j].mPosition.y - mJoint[i].mPosition.y;

			mJointBtwn[i].mLen = Vec2Len(mJoint[i].mDirection);

			/* ツナギ部分 */
			mJoint[i].mScale.x = mJointBtwn[i].mLen * 2.0f;

			// Ｘ方向に縮めたら太らせる
			mJoint[i].mScale.y = 1.0f / PSTM_MAX(mJoint[i].mScale.x, 1.0f);
			mJoint[i].mScale.z = mJoint[i].mScale.y;

			Vec2Normalize(out mJoint[i].mDirection, mJoint[i].mDirection);

			// A zero-length link has no angle, so its rotation falls back to 0.
			if (mJoint[i].mDirection.x == 0.0f && mJoint[i].mDirection.y == 0.0f)
			{
				mJoint[i].mRotation.z = 0.0f;
			}
			else
			{
				mJoint[i].mRotation.z = TAtan2Deg(mJoint[i].mDirection.y, mJoint[i].mDirection.x);
			}

			mJointBtwn[i].mPrevNormal = mJointBtwn[i].mNormal;
			// The normal is the link direction turned by +90 degrees, and the old one is kept for
			// the swept test in CollisionObject.
			Vec2Set(out mJointBtwn[i].mNormal, TCosDeg(mJoint[i].mRotation.z + 90.0f), TSinDeg(mJoint[i].mRotation.z + 90.0f));
		}

		/* 先のジョイントにお膳たてる	*/
		mJoint[0].mScale.y = mJoint[0].mScale.z = mJoint[1].mScale.y;
		// Both end links copy their neighbour's thickness so the caps match the body.
		mJoint[JOINT_NUM - 2].mScale.y = mJoint[JOINT_NUM - 2].mScale.z = mJoint[JOINT_NUM-3].mScale.y;

		mRadius = 0.0f;
		for (uint i = 0; i < JOINT_NUM; ++i)
		{
			mRadius += mJoint[i].mScale.y;
		}
		// mRadius becomes the mean y scale times 0.125, e.g. 0.125 when every joint has y = 1.
		mRadius = mRadius / JOINT_NUM * 0.5f;
		mRadius *= 0.25f;

		Vector3 pos = mJoint[0].mPosition;
		for (uint i = 1; i < JOINT_NUM; ++i)
		{
			Vec3Add(out pos, pos, mJoint[i].mPosition);
		}

		Vec3Scale(out pos, pos, 0.0f);		

		mCenter.x = pos.x;
		mCenter.y = pos.y;

		Vector3 pos_center = Vector3.zero;
		Vec3Set(out pos_center, mCenter.x, mCenter.y, 0.0f);

		Vector3 dist_q;
		Vec3Sub(out dist_q, mJoint[0].mPosition, pos_center);
		float max_r2 = Vec3LenSq(dist_q);
		// mColRadius is the farthest joint distance from mCenter plus RADIUS, and CollisionObject
		// uses it as the coarse test.
		for (uint i = 1; i < JOINT_NUM; ++i)
		{
			Vec3Sub(out dist_q, mJoint[i].mPosition, pos_center);
			float distr2 = Vec3LenSq(dist_q);
			if (distr2 > max_r2)
			{
				max_r2 = distr2;
			}
		}

		// 当たり半径
		mColRadius = FltSqrt(max_r2) + RADIUS;

		for (uint i = 0; i < JOINT_NUM - 1; ++i)
		{
			uint next_idx = i + 1;
			// Each link's bounding circle is centred on the mean of both joints' previous and
			// current positions, with its radius measured to joint i's current position.
			mJointBtwn[i].mCenter.x = (mJoint[i].mPrevPos.x + mJoint[next_idx].mPrevPos.x + mJoint[i].mPosition.x + mJoint[next_idx].mPosition.x) * 0.25f;
			mJointBtwn[i].mCenter.y = (mJoint[i].mPrevPos.y + mJoint[next_idx].mPrevPos.y + mJoint[i].mPosition.y + mJoint[next_idx].mPosition.y) * 0.25f;

			Vector2 dist;
			dist.x = mJointBtwn[i].mCenter.x - mJoint[i].mPosition.x;
			dist.y = mJointBtwn[i].mCenter.y - mJoint[i].mPosition.y;

			mJointBtwn[i].mRadius = Vec2Len(dist);
		}

		// mCount comes from SetCount; once it drops below zero, FLAG_KIRIMOMI is cleared from
		// mFlag and the count stays at 0.
		mCount--;
		if (mCount < 0)
		{
			mFlag &= ~(FLAG_KIRIMOMI);
			mCount = 0;
		}

		///------------------------------------------------------------

		// 生存カウンタ更新
		if (PSTM_TEST_BIT(mFlag, FLAG_CREATE_END) && 0 < mLife)
		{
			// Pre-decrement, so a life of 1 disables the rope in this same Exec.
			if (0 >= --mLife)
			{
				// ひもの切断
				this.Disable();
			}
		}

		///------------------------------------------------------------

	}

	/// <summary>
	/// Models sit at z = -0.51; the end cap uses the last link's rotation and thickness because the
	/// last joint has no link of its own.
	/// </summary>
	public void Disp()
	{
		// 先端ジョイント
		Vector3 v0;
		Vec3Set( out v0, mJoint[0].mScale.y, mJoint[0].mScale.y, mJoint[0].mScale.y);
		mMdlEdge[0].SetMatrix(new Vector3(mJoint[0].mPosition.x, mJoint[0].mPosition.y, -0.51f), mJoint[0].mRotation, v0);
		mMdlJoint[0].SetMatrix(new Vector3(mJoint[0].mPosition.x, mJoint[0].mPosition.y, -0.51f), mJoint[0].mRotation, mJoint[0].mScale);

		// 終端ジョイント
		Vector3 v1;
		Vec3Set(out v1, mJoint[JOINT_NUM - 2].mScale.y, mJoint[JOINT_NUM - 2].mScale.y, mJoint[JOINT_NUM - 2].mScale.y);
		mMdlEdge[1].SetMatrix(new Vector3(mJoint[JOINT_NUM - 1].mPosition.x, mJoint[JOINT_NUM - 1].mPosition.y, -0.51f), mJoint[JOINT_NUM - 2].mRotation, v1);
		// 残りの先端ジョイント達
		for (uint i = 1; i < JOINT_NUM-1; ++i)
		{
			mMdlJoint[i].SetMatrix(new Vector3(mJoint[i].mPosition.x, mJoint[i].mPosition.y, -0.51f), mJoint[i].mRotation, mJoint[i].mScale);
		}
	}

	/// <summary>
	/// A damped spring between the predicted positions (position + velocity), with the correction
	/// split half to each joint unless that joint is pinned. Example: mLen 0.5, predicted length
	/// 0.7 and equal velocities give data = -0.15, so each free joint moves 0.075 toward the other.
	/// Zero length is skipped to avoid dividing by zero.
	/// </summary>
	public void Stretch(CObjectJoint a, CObjectJoint b)
	{
		if (PSTM_TEST_BIT(a.mFlag, FLAG_KIRIMOMI) && PSTM_TEST_BIT(b.mFlag, FLAG_KIRIMOMI))
		{
			return;
		}

		Vector2 pos;
		pos.x = a.mPosition.x + a.mVelocity.x - (b.mPosition.x + b.mVelocity.x);
		pos.y = a.mPosition.y + a.mVelocity.y - (b.mPosition.y + b.mVelocity.y);

		float length = Vec2Len(pos);

		if (length != 0.0f)
		{
			Vector2 Va;
			Vec2Sub(out Va, a.mVelocity, b.mVelocity);
			Vector2 dir;
			Vec2Scale(out dir, pos, 1.0f / length);
			float data = (mLen - length) * mKs + Vec2Dot(dir, Va) * mKd;
			pos.x = (pos.x / length) * data;
			pos.y = (pos.y / length) * data;

			if (!PSTM_TEST_BIT(a.mFlag, FLAG_CUT))
			{
				a.mVelocity.x += pos.x * 0.5f;
				a.mVelocity.y += pos.y * 0.5f;
			}
			if (!PSTM_TEST_BIT(b.mFlag, FLAG_CUT))
			{
				b.mVelocity.x -= pos.x * 0.5f;
				b.mVelocity.y -= pos.y * 0.5f;
			}
		}
	}

	/* オブジェクトとの当たり判定 */
	/*
		objOld0		=	移動前の位置
		objVel		=	オブジェクトが支配してる速度
		objOffset	=	オブジェクトが支配しているオフセット
		rad			=	半径	
		pushRate	=	当たり判定の位置に結果を掛ける割合
		velRate		=	当たり判定の速度に結果を掛ける割合
	*/
	public bool CollisionObject(Vector2 objOld0, ref Vector2 objVel, ref Vector2 objAcc, ref Vector2 objOffset, float rad, float pushRate, float velRate, ref Vector2 pSlope)
	{
		// 無効なら判定をしない
		if (PSTM_TEST_BIT(mFlag, FLAG_DISABLE))
		{
			return false;
		}

		Vector2 objOld = objOld0;

		float r2 = rad + mRadius;
		bool is_col = false;
		
		float pushRateJoint = pushRate;
		float velRateJoint = velRate;

		float pushRateBreak = 1.0f - pushRate;

		// 切断後のＶＥＬ減速
		float velRateBreak = 0.5f;
		
		// Once cut, the object is not pushed at all and the joints take the whole push and half
		// the velocity.
		if(PSTM_TEST_BIT(mFlag, FLAG_CUT))
		{
			pushRateJoint = 0.0f;
			velRateJoint = 0.0f;
			
			pushRateBreak = 1.0f;
			velRateBreak = 0.5f;
		}

		// 球判定
		Vector2 p1 = Vector2.zero;
		Vec2Set(out p1, objOld.x + objVel.x + objOffset.x, objOld.y + objVel.y + objOffset.y);

		// Coarse test of the object's predicted circle against the whole rope.
		if (!CCollision.Circle_Circle(mCenter, mColRadius, p1, r2))
		{
			return false;
		}

		// 切れてない場合の両端ジョイントの判定
		if (!PSTM_TEST_BIT(mFlag, FLAG_CUT))
		{
			// Steps from 0 to 11, so only the two end joints are tested.
			for (uint i = 0; i < JOINT_NUM; i += (JOINT_NUM - 1))
			{
				Vector2 p2 = Vector2.zero;
				Vec2Set(out p2, objOld.x + objVel.x - 0.5f * objAcc.x + objOffset.x, objOld.y + objVel.y - 0.5f * objAcc.y + objOffset.y);

				Vector2 p1_2 = Vector2.zero;
				Vec2Set(out p1_2, mJoint[i].mPosition.x, mJoint[i].mPosition.y);
				if (CCollision.Circle_Circle(p2, rad, p1_2, mRadius))
				{
					Vector2 dist;

					Vec2Sub(out dist, p2, p1_2);

					Vector2 dist2;
					float deg = TAtan2Deg(dist.y, dist.x);
					Vec2Set(out dist2, TCosDeg(deg), TSinDeg(deg));

					// Moves the object to exactly r2 from the joint, e.g. 0.1 away with r2 = 0.6
					// gives a push of 0.5 outward.
					Vec2Set(out dist, dist2.x * r2 - dist.x, dist2.y * r2 - dist.y);
					Vec2Add(out objOffset, objOffset, dist * pushRateJoint);
					Vec2Add(out objVel, objVel, dist * velRateJoint);
					is_col = true;
				}
			}
		}

		// 切断中はひも全体が相手
		if (PSTM_TEST_BIT(mFlag, FLAG_CUT))
		{
			for (uint i = 1; i < JOINT_NUM-1; ++i)
			{
				Vector2 p2 = Vector2.zero;
				Vec2Set(out p2, objOld.x + objVel.x - 0.5f * objAcc.x + objOffset.x, objOld.y + objVel.y - 0.5f * objAcc.y + objOffset.y);

				Vector2 p1_2 = Vector2.zero;
				Vec2Set(out p1_2, mJoint[i].mPosition.x, mJoint[i].mPosition.y);
							
				// 円形どおしで判定
				if (CCollision.Circle_Circle(p2, rad, p1_2, mRadius))
				{
					Vector2 dist;
				   
					Vec2Sub(out dist, p2, p1_2);

					float deg = TAtan2Deg(dist.y, dist.x);
					dist.x = (TCosDeg(deg) * r2) - dist.x;
					dist.y = (TSinDeg(deg) * r2) - dist.y;

					Vec2Add(out objOffset, objOffset, dist * pushRateJoint);
					Vec2Add(out objVel, objVel, dist * velRateJoint);

					// The joint receives the opposite push, applied at the next Exec.
					Vec2Sub(out mJoint[i].mOffset, mJoint[i].mOffset, dist * pushRateBreak);
					Vec2Sub(out mJoint[i].mVelocity, mJoint[i].mVelocity, dist * velRateBreak);

					is_col = true;
				}
			}
		}

		// 個別判定（ジョイント間）
		for (uint i = 0; i < JOINT_NUM - 1; i++)
		{
			uint next_idx = i + 1;
			// 一致フラグがたってたらスキップ
			if (PSTM_TEST_BIT(mJoint[i].mFlag, FLAG_KIRIMOMI) && PSTM_TEST_BIT(mJoint[next_idx].mFlag, FLAG_KIRIMOMI))
			{
				continue;
			}

			objOld = objOld0;

			Vector2 objPos;
			Vec2Set(out objPos,
				objOld.x + objVel.x - 0.5f * objAcc.x + objOffset.x, objOld.y + objVel.y - 0.5f * objAcc.y + objOffset.y);

			// 円判定
			if (!CCollision.Circle_Circle(mJointBtwn[i].mCenter, mJointBtwn[i].mRadius, objPos, r2))
			{
				continue;
			}

			Vector2 prev0 = Vector2.zero, prev1 = Vector2.zero, cur0 = Vector2.zero, cur1 = Vector2.zero;
			
			Vec2Set(out prev0, mJoint[i].mPrevPos.x, mJoint[i].mPrevPos.y);
			Vec2Set(out prev1, mJoint[next_idx].mPrevPos.x, mJoint[next_idx].mPrevPos.y);
			Vec2Set(out cur0, mJoint[i].mPosition.x + mJoint[i].mOffset.x, mJoint[i].mPosition.y + mJoint[i].mOffset.y);
			Vec2Set(out cur1, mJoint[next_idx].mPosition.x + mJoint[next_idx].mOffset.x, mJoint[next_idx].mPosition.y + mJoint[next_idx].mOffset.y);

			Vector2 n0 = Vector2.zero, n1 = Vector2.zero;
			Vec2Set(out n0, mJointBtwn[i].mPrevNormal.x, mJointBtwn[i].mPrevNormal.y);
			Vec2Set(out n1, mJointBtwn[i].mNormal.x, mJointBtwn[i].mNormal.y);

			// Flips both normals so they point toward the side the object came from.
			if (Vec2Dot(n0, objOld - prev0) < 0)
			{			
				n1 = -n1;
				n0 = -n0;
			}
			
			Vec2Add(out objOld, objOld, n0 * 0.1f);
			
			// Angle the link turned since the previous frame, set to 0 if NaN.
			float deg = TAtan2Deg(prev1.y - prev0.y, prev1.x - prev0.x) - TAtan2Deg(cur1.y - cur0.y, cur1.x - cur0.x);

			if(isnan(deg))
			{
				deg = 0.0f;
			}

			/* ひも回転 */
			Matrix4x4 mtx;
			// Rotates the object about cur0 and shifts it by cur0 - prev0, bringing it into the
			// link's previous-frame pose before the along-link correction.
			Mtx34RotXYZDeg(out mtx, 0.0f, 0.0f, deg);				
			Vector3 trans;
			trans.x = objPos.x - cur0.x;
			trans.y = objPos.y - cur0.y;
			trans.z = 0.0f;
			Vec3TransformCoord(out trans, mtx, trans);
			Vec2Set(out objPos, cur0.x + trans.x, cur0.y + trans.y);
			objPos -= (cur0 - prev0);

			float prevLen = Vec2Len(prev1 - prev0);
			float curLen = Vec2Len(cur1 - cur0);

			if (curLen != 0.0f)
			{
				float rate = prevLen / curLen;
				Vector2 d = Vector2.zero;
				Vec2Normalize(out d, prev1 - prev0);

				d *= Vec2Dot(prev1 - prev0, objPos - prev0);
				d *= rate;

				objPos -= d;
			}

			// 半径を伸ばす

			Vector2 pos = Vector2.zero;
			bool is_cross = false;
			// Thickens the previous segment by r2 along the normal; if the object's move does not
			// cross it, a ray of length 2 * r2 from the old position along the normal is tried.
			Vec2Add(out prev0, prev0, n0 * r2);
			Vec2Add(out prev1, prev1, n0 * r2);
			is_cross = CCollision.Segment_Segment(objOld, objPos, prev0, prev1, ref pos);

			if (!is_cross)
			{
				Vector2 rayEnd = Vector2.zero;

				Vec2Set(out rayEnd, objOld.x + n0.x * r2 * 2.0f, objOld.y + n0.y * r2 * 2.0f);

				// 境界を通ったか
				is_cross = CCollision.Segment_Segment(objOld, rayEnd, prev0, prev1, ref pos);
			}

			// "当たった"
			if (is_cross)
			{
				// Push size is the object's depth past the crossing point along n0, applied along
				// the current normal.
				float hankei = Vec2Dot(n0, pos - objPos);
				Vector2 jki = n1 * FltAbs(hankei);

				if(!PSTM_TEST_BIT(mFlag, FLAG_CUT))
				{
					// Only while uncut, and when n1 faces upward, does the link direction become
					// the slope under the object.
					if(Vec2Dot(n1,new Vector2(0.0f,-1.0f)) < 0)
					{
						Vec2Set(out pSlope, mJoint[i].mDirection.x, mJoint[i].mDirection.y);
					}
				}

				Vec2Add(out objOffset, objOffset, jki * pushRateJoint);
				Vec2Add(out objVel, objVel, jki * velRateJoint);

				float dist0 = Vec2Len(pos - prev0);
				float dist1 = Vec2Len(pos - prev1);

				float rateLen = dist0 + dist1;
				// Weights the joint reaction by where the hit lands, e.g. a hit a quarter of the
				// way from prev0 gives dist0 = 0.25 and dist1 = 0.75.
				dist0 /= rateLen;
				dist1 /= rateLen;
				// End joints are never pushed by link hits.
				if (i != 0)
				{
					Vec2Sub(out mJoint[i].mOffset, mJoint[i].mOffset, jki * pushRateBreak * dist0);
					Vec2Sub(out mJoint[i].mVelocity, mJoint[i].mVelocity, jki * velRateBreak * dist0);
				}
				if (next_idx != JOINT_NUM - 1)
				{
					Vec2Sub(out mJoint[next_idx].mOffset, mJoint[next_idx].mOffset, jki * pushRateBreak * dist1);
					Vec2Sub(out mJoint[next_idx].mVelocity, mJoint[next_idx].mVelocity, jki * velRateBreak * dist1);
				}
				is_col = true;				
			}
		}

		return is_col;
	}	
}
