/*
 * Keeps one player's 256×256 grid of byte chip ids, fills it from run-length data in Load, spawns
 * game objects for the ids it finds, and answers per-axis collision queries against the grid. The
 * constructor allocates the grid, creates a task that every spawned object is parented to,
 * registers the player with CBlockManage and builds the per-id handlers that CollisionObjectX/Y
 * dispatch to; Dispose undoes these steps. During play, CollisionObjectX/Y walk the cells a move
 * sweeps, filter them with CheckHitSegChip and let the CMapChip handler of each hit cell correct
 * position and velocity. Setters such as SetMapChipNone change the same grid that later collision
 * queries read.
 */
using UnityEngine;
using System;

internal class CMap : PjGlobal, IDisposable
{
	public const uint MAP_X = 256;
	public const uint MAP_Y = 256;

	//1 chip
	//-0.5f---+++0.5f
	public const float CHIP_SIZE = 1.0f;
	public const float CHIP_HALF = 0.5f;

	//マップチップ
	enum eMapChip
	{
		e_CHIP_NONE		=0,

		e_CHIP_KIWI		,//1
		e_CHIP_GOAL		,

		e_CHIP_BLOCK	,

		e_CHIP_DAMAGE_TOP		,
		e_CHIP_DAMAGE_BOTTOM	,
		e_CHIP_DAMAGE_RIGHT		,
		e_CHIP_DAMAGE_LEFT		,

		e_CHIP_GRASS	,
		e_CHIP_SCORE_ITEM		,

		e_CHIP_WATER_DROP		,

		e_CHIP_ROUND_ROCK		,
		e_CHIP_BROKEN_ROCK		,

		e_CHIP_NEEDLE_BROKEN_ROCK_TOP	,
		e_CHIP_NEEDLE_BROKEN_ROCK_BOTTOM	,
		e_CHIP_NEEDLE_BROKEN_ROCK_RIGHT	,
		e_CHIP_NEEDLE_BROKEN_ROCK_LEFT	,

		e_CHIP_ENEMY_MOUSE		,
		e_CHIP_ENEMY_X_MOVER	,
		e_CHIP_ENEMY_Y_MOVER	,

		e_CHIP_KEY				,
		e_CHIP_ITEM_BLOCK		,

		e_CHIP_HARD_ROCK		,
		
		e_CHIP_KEY_BLOCK_LENGTH	,
		e_CHIP_KEY_BLOCK_SIDE	,

		e_CHIP_KEY_HEDGE		,	//方向性キーブロック作成器

		e_CHIP_STAR				,

		e_CHIP_TUTORIAL_MIN		=32,
		e_CHIP_TUTORIAL_0		=32,
		e_CHIP_TUTORIAL_1		,
		e_CHIP_TUTORIAL_2		,

		e_CHIP_GOAL_1			=48	,
		e_CHIP_GOAL_2			,
		e_CHIP_GOAL_3			,
		e_CHIP_GOAL_4			,
		e_CHIP_GOAL_5			,

		e_CHIP_GOAL_POS			,	//ゴールしたら表示するキーウィ
		e_CHIP_GOAL_STAND		,	//サークル

		e_CHIP_MAX
	};

	/// <summary>
	/// Values match eMapChip one for one and are what mMap cells, the switch labels and mpChip
	/// indexes use; ids 27 to 31 and 35 to 47 are unassigned, and since cells are bytes every id
	/// must stay below 256.
	/// </summary>
	public const int CHIP_NONE		= 0;

	public const int CHIP_KIWI		= 1;
	public const int CHIP_GOAL		= 2;

	public const int CHIP_BLOCK	= 3;

	public const int CHIP_DAMAGE_TOP	    = 4;
	public const int CHIP_DAMAGE_BOTTOM	= 5;
	public const int CHIP_DAMAGE_RIGHT		= 6;
	public const int CHIP_DAMAGE_LEFT		= 7;

	public const int CHIP_GRASS		    = 8;
	public const int CHIP_SCORE_ITEM		= 9;

	public const int CHIP_WATER_DROP		=10;

	public const int CHIP_ROUND_ROCK		=11;
	public const int CHIP_BROKEN_ROCK		=12;

	public const int CHIP_NEEDLE_BROKEN_ROCK_TOP	    =13;
	public const int CHIP_NEEDLE_BROKEN_ROCK_BOTTOM	=14;
	public const int CHIP_NEEDLE_BROKEN_ROCK_RIGHT		=15;
	public const int CHIP_NEEDLE_BROKEN_ROCK_LEFT		=16;

	public const int CHIP_ENEMY_MOUSE		=17;
	public const int CHIP_ENEMY_X_MOVER	=18;
	public const int CHIP_ENEMY_Y_MOVER	=19;

	public const int CHIP_KEY		    	=20;
	public const int CHIP_ITEM_BLOCK		=21;

	public const int CHIP_HARD_ROCK		=22;

	public const int CHIP_KEY_BLOCK_LENGTH	=23;
	public const int CHIP_KEY_BLOCK_SIDE	=24;

	public const int CHIP_KEY_HEDGE		=25;

	public const int CHIP_STAR				=26;

	public const int CHIP_TUTORIAL_MIN		=32;
	public const int CHIP_TUTORIAL_0		=32;
	public const int CHIP_TUTORIAL_1		=33;
	public const int CHIP_TUTORIAL_2		=34;

	public const int CHIP_GOAL_1			=48;
	public const int CHIP_GOAL_2			=49;
	public const int CHIP_GOAL_3			=50;
	public const int CHIP_GOAL_4			=51;
	public const int CHIP_GOAL_5			=52;

	public const int CHIP_GOAL_POS			=53;	//ゴールしたら表示するキーウィ
	public const int CHIP_GOAL_STAND		=54;	//サークル

	/// <summary>
	/// Sizes mpChip; a cell byte at or above this value has no handler slot and is ignored by
	/// collision and by CheckErrorMapGround.
	/// </summary>
	public const int CHIP_MAX				=55;	//マップチップ総数

	public const int GRAP_NONE				=-1;
	public const int GRAP_BLOCK_A			=0;
	public const int GRAP_BLOCK_B			=1;
	public const int GRAP_BLOCK_RENGA_A		=2;
	public const int GRAP_BLOCK_RENGA_B		=3;
	public const int GRAP_BLOCK_ROCK_A		=4;
	public const int GRAP_BLOCK_ROCK_B		=5;
	public const int GRAP_DAMAGE			=6;
	public const int GRAP_BROKEN_BLOCK		=7;
	public const int GRAP_MAX				=8;


	enum eMapGrap
	{
		e_GRAP_NONE	=-1,

		e_GRAP_BLOCK_A		,
		e_GRAP_BLOCK_B		,

		e_GRAP_BLOCK_RENGA_A,
		e_GRAP_BLOCK_RENGA_B,

		e_GRAP_BLOCK_ROCK_A	,
		e_GRAP_BLOCK_ROCK_B	,

		e_GRAP_DAMAGE		,
		e_GRAP_BROKEN_BLOCK	,
		e_GRAP_MAX			,
	};

	/// <summary>
	/// Every object Load spawns is parented to this task; Dispose kills it and resets the id to
	/// TASK_ID_NONE.
	/// </summary>
	private TASK_ID mObjectRootTask;
	/// <summary>
	/// Passed to CBlockManage on create, entry and delete, and copied into each spawned object's
	/// parameters, tying both to this map's player.
	/// </summary>
	private uint mPlayerID;
	/// <summary>
	/// Number of CHIP_SCORE_ITEM cells found by the last Load; reset to 0 at its start.
	/// </summary>
	private uint mScoreItemNum;
	/// <summary>
	/// Set by Load from the last CHIP_GOAL or CHIP_GOAL_STAND cell in scan order (rows from 0, then
	/// columns); keeps its default (0,0,0) if neither appears.
	/// </summary>
	private Vector3 mGoalPos;

	/// <summary>
	/// Indexed mMap[y][x]: the row is chosen by y and the column by x, each cell holding one chip
	/// id.
	/// </summary>
	public byte[][] mMap = new byte[MAP_X][];
	/// <summary>
	/// Collision handler per chip id; a null slot means cells with that id never block or hurt
	/// anything in CollisionObjectX/Y.
	/// </summary>
	private CMapChip[] mpChip	= new CMapChip[CHIP_MAX];


	/// <summary>
	/// If CBlockManage.Create fails this asserts and returns before any CreateChip call, leaving
	/// every mpChip slot null so collision queries find nothing.
	/// </summary>
	public CMap(uint id)
	{
		this.mPlayerID = id;

		//配置バッファ作成
		for( int cnt=0 ; cnt<MAP_X ; cnt++ )
		{
			mMap[cnt] = new byte[MAP_X];
		}

		//マップチップクラス初期化
		for( int cnt=0 ; cnt<CHIP_MAX ; cnt++ )
		{
			mpChip[cnt] = null;
		}

		CTask r = new CTask( CKiwiGame.GetRootTask() );
		if( r )
		{
			mObjectRootTask = r.SetTaskID();
		}

		if( CBlockManage.Create(GetObjectRootTask(),mPlayerID)==false )
		{
			PROJECT_ASSERT( "can't create CBlockManage::Create.\n" );
			return;
		}

		//地形クラス作成
		CreateChip( CHIP_BLOCK );

		// Only the ids listed here get handlers; kiwi, score item, enemy, key, water drop, round
		// rock, star and goal stand cells get none, so they never collide through this map.
		CreateChip( CHIP_DAMAGE_LEFT );
		CreateChip( CHIP_DAMAGE_RIGHT );
		CreateChip( CHIP_DAMAGE_TOP );
		CreateChip( CHIP_DAMAGE_BOTTOM );

		CreateChip( CHIP_GOAL );

		CreateChip( CHIP_BROKEN_ROCK );
		CreateChip( CHIP_HARD_ROCK );
		CreateChip( CHIP_ITEM_BLOCK );

		CreateChip( CHIP_KEY_BLOCK_LENGTH );
		CreateChip( CHIP_KEY_BLOCK_SIDE );
		CreateChip( CHIP_KEY_HEDGE );
		CreateChip( CHIP_GOAL_1 );
		CreateChip( CHIP_GOAL_2 );
		CreateChip( CHIP_GOAL_3 );
		CreateChip( CHIP_GOAL_4 );
		CreateChip( CHIP_GOAL_5 );

	}

	public uint GetScoreItemNum()
	{
		return mScoreItemNum;
	}

	~CMap()
	{
	}

	/// <summary>
	/// Releases the block-manager entry for this player, drops all handlers and kills the root
	/// task; children of CTaskSystem.TL_TUTORIAL are deleted as well when that task exists.
	/// </summary>
	public void Dispose()
	{
		CBlockManage.Delete(mPlayerID);

		//マップチップクラス初期化
		for( int cnt=0 ; cnt<CHIP_MAX ; cnt++ )
		{
			mpChip[cnt] = null;
		}

		//削除
		CTask	root = GetObjectRootTask();
		if( root )
		{
			root.Kill();
		}
		mObjectRootTask = TASK_ID.TASK_ID_NONE;

		if( CTaskSystem.TL_TUTORIAL )
		{
			CTaskSystem.TL_TUTORIAL.DeleteChild();
		}
	}

	public void Init()
	{

	}

	public void Exec()
	{
	}

	public void Disp()
	{
	}

	//-------------------------------------------------------
	static void readChipInfo( out SChipInfo info, byte[] buff, int n )
	{
		// Each record is 3 bytes, a chip id then a big-endian 16-bit count of extra repeats, and
		// record n starts at byte n*3; reading past the end yields id 0 with count 0, so Load
		// fills any remaining cells with CHIP_NONE.
		int	b = n*3;		//3byte

		if( b>=buff.Length )
		{
			info.idx	=0;
			info.num	=0;
			return;
		}

		info.idx = buff[b];
		ushort c = buff[b+1];
		ushort d = buff[b+2];
		// Example: bytes 3, 0x01, 0x02 give id 3 and count 258.
		info.num	 = (ushort)((c<<8)|d);
	}
	//-------------------------------------------------------

	public void Load()
	{
		//配置バッファ初期化
		for( int i=0 ; i<MAP_X ; i++ )
		{
			for( int j=0 ; j<MAP_X ; j++ )
			{
				mMap[i][j]=0;
			}
		}
		// Grid and score count are reset first; with a null buffer the grid stays all CHIP_NONE
		// but the spawn scan below still runs.
		mScoreItemNum = 0;

		byte[] aBuff = CMapSetLoader.GetDataBuff();

		if( aBuff!=null )
		{
			int	n=0;
			SChipInfo result;
			readChipInfo( out result, aBuff, n );

			for( int i=0 ; i<MAP_X ; i++ )
			{
				for( int j=0 ; j<MAP_X ; j++ )
				{
					// Cells fill row by row from mMap[0][0]; a record with count c covers c+1
					// cells, because the next record is read only once the count has run down to
					// zero. Example: records (3,2) then (0,0) put 3 in the first three cells and 0
					// in the fourth.
					mMap[i][j] = result.idx;

					if( result.num==0 )
					{
						n++;
						readChipInfo( out result, aBuff,n );
					}
					else
					{
						result.num--;
					}
				}
			}
		}

		bool hasGoal=false;
		// Remember the last goal stand so it can be walled in after the scan.
		bool standPosSet=false;
		uint stand_y =0;
		uint stand_x =0;

		// Every cell spawns at most one object or block entry, with its grid position in p.x/p.y
		// and a world position derived from the cell centre.
		for( uint i=0 ; i<MAP_Y ; i++ )
		{
			for( uint j=0 ; j<MAP_X ; j++ )
			{
				int idx = mMap[i][j];

				SObjectParam p = new SObjectParam();
				p.Init();
				//位置
				p.x	= (int)j;
				p.y	= (int)i;
				//プレイヤー0or1の設定
				p.mPlayerID = mPlayerID;

				switch( idx )
				{
					case CHIP_KIWI:
						// InitPlayer runs once for each kiwi cell found, with that cell's
						// position.
						if( hasGoal==false )
						{
							Vector3 pos = new Vector3(j*CHIP_SIZE	,i*CHIP_SIZE	,0);
							CKiwiGame.InitPlayer( pos );
						}
						break;

					case CHIP_BLOCK:
					case CHIP_DAMAGE_TOP:
					case CHIP_DAMAGE_BOTTOM:
					case CHIP_DAMAGE_RIGHT:
					case CHIP_DAMAGE_LEFT:
						// Solid and damage cells are registered with CBlockManage by grid
						// coordinates instead of becoming task objects.
						CBlockManage.Entry( mPlayerID,idx, j,i );
						break;

					case CHIP_ITEM_BLOCK:
						//クラス実体作成
						Vec3Set( out	p.position	,(j*CHIP_SIZE)	,(i*CHIP_SIZE-CHIP_HALF)	,0 );
						new CObjectItemBlock( GetObjectRootTask(),p );
						break;

					case CHIP_GOAL:
						Vec3Set( out	p.position	,j*CHIP_SIZE	,i*CHIP_SIZE		,-0.5f	);	//カメラ 手前で表示するよう、z軸補正
						Vec3Set( out	p.rotation	,0				,0				,0		);	// 初期化しないとエンジン 側が不定値入れてくる
						// mGoalPos takes z 0 while the object sits at -0.5, and stays on the cell
						// centre so SetMapGoalChipNone can map it back to this cell.
						Vec3Set( out	mGoalPos, j*CHIP_SIZE	,i*CHIP_SIZE		,0		);
						CObjectChipBase goal = new CObjectGoal( GetObjectRootTask(),p );
						if( goal )
						{
							goal.CalcMatrix();
						}
						break;

					case CHIP_WATER_DROP:
						// Water drops sit half a cell up, on the cell's top edge.
						Vec3Set( out	p.position	,j*CHIP_SIZE	,i*CHIP_SIZE+CHIP_HALF	,0 );
					{
						CObjectWaterDrop r = new CObjectWaterDrop( GetObjectRootTask(),p );
						if( r!=null )
						{
							r.CalcMatrix();
						}
					}
					break;
					case CHIP_BROKEN_ROCK:
						Vec3Set( out	p.position	,j*CHIP_SIZE	,i*CHIP_SIZE	,0 );
						new CObjectBrokenRock( GetObjectRootTask(),p );
						break;
					case CHIP_ROUND_ROCK:
						Vec3Set( out	p.position	,j*CHIP_SIZE	,i*CHIP_SIZE	,0 );
						new CObjectRoundRock( GetObjectRootTask(),p );
						break;

					case CHIP_SCORE_ITEM:
						// Counted before spawning, giving GetScoreItemNum the total for this Load.
						mScoreItemNum++;
						Vec3Set( out	p.position	,j*CHIP_SIZE	,i*CHIP_SIZE	,0 );
						new CObjectScoreItem( GetObjectRootTask(),p );
						break;

					case CHIP_ENEMY_MOUSE:
						Vec3Set( out	p.position	,j*CHIP_SIZE	,i*CHIP_SIZE	,0 );
						new CEnemyMouse( GetObjectRootTask(),p );
						break;
					case CHIP_ENEMY_X_MOVER:
						Vec3Set( out	p.position	,j*CHIP_SIZE	,i*CHIP_SIZE	,0 );
						new CEnemyXMover( GetObjectRootTask(),p );
						break;
					case CHIP_ENEMY_Y_MOVER:
						Vec3Set( out	p.position	,j*CHIP_SIZE	,i*CHIP_SIZE	,0 );
						new CEnemyYMover( GetObjectRootTask(),p );
						break;

					case CHIP_HARD_ROCK:
						Vec3Set( out	p.position	,j*CHIP_SIZE	,i*CHIP_SIZE	,0 );
						new CObjectHardRock( GetObjectRootTask(),p );
						break;

					case CHIP_KEY:
						Vec3Set( out	p.position	,j*CHIP_SIZE	,i*CHIP_SIZE	,0 );
						new CObjectKey( GetObjectRootTask(),p );
						break;

					case CHIP_KEY_BLOCK_LENGTH:
					{
						Vec3Set( out	p.position	,j*CHIP_SIZE	,i*CHIP_SIZE	,0 );
						CObjectKeyBlock	r = new CObjectKeyBlock( GetObjectRootTask(),p );
						if( r!=null )
						{
							// Length and side key blocks differ only in the hedge creator passed
							// to Init.
							r.Init( new CCreateHedgeLength() );
						}
					}
						break;
					case CHIP_KEY_BLOCK_SIDE:
					{
						Vec3Set( out	p.position	,j*CHIP_SIZE	,i*CHIP_SIZE	,0 );
						CObjectKeyBlock	r = new CObjectKeyBlock( GetObjectRootTask(),p );
						if( r!=null )
						{
							r.Init( new CCreateHedgeSide() );
						}
					}
						break;
					case CHIP_GOAL_POS:
						break;
					case CHIP_GOAL_STAND:
						Vec3Set( out	p.position	,(j*CHIP_SIZE)	,(i*CHIP_SIZE-CHIP_HALF)	,0 );
						new CObjectGoalStand( GetObjectRootTask(),p );
						// A goal stand also overwrites mGoalPos, so when both kinds appear the
						// later one in scan order wins; its cell holds CHIP_GOAL_STAND, which
						// SetMapGoalChipNone leaves alone.
						Vec3Set( out	mGoalPos, j*CHIP_SIZE	,i*CHIP_SIZE		,0		);
						standPosSet = true;
						stand_y = i;
						stand_x = j;
						break;
					case CHIP_STAR:
						Vec3Set( out	p.position	,j*CHIP_SIZE	,i*CHIP_SIZE	,0 );
						new CObjectStar( GetObjectRootTask(),p );
						break;
				}
			}
		}
		// After the scan, the cell below the last goal stand (y-1, since y grows upward) and its
		// left and right neighbours become CHIP_BLOCK; these are written straight into mMap, so
		// they collide through the block handler but are not entered in CBlockManage.
		if( standPosSet == true )
		{
			// A wall that would fall outside the grid (a stand at its edge) is left out.
			if( stand_y > 0 )		mMap[stand_y-1][stand_x] = CHIP_BLOCK;
			if( stand_x+1 < MAP_X )	mMap[stand_y][stand_x+1] = CHIP_BLOCK;
			if( stand_x > 0 )		mMap[stand_y][stand_x-1] = CHIP_BLOCK;
		}
	}

	#region	CollisionObject

	//-------------------------------------------------------
	//オブジェクトが X方向の軸上を移動した時の処理
	//入力：	objOld	:移動前の位置
	//			objPos	:移動後の位置
	//			objVel	:移動後の速度
	//			hw		:横オフセット
	//			hh		:縦オフセット
	//
	//戻り値：移動後の位置
	//注意：	objVel は常に更新します。
	//-------------------------------------------------------
	public int CollisionObjectX(  Vector3 objOld
						 ,ref Vector3 objPos
						 ,ref Vector2 objVel
						 ,    float hw    //横オフセット
						 ,    float hh    //縦オフセット
						 ,ref int chipType
						 )
	{
		// Tests the move from objOld to objPos against nearby cells for the horizontal pass;
		// handlers may rewrite objPos, objVel and chipType. Returns the last hit handler's result
		// (-1 pushed toward smaller x, 1 toward larger, 0 for no correction or no hit), or returns
		// at once on the first damage hit.
		IVec2	s;
		IVec2	e;
		IVec2	d;

		Vector3 orgPos = objOld;
		Vector3 newPos = objPos;
		Vector3 moveVec;
		Vec3Sub( out moveVec, newPos, orgPos );

		// Both ends are widened away from each other by the half-width plus half a cell, so the
		// cell range covers every chip the object's box could touch. Example: moving right from x
		// 2.0 to 2.3 with hw 0.4 gives 1.1 and 3.2; a zero component takes the negative branch.
		if( 0.0f<moveVec.x )		//左から右に移動した 0<右
		{
			orgPos.x -= hw + CHIP_HALF;
			newPos.x += hw + CHIP_HALF;
		}
		else
		{
			orgPos.x += hw + CHIP_HALF;
			newPos.x -= hw + CHIP_HALF;
		}

		if( 0.0f<moveVec.y )		//下から上に移動 0<上
		{
			orgPos.y -= hh + CHIP_HALF;
			newPos.y += hh + CHIP_HALF;
		}
		else
		{
			orgPos.y += hh + CHIP_HALF;
			newPos.y -= hh + CHIP_HALF;
		}

		//--------------------------
		//オブジェクトが存在できない位置の回避
		if( orgPos.x > newPos.x )
		{
			s.x = (int)FltCeil(orgPos.x / CHIP_SIZE);
			e.x = (int)FltFloor(newPos.x/ CHIP_SIZE);
		}
		else
		{
			s.x = (int)FltFloor(orgPos.x / CHIP_SIZE);
			e.x = (int)FltCeil(newPos.x / CHIP_SIZE);
		}

		if( orgPos.y > newPos.y )
		{
			s.y = (int)FltCeil(orgPos.y / CHIP_SIZE);
			e.y = (int)FltFloor(newPos.y/ CHIP_SIZE);
		}
		else
		{
			s.y = (int)FltFloor(orgPos.y / CHIP_SIZE);
			e.y = (int)FltCeil(newPos.y / CHIP_SIZE);
		}

		//--------------------------
		//ループ方向の計算
		if( 0 < moveVec.x )		//左から右に移動した→0<
		{
			// d steps in the direction of travel and e is moved one past the range because the
			// loops stop on i != e rather than on a comparison: e.x 4 becomes 5, so columns 1 to 4
			// are visited.
			d.x = 1;
			e.x++;
		}
		else					//右から左に移動した→0>
		{
			d.x = -1;
			e.x--;
		}

		if( 0 < moveVec.y )		//下から上に移動した→0<
		{
			d.y = 1;
			e.y++;
		}
		else					//上から下に移動した→0>
		{
			d.y = -1;
			e.y--;
		}

		//--------------------------
		//補正位置計算
		int ret=0;
		// Rows, then columns, are walked from the start of the move, so nearer cells are handled
		// first; out-of-grid indices are skipped rather than clamped.
		for( int i=s.y ; i!=e.y ; i+=d.y )
		{
			if( 0>i||MAP_Y <= i ){ continue; }

			for( int j=s.x ; j!=e.x ; j+=d.x )
			{
				if( 0>j||MAP_X <= j ){ continue; }

				int idx = mMap[i][j];

				// Bytes at or above CHIP_MAX and ids without a handler take no part.
				if( idx<0 || idx>=CHIP_MAX ){ continue; }
				if( mpChip[idx] ==null ){ continue; }

				// The segment is rebuilt per cell from the current objPos, so a correction made by
				// an earlier cell shortens the path tested against later ones.
				CSegment3	seg = new CSegment3(objOld,objPos);
				// The horizontal pass widens the chip box only sideways, by hw.
				Vector2		offset = new Vector2(hw,0);

				if( CheckHitSegChip( ref seg, j,i, ref offset ) )
				{
					int prev = chipType;
					ret = mpChip[idx].CollisionObjectX(ref objOld ,ref objPos ,ref objVel ,hw ,hh, (float)j,(float)i,ref chipType );

					// A damage result ends the query at once, with the position and velocity that
					// handler set.
					if( chipType==CMapChip.TYPE_DAMAGE )			//最優先
					{
						return ret;
					}
					// A goal type held before this call, including one the caller passed in,
					// survives a later cell such as a block overwriting chipType.
					if( prev==CMapChip.TYPE_GOAL )
					{
						chipType = prev;
					}
				}
			}
		}
		return ret;
	}
	//-------------------------------------------------------
	//-------------------------------------------------------
	//オブジェクトが Y方向の軸上を移動した時の処理
	//入力：	objOld	:移動前の位置
	//			objPos	:移動後の位置
	//			objVel	:移動後の速度
	//			hw		:横オフセット
	//			hh		:縦オフセット
	//戻り値：移動後の位置
	//注意：	objVel は常に更新します。
	//-------------------------------------------------------
	public int CollisionObjectY(  Vector3 objOld
						 ,ref Vector3 objPos
						 ,ref Vector2 objVel
						 ,    float hw    //横オフセット
						 ,    float hh    //縦オフセット
						 ,ref int chipType
						 )
	{
		// Same sweep as CollisionObjectX for the vertical pass; the differences are the box
		// widening by (0, hh) and dispatch to each handler's CollisionObjectY.
		IVec2	s ;
		IVec2	e ;
		IVec2	d ;

		Vector3 orgPos = objOld;
		Vector3 newPos = objPos;
		Vector3 moveVec;
		Vec3Sub( out moveVec, newPos, orgPos );

		if( 0.0f<moveVec.x )		//左から右に移動した
		{
			orgPos.x -= hw + CHIP_HALF;
			newPos.x += hw + CHIP_HALF;
		}
		else
		{
			orgPos.x += hw + CHIP_HALF;
			newPos.x -= hw + CHIP_HALF;
		}

		if( 0.0f<moveVec.y )		//下から上に移動した
		{
			orgPos.y -= hh + CHIP_HALF;
			newPos.y += hh + CHIP_HALF;
		}
		else
		{
			orgPos.y += hh + CHIP_HALF;
			newPos.y -= hh + CHIP_HALF;
		}

		//--------------------------
		//オブジェクトが存在できない位置の回避
		if( orgPos.x > newPos.x )
		{
			s.x = (int)FltCeil(orgPos.x/ CHIP_SIZE);
			e.x = (int)FltFloor(newPos.x/ CHIP_SIZE);
		}
		else
		{
			s.x = (int)FltFloor(orgPos.x / CHIP_SIZE);
			e.x = (int)FltCeil(newPos.x / CHIP_SIZE);
		}

		if( orgPos.y > newPos.y )
		{
			s.y = (int)FltCeil(orgPos.y / CHIP_SIZE);
			e.y = (int)FltFloor(newPos.y/ CHIP_SIZE);
		}
		else
		{
			s.y = (int)FltFloor(orgPos.y / CHIP_SIZE);
			e.y = (int)FltCeil(newPos.y / CHIP_SIZE);
		}

		//--------------------------
		//ループ方向の計算
		if( 0 < moveVec.x )		//左から右に移動した→0<
		{
			d.x = 1;
			e.x++;
		}
		else					//右から左に移動した→0>
		{
			d.x = -1;
			e.x--;
		}

		if( 0 < moveVec.y )		//下から上に移動した→0<
		{
			d.y = 1;
			e.y++;
		}
		else					//上から下に移動した→0>
		{
			d.y = -1;
			e.y--;
		}

		//--------------------------
		//補正位置計算
		int ret=0;
		for( int i=s.y ; i!=e.y ; i+=d.y )
		{
			if( 0>i || MAP_Y <= i ){ continue; }

			for( int j=s.x ; j!=e.x ; j+=d.x )
			{
				if( 0>j || MAP_X <= j ){ continue; }

				int idx = mMap[i][j];

				if( idx<0 || idx>=CHIP_MAX ){ continue; }
				if( mpChip[idx] ==null ){ continue; }

				CSegment3	seg = new CSegment3(objOld,objPos);
				Vector2		offset = new Vector2(0,hh);

				if( CheckHitSegChip( ref seg, j,i, ref offset ) )
				{
					int prev = chipType;
					ret = mpChip[idx].CollisionObjectY(ref objOld ,ref objPos ,ref objVel ,hw ,hh, (float)j,(float)i,ref chipType );

					if( chipType==CMapChip.TYPE_DAMAGE )			//最優先
					{
						return ret;
					}
					if( prev==CMapChip.TYPE_GOAL )
					{
						chipType = prev;
					}
				}
			}
		}
		return ret;
	}
	//-------------------------------------------------------
	#endregion
	//-------------------------------------------------------
	public bool CheckErrorMapGround( Vector3 pos )
	{
		//画面外
		int mapXF = (int)(pos.x/CHIP_SIZE);
		// Returns true when the position is off the grid or its column holds no id from 1 to
		// CHIP_MAX-1 at or below that row. Coordinates are truncated toward zero, so x 2.7 reads
		// column 2 and x -0.5 reads column 0.
		int mapYF = (int)(pos.y/CHIP_SIZE);
		if( (0>mapXF) || (MAP_X <= mapXF) ){ return true; }
		if( (0>mapYF) || (MAP_Y <= mapYF) ){ return true; }

		// Searches downward toward row 0, starting row included; any nonzero id below CHIP_MAX
		// counts, even one with no handler such as a score item.
		for( ; mapYF>=0 ; mapYF-- )
		{
			if( (0<mMap[mapYF][mapXF])&&(CHIP_MAX>mMap[mapYF][mapXF]) )
			{
				return false;
			}
		}
		return true;
	}

	public int	GetUnderGroundY( int x, int y )
	{

		// Returns the nearest row at or below y whose cell in column x is exactly CHIP_BLOCK;
		// out-of-range input, no block found and a block in row 0 all return 0. Damage and rock
		// ids do not count.
		if( 0>x || MAP_X <= x )
		{
			return 0 ;
		}
		if( 0>y || MAP_Y <= y )
		{
			return 0 ;
		}

		for( ; y>=0 ; y-- )
		{
			if( mMap[y][x] == CHIP_BLOCK )
			{
				return y;
			}
		}
		return 0;
	}

	public byte GetMapChipType( int x, int y )
	{
		// Takes (x, y) but reads mMap[y][x]; off-grid coordinates read as CHIP_NONE.
		if( 0>x || MAP_X <= x )
		{
			return 0 ;
		}
		if( 0>y || MAP_Y <= y )
		{
			return 0 ;
		}

		return mMap[y][x];
	}

	public void SetMapChipNone( int x, int y )
	{
		// Off-grid writes are ignored; CollisionObjectX/Y read mMap directly, so the cleared cell
		// stops colliding on the next query.
		if( 0>x || MAP_X <= x )
		{
			return ;
		}
		if( 0>y || MAP_Y <= y )
		{
			return ;
		}

		mMap[y][x] = CHIP_NONE;

		return ;
	}

	public void SetMapChipBlock( int x, int y )
	{
		// Makes the cell solid through the CHIP_BLOCK handler for later queries; off-grid
		// coordinates do nothing.
		if( 0>x || MAP_X <= x )
		{
			return ;
		}
		if( 0>y || MAP_Y <= y )
		{
			return ;
		}

		mMap[y][x] = CHIP_BLOCK;

		return ;
	}

	public void SetMapGoalChipNone()
	{
		// Maps mGoalPos back to its cell and clears it only if it still holds CHIP_GOAL; with no
		// goal loaded this checks cell (0,0).
		int mapGoalX = (int)(mGoalPos.x/CHIP_SIZE);
		int mapGoalY = (int)(mGoalPos.y/CHIP_SIZE);

		if( mMap[mapGoalY][mapGoalX] == CHIP_GOAL )
		{
			mMap[mapGoalY][mapGoalX] = CHIP_NONE;
			return;
		}
	}

	public void GetGoalPos( out Vector3 pos )
	{
		pos = mGoalPos;
	}


	public bool	CreateChip( int chip )
	{
		// Returns false for ids out of range, for a slot already filled (the existing handler is
		// kept) and, after an assert, for ids with no case below.
		if( 0>chip || CHIP_MAX<=chip )
		{
			return false;
		}
		if( mpChip[chip] !=null )
		{
			return false;
		}

		switch( chip )
		{
		case CHIP_BLOCK:
			mpChip[chip] = new CMapChipBlock();
			break;
		case CHIP_GOAL:
			mpChip[chip] = new CMapChipGoal();
			break;
		case CHIP_DAMAGE_LEFT:
			mpChip[chip] = new CMapChipDamage_Left();
			break;
		case CHIP_DAMAGE_RIGHT:
			mpChip[chip] = new CMapChipDamage_Right();
			break;
		case CHIP_DAMAGE_TOP:
			mpChip[chip] = new CMapChipDamage_Top();
			break;
		case CHIP_DAMAGE_BOTTOM:
			mpChip[chip] = new CMapChipDamage_Bottom();
			break;
		case CHIP_BROKEN_ROCK:
			mpChip[chip] = new CMapChipBrokenRock();
			break;
		// Several ids share classes: hard rock, both key-block ids and the key hedge collide as
		// plain blocks, and item blocks use the broken-rock handler.
		case CHIP_HARD_ROCK:
			mpChip[chip] = new CMapChipBlock();
			break;
		case CHIP_ITEM_BLOCK:
			mpChip[chip] = new CMapChipBrokenRock();
			break;
		case CHIP_KEY_BLOCK_LENGTH:
			mpChip[chip] = new CMapChipBlock();
			break;
		case CHIP_KEY_BLOCK_SIDE:
			mpChip[chip] = new CMapChipBlock();
			break;
		case CHIP_KEY_HEDGE:
			mpChip[chip] = new CMapChipBlock();
			break;
		// ゴールクリア（アイテム所持）
		case CHIP_GOAL_1:
		{
			// Goal 1 to goal 5 each get their own scoring handler, set up with SetScore 0 to 4 in
			// order.
			CMapChipGoal_AddScore	r = new CMapChipGoal_AddScore();
			mpChip[chip] = r;
			r.SetScore( 0 );
		}
			break;
		case CHIP_GOAL_2:
		{
			CMapChipGoal_AddScore	r = new CMapChipGoal_AddScore();
			mpChip[chip] = r;
			r.SetScore( 1 );
		}
			break;
		case CHIP_GOAL_3:
		{
			CMapChipGoal_AddScore	r = new CMapChipGoal_AddScore();
			mpChip[chip] = r;
			r.SetScore( 2 );
		}
			break;
		case CHIP_GOAL_4:
		{
			CMapChipGoal_AddScore	r = new CMapChipGoal_AddScore();
			mpChip[chip] = r;
			r.SetScore( 3 );
		}
			break;
		case CHIP_GOAL_5:
		{
			CMapChipGoal_AddScore	r = new CMapChipGoal_AddScore();
			mpChip[chip] = r;
			r.SetScore( 4 );
		}
			break;

		}

		if( mpChip[chip] == null )
		{
			PROJECT_ASSERT( "failed to Create MapChip.\n" );
			return false;
		}

		return true;
	}

	//-------------------------------------------------------
	public bool CheckHitSegChip( ref CSegment3 seg, int x, int y, ref Vector2 offset )
	{
		// Decides whether segment P0 to P1 can touch the square of cell (x, y) widened by offset;
		// a is its lower-left corner and b its upper-right. Only a true result leads
		// CollisionObjectX/Y to call the cell's handler.
		Vector3 c = new Vector3( x*CHIP_SIZE, y*CHIP_SIZE ,0 ) ;
		Vector2	a;
		Vector2	b;
		a.x = c.x - CHIP_HALF;
		a.y = c.y - CHIP_HALF;
		b.x = c.x + CHIP_HALF;
		b.y = c.y + CHIP_HALF;
		float	t;
		//スタートとゴールの左右を入れ替えて、常にゴールへと向いているベクトルにする
		Vector3 lp0;
		Vector3 lp1;
		// lp0 is the endpoint with smaller x and lp1 the other; they only clip the edge heights
		// below, while d keeps the real direction of travel.
		if( seg.P0.x < seg.P1.x )
		{
			lp0 = seg.P0;
			lp1 = seg.P1;
		}
		else
		{
			lp0 = seg.P1;
			lp1 = seg.P0;
		}
		Vector3	d = (seg.P1-seg.P0);

		//線分が垂直
		if( d.x == 0 )
		{
			// For a vertical segment, reject when its x is outside the widened box, when it starts
			// past the top or bottom edge and moves further away, or when both ends lie beyond the
			// same widened edge; anything else hits.
			if( (a.x-offset.x) > seg.P1.x || (b.x+offset.x) < seg.P1.x )	//矩形の座標が線分の座標とかぶってない
				return false;
			if( b.y < seg.P0.y && seg.P0.y < seg.P1.y )
				return false;
			if( a.y > seg.P0.y && seg.P0.y > seg.P1.y )
				return false;
			if( (a.y-offset.y) > seg.P0.y && (a.y-offset.y) > seg.P1.y )	//矩形の座標が線分の座標とかぶってない
				return false;
			if( (b.y+offset.y) < seg.P0.y && (b.y+offset.y) < seg.P1.y )	//矩形の座標が線分の座標とかぶってない
				return false;
			return true;
		}

		//線分のスタートが矩形のゴールより右にある場合
		if( b.x < seg.P0.x )
		{
			// A segment starting right of the box misses when it ends beyond the widened right
			// edge or keeps moving right; the next block mirrors this for the left side.
			if( (b.x+offset.x) < seg.P1.x )
			{
				return false;
			}
			if( b.x < seg.P1.x && seg.P0.x < seg.P1.x )
				return false;
		}
		//線分のスタートが矩形のスタートより左にある場合
		if( a.x > seg.P0.x )
		{
			if( (a.x-offset.x) > seg.P1.x )
			{
				return false;
			}
			if( a.x > seg.P1.x && seg.P0.x > seg.P1.x )
				return false;
		}

		//矩形と線分の入射側を判定
		//線分の傾き
		float s = d.y/d.x;
		float sa, sb;
		// sa and sb are the segment's heights at the box's left and right edges, clipped to the
		// segment's own x range. Example: cell x 3 (edges 2.5 and 3.5) and a segment from (2,1) to
		// (4,2) give slope 0.5, sa 1.25 and sb 1.75.
		if( a.x > lp0.x && b.x < lp1.x )
		{
			sa = (lp0.y + s * (a.x - lp0.x));
			sb = (lp0.y + s * (b.x - lp0.x));
		}
		else if( a.x > lp0.x )
		{
			sa = (lp0.y + s * (a.x - lp0.x));
			sb = lp1.y;
		}
		else if( b.x < lp1.x )
		{
			sa = lp0.y;
			sb = (lp0.y + s * (b.x - lp0.x));
		}
		else
		{
			sa = lp0.y;
			sb = lp1.y;
		}
		// These tests reject a box lying wholly on one side of the line, choosing the side from
		// the slope sign and the direction of travel.
		if( 0 < s )		//線分の傾きが右肩上がり
		{
			if( 0 < d.x )		//矩形に左から突っ込むので、左上から右下に向かっていれば当たる
			{
				if( a.y < sb && b.y < sa)		//left bottom点が線分より下にある
				{
					return false;
				}
			}
			else				//矩形に右から突っ込むので、右下から左上に向かっていれば当たる
			{
				if( b.y > sa && a.y > sb)		//left bottom点が線分より上にある
				{
					return false;
				}
			}
		}
		else if( 0 > d.x )	//右から左に向かっている
		{
			if( a.y < sb && b.y < sa )		//left bottom点が線分より下にある
			{
				return false;
			}
		}
		else
		{
			if( b.y > sa && a.y > sb )		//left bottom点が線分より上にある
			{
				return false;
			}
		}

		//left top/right topが線分よりどちらかにあるかで当たり判定
		if( b.y+offset.y >= sa && a.y-offset.y <= sa )
		{
			return true;
		}
		if( b.y+offset.y >= sb && a.y-offset.y <= sb )
		{
			return true;
		}
		if( b.y-offset.y < sa && a.y+offset.y > sb )
		{
			return true;
		}
		if( b.y-offset.y < sb && a.y+offset.y > sa )
		{
			return true;
		}
		return false;
	}
	//-------------------------------------------------------
	public CTask GetObjectRootTask()
	{
		// The task is looked up by its stored id on each call rather than held as a reference.
		return CTaskSystem.GetTaskPtr((uint)mObjectRootTask);
	}
};
