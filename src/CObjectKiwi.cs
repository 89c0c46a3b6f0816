/*
 * Runs one player character: its movement, collision, damage, item pickups, death and revival, and
 * its model, effects and cameras. The constructor creates the model, the cameras and two collision
 * spheres. One is the body sphere. The other is an attack sphere that is searchable only while
 * diving or invincible. Each frame, Exec applies drag, gravity and slope push and advances timers.
 * CollisionString resolves line contacts and then checks sphere hits. CollisionMap moves X then Y
 * against the map chips. Disp places the model and effects. The steps share state through mStatus
 * bits, mVelocity, mAccel and mOffset. mOffset and mAccel are zeroed at the end of CollisionMap,
 * so pushes added between calls count for one frame only.
 */
using System;
using UnityEngine;

internal class CObjectKiwi : CObjectMoveBase, System.IDisposable, ICollisionObject
{
    /// <summary>
    /// Values for mFlagKirimomi; IsKirimomi tests against the NONE value, so any nonzero value
    /// counts as diving.
    /// </summary>
    public const int FLAG_KIRIMOMI_NONE = 0;    //通常状態
	public const int FLAG_KIRIMOMI      = 1<<1; //砂埋め状態
	public const float RADIUS = 0.5f;
	public const int   LIFE_MAX = 1;

	/// <summary>
	/// Mirrors the public flag constants so they can be used as enum values.
	/// </summary>
	private enum eKiwiFlagKirimomi
	{
		e_FLAG_KIRIMOMI_NONE	= FLAG_KIRIMOMI_NONE,
		e_FLAG_KIRIMOMI			= FLAG_KIRIMOMI,
	};

	private enum eKiwiMotion
	{	//			モーションのID
		e_eMotion_Wait = 0,				//よーいドン
		e_eMotion_Run,					//走っているとき
		e_eMotion_Bata,					//墜落するとき
		e_eMotion_Landing,				//着地するとき
		e_eMotion_Dead,					//ダメージを受けたとき
		e_eMotion_Dead2,				//穴落下ダメージ
		e_eMotion_Joy,					//ゴールしたとき
		e_eMotion_Dive,					//砂に落ちたとき
		e_eMotion_Max,
	};

	private enum eKiwiGoal
    {
        e_eGoal_None     = 0,
        e_eGoal_Goal     = 1,
        e_eGoal_Retire   = 2,
    };

	/// <summary>
	/// Motion IDs as ints; they index sMotionNameTbl and sMotionName_dog_Tbl, so both tables must
	/// keep eMotion_Max entries in this order.
	/// </summary>
	public const int eMotion_Wait		= 0;
	public const int eMotion_Run		= 1;
	public const int eMotion_Bata		= 2;
	public const int eMotion_Landing	= 3;
	public const int eMotion_Dead		= 4;
	public const int eMotion_Dead2		= 5;
	public const int eMotion_Joy		= 6;
	public const int eMotion_Dive		= 7;
	public const int eMotion_Max		= 8;

	public const int eGoal_None		= 0;
	public const int eGoal_Goal		= 1;
	public const int eGoal_Retire	= 2;

	//ステータス(SetStatus のビット番号).
	public enum eKiwiStatus
	{
		/// <summary>
		/// Values are bit numbers passed to SetStatus/CheckStatus, not masks.
		/// </summary>
		e_bStat_Pause				= PjGlobal.eKiwiStat_Pause,		// ポーズ.
		e_bStat_Undead				= PjGlobal.eKiwiStat_DbgUnDead,	// 無敵(デバッグ).
		e_bStat_RemoteControl		= PjGlobal.eKiwiStat_Max,		// 以下、キウィ側では見ない.
		e_bStat_RemoteSensor,
		e_bStat_NoDrawByScreenID,
	};
	public enum EKiwiStatusFlag
	{
		Dead	= PjGlobal.eKiwiStat_Dead,	// 死亡.
	};
	/// <summary>
	/// A bit number in mStatus; Init clears it.
	/// </summary>
	public const int eStat_DisableScoreMapChip	= PjGlobal.eKiwiStat_AddGoalScore;	// ゴールスコア加算済み.

	private const float DRAW_SCALE = 0.65f;
	//SOUND
	private const int eStepMotion_Run		= 0;
	/// <summary>
	/// Index into step_motion_tbl; UpdateSound uses eStepMotion_Max as "no step sound" before it
	/// picks a row.
	/// </summary>
	private const int eStepMotion_Ground	= 1;
	private const int eStepMotion_DeadFall	= 2;
	private const int eStepMotion_Max		= 3;

    /// <summary>
    /// One row per step-sound case: the sound to play and the motion frames at which it fires.
    /// </summary>
    private struct SStepMotionTbl
    {
		public int			sound_id;
		public float[]	frame_tbl;
		public SStepMotionTbl( int id, float[] tbl )
		{
			sound_id	= id;
			frame_tbl	= tbl;
		}
    }
	//
	private static readonly string[] sMotionNameTbl = new string[]
	{ "wait","run","jump","landing","dead","dead2","goal","kirimomi" };
	//
	private static readonly string[] sMotionName_dog_Tbl = new string[]
	{ "wait","run","jump","landing","dead","dead2","goal","kirimomi",  };
	//
	private static readonly SStepMotionTbl[] step_motion_tbl = new SStepMotionTbl[]
	{
		new SStepMotionTbl( SND_PC_RUN, new float[]{  2.0f, 22.0f,  } ),// eStepMotion_Run
		new SStepMotionTbl( SND_PC_RUN, new float[]{  21.0f,  } ),// eStepMotion_Ground
		new SStepMotionTbl( SND_PC_DEAD_FALL, new float[]{  1.0f,  } ),// eStepMotion_DeadFall
	};
	//
	private const float GRAVITY				= 0.0027222224f;
	/// <summary>
	/// Per-frame acceleration along mSlope before the slope factor is applied; CollisionMap caps
	/// each velocity axis at SPEED_MAX unless diving.
	/// </summary>
	private const float SPEED				= 0.0019999999f;
	private const float ROT_SPEED			= 0.2f;
	private const float SPEED_MAX			= 0.1f;
	private const float LANDING_SPEED		= -0.06f;
	/// <summary>
	/// Invincibility item length in frames; Exec counts it down. MULTI_MUTEKI_COUNT is the shorter
	/// invincibility given on revival.
	/// </summary>
	private const int	MUTEKI_COUNT		= 600;
	private const int	MULTI_MUTEKI_COUNT	= 300;
	/// <summary>
	/// The attack sphere radius while diving. KIRIMOMI_RADIUS_END is the larger radius used briefly
	/// after a dive ends.
	/// </summary>
	private const float	KIRIMOMI_RADIUS 	= 0.75f;
	private const float	KIRIMOMI_RADIUS_END = 1.5f;
	/// <summary>
	/// Velocity is multiplied by this every Exec, so with no other force 0.1 becomes 0.0985 after
	/// one frame.
	/// </summary>
	private const float VEL_ATT				= 0.985f;
	/// <summary>
	/// Slope factor scale: rate = (1 - sin) * FUNBARI, clamped to 1, so shallow slopes give the
	/// full push and steep ones less.
	/// </summary>
	private const float FUNBARI				= 1.5f;
	private const float FUNBARI_MAX			= 90.0f;
	private const float ROT_Y				= 65.0f;
	private const float	PUSH_RATE			= 0.75f;
	private const float	VEL_RATE			= 0.25f;
	private const float	BATA_SEC			= 0.1f;
	private const float	KIRIMOMI_SEC		= 0.5f;
	private const float KIRIMOMI_END_SEC 	= 0.2f;
	private const byte	DEST_ALPHA			= 1   ;

	private const int SCORE_ITEM_1UP_NUM	= 10;
	private const int MULTI_HIDE_MODE_ITEM_NUM = 10;
	private const int	LIFENUM_MAX 		= 99;

	private Matrix4x4 mMtx;
	private Vector2 mPrevVel;

    public CObjectModelEx mMdl;
	private CObjectModelEx mMdl_plate;
	private Transform mMdl_ScaleNode;
	private CObjectModelEx mEffect;
	private CObjectModelEx mEffectMuteki;

	/// <summary>
	/// Toggled by SetDbgInvincible; when set, SetLife and SetTimeUpDead return at once.
	/// </summary>
	private bool g_player_invincible;

	//CCamera　カメラ クラス

	private CCameraScroll mCameraFunctor;
	private CAM_ENTRY_ID  mCamEntryID;

	private CCameraStageStart mCameraStageStart;
	private CAM_ENTRY_ID  mStartCamEntryID;
	//CCollision　当たり判定
	private CHARACOLLI_ID mCharaColliID;
	private CHARACOLLI_ID mCCID_Attack;

	/// <summary>
	/// The facing yaw that mRotation.y eases toward; its sign flips with mDirection.x when the
	/// character turns around.
	/// </summary>
	private float mRotTarget;
	/// <summary>
	/// The motion frame seen on the last UpdateSound call; ChangeMotion resets it to 0 so frame
	/// crossings restart with each motion.
	/// </summary>
	private float mMotionFrame;
	/// <summary>
	/// The Y recorded on touching the goal chip; CollisionMapAfterGoal keeps the character from
	/// sinking below it.
	/// </summary>
	private float mGoalHeight;
	/// <summary>
	/// A drawing-only Y offset that grows during the Dead2 fall; Disp adds it only for that motion.
	/// </summary>
	private float mDeadAnimHeightCorrect;

    private uint mPlayerID;//playerID

	private int mLife;      //ライフ
	private uint mScore;     //スコア
	private uint mNum;       //残機
	private uint mScoreItemNum    ;
	private uint mScoreItemNumStage	;
	private uint mScoreStage;
	private int  mAnmId;    //
	/// <summary>
	/// A pending death motion ID, or -1 for none; ChangeAnmDead plays it once and resets it.
	/// </summary>
	private int  mAnmDead;
	/// <summary>
	/// The index of the line touched this frame, or -1; it is passed back as the previous index on
	/// the next CollisionString call.
	/// </summary>
	private int  mStrIdx;   // 足場
    private uint mModelID;

	/// <summary>
	/// Frame countdowns: invincibility item, revival invincibility, airborne frames, minimum dive
	/// time, and the enlarged post-dive attack window.
	/// </summary>
	private int  mCountMuteki;
	private int  mCountMultiMuteki;
	private int  mCountBata;
	private int  mCountKirimomi;
	private int  mCountKirimomiEnd;

	/// <summary>
	/// Frames counted after the death motion ends; revival happens once it passes two seconds'
	/// worth.
	/// </summary>
	private int  mCountRevive;
	/// <summary>
	/// A bit set indexed by status numbers; see SetStatus.
	/// </summary>
	private uint mStatus;
	private uint mStartNum; //初期のnum
	private uint mStartScoreItemNum; //初期の mScoreItemNum

	/// <summary>
	/// Holds an eGoal_* value; any nonzero value stops chip checks and routes CollisionMap to
	/// CollisionMapAfterGoal.
	/// </summary>
	private uint mGoal;
	/// <summary>
	/// Whether the character stood on ground or a line this frame. mHitStr records line contact
	/// from CollisionString so CollisionMap does not clear mLanding when only a line holds the
	/// character up.
	/// </summary>
	private bool mLanding;
	private bool mHitStr;

	private byte mFlagKirimomi;

	/// <summary>
	/// Registers with the collision manager before anything else. Dispose undoes each registration.
	/// </summary>
	public CObjectKiwi( uint id, uint model_id )//constructor
	{
		CCollisionObjectManage.EntryObjectEx( this );
        mPlayerID = id;
//プレイデータを初期化

        mScore = 0;
        mNum = DEF_LIFE_NUM;
        mScoreItemNum = 0;
        mScoreItemNumStage = 0;
        mScoreStage = 0;
        mModelID = model_id;
        mStatus = 0;
		mCamEntryID = CAM_ENTRY_ID.CAM_ENTRY_ID_NONE;
		mMotionFrame = 0.0f;
        mCountMultiMuteki = 0;
		mGoalHeight = 0.0f;
		mDeadAnimHeightCorrect = 0.0f;

    	mMdl = null;
		mMdl_plate	= null;
		mModelID = 0;
        // The model must exist before Init runs, because Init changes its motion and update rate.
        mMdl = new CObjectModelEx();
        mMdl.MakeModel(KiwiResource.GetPref(KiwiResource.ePref_Kiwi));
		mMdl_ScaleNode = mMdl.mpMdl.transform.Find( "scale_node" );
//
//着替え
		int costumeIdx = GlobalDataManage.GetCostumeIdx();
		if( GlobalDataManage.CheckCostumeEnable( costumeIdx  ) )
		{
			CostumeData.ChangeModel( mMdl.mpMdl, costumeIdx );
		}

		// The scroll camera is registered at once. The stage-start camera is only created here and
		// is registered later by CreateStageStartCamera.
		mCameraFunctor = new CCameraScroll();
		mCameraFunctor.SetPlayerID( mPlayerID );
		mCameraStageStart = new CCameraStageStart();
		mCameraStageStart.SetPlayerID( mPlayerID );
		mCamEntryID = CRenderManage.CameraEntry( mPlayerID, mCameraFunctor );

		// The effect holders and camera are created before Init, which releases the effects and
		// positions the camera.
		mEffect = new CObjectModelEx();
		mEffectMuteki = new CObjectModelEx();
//座標を初期化
        Init();

        // Body sphere of RADIUS at the start position; it is registered in the KIWI category and
        // made searchable.
        SEntryColliInfo colliInfo;
        colliInfo = PjGlobal.CCM_SHAPE_SPHERE(
			mPosition.x,
			mPosition.y,
			mPosition.z,
			RADIUS,1.0f);

		mCharaColliID = NCharaColliSystem.EntryCharacterCollision( colliInfo, CTaskSystem.TL_ALL
            , CHARACOLLI_CATEGORY.CHARACOLLI_CATEGORY_KIWI );
        NCharaColliUtil.SetValid_Search( mPlayerID, mCharaColliID, true );//検索空間のセットアップ


        colliInfo = PjGlobal.CCM_SHAPE_SPHERE(
			mPosition.x,
			mPosition.y,
			mPosition.z,
			KIRIMOMI_RADIUS,1.0f);

		mCCID_Attack = NCharaColliSystem.EntryCharacterCollision( colliInfo, CTaskSystem.TL_ALL
            , CHARACOLLI_CATEGORY.CHARACOLLI_CATEGORY_ENEMY_HIT );

        // The attack sphere starts unsearchable; a dive, an invincibility item or its end-of-dive
        // window turns it on.
        NCharaColliUtil.SetValid_Search( mPlayerID, mCCID_Attack, false );//検索空間のセットアップ
    }

	~CObjectKiwi()
	{
    }

	/// <summary>
	/// Releases models, both collision spheres, the object registration and both camera entries.
	/// Each model is nulled after release, so a second call skips them.
	/// </summary>
	public virtual void Dispose()
	{
        if( null != mMdl )
        {
            mMdl.ReleaseModel();
            mMdl = null;
        }
		if( null != mMdl_plate )
		{
			mMdl_plate.ReleaseModel();
			mMdl_plate = null;
		}
//リリース
        CCollisionObjectManage.ReleaseObjectEx( this );
		NCharaColliSystem.ReleaseCharacterCollision( ref mCharaColliID );

        NCharaColliSystem.ReleaseCharacterCollision( ref mCCID_Attack );
		if( null != mEffect )
		{
			mEffect.ReleaseModel();
			mEffect = null;
		}
		if( null != mEffectMuteki )
		{
			mEffectMuteki.ReleaseModel();
			mEffectMuteki = null;
		}
		CRenderManage.CameraRelease( mPlayerID, ref mCamEntryID );

		CRenderManage.CameraRelease( mPlayerID, ref mStartCamEntryID );

	}

	public int GetLife()
	{
		return mLife;
	}

	public  uint GetNum()
	{
		return mNum;
	}
	public uint GetStartNum()//初期の残機数
	{
		return mStartNum;
	}

	public void SetScore( uint score )
	{
		mScore = score;
	}

	public uint GetScore()
	{
		return mScore;
	}

	public uint GetScoreStage()
	{
		return mScoreStage;
	}

	public void SetScoreItemNum( uint num )
	{
		mScoreItemNum = num;
	}
	public uint GetScoreItemNum()
	{
		return mScoreItemNum;
	}
	public uint GetScoreItemNumStage()
	{
		return mScoreItemNumStage;
	}

	/// <summary>
	/// True while diving.
	/// </summary>
	public bool IsKirimomi(){ return!(mFlagKirimomi==FLAG_KIRIMOMI_NONE);}



	public void Init()
	{
		Init( false );
	}


	/// <summary>
	/// Resets motion state for a start or revival without touching score totals or lives.
	/// key_no_clear=true keeps the key-item status bit; revival passes true so a collected key
	/// survives death.
	/// </summary>
	public void Init(  bool key_no_clear )
	{
			PjGlobal.Vec2Clear( out mOffset );
			PjGlobal.Vec2Clear( out mAccel );
			PjGlobal.Vec2Set( out mDirection, 1, 0 );
			mSlope = mDirection;
			mPrevPos = mPosition;
			PjGlobal.Vec3Set( out mRotation, 0, ROT_Y,0);
			mRotTarget = ROT_Y;
			mScoreItemNumStage = 0;
			mScoreStage = 0;
			SetLife( 1 );
			mFlagKirimomi = FLAG_KIRIMOMI_NONE;

			mLanding = false;
        	mGoal = (uint)eKiwiGoal.e_eGoal_None;
		    NCharaColliUtil.SetValid_Search( mPlayerID, mCharaColliID, true );//検索空間のセットアップ
		    NCharaColliUtil.SetValid_Search( mPlayerID, mCCID_Attack, false );//検索空間のセットアップ

		    NCharaColliSystem.SetPositionSingle( mCharaColliID, mPosition, false );

			// Drops any dive or invincibility effect that was showing.
			mEffect.ReleaseModel();
			mEffectMuteki.ReleaseModel();
			ChangeMotion( (int)eKiwiMotion.e_eMotion_Wait );
			mMdl.SetMotionUpdateRate(1);
			SetModelColorBlink( false );

			mCameraFunctor.SetPos(mPosition);
			mAnmDead = -1;
			mStrIdx = -1;
			mCountMuteki = 0;
			mCountMultiMuteki = 0;
			mCountBata = 0;
			mCountKirimomi = 0;
			mCountKirimomiEnd = 0;
			ClearStatus( eKiwiStat_UnDead );//無敵
			ClearStatus( eKiwiStat_DisableDamageEff );
			ClearStatus( eKiwiStat_Get1UP );//1UP
			ClearStatus( eKiwiStat_AddGoalScore );
			ClearStatus( eKiwiStat_GetScore );//スコア獲得
			if( false == key_no_clear )
			{
				ClearStatus( eKiwiStat_GetKey );//アイテム獲得
			}		
		
	}


	/// <summary>
	/// Per-frame update. Pause freezes everything. While dead, only the step sound and the revival
	/// countdown run, and the method returns before any physics.
	/// </summary>
	public override void Exec()
	{
//リトライ
		if ( CheckStatus( eKiwiStat_Pause ) )
		{
			return;
		}
//ミス
		if ( CheckStatus( eKiwiStat_Dead ) )
		{
			UpdateSound();
			if( CheckStatus( eKiwiStat_DeadToReset ) )//復活
			{
				// Revival waits for the death motion to finish, then a further two seconds' worth
				// of frames.
				if( mMdl.CheckMotionEnd() )
				{
					++mCountRevive;
					// On revival the character gets MULTI_MUTEKI_COUNT frames of invincibility
					// with blinking. The countdown is below, under the MultiUnDead check.
					if( PjGlobal.PROJECT_SEC_COUNT( 2.0f ) < mCountRevive )
					{
						SetVelocity( 0.0f, 0.0f );
						Init(true);
						ChangeMotion( (int)eKiwiMotion.e_eMotion_Run );

						SetStatus( eKiwiStat_MultiUnDead );

						/* 復活時に無敵フラグを立て、キウィも点滅開始させる */
						SetStatus( eKiwiStat_DisableDamageEff );
						SetStatus( eKiwiStat_ColorBlink );//点滅

						/* 復活時の無敵時間をマルチ用に調整 */
						mCountMultiMuteki = MULTI_MUTEKI_COUNT;
					}
				}
			}
			return;
		}


		// Kept for CollisionMap, which uses the previous position for swept map collision and
		// mPrevVel to derive mAccel.
		mPrevPos = mPosition;
		mPrevVel = mVelocity;

		PjGlobal.Vec2Scale(	out mVelocity, mVelocity, VEL_ATT );

		mAccel.y -= GRAVITY;
		mVelocity.y -= GRAVITY;
		// Turns mSlope to point the same way as travel, so the slope push always drives the
		// character forward.
		if( 0 > PjGlobal.Vec2Dot( mSlope, mDirection ) )
		{
			mSlope = -mSlope;
		}

		// Only uphill slopes (slope.y >= 0) reduce the push; sin_rad is capped at the FUNBARI_MAX
		// angle.
		float sin_rad = 0.0f;
		if( 0.0f <= mSlope.y )
		{
			sin_rad = mSlope.y;
			if( sin_rad > PjGlobal.TSinDeg( FUNBARI_MAX ) )
			{
				sin_rad = PjGlobal.TSinDeg( FUNBARI_MAX );
			}
		}
		if( eMotion_Landing == mAnmId && mMdl.CheckMotionEnd() )
		{
			ChangeMotion( (int)eKiwiMotion.e_eMotion_Run );
		}
		// Example: sin_rad 0.5 gives rate 0.5*1.5 = 0.75. Flat ground gives 1.5, clamped to 1.
		float rate = 1.0f-sin_rad;
		rate *= FUNBARI;

		if( rate > 1.0f )
		{
			rate = 1.0f;
		}

		// The push goes into both mAccel and mVelocity, because the position update subtracts half
		// of mAccel.
		mAccel += mSlope*SPEED*rate;
		mVelocity += mSlope*SPEED*rate;

		// The slope is reset to the facing direction; a line contact in CollisionString can
		// overwrite it before the next frame.
		mSlope = mDirection;

		// Run and landing animation speed follows horizontal speed.
		if((int)eKiwiMotion.e_eMotion_Run == mAnmId || (int)eKiwiMotion.e_eMotion_Landing==mAnmId)

		{
			float[] rate_tbl  = new float[]{1.0f, 2.0f, };
			// Example: vx 0.08 gives 0.8. The *60/60 step is integer division, so it multiplies by
			// 1.
			float rate2 = PjGlobal.FltAbs( mVelocity.x*10.0f );
			rate2 *=60.0f / 60;
			// rate_tbl is indexed by mModelID, so mModelID must be 0 or 1.
			PjGlobal.PSTM_CLAMP_MIN( ref rate2, rate_tbl[mModelID], rate_tbl[mModelID] );
							mMdl.SetMotionUpdateRate(rate2);
		}

		mMdl.CalcMotion();

//SOUND
		UpdateSound();

		// Eases 20% of the remaining angle each frame. A turn from 65 to -65 first moves 26
		// degrees.
		mRotation.y += (mRotTarget - mRotation.y)*ROT_SPEED;

		if( 0 < mCountMuteki )
		{
			// When the count reaches one second's worth of frames it is replaced by 48, so the
			// rest of the countdown takes 48 frames including this one.
			if( PjGlobal.PROJECT_SEC_COUNT( 1.0f ) == mCountMuteki )
			{
				mCountMuteki = 48;
			}
			--mCountMuteki;
			if ( 0 >= mCountMuteki )
			{
				mCountMuteki = 0;
				mEffectMuteki.ReleaseModel();
				ClearStatus( eKiwiStat_UnDead );//無敵
				ClearStatus( eKiwiStat_DisableDamageEff );
				CSoundBGMPlayer.RestartStageBGM();
			    if( FLAG_KIRIMOMI != mFlagKirimomi )
				{
					NCharaColliUtil.SetValid_Search( mPlayerID, mCCID_Attack, false );//検索空間のセットアップ;
				}

			}
		}
//MULTI後、復活時に使用
		if( CheckStatus( eKiwiStat_MultiUnDead ) )
		{
			// On expiry, blinking stops. DisableDamageEff is kept if an item invincibility is
			// still running, and the body sphere is made searchable again.
			mCountMultiMuteki--;
			if ( 0 >= mCountMultiMuteki )
			{
				mCountMultiMuteki = 0;
				ClearStatus( eKiwiStat_MultiUnDead );
				ClearStatus( eKiwiStat_ColorBlink );//点滅
				if( 0 >= mCountMuteki )
				{
					ClearStatus( eKiwiStat_DisableDamageEff );
				}
				SetModelColorBlink( false );
				NCharaColliUtil.SetValid_Search( mPlayerID, mCharaColliID, true );//検索空間のセットアップ
			}
		}

    	// The minimum dive time floors at 0. CollisionString and CollisionMap end a dive only once
    	// it is 0.
    	mCountKirimomi--;
		if( 0 > mCountKirimomi )
		{
			mCountKirimomi = 0;
		}
		// At the end of the post-dive window the attack sphere shrinks back. It stays searchable
		// only while item invincibility is running.
		if( 0 < mCountKirimomiEnd )
		{
			--mCountKirimomiEnd;
			if ( 0 >= mCountKirimomiEnd )
			{
	    		NCharaColliSystem.SetSphereSingle( mCCID_Attack, KIRIMOMI_RADIUS );
			    if( 0.0f >= mCountMuteki )
			    {
			        NCharaColliUtil.SetValid_Search( mPlayerID, mCCID_Attack, false );//検索空間のセットアップ;
			    }
			}
		}

		ChangeAnmDead();
	}

	/// <summary>
	/// Converts simulation state into model and effect matrices; nothing here changes physics.
	/// </summary>
	public override void Disp()
	{
		// Starts any pending death motion queued since the last update.
		ChangeAnmDead();
		UpdateColorBlink();
		Vector3 rot = mRotation;
		Vector3 pos = mPosition;
		// Dead characters are drawn at z -1. Dead2 is drawn with its vertical offset.
		if( CheckStatus( eKiwiStat_Dead ) )
		{
			if( eMotion_Dead2 == mAnmId )
			{
				pos.y += mDeadAnimHeightCorrect;
			}
			pos.z = -1;
		}
		float scale = DRAW_SCALE;

		// Normally the model is lowered 0.5, the body radius. While diving it is instead rolled to
		// face along the velocity.
		if( FLAG_KIRIMOMI_NONE == mFlagKirimomi )
		{
			pos.y -= 0.5f;
		}
		else
		 if( FLAG_KIRIMOMI == mFlagKirimomi )
		{
				// Example: velocity (0.05, -0.05) gives about -45 as rot.z with the rightward
				// pose.
				float angle = PjGlobal.TAtan2Deg(	mVelocity.y, mVelocity.x );
				if( 0.0f < mVelocity.x )
				{
					rot.x = 0;
	                rot.y = FUNBARI_MAX;
				}
				else
				{
					rot.x=180;
					rot.y=-90;
				}
				rot.z=angle;
		}
	    if( null != mMdl_ScaleNode )
	    {
		    if( FLAG_KIRIMOMI == mFlagKirimomi )
		    {
				mMdl_ScaleNode.localPosition = new Vector3( 0, -0.5f, 0 );
			}
		    else
		    {
				mMdl_ScaleNode.localPosition = Vector3.zero;

		    }
	    }
	    // Yaw is mirrored before use; rot.y = 65 becomes 115.
	    rot.y = 180-rot.y;
		Vector3 scale_set;
		PjGlobal.Vec3Scale( out scale_set, mScale, scale );
		mMdl.SetMatrix( pos, rot, scale_set );
	    Vector3 effect_pos = pos;
		// Effects sit 0.5 above the drawn position, except while diving, when the scale node is
		// lowered instead.
		if( FLAG_KIRIMOMI != mFlagKirimomi )
	    {
			effect_pos.y += 0.5f;
		}
	    // The invincibility effect is drawn 0.5 further forward in z, then effect_pos is restored
	    // for the dive effect.
	    if( mEffectMuteki.IsValid() )
	    {
	    	effect_pos.z += 0.5f;
			mEffectMuteki.SetMatrix( effect_pos, new Vector3( 0.0f, FUNBARI_MAX, 0.0f ), scale_set );
	    	effect_pos.z -= 0.5f;
	    }
	    if( mEffect.IsValid() )
	    {
			mEffect.SetMatrix( effect_pos, new Vector3( 0.0f, FUNBARI_MAX, 0.0f ), scale_set );
	    }
	}

	/// <summary>
	/// Resolves contact with line objects, sets the landing, dive-start and dive-end state, and
	/// then runs the sphere hit checks. It does nothing while paused, dead or after the goal.
	/// </summary>
	public void CollisionString()
	{
		if( CheckStatus( eKiwiStat_Pause ) ||
		    CheckStatus( eKiwiStat_Dead ) )
		{
			return;
		}
		// After the goal, neither lines nor sphere hits are processed, because the early return
		// also skips UpdateCharaColli.
		if( 0 != mGoal )
		{
			return;
		}
		byte flag = 0;

		//========================================
		//移動オブジェクト判定
		//========================================
		SHitStringInfo shitstring;
		shitstring =  new SHitStringInfo();
		// The line manager gets the line touched last frame; mStrIdx then resets to -1 and is set
		// again only on contact.
		shitstring.mPrevIdx = mStrIdx;

		// During revival invincibility the usable lines are limited for this player.
		// UnLimitEnableString lifts the limit after the call whatever the outcome.
		if( CheckStatus( eKiwiStat_MultiUnDead ) )
		{
			CObjectStringManage.LimitEnableString( mPlayerID );
		}
		mHitStr = false;
		mStrIdx = -1;
		Vector2 prevPos;
		prevPos = new Vector2( mPrevPos.x, mPrevPos.y );
		if( CObjectStringManage.ExecCollisionObject(
			mPlayerID,
			ref mVelocity,
			ref mAccel,
			ref mOffset,
			ref prevPos,
			RADIUS, PUSH_RATE, VEL_RATE,
			ref mSlope,
			ref flag,
			ref shitstring
			) )
		{
			// A landing motion and sound play only when falling faster than LANDING_SPEED, not
			// already in the landing motion, not landed last frame, and not diving.
			if( mVelocity.y < LANDING_SPEED )
			{
				if( eMotion_Landing != mAnmId )
				{
					if( false == mLanding )
					{
						if( FLAG_KIRIMOMI_NONE == mFlagKirimomi )
						{
							ChangeMotion( (int)eKiwiMotion.e_eMotion_Landing  );
							//SE
					        CSoundManage.Play( SND_PC_GROUND );
						}
					}
				}
			}
			// The pull-end flag from the line collision starts the dive: the attack sphere is
			// on and it lasts at least KIRIMOMI_SEC.
			if( PjGlobal.PSTM_TEST_BIT( (uint)flag, CObjectString.FLAG_KIRIMOMI ) )
			{
				mFlagKirimomi = FLAG_KIRIMOMI;
				mCountKirimomi = PjGlobal.PROJECT_SEC_COUNT( KIRIMOMI_SEC );
				NCharaColliSystem.SetSphereSingle( mCCID_Attack, KIRIMOMI_RADIUS );
				NCharaColliUtil.SetValid_Search( mPlayerID, mCCID_Attack, true );//検索空間のセットアップ;
				mEffect.ReleaseModel();
                mEffect.MakeModel( KiwiResource.GetPref( KiwiResource.ePref_EffKirimomi ) );
				mEffect.SetMatrix( mPosition );
				ChangeMotion( (int)eKiwiMotion.e_eMotion_Dive );
                mMdl.SetMotionUpdateRate(2);
				CSoundManage.Play( SND_PC_ROLLING_ATTACK );
			}
			else
			{
				// With no new dive trigger, an active dive ends here once its minimum time is
				// over. The attack sphere stays where it is and grows to KIRIMOMI_RADIUS_END for
				// KIRIMOMI_END_SEC.
				if( FLAG_KIRIMOMI == mFlagKirimomi )
				{
					if( 0 >= mCountKirimomi )
					{
						mFlagKirimomi = FLAG_KIRIMOMI_NONE;
						ChangeMotion( (int)eKiwiMotion.e_eMotion_Run  );
						NCharaColliSystem.SetPositionSingle( mCCID_Attack, mPosition, false );
						NCharaColliSystem.SetSphereSingle( mCCID_Attack, KIRIMOMI_RADIUS_END );
						mCountKirimomiEnd = PjGlobal.PROJECT_SEC_COUNT( KIRIMOMI_END_SEC );
						mEffect.ReleaseModel();
					}
				}
			}
			// mHitStr lets CollisionMap keep mLanding true even when the map itself reports no
			// floor.
			mLanding = true;
			mHitStr = true;
			mStrIdx = shitstring.mNowIdx;
		}
		CObjectStringManage.UnLimitEnableString();

        UpdateCharaColli();
	}



	/// <summary>
	/// Moves the character through the map one axis at a time, first X then Y. It handles turning
	/// around, chip effects, landing, airborne motion and reaching the goal, then syncs the
	/// collision spheres. Velocity is clamped only when not diving, so a dive can exceed SPEED_MAX.
	/// </summary>
	public void CollisionMap()
	{
		if( CheckStatus( eKiwiStat_Pause ) )
		{
			return;
		}

		if( mGoal != (int)eKiwiGoal.e_eGoal_None )
		{
			CollisionMapAfterGoal();
			return;
		}
		if( CheckStatus( eKiwiStat_Dead ) )
		{
			CollisionMapWaterDead();
			return;
		}
		
		CMap map = CKiwiGame.GetMap(mPlayerID);

        if ( null == map )
		{
			return;
		}
		if( FLAG_KIRIMOMI_NONE == mFlagKirimomi )
		{
			if( mVelocity.x < -SPEED_MAX )
			{
				mVelocity.x = -SPEED_MAX;
			}
			else
			if( mVelocity.x > SPEED_MAX )
			{
				mVelocity.x = SPEED_MAX;
			}
			if( mVelocity.y < -SPEED_MAX )
			{
				mVelocity.y = -SPEED_MAX;
			}
			else
			if( mVelocity.y > SPEED_MAX )
			{
				mVelocity.y = SPEED_MAX;
			}
		}

		// The acceleration used for the half-step correction is this frame's velocity change.
		// Example: prev vx 0.05, now 0.06, gives a 0.01 acceleration, so x moves 0.06 - 0.005 =
		// 0.055 plus any push offset.
		mAccel = mVelocity - mPrevVel;

		int moveType = 0;
		float keep;
		int chip_type = -1;
		// While pushing a block, horizontal motion including pushes is cancelled.
		if(CheckStatus( eKiwiStat_StopMoveX ))//ブロック押し状態
		{
			mVelocity.x = 0.0f;
			mOffset.x = 0.0f;
			mAccel.x = 0.0f;
		}

		mPosition.x += mVelocity.x - 0.5f*mAccel.x + mOffset.x;

		keep = mPosition.x;//マップの当たり判定
		// keep holds the position before the map moves it, so a broken block can be passed through
		// while diving.
		moveType = map.CollisionObjectX(
		    mPrevPos, ref mPosition, ref mVelocity, RADIUS, 0.5f, ref chip_type );
		// Broken-rock chips do not block a diving character; the pre-collision coordinate is put
		// back so it passes through.
		if( chip_type == CMapChip.TYPE_BROKEN_BLOCK && FLAG_KIRIMOMI == mFlagKirimomi )
		{
			mPosition.x = keep;
		}

		// The goal chip never causes a turn-around.
		if( chip_type != CMapChip.TYPE_GOAL )//ゴール以外
		{
			// The character reverses if it ended up moving against its facing direction, or if the
			// map pushed it that way. Velocity is zeroed only if it still points backward after
			// the flip.
			if(
				( mPosition.x - mPrevPos.x) * mDirection.x < 0 ||
				moveType * mDirection.x < 0
				)
			{
					mDirection.x = -mDirection.x;
					mRotTarget   = -mRotTarget;
					if( 0.0f > mDirection.x * mVelocity.x )
					{
						mVelocity.x  = 0.0f;
					}
			}
		}

		CheckHitChip( chip_type );

		// chip_type is reset so the Y pass reports its own chip.
		chip_type		= -1;
		mPosition.y += mVelocity.y - 0.5f*mAccel.y + mOffset.y;

		keep = mPosition.y;
		// The pre-collision vertical speed is saved because the map collision may zero it. The
		// landing check needs the impact speed.
		float old_velo = mVelocity.y;
		moveType = map.CollisionObjectY(
		    mPrevPos, ref mPosition, ref mVelocity, RADIUS, 0.5f,ref chip_type );
		if( chip_type == CMapChip.TYPE_BROKEN_BLOCK && FLAG_KIRIMOMI == mFlagKirimomi )
		{
			mPosition.y = keep;
		}
		CheckHitChip( chip_type );

		// A floor contact ends a dive only after its minimum time, with the same end-of-dive
		// attack window as in CollisionString.
		if( 0 < moveType && 0 >= mCountKirimomi )
		{
			if( FLAG_KIRIMOMI == mFlagKirimomi )
			{
				mFlagKirimomi = FLAG_KIRIMOMI_NONE;
				ChangeMotion( (int)eKiwiMotion.e_eMotion_Run  );
				NCharaColliSystem.SetPositionSingle( mCCID_Attack, mPosition, false );
				NCharaColliSystem.SetSphereSingle( mCCID_Attack, KIRIMOMI_RADIUS_END );
				mCountKirimomiEnd = PjGlobal.PROJECT_SEC_COUNT( KIRIMOMI_END_SEC );
				mEffect.ReleaseModel();
			}
				// Example: old_velo -0.08 is below -0.06, so the landing motion plays. -0.04 is a
				// soft touch and keeps running.
				if( old_velo < LANDING_SPEED )
				{
					if( eMotion_Landing != mAnmId )
					{
						if( false == mLanding )
						{
							ChangeMotion( (int)eKiwiMotion.e_eMotion_Landing  );
					        CSoundManage.Play( SND_PC_GROUND );
						}
					}
				}
			mLanding = true;
		}
		else
		if( false == mHitStr )
		{
			mLanding = false;
		}
		// Counts frames in the air. After BATA_SEC worth, a non-diving character switches to the
		// falling motion.
		mCountBata++;
		if( mLanding )
		{
			mCountBata = 0;
		}
		if ( mCountBata >= PjGlobal.PROJECT_SEC_COUNT( BATA_SEC ) )
		{
			if( false == mLanding )
			{
				if( eMotion_Bata != mAnmId )
				{
					if ( FLAG_KIRIMOMI_NONE == mFlagKirimomi )
					{
						ChangeMotion( (int)eKiwiMotion.e_eMotion_Bata, 0.05f );
						mMdl.SetMotionUpdateRate(1);
					}
				}
			}
		}

		// On ground, any motion other than run or landing blends back to run over 0.2 seconds.
		if( mLanding)
		{
			if (		eMotion_Run  != mAnmId
					&& eMotion_Landing  != mAnmId
					&& FLAG_KIRIMOMI_NONE == mFlagKirimomi )
			{
				ChangeMotion( (int)eKiwiMotion.e_eMotion_Run, 0.2f  );//走る前のつなぎ用モーション
			}
		}
		// Pushes and accelerations are consumed here, so values added by UpdateCharaColli last one
		// frame.
		Vector2	tmp2 = new Vector2( 0, 0 );
		mOffset = tmp2;
		mAccel =  tmp2;
		// Runs on the frame CheckHitChip sets the goal. From the next frame CollisionMap goes to
		// CollisionMapAfterGoal, so this block runs once.
		if( eGoal_Goal == mGoal )
		{
			map.SetMapGoalChipNone();
			mFlagKirimomi = FLAG_KIRIMOMI_NONE;
	        	CSoundManage.Play( SND_PC_GOALJOY );

			CKiwiGame.SetPlayerGoal( mPlayerID );
			ChangeMotion( (int)eKiwiMotion.e_eMotion_Joy );
	       		mMdl.SetMotionUpdateRate(1);
				mEffect.ReleaseModel();
				mEffectMuteki.ReleaseModel();
				//無敵を解除
				NCharaColliUtil.SetValid_Search( mPlayerID, mCCID_Attack, false );//検索空間のセットアップ

				if( 0 < mCountMuteki )
				{
					mCountMuteki = 0;

					ClearStatus( eKiwiStat_UnDead );//無敵
					ClearStatus( eKiwiStat_DisableDamageEff );
				}
		}
		NCharaColliSystem.SetPositionSingle( mCharaColliID, mPosition, false );
		// During the post-dive window the attack sphere stays where the dive ended and does not
		// follow the character.
		if( 0 >= mCountKirimomiEnd )
		{
			//砂埋め経ち上がり時は最後のCollisionの場所を保管している
			NCharaColliSystem.SetPositionSingle( mCCID_Attack, mPosition, false );
	    }
		ChangeAnmDead();
		// If the map reports an invalid ground position, the move is undone to last frame's
		// position.
		if( map.CheckErrorMapGround( mPosition ) )
		{
			mPosition=mPrevPos;
		}
	}

	//ゴール後
	public void CollisionMapAfterGoal()
	{
		if( CheckStatus( eKiwiStat_Pause ) ||
		    CheckStatus( eKiwiStat_Dead ) )
		{
			return;
		}

		CMap map = CKiwiGame.GetMap(mPlayerID);

        if ( null == map )
		{
			return;
		}
		int chip_type = -1;

        // Vertical only, using the same half-step formula with -0.5*GRAVITY as the acceleration
        // term, and never below the goal height.
        mPosition.y += mVelocity.y-GRAVITY*0.5f + mOffset.y;

		map.CollisionObjectY(
		    mPrevPos, ref mPosition, ref mVelocity, RADIUS, 0.5f,ref chip_type );
	    {
	    		if( mPosition.y < mGoalHeight )
	        	{
	            	mPosition.y = mGoalHeight;
	        	}
		}
		Vector2	tmp2 = new Vector2( 0, 0 );
		mOffset = tmp2;
	}

	public void CollisionMapWaterDead()
	{
		{
			// Offsets are cleared first, so pushes do not carry over while dead.
			Vector2 zero = new Vector2( 0, 0 );
			mOffset = zero;
		}

		if(!CheckStatus( eKiwiStat_Dead ))
		{
			return;
		}
		if( eMotion_Dead2 != mAnmId )
		{
			return;
		}
		// Only during the Dead2 motion. ChangeAnmDead starts it at 60*GRAVITY upward, and twice
		// gravity each frame makes it rise for 30 frames before falling.
		mVelocity.y -= GRAVITY*2.0f;

	    // The offset stops changing once the drawn height reaches 0 or below.
	    if( 0 < mPosition.y + mDeadAnimHeightCorrect )
	    {
	    	mDeadAnimHeightCorrect += mVelocity.y;
		}
	}

	/// <summary>
	/// Sets life. Reaching 0 or less starts death: the dive ends, both spheres stop being
	/// searchable, effects go, the body tilts 30 degrees toward its facing and Dead is set. A
	/// positive value clears Dead.
	/// </summary>
	public void SetLife( int life )
	{
		if(g_player_invincible)
		{
			return;
		}

		// While dead or under any invincibility bit, lethal values are ignored but positive ones
		// still apply.
		if(CheckStatus( eKiwiStat_Dead ) || CheckStatus( eKiwiStat_UnDead ) || CheckStatus( eKiwiStat_SysUnDead )
		 	|| CheckStatus( eKiwiStat_MultiUnDead ) || CheckStatus( eKiwiStat_DbgUnDead ) )
		{
			if ( 0 >= life )
			{
				return;
			}
		}

		{
			mLife = life;
			if( 0 >= mLife )
			{
				CSoundManage.Play( E_SOUND_CATEGORY_PLAYER , SND_PC_DEAD );
				mFlagKirimomi = FLAG_KIRIMOMI_NONE;
				mRotation.y = mRotTarget;
				NCharaColliUtil.SetValid_Search( mPlayerID ,mCharaColliID, false );//検索空間のセットアップ
				NCharaColliUtil.SetValid_Search( mPlayerID, mCCID_Attack, false );//検索空間のセットアップ

				mEffect.ReleaseModel();
				mEffectMuteki.ReleaseModel();
				if( 0.0f > mRotTarget )
				{
					mRotation.y = -30;
				}
				else
				{
					mRotation.y = 30;
				}
				mCountRevive = 0;
				SetStatus( eKiwiStat_Dead );//死亡
            }
            else
            {
				ClearStatus( eKiwiStat_Dead );
            }
		}
	}

	/// <summary>
	/// Caps at LIFENUM_MAX; 120 becomes 99.
	/// </summary>
	public void SetNum( uint num )
	{
		mNum = num;
		if( LIFENUM_MAX < mNum )
		{
			mNum = LIFENUM_MAX;
		}

	}

	/// <summary>
	/// stat is a bit number. C# masks int shift counts to 0..31, so 32 would hit bit 0.
	/// </summary>
	public void SetStatus( int stat )
	{
	    PjGlobal.PSTM_SET_BIT( ref mStatus, (uint)(1 << stat) );
	}

	public bool CheckStatus( int stat )
	{
		return PjGlobal.PSTM_TEST_BIT( mStatus, (uint)(1 << stat) );
	}
	public void ClearStatus( int stat )
	{
	    PjGlobal.PSTM_CLEAR_BIT( ref mStatus, (uint)(1 << stat) );
	}

	/// <summary>
	/// Only the running total is capped; mScoreStage keeps the full sum.
	/// </summary>
	public void GainScore( uint score )
	{
		mScore += score;
		mScoreStage += score;
		if( 9999999 < mScore )
		{
			mScore = 9999999;
		}
		SetStatus( eKiwiStat_GetScore );//スコア獲得

	}
	/// <summary>
	/// Snapshot of lives and item count; LoadStartData puts them back, for example on retry.
	/// </summary>
	public void StoreStartData() {
		mStartNum = mNum;
		mStartScoreItemNum = mScoreItemNum;
	}
	public void LoadStartData(){
		mNum = mStartNum;
		mScoreItemNum = mStartScoreItemNum;
	}
	public void ChangeMotion_Run(){	ChangeMotion( (int)eKiwiMotion.e_eMotion_Run,0.2f );}
	/// <summary>
	/// Besides changing motion, ends any dive and drops its effect.
	/// </summary>
	public void ChangeMotion_Wait(){
		ChangeMotion( (int)eKiwiMotion.e_eMotion_Wait );

		mEffect.ReleaseModel();
		mFlagKirimomi = FLAG_KIRIMOMI_NONE;
	}
//モーションの速さ変更　普段は変更いらず
	public void SetMotionUpdateRate(float rate){mMdl.SetMotionUpdateRate( rate );}
	public void ChangeMotion( int motion_id )
	{
		ChangeMotion( motion_id,0.0f,false );
	}

	public void ChangeMotion( int motion_id,float link_sec )
	{
		ChangeMotion( motion_id,link_sec,false );

	}
//モーションを変更する
	public void ChangeMotion(
		int motion_id,
		float link_sec,
		bool sync )
	{
		// Out-of-range IDs are ignored. mModelID 1 picks names from the dog table.
		if( 0 > motion_id || sMotionNameTbl.Length <= motion_id )
		{
			return;
		}
		mAnmId = motion_id;
		mMotionFrame = 0.0f;
		if( 1 == mModelID )
		{
	        mMdl.ChangeMotion( sMotionName_dog_Tbl[ motion_id ], link_sec, sync );
		}
		else
		{
	        mMdl.ChangeMotion( sMotionNameTbl[ motion_id ], link_sec, sync );
		}
	}

	public void UpdateCharaColli()
	{
        // Handles damage from the first hit only. Index 0 is read and the single-pass loop exists
        // so break can skip the damage.
        uint hit_num = NCharaColliSystem.CheckHit( mCharaColliID, CHARACOLLI_CATEGORY.CHARACOLLI_CATEGORY_ENEMY_BODY | CHARACOLLI_CATEGORY.CHARACOLLI_CATEGORY_PUT | CHARACOLLI_CATEGORY.CHARACOLLI_CATEGORY_ENEMY_ATTACK | CHARACOLLI_CATEGORY.CHARACOLLI_CATEGORY_MISS, NCharaColliUtil.GetSearchTreeType( mPlayerID ) );
        if ( 0 < hit_num )
		{
			NCharaColliSystem_Define.SCheckHitWork workHit;
			NCharaColliSystem.GetHitInfo( out workHit, 0 );

			CHARACOLLI_CATEGORY category = NCharaColliSystem.GetCollisionCategory( workHit.hit_id );
			for( uint i  = 0; i < 1; ++i )
			{
				// A hazard in the MISS category is a water drop. If it has already reached the
				// ground, it does no damage.
				if( CHARACOLLI_CATEGORY.CHARACOLLI_CATEGORY_MISS == category )
				{
					TASK_ID taskid = NCharaColliSystem.GetEntryTaskID( workHit.hit_id );
					CObjectWaterDrop drop = (CObjectWaterDrop)CTaskSystem.GetTaskPtr( taskid );
					if( ( CTask )drop )
					{
						drop.CollisionString();

						if( drop.CheckHitGround() == true )
						{
							break;
						}
					}
				}
				//砂埋め中は敵をすり抜ける
				if( PjGlobal.PSTM_TEST_BIT( category, CHARACOLLI_CATEGORY.CHARACOLLI_CATEGORY_ENEMY_BODY | CHARACOLLI_CATEGORY.CHARACOLLI_CATEGORY_ENEMY_ATTACK )
					&& FLAG_KIRIMOMI_NONE != mFlagKirimomi )
				{
					break;
				}
				// Damage costs one life. A MISS hit queues the Dead2 motion and other hits the
				// normal death motion. ChangeAnmDead cancels the motion if damage effects are
				// disabled.
				if( 0 < mLife )
				{
					if( !CheckStatus( eKiwiStat_DisableDamageEff ) )
					{
		        		CSoundManage.Play( SND_PC_DEAD_HIT );
					}
					SetLife( mLife - 1 );
					if( CHARACOLLI_CATEGORY.CHARACOLLI_CATEGORY_MISS == category )
					{
						mAnmDead = eMotion_Dead2;
					}
					else
					{
						mAnmDead = eMotion_Dead;
					}
					ChangeAnmDead();
				}
			}
		}


		// 判定を調べる

		uint hit_num2 = NCharaColliSystem.CheckHit( mCharaColliID, CHARACOLLI_CATEGORY.CHARACOLLI_CATEGORY_DRESS, NCharaColliUtil.GetSearchTreeType( mPlayerID ) );	// 判定（当たっているタスクIDを返す）
        if ( 0 < hit_num2 )
        {
			NCharaColliSystem_Define.SCheckHitWork workHit;
			for( uint idx = 0; idx < hit_num2; ++idx )
			{
        		CSphere my = new CSphere();
        		CSphere othr = new CSphere();
		        NCharaColliSystem.GetHitInfo( out workHit, idx );
				NCharaColliSystem.GetSphereInfoSingle( mCharaColliID, ref my );
				NCharaColliSystem.GetSphereInfoSingle( workHit.hit_id, ref othr );
				Vector3 offset;
				// Overlapping DRESS spheres push apart. Example: radii 0.5 and 0.5 with centers
				// 0.8 apart on x give an overlap of 0.2, so mOffset.x gains 0.1 and velocity gains
				// 0.05. Coincident centers are skipped to avoid dividing by zero.
				offset = my.C-othr.C;
				float diff_len = PjGlobal.Vec3Len( offset );
				if( 0 != diff_len )
				{
					PjGlobal.Vec3Scale( out offset, offset, 1 / diff_len );
					PjGlobal.Vec3Scale( out offset, offset, othr.r + my.r - diff_len );
					mOffset.x += offset.x/2;
					mOffset.y += offset.y/2;

					mAccel.x += offset.x * VEL_RATE;
					mAccel.y += offset.y * VEL_RATE;
					mVelocity.x += offset.x * VEL_RATE;
					mVelocity.y += offset.y * VEL_RATE;
				}
			}

        }

		// 判定を調べる
		uint hit_num3 = NCharaColliSystem.CheckHit( mCharaColliID, CHARACOLLI_CATEGORY.CHARACOLLI_CATEGORY_ITEM, NCharaColliUtil.GetSearchTreeType( mPlayerID ) );	// 判定（当たっているタスクIDを返す）
        if ( 0 < hit_num3 )
		{
			NCharaColliSystem_Define.SCheckHitWork workHit;
			for( uint i  = 0; i < hit_num3; ++i )
			{
		        NCharaColliSystem.GetHitInfo( out workHit, i );
				TASK_ID taskid = NCharaColliSystem.GetEntryTaskID( workHit.hit_id );
                CTask taskptr = CTaskSystem.GetTaskPtr( taskid );
                // Only a live task counts as collected, but each hit sphere is released so it
                // cannot be collected twice.
                if( taskptr )
				{
					taskptr.Kill();
					++mScoreItemNum;
					++mScoreItemNumStage;

					GainScore( SCORE_ITEM_SCORE );
			        // The 10th item resets the count and gives a life if below LIFENUM_MAX. When
			        // lives are already at the cap, no sound plays for it.
			        if( SCORE_ITEM_1UP_NUM <= mScoreItemNum )
			        {
			            mScoreItemNum = 0;
						if(LIFENUM_MAX > mNum )
						{
			            	CSoundManage.Play( SND_JNG_LIFEUP );
						    mNum++;
						}
			        }
					else
					{
			            CSoundManage.Play( SND_PC_SCOREITEM );
					}
		        }
				NCharaColliSystem.ReleaseCharacterCollision( workHit.hit_id );
			}
            // One pickup effect per frame, however many items were hit.
            new	CEffectOneShot( CTaskSystem.TL_TEMP,KiwiResource.ePref_EffGet,mPosition );
        }



		// 判定を調べる
		uint hit_num5 = NCharaColliSystem.CheckHit( mCharaColliID, CHARACOLLI_CATEGORY.CHARACOLLI_CATEGORY_ITEM_BUFF_1, NCharaColliUtil.GetSearchTreeType( mPlayerID ) );	// 判定（当たっているタスクIDを返す）
        if ( 0 < hit_num5 )
		{
			NCharaColliSystem_Define.SCheckHitWork workHit;
			for( uint i  = 0; i < hit_num5; ++i )
			{
		        NCharaColliSystem.GetHitInfo( out workHit, i );
				TASK_ID taskid = NCharaColliSystem.GetEntryTaskID( workHit.hit_id );
                CTask taskptr = CTaskSystem.GetTaskPtr( taskid );
                if( taskptr )
				{
					taskptr.Kill();
					// Invincibility refills to MUTEKI_COUNT. The attack sphere is turned on so
					// touching enemies hits them; Exec turns it off when the count expires, unless
					// a dive is running.
					mCountMuteki = MUTEKI_COUNT;
					SetStatus( eKiwiStat_UnDead );//無敵
					SetStatus( eKiwiStat_DisableDamageEff );
					mEffectMuteki.MakeModel( KiwiResource.GetPref( KiwiResource.ePref_EffInvincible ));
					mEffectMuteki.SetMatrix( mPosition );
					CSoundBGMPlayer.ChangeRestart( SND_BGM_INVINCIBLE, 0.0f, false );
		        }
				NCharaColliSystem.ReleaseCharacterCollision( workHit.hit_id );
			}
			NCharaColliUtil.SetValid_Search( mPlayerID, mCCID_Attack, true );//検索空間のセットアップ;
            NCharaColliSystem.SetSphereSingle( mCCID_Attack, KIRIMOMI_RADIUS );
	        CSoundManage.Play( SND_PC_INVINCIBLEITEM );
        }




		// 判定を調べる
		uint hit_num4 = NCharaColliSystem.CheckHit( mCharaColliID, CHARACOLLI_CATEGORY.CHARACOLLI_CATEGORY_ITEM_SHORTEN, NCharaColliUtil.GetSearchTreeType( mPlayerID ) );	// 判定（当たっているタスクIDを返す）
        if ( 0 < hit_num4 )
		{
			NCharaColliSystem_Define.SCheckHitWork workHit;
			for( uint i  = 0; i < hit_num4; ++i )
			{
		        NCharaColliSystem.GetHitInfo( out workHit, i );
				TASK_ID taskid = NCharaColliSystem.GetEntryTaskID( workHit.hit_id );
                CTask taskptr = CTaskSystem.GetTaskPtr( taskid );
                if( taskptr )
				{
					taskptr.Kill();
		        }
				NCharaColliSystem.ReleaseCharacterCollision( workHit.hit_id );
			}
			// The key status bit is kept through revival by Init(true).
			SetStatus( eKiwiStat_GetKey );//アイテム獲得
            new CEffectOneShot( CTaskSystem.TL_TEMP,KiwiResource.ePref_EffGet,mPosition );//簡易エフェクト
	        CSoundManage.Play( SND_PC_SCOREITEM );
			GameMenu.SetKeyEnable( true );
        }
		// 判定を調べる
		uint hit_num6 = NCharaColliSystem.CheckHit( mCharaColliID, CHARACOLLI_CATEGORY.CHARACOLLI_CATEGORY_ITEM_1UP, NCharaColliUtil.GetSearchTreeType( mPlayerID ) );	// 判定（当たっているタスクIDを返す）
        if ( 0 < hit_num6 )
		{
			NCharaColliSystem_Define.SCheckHitWork workHit;
			for( uint i  = 0; i < hit_num6; ++i )
			{
		        NCharaColliSystem.GetHitInfo( out workHit, i );
				TASK_ID taskid = NCharaColliSystem.GetEntryTaskID( workHit.hit_id );
                CTask taskptr = CTaskSystem.GetTaskPtr( taskid );
                if( taskptr )
				{
					taskptr.Kill();
					// This pickup adds score only. The GainScore sets the score status bit, and
					// the 1UP bit is set after the loop.
					GainScore( SCORE_1UP );
				            CSoundManage.Play( SND_JNG_LIFEUP );
		        }
				NCharaColliSystem.ReleaseCharacterCollision( workHit.hit_id );
			}
            new CEffectOneShot( CTaskSystem.TL_TEMP,KiwiResource.ePref_EffGet,mPosition );//簡易エフェクト
			SetStatus( eKiwiStat_Get1UP );//1UP
			CKiwiGame.SetOneUpItemEnable( false );

        }

	}

	/// <summary>
	/// Applies chip effects unless the goal is already reached. A damage chip costs one life; a
	/// goal chip records the goal and its height.
	/// </summary>
	public void CheckHitChip( int chipType )
    {//チップ判定
        if ( 0 != mGoal )
        {
            return;
        }
        if ( CMapChip.TYPE_DAMAGE == chipType )
        {//地面の枠外を通ると強制終了
			if( !CheckStatus( eKiwiStat_DisableDamageEff ) )
			{
        		CSoundManage.Play( SND_OBJ_NEEDLE );
			}

			SetLife( mLife - 1 );
			if( CheckStatus( eKiwiStat_Dead ) )
			{
				mAnmDead = eMotion_Dead;
			}
		}
        else if ( CMapChip.TYPE_GOAL == chipType )
        {//ゴール
            mGoal = eGoal_Goal;
            mGoalHeight = mPosition.y;
        }
    }

	public void SetTimeUpDead()
	{
		if(g_player_invincible)
		{
			return;
		}
		if( 0 < mLife )
		{
            // If the life change takes effect the character dies and SetAnmDead queues the normal
            // death motion. The invincibility counter is left at 1.
            mCountMuteki = 1;
			SetLife( 0 );
            SetAnmDead();
		}
	}

	public void SetAnmDead()
	{
	    mAnmDead = (int)eKiwiMotion.e_eMotion_Dead;
	}

	//========================================
	//スタート演出用カメラ
	//========================================
	public void CreateStageStartCamera()
	{
		// Registers the stage-start camera for this player; CheckStageStartCameraEnd releases it
		// when its sequence ends.
		mStartCamEntryID = CRenderManage.CameraEntry( mPlayerID, mCameraStageStart );
	}
	public void DeleteStageStartCamera()
	{
		CRenderManage.CameraRelease( mPlayerID, ref mStartCamEntryID );
	}

	public void BeginStageStartCamera( float wait_sec )
	{
		mCameraStageStart.Begin( wait_sec );
	}

	public bool CheckStageStartCameraEnd()
	{
		if( mCameraStageStart.CheckEnd() )
		{
			if(  CAM_ENTRY_ID.CAM_ENTRY_ID_NONE != mStartCamEntryID )
			{
				CRenderManage.CameraRelease( mPlayerID, ref mStartCamEntryID );
				// The ID is set to NONE so later calls do not release it again.
				mStartCamEntryID	= CAM_ENTRY_ID.CAM_ENTRY_ID_NONE;
			}
			return true;
		}
		return false;
	}

	//死亡アニメの開始
	public void ChangeAnmDead()
	{
		// Death motions are suppressed, and any pending one discarded, while damage effects are
		// disabled or system or debug invincibility is set.
		if( CheckStatus( eKiwiStat_DisableDamageEff )
			|| CheckStatus( eKiwiStat_SysUnDead )
			|| CheckStatus( eKiwiStat_DbgUnDead ) )
		{
			mAnmDead = -1;
			return;
		}
		if( 0 <= mAnmDead )
		{
			ChangeMotion( mAnmDead );

			// Outside multiplayer the death motion is frozen on its first frame. In multiplayer it
			// plays, so it can end and revival can begin.
			if( false == CGameManage.CheckPlayModeMulti() )//マルチ以外は更新を止める
			{
	        	mMdl.SetMotionUpdateRate( 0.0f );
			}
			else
			{
		        mMdl.SetMotionUpdateRate(1);
			}

			if( eMotion_Dead == mAnmDead )
			{
				Vector3 effectpos = mPosition;
				effectpos.y += 0.5f;

				new CEffectOneShot( CTaskSystem.TL_TEMP,KiwiResource.ePref_EffDeath,effectpos );
			}
			else
			{
				Vector3 effectpos = mPosition;
				effectpos.y += 0.5f;
				new CEffectOneShot( CTaskSystem.TL_TEMP,KiwiResource.ePref_EffDeath,effectpos );
				CSoundManage.Play(SND_PC_WATER_DAMAGE);
				// Dead2 launches the character upward for CollisionMapWaterDead, except during
				// revival invincibility.
				if(!CheckStatus( eKiwiStat_MultiUnDead ))
				{
					mVelocity.x = 0;
					mVelocity.y = GRAVITY * 60.0f;
					mDeadAnimHeightCorrect = 0;
				}
			}
			mAnmDead = -1;
		}
	}

	//========================================
	//点滅機能の描画を参照して描画
	//========================================
	public void UpdateColorBlink()
	{
		// Blinking follows the revival countdown.
		if( false == CheckStatus( eKiwiStat_ColorBlink ) )
		{
			return;
		}

		int blink_count = PjGlobal.PROJECT_SEC_COUNT( 0.1f );

		// The visibility flips every blink_count frames. If blink_count were 6, counts 300 down to
		// 295 give true and 294 to 289 give false.
		SetModelColorBlink( 0 == ( ( mCountMultiMuteki / blink_count ) % 2 ) );

	}

	public void SetModelColorBlink( bool sw )
	{
	}

	/// <summary>
	/// Plays motion-synced sounds when the motion frame passes a table entry.
	/// </summary>
	public void UpdateSound()
	{
		uint sound_type = eStepMotion_Max;
		switch( mAnmId )
		{
		case (int)eKiwiMotion.e_eMotion_Run: sound_type = eStepMotion_Run; break;
		case (int)eKiwiMotion.e_eMotion_Landing: sound_type = eStepMotion_Ground; break;
		case (int)eKiwiMotion.e_eMotion_Dead:
		case (int)eKiwiMotion.e_eMotion_Dead2: sound_type = eStepMotion_DeadFall; break;
		default: return;
		}

		// If the motion loops so the frame goes backward, nothing plays until the frame passes an
		// entry again.
		float last = mMotionFrame;
		mMotionFrame = mMdl.GetMotionFrame();

		SStepMotionTbl tbl = step_motion_tbl[ sound_type ];

		for( uint i = 0; i < tbl.frame_tbl.Length; ++i )
		{
			float chk = tbl.frame_tbl[ i ];
			// Fires when the frame passes an entry between calls. Example: the run table has 2 and
			// 22, so a move from 1.5 to 2.5 plays the step sound once.
			if( last < chk && mMotionFrame>=chk )
			{
				CSoundManage.Play( tbl.sound_id );
			}
		}
	}

	public void StopSeAll()
	{
	}

	/// <summary>
	/// Toggles debug invincibility and returns true when it has just been turned off.
	/// </summary>
	public bool SetDbgInvincible()
    {
        g_player_invincible = !g_player_invincible;
        return !g_player_invincible;
    }
}
