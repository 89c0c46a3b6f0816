/*
 * Manages each player's three drawable strings: it turns pointer and button input into drawing new
 * strings and grabbing and pulling existing ones, runs and draws them every frame, and answers
 * collision and triangle-shape queries for other objects. One static manager per player lives in
 * spStringManage. The static Execute, ExecInput and ExecDisp calls fan out to every non-null
 * manager. Each manager recycles its strings through a small ring buffer of string indices: the
 * oldest finished string is taken from the tail to be redrawn and goes back in at the head once
 * the button is released. Static collision queries walk the managers in an order set by
 * gLimitStringPlayerID and share exec_collision_count so that per-pass hit information is reset
 * only once.
 */
using UnityEngine;

/////////////////////////////////////////////////////
public class ObjectStringManage : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
/////////////////////////////////////////////////////
class CObjectStringManage : PjGlobal, System.IDisposable
{
	////
	~CObjectStringManage()
	{
	}
	////
	public void Dispose()
	{
		// Destroys the sound GameObject that Input_Create creates on demand, then releases the
		// string array. Both references are nulled, so a repeated Dispose skips the Destroy call.
		if (mpGOMake != null)
		{
			GameObject.Destroy(mpGOMake);
			mpGOMake = null;
		}
		PSTM_SAFE_DELETE_ARRAY(mString);
		mString = null;
	}

	const float SPEED_MAX = 0.8f;					//　ひもの最大速度
	const float PULL_RADIUS2 = 1.0f * 1.0f;
	const float PULL_MAX = 1.0f;
	const int	KIRIMOMI_COUNT	= 16;			//切りもみ時間[frame]
	/// <summary>
	/// Besides its role as a time converted with PROJECT_SEC_COUNT on release, this value is the
	/// smoothing factor in Input_Create and the squared grab distance in Input_Pull.
	/// </summary>
	const float KIRIMOMI_SEC = 0.25f;
	/// <summary>
	/// Converted to frames into mCountGripOK when a grabbed string is released.
	/// </summary>
	const float GRIP_OK_COUNT = 0.15f;				//押し続けられる時間[sec]
	/// <summary>
	/// Only applied to strings whose start pointer screen differs from the owning player.
	/// </summary>
	const float MULTI_LIFE = 3.0f;			//誰かが作ったひもは3秒で消える

	///////////////////////////////////////////////
	enum eObjectStringManageFlag
	{
		/// <summary>
		/// These bit values match the public FLAG_* constants; all of them live together in mFlag.
		/// </summary>
		e_FLAG_GRIP_OK	= 0x01	,		//掴めるフラグ
		e_FLAG_HOLD		= 0x02	,			//インデックスが入っている
		e_FLAG_CREATE	= 0x04	,			//作成中フラグ
	};
	///////////////////////////////////////////////
	//三角形の当たり判定でしか使わない
	struct SSegment2
	{
		public Vector2	P0;
		public Vector2	P1;
	};

	/// <summary>
	/// Counts how many managers have been checked in the current ExecCollisionObject pass.
	/// CollisionObject resets pInfo.mHit only while it is 0, that is, for the first manager
	/// visited.
	/// </summary>
	public static int exec_collision_count = 0;
	const float VIB_INTERVAL_MAX = 32.0f;
	/// <summary>
	/// These are ring buffer cursors into mQueue. mTail is the oldest queued string index and mHead
	/// is the next free slot. Equal cursors mean empty; the buffer is full when advancing mHead
	/// would land on mTail, so at most RING_SIZE-1 = 3 indices are held.
	/// </summary>
	private uint mHead;								//前	
	private uint mTail;								//後	

	//入力処理用
	private int		mIdx;   								//今ひもの配列の何番目をいじっているかのインデックス
	/// <summary>
	/// Both are -1/null while nothing is grabbed, and Input_Pull sets and clears them together.
	/// </summary>
	private int		mPullIdx;
	private CObjectJoint mpPull;

	public CObjectString[] mString;		// ひも
	/// <summary>
	/// Holds indices into mString, not strings, so an index can be taken out while its string is
	/// redrawn and pushed back afterwards.
	/// </summary>
	private int[] mQueue = new int[RING_SIZE];
	public const uint STRING_NUM = 3;			// ひもは3本ある
	public const uint RING_SIZE = (STRING_NUM + 1);		//リングバッファサイズ
	/// <summary>
	/// Created on the first frame a drawn string is not yet consolidated, then reused for every
	/// later play of the hold sound.
	/// </summary>
	private GameObject mpGOMake;				//ひも生成時の効果音
	//////////////////////////////////////////////////////////////
	private uint mPlayerID;
	/// <summary>
	/// Frames left in the post-release window. Input decrements it every call and clears
	/// e_FLAG_GRIP_OK once it drops below zero.
	/// </summary>
	private int mCountGripOK;		//掴める時間　0以下になったら掴めないよ

	//フラグ
	public const int FLAG_GRIP_OK = 0x01;
	public const int FLAG_HOLD = 0x02;
	public const int FLAG_CREATE = 0x04;
	//フラグ
	private uint mFlag;		////0ビット目　掴めるなら1/掴めないなら0
	//1ビット目　ひもを掴んでいたら1
	//2ビット目　作成中だったら1
	//////////////////////////////////////////////////////////////
	public static uint gLimitStringPlayerID = CKiwiInputManage.PLAYER_NUM;
	/// <summary>
	/// One manager per player slot, filled by Initialize and cleared by FinalizeEx.
	/// gLimitStringPlayerID equal to PLAYER_NUM means no limit, and any smaller value restricts
	/// string collision queries to that player's manager.
	/// </summary>
	public static CObjectStringManage[] spStringManage = new CObjectStringManage[CKiwiInputManage.PLAYER_NUM];
	//////////////////////////////////////////////////////////////
	//
	//三角形の当たり判定でしか使わない
	private bool IntersectionSegment2(ref SSegment2 seg0, ref SSegment2 seg1, ref Vector2 cross_point)
	{
		// The returned flag is true when seg1's endpoints lie on opposite sides of, or on, the
		// infinite line through seg0; seg0 is not tested against seg1's line. cross_point is the
		// point where the two lines meet, found from seg0.P0 along seg0's direction by the
		// parameter vvv.
		Vector2 t0 = (seg0.P1 - seg0.P0);
		Vector2 t1 = (seg1.P0 - seg0.P0);
		Vector2 tt1 = (seg1.P1 - seg0.P0);
		float t01 = Vec2Cross(t0, t1);
		float t0t1 = Vec2Cross(t0, tt1);
		bool cross_flag = (0.0f >= t01 * t0t1);
		Vec2Clear(out cross_point);
		/////
		Vector2 v = seg1.P0 - seg0.P0;
		// 2D cross product of the two segment directions. It is zero for parallel segments, in
		// which case vvv stays 0 and cross_point comes out as seg0.P0.
		float vv = (seg0.P1.x - seg0.P0.x) * (seg1.P1.y - seg1.P0.y) -
			(seg0.P1.y - seg0.P0.y) * (seg1.P1.x - seg1.P0.x);
		/////
		float vvv = 0.0f;
		if (vv != 0.0f)
			vvv = ((seg1.P1.y - seg1.P0.y) * v.x - (seg1.P1.x - seg1.P0.x) * v.y) / vv;
		float len = Vec2NormalizeLen(ref t0);
		Vec2Scale(out t0, t0, vvv * len);
		Vec2Add(out cross_point, t0, seg0.P0);
		/////
		return cross_flag;
	}
	//フラグを取得
	private uint GetFlag()
	{
		return mFlag;
	}
	//////////////////////////////////////////
	//
	//ｺﾝｽﾄﾗｸﾀ
	public CObjectStringManage(uint id)
	{
		// Each of the STRING_NUM strings is created for this player's id before Init fills the
		// ring buffer.
		mPlayerID = id;

		mString = new CObjectString[STRING_NUM];
		for (uint i = 0; i < STRING_NUM; i++)
		{
			mString[i] = new CObjectString(mPlayerID);
			if (null == mString[i])
			{
				PROJECT_ASSERT("can't create ObjectString\n");
				return;
			}
		}
		Init();
	}
	//
	public static bool Initialize(uint player_num)
	{
		//static関数に変更
		if (CKiwiInputManage.PLAYER_NUM < player_num)
			return false;

		// Creates managers with ids 0..player_num-1; slots at or above player_num are left
		// untouched. It returns false without creating anything when player_num exceeds
		// PLAYER_NUM.
		for (uint i = 0; i < player_num; i++)
		{
			spStringManage[i] = new CObjectStringManage(i);
			if (null == spStringManage[i])
				return false;
		}

		return true;
	}
	//
	public static void FinalizeEx()
	{
		// Walks every PLAYER_NUM slot, not just the initialized ones, and nulls each slot so
		// GetInstance and the static dispatchers see no manager afterwards.
		if (null != spStringManage)
		{
			for (uint i = 0; i < CKiwiInputManage.PLAYER_NUM; i++)
			{
				PSTM_SAFE_DELETE(spStringManage[i]);
				spStringManage[i] = null;
			}
		}
	}
	///////////////////////////////////////////////////
	//関数名：GetInstance(uint player_id)
	//取得：指定したプレイヤーのひものインスタンスを取得する
	//引数：
	//player_id：プレイヤーID
	//戻値：下の「【】」内参照
	//【OK】指定したひもインスタンスへの参照
	//【NG】nullが返ってきた場合、不正な引数。
	//(プレイヤーは０〜3まで存在するゆえ)
	///////////////////////////////////////////////////
	public static CObjectStringManage GetInstance(uint player_id)
	{
		// Ids at or past PLAYER_NUM give null, and so does a slot that Initialize never filled.
		if (CKiwiInputManage.PLAYER_NUM <= player_id)
			return null;

		return spStringManage[player_id];
	}
	////////////////////////////////////////////////////
	public bool Init()
	{
		// The loop calls EnQueue four times on a four-slot ring. After 0, 1 and 2 are queued,
		// mHead is 3 and (3+1)%4 equals mTail 0, so the call for 3 returns false and exactly the
		// three valid string indices start queued.
		mIdx = -1;
		mPullIdx = -1;
		mpPull = null;
		mHead = mTail = 0;				//リングバッファリセット
		for (int i = 0; i < STRING_NUM + 1; i++)
		{
			EnQueue(i);
		}
		mpGOMake = null;
		mCountGripOK = 0;
		mFlag = 0;
		return true;
	}
	//引数：
	//vel:今回進む速度
	//acc:今回進む加速度
	//offset：今回進む距離
	//old_pos：現在位置
	public static bool ExecCollisionObject(uint world_id, ref Vector2 vel, ref Vector2 acc, ref Vector2 offset, ref Vector2 old_pos, float rad)
	{
		// Uses a push rate of 0.5 and a velocity rate of 0.2.
		return ExecCollisionObject(world_id, ref vel, ref acc, ref offset, ref old_pos, rad, 0.5f, 0.2f);
	}
	public static bool ExecCollisionObject(uint world_id, ref Vector2 vel, ref Vector2 acc, ref Vector2 offset, ref Vector2 old_pos, float rad, float pushRate, float velRate)
	{
		// Throwaway slope, flag and hit-info values for callers that do not need them; whatever
		// CollisionObject writes into them is discarded.
		Vector2 pSlope = Vector2.zero;
		byte pFlag = 0;
		//構造体の初期化はいらないかも？
		SHitStringInfo pInfo = new SHitStringInfo();

		return ExecCollisionObject(world_id, ref vel, ref acc, ref offset, ref old_pos, rad, pushRate, velRate, ref pSlope, ref pFlag, ref pInfo);
	}

	public static bool ExecCollisionObject(uint world_id, ref Vector2 vel, ref Vector2 acc, ref Vector2 offset, ref Vector2 old_pos, float rad, float pushRate, float velRate, ref Vector2 pSlope, ref byte pFlag, ref SHitStringInfo pInfo)
	{

		// Other players' managers are tested first and the world owner's own manager last. With a
		// limit set, the loop visits only the limited player, and the owner's manager is added
		// only when the owner is that player. Example: no limit, world 1 of 4 players checks
		// managers 0, 2, 3, then 1; limit 2 with world 1 checks only manager 2.
		bool flag = false;
		exec_collision_count = 0;
		for (uint i = 0; i < CKiwiInputManage.PLAYER_NUM; i++)
		{
			if ((CKiwiInputManage.PLAYER_NUM > gLimitStringPlayerID) && (i != gLimitStringPlayerID))
				continue;
			if (world_id == i)
				continue;
			CObjectStringManage manage = CObjectStringManage.GetInstance(i);
			if (null != manage)
			{
				if (manage.CollisionObject(world_id, ref vel, ref acc, ref offset, old_pos, rad, pushRate, velRate, ref pSlope, ref pFlag, ref pInfo))
					flag = true;
				exec_collision_count++;
			}
		}
		//制限があったらもう一回余計に当たり判定チェック。---
		//制限かけると一回ひもにとどくみたい
		if ((CKiwiInputManage.PLAYER_NUM <= gLimitStringPlayerID) || (world_id == gLimitStringPlayerID))
		{
			// 自分
			CObjectStringManage manage = CObjectStringManage.GetInstance(world_id);
			if (null != manage)
			{
				if (manage.CollisionObject(world_id, ref vel, ref acc, ref offset, old_pos, rad, pushRate, velRate, ref pSlope, ref pFlag, ref pInfo))
					flag = true;
				exec_collision_count++;
			}
		}
		// Reset so the next pass again starts by clearing pInfo.mHit.
		exec_collision_count = 0;
		return flag;
	}

	public static bool CheckStringOnWork_World(uint world_id)
	{
		// True as soon as any manager allowed by the limit is drawing a not-yet-consolidated
		// string in world_id; the owner of world_id is not skipped here.
		bool ret = false;
		for (uint i = 0; i < CKiwiInputManage.PLAYER_NUM; i++)
		{
			if ((CKiwiInputManage.PLAYER_NUM > gLimitStringPlayerID) && (gLimitStringPlayerID != i))
				continue;
			CObjectStringManage manage = CObjectStringManage.GetInstance(i);
			if (null != manage)
			{
				uint id = 0;
				if (manage.CheckStringOnWork(ref id))
				{
					if (id == world_id)
					{
						return true;
					}
				}
			}
		}
		return ret;
	}

	//当たり判定制限掛ける
	public static void LimitEnableString(uint player_id)
	{
		// Any id below PLAYER_NUM turns the limit on; UnLimitEnableString restores the PLAYER_NUM
		// sentinel.
		gLimitStringPlayerID = player_id;
	}

	//当たり判定制限解除
	public static void UnLimitEnableString()
	{
		gLimitStringPlayerID = CKiwiInputManage.PLAYER_NUM;
	}

	public static void Execute()
	{
		// Per-frame fan-out to every initialized manager; ExecInput and ExecDisp below follow the
		// same pattern for input and drawing.
		for (uint i = 0; i < CKiwiInputManage.PLAYER_NUM; i++)
		{
			if (null != spStringManage[i])
				spStringManage[i].Exec();
		}
	}

	public static void ExecInput()
	{
		for (uint i = 0; i < CKiwiInputManage.PLAYER_NUM; i++)
		{
			if (null != spStringManage[i])
				spStringManage[i].Input();
		}
	}

	public static void ExecDisp()
	{
		for (uint i = 0; i < CKiwiInputManage.PLAYER_NUM; i++)
		{
			if (null != spStringManage[i])
				spStringManage[i].Disp();
		}
	}

    public void Input()
    {
		//プレイヤーが死亡してたらあかん
		if(CKiwiGame.CheckPlayerDead(mPlayerID))
			return;

		// 自機がアクティブでなかったら抜ける
		if (!CKiwiInputManage.IsConnect(mPlayerID))
			return;

		// Copies of the raw bits, so the triangle-to-cross remapping below affects only this
		// frame's processing.
		uint hold = CKiwiInputManage.GetButtonHold(mPlayerID);
		uint trig = CKiwiInputManage.GetButtonTrig(mPlayerID);

		// ひもが掴めない時間がたまってたらゼロに戻す
		mCountGripOK--;
		// The countdown runs every frame. Once it passes zero, it stays pinned at 0 and the grip
		// flag is cleared each frame until Input_Pull sets both again on release.
		if (0 > mCountGripOK)
		{
			mCountGripOK = 0;
			PSTM_CLEAR_BIT(ref mFlag, (uint)CObjectStringManage.eObjectStringManageFlag.e_FLAG_GRIP_OK);
		}
		//
		if (PSTM_TEST_BIT(hold, CKiwiInputManage.eTriangleButton))
			PSTM_SET_BIT(ref hold, CKiwiInputManage.eCrossButton);			//デバッグ用で、▲ボタン押されたら☓ボタン押しているのと一緒にしている
		// Because triangle is copied into cross for both hold and trig, the cross-button tests in
		// Input_Pull also react to triangle.
		if (PSTM_TEST_BIT(trig, CKiwiInputManage.eTriangleButton))
			PSTM_SET_BIT(ref trig, CKiwiInputManage.eCrossButton);

		//×ボタンで引っ張る
		if (false == Input_Pull(hold, trig))
		{
			//引っ張ってなかったら、ひも作成
			Input_Create(hold, trig);            
		}
    }
    
	//******************☆☆☆
	//お絵かきするひもの生成。
    public bool Input_Create(uint hold, uint trig) 
	{
		// A triangle press while not drawing starts a string, holding keeps dragging its front
		// joint toward the pointer, and releasing finishes it. The return value tells whether a
		// string is still being drawn.
		bool bSensorLost = CKiwiInputManage.IsSensorLost(mPlayerID);

		uint sid;
		Vector3 pos;
		//クリックでひも生成
		if (PSTM_TEST_BIT(trig, CKiwiInputManage.eTriangleButton) && !bSensorLost && (0 > mIdx))
		{	
			//予め用意しておいた配列にひものデータ突っ込む。その次の初期化
			//クリックの座標としてひもを初期化
			sid = CKiwiInputManage.GetPointerScreenID(mPlayerID);				//添字取得
			CKiwiInputManage.GetPointerWorldPos(mPlayerID, sid, out pos);
			Vector2 wp = new Vector2(pos.x, pos.y);
			int idx = 0;
			// Takes the oldest finished string; if the ring is empty, no string is started, but
			// the sound and the create flag below still fire.
			if (DeQueue(ref idx))
			{
				mIdx = idx;
				Vector3 startpos;
				Vec3Set(out startpos, wp.x, wp.y, 0.0f);
				mString[mIdx].Initialize(startpos, sid);//初期化
				// A string drawn in another player's world gets a limited life of MULTI_LIFE
				// seconds.
				if (mPlayerID != sid)
				{
					//ひもの生存時間設定
					mString[mIdx].SetLifeFrame(PROJECT_SEC_COUNT(MULTI_LIFE));		//人間とオバケのマルチプレイには必要かもしれない
				}
				mString[mIdx].SetMotionFrame(0.0f);							//切りもみ用となるため、最初から引っ張ってたら終わり
				// After the dequeue, mTail names the next-oldest string, which is the one the next
				// press will reuse.
				mString[mQueue[mTail]].SetMotionFrame(1.0f);					//後ろのはつぎはringバッファでもう一回使うので切りもみを設定しておく
			}
			CSoundManage.Play(SND_PC_MAKE_IVY);
			//描いた時のフラグ作成中にして
			PSTM_SET_BIT(ref mFlag, (uint)CObjectStringManage.eObjectStringManageFlag.e_FLAG_CREATE);
		}

		//★★配列にひも突っ込んだらなんか追加♪順次はじめから
		//クリック中の時は入力し続けて配列に「次の」座標を入れていく
		if ((0 <= mIdx) && (!bSensorLost))
		{
			//指先の２Ｄ座標を取得
			CKiwiInputManage.GetPointerWorldPos(mPlayerID, mString[mIdx].GetWorldID(), out pos);
			// The pointer position is read in the world of the string being drawn, not the current
			// pointer screen.
			Vector2 wp = new Vector2(pos.x, pos.y);
			
			//そのままだとカクカク動いてるのでなめらかな動きにする
			//先端付近の線を　今のいる場所に補完している
			//始点、終点のそれぞれの場所取得。
			//始点、終点の位置がいるすぐそばまで補完してる
			Vector3 temp;
			Vec3Set(out temp, wp.x, wp.y, 0.0f);
			// Joints 0 and 11 are treated as the string's two ends. The front moves a quarter of
			// the remaining gap each frame; a gap of 2 units becomes a 0.5 step.
			CObjectJoint	joint_front	= mString[mIdx].GetJoint(11);
			CObjectJoint	joint_before	= mString[mIdx].GetJoint(0);
			// なめらかな動きを計算
			Vector3 smooth_move = (temp - joint_front.GetPosition())*KIRIMOMI_SEC;
			// ひも先端〜後端
			Vector3 sub_pos_fp = joint_front.GetPosition() - joint_before.GetPosition();
			// ひもの長さ
			float orbit_len = Vec3Len(sub_pos_fp);
			// 補完してる
			//joint_frontは線の先端の丸2Dの座標を取得
			joint_front.AddOffset(smooth_move.x, smooth_move.y);
			
            // たまに接続されていないときがあるので、接続音は個別で鳴らす
			while (true)
			{
				// ひもが接続されているならループから抜ける
				if (PSTM_TEST_BIT(mString[mIdx].GetFlag(), (uint)CObjectString.eCObjectString_Flag.e_Consolidation))
					break;

				// 接続済み音の発生
				if (mpGOMake == null)
				{
					// Created only once and then kept in mpGOMake until Dispose.
					mpGOMake = CSoundManage.CreateSoundGameObject(SND_PC_HOLD_IVY);
				}
				// ＧＯ生成できたら音を鳴らす
				AudioSource source = null;
				if (mpGOMake)
				{
					source = mpGOMake.audio;
				}
				if ((null != source) && (!source.isPlaying))
				{
					// Longer strings raise the pitch. orbit_len 0 gives 1.25, and orbit_len 4.32
					// gives 1.0 + (0.5 + 0.5) * 0.5 = 1.5.
					source.pitch = 1.0f + (0.5f + orbit_len / 8.64f) * 0.5f;
					source.Play();
				}
				// The loop body always runs at most once; the breaks serve as an early exit when
				// the string is already consolidated.
				break;
			}
		}

		//トリガー
		//クリックを押してないときはひもをチェーン状に接続する
		//ひもの配列に何もいれてない、ひもつくる。
		//離したときには接続場所決まってるから作成はそこで終わり
		if (false == PSTM_TEST_BIT(hold, CKiwiInputManage.eTriangleButton))
		{
			//おえかき中にマウス(指離したら)ひとつ配列インデックス上がる
			//クリック離したきはインデックスに何か追加しているか
			if(0 <= mIdx)
			{
				// Marks the string finished and returns its index to the head of the ring, making
				// it the newest entry and the last one to be reused.
				mString[mIdx].SetCreateEnd();
				EnQueue(mIdx);

			}
			//クリックから指はなしたら☆☆☆☆☆☆☆☆
			mIdx = -1;
			PSTM_CLEAR_BIT(ref mFlag, (uint)CObjectStringManage.eObjectStringManageFlag.e_FLAG_CREATE);
		}
        // mIdx is -1 after a release, so this is true only while the button is still held with a
        // string in progress.
        return (0 <= mIdx);
    }

	//指先２Ｄ座標と、ひもの座標との距離が近いものがあったら引っ張る
	//
    public bool Input_Pull(uint hold, uint trig) 
	{	
		// Works only while no string is being drawn. Without a grab, it looks for the nearest
		// joint to grab; while grabbing, it pulls that joint toward the pointer; on release or a
		// cut it lets go. It returns whether a joint is held.
		bool bSensorLost = CKiwiInputManage.IsSensorLost(mPlayerID);
		uint sid;
		Vector3 pos;
		sid = CKiwiInputManage.GetPointerScreenID(mPlayerID);				//添字取得
		CKiwiInputManage.GetPointerWorldPos(mPlayerID, sid, out pos);
		Vector2 wp = new Vector2(pos.x, pos.y);

		//mIdx = 今ひもの配列の何番目をいじっているかのインデックス
		//おえかき中はいじっている配列のインデックス
		if (mIdx < 0)
		{
			//引っ張ってない状態
			if ((null == mpPull) && (!bSensorLost))
			{
				Vector2 tempWp;
				//接続が切れそうだったら一番先頭を切れそうということにしておく
	            CObjectJoint pull = mString[0].GetJoint(1);
	            CObjectJoint sel = pull;
				Vec2Set(out tempWp, pull.GetPosition().x, pull.GetPosition().y);
				// Stays FLT_MAX when no candidate string exists, which keeps the distance test
				// below from passing and leaves the placeholder sel unused.
				float MIN = FLT_MAX;

	            int con_string_num = 0;					//接続してるひも数

	            for (uint i = 0; i < STRING_NUM; i++)
				{
	                //切れたひもは引っ張ることは出来ない
					if (PSTM_TEST_BIT(mString[i].GetFlag(), (uint)CObjectString.eCObjectString_Flag.e_Cut))
					{
						continue;
					}
					if (mString[i].GetWorldID() != sid)
						continue;
	                // Only inner joints 1..10 can be grabbed; the end joints 0 and 11 are never
	                // candidates.
	                for (uint j = 1; j < 11; j++) //関節の数
					{
						pull = mString[i].GetJoint(j);
						Vec2Set(out tempWp, pull.GetPosition().x, pull.GetPosition().y);
						float len = Vec2LenSq(tempWp - wp);
						//wpは指先のワールド２D座標
						if (MIN > len) 
						{
							MIN = len;
							sel = pull;
							con_string_num = (int)i;
						}
					}
				}
				//ひもと指の距離の距離が近かければひもが気になりはじめた
				if (MIN < KIRIMOMI_SEC)
				{
					// Reached when the nearest squared distance is below KIRIMOMI_SEC (0.25), that
					// is, when the pointer is within 0.5 units of a joint.
					CObjectKiwi player = CKiwiGame.GetPlayer(mPlayerID);
					if (null != player)
					{
						// ひもに気になる(掴める)ビットが立つのは一つじゃない
						PSTM_SET_BIT(ref mFlag, (uint)CObjectStringManage.eObjectStringManageFlag.e_FLAG_GRIP_OK);
						//入力ボタン押した場合、ひも発射――
						if (PSTM_TEST_BIT(hold, CKiwiInputManage.eCrossButton))
						{
							// Holding cross near a joint grabs it. The string's count is set to 0
							// while it is held.
							PSTM_SET_BIT(ref mFlag, (uint)CObjectStringManage.eObjectStringManageFlag.e_FLAG_HOLD);
							mpPull = sel;
							mPullIdx = con_string_num;
							mString[con_string_num].SetCount(0);					
							CSoundManage.Play(SND_PC_MAKE_IVY);
						}
					}
				}
			}

			//掴んでキーを押下し続けている場合
			bool force_end = false;
			// This block also runs on the same frame a grab was made.
			if (null != mpPull)
			{
				CObjectString str = mpPull.GetParentString();
				if (null != str)
				{
					CKiwiInputManage.GetPointerWorldPos(mPlayerID, str.GetWorldID(), out pos);
					wp.x = pos.x;
					wp.y = pos.y;

					//掴んでいるひもが切れてしまったらここ。
					if (PSTM_TEST_BIT(str.GetFlag(), (uint)CObjectString.eCObjectString_Flag.e_Cut))
					{
						force_end = true;
					}
				}
			
				//★★なんかひも引っ張っていたら指の位置に飛んでいったみたい
				//ひもの関節の場所
	            Vector2 temp;
				// Vector from the grabbed joint to the pointer, limited to length 1. A 3-unit gap
				// adds a unit vector to the joint's velocity each frame, and a 0.5-unit gap adds
				// the full 0.5 vector.
				Vec2Set(out temp, wp.x - mpPull.GetPosition().x, wp.y - mpPull.GetPosition().y);

				float n = Vec2LenSq(temp);
				if (n > PULL_RADIUS2)
				{
					n = FltSqrt(n);
					temp *= (1.0f / n);
				}
				mpPull.SetVelocity(mpPull.GetVelocity().x + temp.x,mpPull.GetVelocity().y + temp.y);
			}

			//トリガー

			//Xボタン押して無いか、強制解放フラグが上がるか
			if ((false == PSTM_TEST_BIT(hold, CKiwiInputManage.eCrossButton)) || force_end)
			{
				//mpPullがnullは、ストリング以外をひっぱっていたらだめ
				if (null != mpPull)
				{
					// A released string that is not yet consolidated gets the KIRIMOMI_SEC
					// countdown and e_PullEnd. CollisionObject later reports that flag once to a
					// colliding object and then clears it.
					if (!PSTM_TEST_BIT(mString[mPullIdx].GetFlag(), (uint)CObjectString.eCObjectString_Flag.e_Consolidation))
					{
						//切りもみ時間を設定
						mString[mPullIdx].SetCount(PROJECT_SEC_COUNT(KIRIMOMI_SEC));
						mString[mPullIdx].SetFlag((byte)((uint)mString[mPullIdx].GetFlag() | ((uint)CObjectString.eCObjectString_Flag.e_PullEnd)));
					}
					mPullIdx = -1;
					mpPull = null;
					PSTM_CLEAR_BIT(ref mFlag, (uint)CObjectStringManage.eObjectStringManageFlag.e_FLAG_HOLD);
					// The grip flag is raised right at release and stays up until the mCountGripOK
					// countdown in Input runs out.
					PSTM_SET_BIT(ref mFlag, (uint)CObjectStringManage.eObjectStringManageFlag.e_FLAG_GRIP_OK);
					// ひもを離した瞬間はひもを掴めない時間を設ける
                	mCountGripOK = PROJECT_SEC_COUNT(GRIP_OK_COUNT);

					//ひもの先端が人物の体から出てる時にボタン放した時のの無音問題対策
					if(!force_end)
						CSoundManage.Play(SND_PC_RELEASE_IVY);
				}
			}
		}

	    // True only while a joint is held. Input skips Input_Create in that case.
	    return (null != mpPull);
    }

	/// <summary>
	/// Runs all strings, whether or not they are queued or being drawn.
	/// </summary>
	public void Exec() 
	{
		for (int i = 0; i < STRING_NUM; i++)
		{
			mString[i].Exec();
		}
    }

    public void Disp() 
	{ 
		//各プレイヤーのひもを描画
		for (int i = 0; i < STRING_NUM; i++)
		{
			mString[i].Disp();
		}
	}
	// 追加（おばけからプレイヤーでひっぱるときにいる）
	public bool CollisionObject(uint world_id, ref Vector2 objVel, ref Vector2 objAcc, ref Vector2 objOffset, Vector2 objOld, float rad, float pushRate, float velRate, ref Vector2 pSlope, ref byte pFlag, ref SHitStringInfo pInfo)
	{
		// Tests the string being drawn and then every queued string, but only those in world_id.
		// Each hit records the string index in pInfo.mNowIdx and sets mHit when that index differs
		// from a non-negative mPrevIdx.
		bool ret = false;
		if (exec_collision_count == 0)
		{
			// Only the first manager of a pass clears mHit, so a hit found by an earlier manager
			// survives later ones.
			pInfo.mHit = false;
		}

		//指で引っ張って描いているひも
		if (0 <= mIdx)
		{
			//書いているひもがこちらの世界と一致
			if (mString[mIdx].GetWorldID() == world_id)
			{
				if (mString[mIdx].CollisionObject(objOld, ref objVel, ref objAcc, ref objOffset, rad, pushRate, velRate, ref pSlope))
				{
					ret = true;
					pInfo.mNowIdx =  mIdx;
				    if(pInfo.mNowIdx != pInfo.mPrevIdx && pInfo.mPrevIdx >= 0)
					{
						pInfo.mHit = true; 
					}
				}
			}
		}

		//すでに描き終わっているひも
		for (uint i = mTail; i != mHead; i = ((i + 1) % RING_SIZE))
		{
			//違う世界のひもだったら当たり判定無視
			if (mString[mQueue[i]].GetWorldID() != world_id)
			{
				continue;
			}
			// The walk from mTail to mHead covers only queued strings. The string being drawn was
			// tested above and is not in the ring.
			if (mString[mQueue[i]].CollisionObject(objOld, ref objVel, ref objAcc, ref objOffset, rad, pushRate, velRate, ref pSlope))
			{
				// Copies e_PullEnd to the caller and then clears it on the string, so each release
				// is reported to a single collision.
				pFlag = (byte)(pFlag | (byte)(mString[mQueue[i]].GetFlag() & (uint)CObjectString.eCObjectString_Flag.e_PullEnd));
				mString[mQueue[i]].SetFlag((byte)(mString[mQueue[i]].GetFlag() & ~((uint)CObjectString.eCObjectString_Flag.e_PullEnd)));
				ret = true;
				pInfo.mNowIdx = mQueue[i];
			    if(pInfo.mNowIdx != pInfo.mPrevIdx && pInfo.mPrevIdx >= 0)
				{
					pInfo.mHit = true;
				}
			}
		}
		return ret;
	}
	
	//ひものワールド系取得
	public bool CheckStringOnWork(ref uint world_id)
	{
		//指で引っ張って描いているひも
		if (0 > mIdx)
		{
			return false;
		}
		
		if (PSTM_TEST_BIT(mString[mIdx].GetFlag(), (uint)CObjectString.eCObjectString_Flag.e_Consolidation))
		{
			return false;
		}
		
		// world_id is written only on success; it stays unchanged when nothing is being drawn or
		// the drawn string is already consolidated.
		world_id = mString[mIdx].GetWorldID();
		
		return true;
	}
	
	//リトライの時はひもが三角形かチェックを復活
	//ひもが三角形か
	public bool CheckMakeTriangle(ref Vector3 center_pos)
	{
		// Each finished string becomes a segment from joint 0 to joint 11. Consecutive pairs
		// (0,1), (1,2) and (2,0) must intersect, and their three crossing points form the
		// triangle. Any unfinished or missing string or joint returns false.
		SSegment2[] pSeg = new SSegment2[CObjectStringManage.STRING_NUM];
		for (uint i = 0; i < CObjectStringManage.STRING_NUM; i++)
		{
			if (null == mString[i])
				return false;
			if (!PSTM_TEST_BIT(mString[i].GetFlag(), (uint)CObjectString.eCObjectString_Flag.e_CreateEnd))
				return false;

			CObjectJoint from = mString[i].GetJoint(0);
			CObjectJoint to = mString[i].GetJoint(11);
			if (null ==  from || null == to)
				return false;

			pSeg[i].P0.x = from.GetPosition().x;
			pSeg[i].P0.y = from.GetPosition().y;
			pSeg[i].P1.x = to.GetPosition().x;
			pSeg[i].P1.y = to.GetPosition().y;
		}

		Vector2[] vCross = new Vector2[CObjectStringManage.STRING_NUM];
		for (uint i = 0; i < CObjectStringManage.STRING_NUM; i++)
		{
			// vCross[i] is where string i meets string i+1.
			if (!IntersectionSegment2(ref pSeg[i], ref pSeg[(i + 1) % CObjectStringManage.STRING_NUM], ref vCross[i]))
				return false;
		}
		float area = 0.0f;
		bool bFail = false;
		for (uint i = 0; i < CObjectStringManage.STRING_NUM; i++)
		{
			Vector2 v0 = vCross[(i + 1) % CObjectStringManage.STRING_NUM] - vCross[i];
			Vector2 v1 = vCross[(2 + i) % CObjectStringManage.STRING_NUM] - vCross[i];
			if (0 == i)
			{
				//小さすぎる三角形では簡単にgoalできてしまうので弾く
				area = PSTM_ABS(Vec2Cross(v0, v1)) * 0.5f;
				// Area is computed once from the first vertex. Half the absolute cross product
				// below 2 square units is rejected.
				if (2.0f > area)
					return false;
			}

			Vec2NormalizeLen(ref v0);
			Vec2NormalizeLen(ref v1);
			// Every corner's cosine must lie in [0, 0.7071], so each angle is between 45 and 90
			// degrees, e.g. 60/60/60 passes and 30/60/90 fails.
			float cosTheta = Vec2Dot(v0, v1);
			//45度から90度までは受け付ける　0.7071は45度
			if (0.0f > cosTheta || (0.7071f) < cosTheta)
				return false;

			//ひもが全て横向き判定
			if (1.0f > PSTM_ABS(v0.y))
				bFail = true;
		}
		// Both paths return true; center_pos is written only when bFail was set by some edge.
		if (!bFail)
			return true;

		//重心の近くに置く
		Vec3Clear(out center_pos);
		for (uint i = 0; i < CObjectStringManage.STRING_NUM; i++)
		{
			center_pos.x += vCross[i].x;
			center_pos.y += vCross[i].y;
		}
		// Average of the three crossing points, that is, the triangle's centroid.
		Vec3Scale(out center_pos, center_pos, 1.0f / 3.0f);
		
		return true;

	}
	
	// 追加
	public bool EnQueue(int idx) 
	{
		// Refuses to add when the ring already holds RING_SIZE-1 entries, and the index is then
		// dropped.
		if (((mHead + 1) % RING_SIZE) == mTail)
			return false;
		else
		{
			mQueue[mHead] = idx;
			mHead = (mHead + 1) % RING_SIZE;
		}
		return true;
	}

	// 追加
	public bool DeQueue(ref int idx)
	{
		// Returns false on an empty ring and leaves idx unchanged.
		if (mHead == mTail)
			return false;
		else 
		{
			idx = mQueue[mTail];
			mTail = (mTail + 1) % RING_SIZE;
		}
		return true;
	}
}
