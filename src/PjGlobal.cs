#define ENABLE_SUPORT_PLAY //「あそぶ」を有効にする.

using System;

using UnityEngine;

//----------------------------------------------------------------------------
//  PjGlobal.
//	プロジェクト内共通定義.
//----------------------------------------------------------------------------
class PjGlobal
{
	public const int		PROJECT_FRAMERATE	= 60;		//設計のFPS.
	public const float		PROJECT_FRAMERATE_F	= 60.0f;	//設計のFPS.

	public const float		PSTD_ZERO_SCALE		= 0.00001f;	// Vec3 zero scale.
	public const float		SCALE_1				= CMap.CHIP_SIZE;	// 1マップセルの長さ(1.0).

	//----------------------.

	public const bool	MULTI_MODE_ON	= false;
	public const bool	EXTRA_MODE_ON	= true;

#if ENABLE_SUPORT_PLAY
	public const bool	ENABLE_SUPORT_PLAY	= true;//機能有効にするか.debug.
#else
	public const bool	ENABLE_SUPORT_PLAY	= false;
#endif

	//----------------------.
	public const uint	TID_NONE			= 0xffffffff;

	public const float FLT_MAX = 3.402823466E+38F;
	//
	public const int CAM_ENTRY_ID_NONE	= (-1);//本体側と同じ値.
	//
	public const uint CC_CATEGORY_NONE = 0;				//本体側と同じ値.

	public const uint CID_NONE = 0xffffffff;

	//プレイモード.
	public const int ePlayMode_Challenge	= 0;	//ぼうけん.
	public const int ePlayMode_StageSel		= 1;	//あそぶ.
#if ENABLE_SUPORT_PLAY
	public const int ePlayMode_Max			= 2;
#else
	public const int ePlayMode_Max			= 1;
#endif

	//----------------------.

	
#if PJ_SPEED_RUN_PLAY//debug.
	public const int STAGE_MAX			= 100;
	public const int NORMAL_STAGE_MAX	= 50;
	public const int CHAPTER_MAX		= 10;
	public const int CHAPTER_STAGE_MAX	= 5;
#else
	public const int STAGE_MAX			= 100;
	public const int NORMAL_STAGE_MAX	= 50;
	public const int CHAPTER_MAX		= 10;
	public const int CHAPTER_STAGE_MAX	= 5;
#endif
	
	public const int PLAYER_MAX			= 4;	//全プレイヤー数.

	public const int DEF_LIFE_NUM		= 3;	//初期ライフ数.

	public const int KIWI_GAME_DEF_TIME			=  300;//1ステージ制限時間.（５分）.
	public const int KIWI_GAME_DEF_TIME_EX		=  400;//延長時の制限時間.（６分４０秒）.

	//百人組手対応.
	public const int KIWI_GAME_DEF_MULTI_WIN_COUNT_MAX	= 999;//通常ステージを拠点にしたマルチ（百人組手）系のWIN最大数.

	//スコア加算値.

	//アイテム.
	public const int SCORE_ITEM_SCORE	=  500;			//+ 500点

	public const int SCORE_BONUS_SEC	=   30;			//制限時間
	public const int SCORE_REST_LIFE	= 1000;			//残りライフ
	public const int SCORE_BEAT_ENEMY	=  200;			//敵のビート数	.
	public const int SCORE_BREAK_BLOCK	=  100;			//ブロック.

	public const int SCORE_1UP			= 3000;			//1UP.

	//----------------------.
	//汎用.
	public enum EActModeID
	{
		e_eAct_Init = 0,		//初期.
		e_eAct_Check,			//判定&遷移.
		e_eAct_Exec,			//実行.
		e_eAct_Exit,			//終了処理.
	};
	public const EActModeID eAct_Init	= EActModeID.e_eAct_Init;
	public const EActModeID eAct_Check	= EActModeID.e_eAct_Check;
	public const EActModeID eAct_Exec	= EActModeID.e_eAct_Exec;
	public const EActModeID eAct_Exit	= EActModeID.e_eAct_Exit;

	public const int STAGE_NORMAL_START	= 0;			//初めに遊ぶステージのインデックス.
	public const int STAGE_NORMAL_LAST	= NORMAL_STAGE_MAX-1;
	public const int STAGE_EXTRA_START	= NORMAL_STAGE_MAX;
	public const int STAGE_EXTRA_LAST	= STAGE_MAX-1;

	//キウィ種別.
	enum eKiwiModel
	{
		e_eKiwiModel_Normal = 0,	//通常.
		e_eKiwiModel_Dog,			//犬.
		e_eKiwiModel_Max
	};
	public const int eKiwiModel_Normal	= (int)eKiwiModel.e_eKiwiModel_Normal;
	public const int eKiwiModel_Dog		= (int)eKiwiModel.e_eKiwiModel_Dog;
	public const int eKiwiModel_Max		= (int)eKiwiModel.e_eKiwiModel_Max;

	//キウィのステータス.
	enum eKiwiStat
	{
		e_eKiwiStat_Pause = 0,	// キウィのポーズ.
		e_eKiwiStat_PauseCamera,// キウィに見つからないようにする.
		e_eKiwiStat_Dead,		// キウィ死亡.
		e_eKiwiStat_UnDead,		// 無敵.
		e_eKiwiStat_StopMoveX,	// X方向の移動を止める.
		e_eKiwiStat_DeadToReset,// 死亡後処理.
		e_eKiwiStat_MultiUnDead,// マルチ無敵.
		e_eKiwiStat_DisableDamageEff,// ダメージ無効.
		e_eKiwiStat_SysUnDead,	// システム無敵.
		e_eKiwiStat_DbgUnDead,	// デバック無敵.
		e_eKiwiStat_GetKey,		// 鍵入手.
		e_eKiwiStat_Get1UP,		// 1UP.
		e_eKiwiStat_AddGoalScore,//ゴールスコア加算状態.
		e_eKiwiStat_ColorBlink,	// キウィ色点滅.
		e_eKiwiStat_GetScore,	//スコア加算された.
		e_eKiwiStat_Max
	};
	public const int eKiwiStat_Pause		= (int)eKiwiStat.e_eKiwiStat_Pause;
	public const int eKiwiStat_PauseCamera	= (int)eKiwiStat.e_eKiwiStat_PauseCamera;
	public const int eKiwiStat_Dead			= (int)eKiwiStat.e_eKiwiStat_Dead;
	public const int eKiwiStat_UnDead		= (int)eKiwiStat.e_eKiwiStat_UnDead;
	public const int eKiwiStat_StopMoveX	= (int)eKiwiStat.e_eKiwiStat_StopMoveX;
	public const int eKiwiStat_DeadToReset	= (int)eKiwiStat.e_eKiwiStat_DeadToReset;
	public const int eKiwiStat_MultiUnDead	= (int)eKiwiStat.e_eKiwiStat_MultiUnDead;
	public const int eKiwiStat_DisableDamageEff = (int)eKiwiStat.e_eKiwiStat_DisableDamageEff;
	public const int eKiwiStat_SysUnDead	= (int)eKiwiStat.e_eKiwiStat_SysUnDead;
	public const int eKiwiStat_DbgUnDead	= (int)eKiwiStat.e_eKiwiStat_DbgUnDead;
	public const int eKiwiStat_GetKey		= (int)eKiwiStat.e_eKiwiStat_GetKey;
	public const int eKiwiStat_Get1UP		= (int)eKiwiStat.e_eKiwiStat_Get1UP;
	public const int eKiwiStat_AddGoalScore	= (int)eKiwiStat.e_eKiwiStat_AddGoalScore;
	public const int eKiwiStat_ColorBlink	= (int)eKiwiStat.e_eKiwiStat_ColorBlink;
	public const int eKiwiStat_GetScore		= (int)eKiwiStat.e_eKiwiStat_GetScore;
	public const int eKiwiStat_Max			= (int)eKiwiStat.e_eKiwiStat_Max;

	//----------------------.
	// シーケンス.
	enum E_SEQ
	{
		e_E_SEQ_TITLE	= 0,
		e_E_SEQ_OPENING,
		e_E_SEQ_GAME,
		e_E_SEQ_RANKNIG,
		e_E_SEQ_ENDING,
		e_E_SEQ_FIELD,
		e_E_SEQ_DUNGEON,
		e_E_SEQ_MAX,
	};
	public const int E_SEQ_TITLE	= (int)E_SEQ.e_E_SEQ_TITLE;
	public const int E_SEQ_OPENING	= (int)E_SEQ.e_E_SEQ_OPENING;
	public const int E_SEQ_GAME		= (int)E_SEQ.e_E_SEQ_GAME;
	public const int E_SEQ_RANKNIG	= (int)E_SEQ.e_E_SEQ_RANKNIG;
	public const int E_SEQ_ENDING	= (int)E_SEQ.e_E_SEQ_ENDING;
	public const int E_SEQ_FIELD	= (int)E_SEQ.e_E_SEQ_FIELD;
	public const int E_SEQ_DUNGEON	= (int)E_SEQ.e_E_SEQ_DUNGEON;
	public const int E_SEQ_MAX		= (int)E_SEQ.e_E_SEQ_MAX;

	//----------------------.
	// サウンド.
	public const int	SOUND_ID_NONE				= (-1);	//サウンドリソースIDが無い時用.

	public const int	E_SOUND_CATEGORY_NONE		= (-1);
	public const int	E_SOUND_CATEGORY_SYSTEM		= 0;
	public const int	E_SOUND_CATEGORY_JINGLE		= 1;
	public const int	E_SOUND_CATEGORY_BGM			= 2;
	public const int	E_SOUND_CATEGORY_PLAYER		= 3;
	public const int	E_SOUND_CATEGORY_NUM			= 4;//サウンドバンク配置により指定.
																//SEの多様性などでプレイヤーサウンドを分けた.


	public const int SND_BGM_TITLE			=  0;//タイトルＢＧＭ.
	public const int SND_BGM_STAGE01		=  1;
	public const int SND_BGM_STAGE02		=  2;
	public const int SND_BGM_STAGE03		=  3;
	public const int SND_BGM_STAGE04		=  4;
	public const int SND_BGM_STAGE05		=  5;
	public const int SND_BGM_ENDING			=  6;
	public const int SND_BGM_GAMEOVER		=  7;
	public const int SND_BGM_INVINCIBLE		=  8;//無敵のうた.
	public const int SND_BGM_TITLE_BOOK		=  9;//あそびかたの曲.

	public const int SND_OBJ_WARTER_DROP	= 10;
	public const int SND_OBJ_NEEDLE			= 11;
	public const int SND_JNG_LIFEUP			= 12;//ジングル.
	public const int SND_JNG_GAME_START		= 13;
	public const int SND_JNG_GOAL			= 14;
	public const int SND_JNG_CLOCK			= 15;
	public const int SND_OBJ_ENEMY_CROW		= 16;
	public const int SND_OBJ_ENEMY_MOUSE	= 17;
	public const int SND_OBJ_FLOWER_RIZE		= 18;
	public const int SND_OBJ_FLOWER_TALK		= 19;//＠花.
	public const int SND_OBJ_ROCK_GROUND		= 20;
	public const int SND_JNG_GAME_OVER		= 21;
	public const int SND_JNG_KEYOPEN		= 22;
	public const int SND_JNG_MISS		= 23;
	public const int SND_SYSTEM_SYS_MENU_CANCEL = 24;
	public const int SND_SYSTEM_SYS_MENU_DECIDE = 25;
	public const int SND_SYSTEM_SYS_MENU_FAIL = 26;
	public const int SND_SYSTEM_SYS_MENU_SELECT = 27;
	public const int SND_SYS_SCORE_COUNT	= 28;
	public const int SND_PC_DEAD			= 29;//プレイヤーＳＥ.
	public const int SND_PC_BREAKROCK		= 30;
	public const int SND_PC_SCOREITEM		= 31;
	public const int SND_PC_GOALJOY			= 32;
	public const int SND_PC_HOLD_IVY		= 33;
	public const int SND_PC_MAKE_IVY		= 34;
	public const int SND_PC_PULL_IVY		= 35;
	public const int SND_PC_RELEASE_IVY		= 36;
	public const int SND_PC_SNAP_IVY		= 37;
	public const int SND_PC_ROLLING_ATTACK	= 38;
	public const int SND_PC_GROUND			= 39;
	public const int SND_PC_INVINCIBLEITEM	= 40;
	public const int SND_PC_RUN				= 41;
	public const int SND_PC_WATER_DAMAGE	= 42;
	public const int SND_PC_DEAD_FALL		= 43;
	public const int SND_PC_DEAD_HIT		= 44;

	public const int GROUP_JINGLE	= 0;//ジングルグループ.
	public const int GROUP_BGM		= 1;//ＢＧＭグループ.
	public const int GROUP_SYSTEM	= 2;//システムグループ.
	public const int GROUP_PLAYER	= 3;//プレイヤーグループ.
	public const int SND_MAX = SND_PC_DEAD_HIT+1;//サウンド数.BANK.


	public static void NW4R_NULL_ASSERT( object pp ){}

	//----------------------.
	public static void PSTM_SET_BIT( ref uint val, uint idx ){ val |= idx; }
	public static void PSTM_SET_BIT( ref byte val, byte idx ){ val |= idx; }
	public static void PSTM_CLEAR_BIT( ref uint val, uint idx ){ val &= ~idx; }
	public static bool PSTM_TEST_BIT( uint	val, uint idx ){ return (((val&idx)!=0)?true:false); }
	public static bool PSTM_TEST_BIT( byte val, byte idx ){ return (((val&idx)!=0)?true:false); }
	//----------------------.
	public static float PSTM_MAX( float aa, float bb ) { return (((aa)>(bb))?(aa):(bb)); }// 2値の大きいほう.
	//----------------------.
	public static void PSTM_SAFE_DELETE( IDisposable pp ){ if( pp != null ){ pp.Dispose(); pp = null; } }//破棄処理してnull代入.
	public static void PSTM_SAFE_DELETE( ref IDisposable pp ){ PSTM_SAFE_DELETE( pp ); pp = null; }//破棄処理してnull代入.
	public static void PSTM_SAFE_DELETE_ARRAY( IDisposable[] pp_buf )
	{
		if( pp_buf != null )
		{
			for( int ii=(pp_buf.Length-1); ii >= 0; ii-- )
			{
				if( pp_buf[ ii ] != null ){ pp_buf[ ii ].Dispose(); pp_buf[ ii ] = null; }
			}
		}
	}
	//----------------------.
	//Math.
	public static float PSTM_ABS( float vv ){ return Mathf.Abs( vv ); }
	public static void PSTM_CLAMP( ref int vv, int min, int max )
	{
		if( vv < min ){ vv = min; }
		else if( vv > max ){ vv = max; }
	}
	public static void PSTM_CLAMP( ref uint vv, uint min, uint max )
	{
		if( vv < min ){ vv = min; }
		else if( vv > max ){ vv = max; }
	}

	public static void PSTM_CLAMP_MIN( ref float vv, float min, float c_val ){ if( vv < min ){ vv = c_val; } }
	public static float PSTM_POW2( float aa ){ return (aa)*(aa); }
	//----------------------.
	public static void PSTM_ASSERT( bool flg )
	{
#if !CANNOT_USE_PJ_GLOBAL
		Debug.Assert( flg );
#endif//!CANNOT_USE_PJ_GLOBAL
	}
	public static void PROJECT_ASSERT( string mes )
	{
#if !CANNOT_USE_PJ_GLOBAL
		Debug.Assert( false, mes );
#endif//!CANNOT_USE_PJ_GLOBAL
	}
	//----------------------.
	//	プロジェクト個別定義用.
	public static int PROJECT_SEC_COUNT( float sec ){ return ((int)(sec*PROJECT_FRAMERATE_F)); }//秒指定をフレーム数へ変換(下丸め).
	public static int PROJECT_SEC_COUNT( int sec ){ return ( sec * PROJECT_FRAMERATE ); }//フレーム数へ変換.
	public static float PROJECT_SEC_COUNT_F( float sec ){ return (sec*PROJECT_FRAMERATE_F); }//秒指定をフレーム数へ変換.
	//----------------------.

	//本体同様.v0=ccm_SHAPE_SPHERE(v1,v2,v3,v4,v5);
	//
	public static SEntryColliInfo CCM_SHAPE_SPHERE( float xx, float yy, float zz, float rad, float weight )
	{
		return SEntryColliInfo.ccm_SHAPE_SPHERE( xx, yy, zz, rad, weight );
	}

	//本体同様.v0=ccm_SHAPE_COLUMN(v1,v2,v3,v4,v5,v6);
	public static SEntryColliInfo CCM_SHAPE_COLUMN( float xx, float yy, float zz, float hh, float rad, float weight )
	{
		return SEntryColliInfo.ccm_SHAPE_COLUMN( xx, yy, zz, hh, rad, weight );
	}

	//----------------------.
	//Unity用に変更.

	// 逆算出.
	public static float TAtan2Deg( float y, float x )
	{
		return Mathf.Atan2( y, x ) * Mathf.Rad2Deg;//弧度=>角度へ変換.
	}
	// コサイン.
	public static float TCosDeg( float ang )
	{
		return Mathf.Cos( ang * Mathf.Deg2Rad );//角度=>弧度へ変換.
	}
	// サイン.
	public static float TSinDeg( float ang )
	{
		return Mathf.Sin( ang * Mathf.Deg2Rad );//角度=>弧度へ変換.
	}
	// 平方根.
	public static float FltSqrt( float vv )
	{
		return Mathf.Sqrt( vv );
	}
	//絶対値.
	public static float FltAbs( float vv )
	{
		return Mathf.Abs( vv );
	}
	//天井.
	public static float FltCeil( float vv )
	{
		return( Mathf.Ceil( vv ) );
	}
	//底.
	public static float FltFloor( float vv )
	{
		return( Mathf.Floor( vv ) );
	}
	// べき乗.x の y乗(x^y)
	public static float FltPow( float x, float y ) { return( Mathf.Pow( x, y ) ); }
	//非数か判定.
	public static bool isnan( float vv )
	{
		//正常に判定できないようだ.
		return ( false );
	}
	//----------------------.
	public static void Vec3Clear( out Vector3 v0 ){ v0.x = 0.0f; v0.y = 0.0f; v0.z = 0.0f; }
	public static void Vec3Set( out Vector3 v0, float xx, float yy, float zz ){ v0.x = xx; v0.y = yy; v0.z = zz; }
	public static void Vec3Add( out Vector3 dst, Vector3 v0, Vector3 v1 ){ dst.x=(v0.x+v1.x); dst.y=(v0.y+v1.y); dst.z=(v0.z+v1.z); }
	public static void Vec3Sub( out Vector3 dst, Vector3 v0, Vector3 v1 ){ dst.x=(v0.x-v1.x); dst.y=(v0.y-v1.y); dst.z=(v0.z-v1.z); }
	public static void Vec3Scale( out Vector3 dst, Vector3 src, float scl ){ dst.x=(src.x*scl);dst.y=(src.y*scl);dst.z=(src.z*scl); }
	public static float Vec3Len( Vector3 vv ){ return( vv.magnitude ); }//正規化はしない.
	public static float Vec3LenSq( Vector3 vv ){ return( (vv.x*vv.x) + (vv.y*vv.y) + (vv.z*vv.z) ); }
	public static void Vec3Lerp( out Vector3 dst, Vector3 v0, Vector3 v1, float rate )
	{
		float	ratea = (1.0f-rate);
		dst.x=((v0.x*ratea) + (v1.x*rate));
		dst.y=((v0.y*ratea) + (v1.y*rate));
		dst.z=((v0.z*ratea) + (v1.z*rate));
	}
	public static float Vec3NormalizeLen( ref Vector3 vv ){ float aa=(vv).magnitude;(vv).Normalize(); return aa; }// 正規化して元の長さを返す.
	public static void Vec3Normalize( out Vector3 v0, Vector3 v1 ){ v0=v1;v0.Normalize(); }//正規化.v0=[01]
	public static float Vec3Dot( Vector3 v0, Vector3 v1 ){ return( Vector3.Dot( v0, v1 ) ); }

	public static void Vec2Clear( out Vector2 v0 ){ v0.x = 0.0f; v0.y = 0.0f; }
	public static void Vec2Set( out Vector2 v0, float xx, float yy ){ v0.x = xx; v0.y = yy; }
	public static void Vec2Add( out Vector2 vv, Vector2 aa, Vector2 bb ){ vv.x=(aa.x+bb.x);vv.y=(aa.y+bb.y); }
	public static void Vec2Sub( out Vector2 vv, Vector2 aa, Vector2 bb ){ vv.x=(aa.x-bb.x);vv.y=(aa.y-bb.y); }
	public static void Vec2Scale( out Vector2 vv, Vector2 v0, float scl ){ vv.x = (v0.x*scl); vv.y = (v0.y*scl); }
	public static float Vec2Len( Vector2 v0 ){ return( new Vector2( v0.x, v0.y ).magnitude ); }
	public static float Vec2LenSq( Vector2 v0 ){ return( v0.magnitude * v0.magnitude ); }
	public static void Vec2Normalize( out Vector2 v0, Vector2 v1 ){ v0.x=v1.x;v0.y=v1.y;v0.Normalize(); }//正規化.v0=[01]
	public static float Vec2NormalizeLen( ref Vector2 vv ){ float aa=(vv).magnitude;(vv).Normalize(); return aa; }// 正規化して元の長さを返す.
	public static float Vec2Dot( Vector2 v0, Vector2 v1 ){ return( Vector2.Dot( v0, v1 ) ); }
	public static float Vec2Cross( Vector2 v0, Vector2 v1 ){ return ( ( v0.x * v1.y ) - ( v0.y * v1.x ) ); }//原点中心から見た2点の右手系法線ベクトル(外積)
	public static void Vec2Lerp( out Vector2 dst, Vector2 v0, Vector2 v1, float rate )
	{
		float	ratea = (1.0f-rate);
		dst.x=((v0.x*ratea) + (v1.x*rate));
		dst.y=((v0.y*ratea) + (v1.y*rate));
	}
	//----------------------.
	//単位行列出力.
	public static void Mtx34Identity( out Matrix4x4 mtx )
	{
		mtx = Matrix4x4.identity;
	}
	//----------------------.
	public static void Mtx34RotXYZDeg( out Matrix4x4 mtx, float ang_x, float ang_y, float ang_z )//ディグリー
	{
		Quaternion	rot;
		if( ang_z == 0.0f )
		{
			rot = Quaternion.Euler( ang_x, ang_y, ang_z );
		}
		else
		{
			//ZXY回転をZ座標系ありに変換.
			Quaternion	qq = Quaternion.Euler( 0.0f, 0.0f, ang_z );
			Quaternion	qqx = Quaternion.Euler( ang_x, ang_y, 0.0f );
			rot = ( qq * qqx );
		}
		mtx = Matrix4x4.TRS( Vector3.zero, rot, Vector3.one );
	}

	//指定座標にして回転指定.
	static public void Mtx34RotXYZTransDeg( out Matrix4x4 mtx, float ang_x, float ang_y, float ang_z, Vector3 pos )
	{
		PjGlobal.Mtx34RotXYZDeg( out mtx, ang_x, ang_y, ang_z );
		PjGlobal.Mtx34OverwriteTrans( ref mtx, pos );
	}

	//スケール行列の出力.
	static public void Mtx34MakeScale( out Matrix4x4 mtx, Vector3 scl )
	{
		mtx = Matrix4x4.Scale( scl );
	}

	//移動行列の作成:1.
	static public void Mtx34MakeTrans( out Matrix4x4 mtx, Vector3 pos )
	{
		PjGlobal.Mtx34Identity( out mtx );
		PjGlobal.Mtx34OverwriteTrans( ref mtx, pos );
	}

	//行列に対する拡大.
	static public void Mtx34Scale( out Matrix4x4 mtx_a, Matrix4x4 mtx_b, Vector3 scl )
	{
		mtx_a = mtx_b * Matrix4x4.Scale( scl );
	}

	//行列に対する拡大/均等.
	static public void Mtx34Scale( out Matrix4x4 mtx_a, Matrix4x4 mtx_b, float scl )
	{
		Mtx34Scale( out mtx_a, mtx_b, new Vector3( scl, scl, scl ) );
	}

	// 行列面の座標メンバに直接座標を入れる.
	//移動+ベクトル足し算で.XYZを上書きする.
	static public void Mtx34OverwriteTrans( ref Matrix4x4 mtx_a, float xx, float yy, float zz )
	{
		mtx_a.m03 = xx;mtx_a.m13 = yy;mtx_a.m23 = zz;
	}
	static public void Mtx34OverwriteTrans( ref Matrix4x4 mtx_a, Vector3 pos )
	{
		Mtx34OverwriteTrans( ref mtx_a, pos.x, pos.y, pos.z );
	}

	//行列乗算:0.
	public static void Mtx34Mult( out Matrix4x4 mtx_out, Matrix4x4 mtx_a, Matrix4x4 mtx_b )
	{
		mtx_out = (mtx_a) * (mtx_b);
	}

	//座標変換の出力.
	//指定座標を指定行列の空間座標を返す.
	public static void Vec3TransformCoord( out Vector3 vv, Matrix4x4 mtx, Vector3 aa )
	{
		vv = mtx.MultiplyPoint3x4( aa );
	}

	public static void	QuatMakeRotXYZDeg( out Quaternion qq, Vector3 rot )
	{
		QuatMakeRotXYZDeg( out qq, rot.x, rot.y, rot.z );
	}

	//クォータニオンの出力:0.
	public static void QuatMakeRotXYZDeg( out Quaternion qq, float ang_x, float ang_y, float ang_z )
	{
		if( ang_z == 0.0f )
		{
			qq = Quaternion.Euler( ang_x, ang_y, ang_z );
		}
		else
		{
			Quaternion	qq_z = Quaternion.Euler( 0.0f, 0.0f, ang_z );
			Quaternion	qq_xy = Quaternion.Euler( ang_x, ang_y, 0.0f );
			qq = ( qq_z * qq_xy );
		}
	}

	public static bool	IntersectionCSphere( CSphere s0, CSphere s1 )
	{
		Vector3	vv;	Vec3Sub( out vv, s0.C, s1.C );
		float	rr = (s0.r+s1.r);
		if( Vec3LenSq( vv ) <= (rr*rr) ){ return true; }
		return false;
	}
	//----------------------.
	public static float DistSqCPoint3ToCSegment3( Vector3 P, CSegment3 S, out float t )
	{
		float			distsq, closest_t;
		CLine3			L;	L=new CLine3();
		L.Set( S );

		//線分までの距離.
		float segment_len = PjGlobal.Vec3Len( ( S.P0 - S.P1 ) );

		//指定座標　＝＞　線分ベクトルまでの距離の算出.
		distsq = DistSqPoint3ToLine3( P, L, out closest_t );

		//分母.スカラ値算出.
		if( closest_t < 0 )
		{
			t = 0;
			Vector3	vv;	PjGlobal.Vec3Sub( out vv, P, S.P0 );
			distsq = Vec3LenSq( vv );
		}
		else if( closest_t > segment_len )
		{
			t = 1;
			Vector3	vv;	PjGlobal.Vec3Sub( out vv, P, S.P1 );
			distsq = Vec3LenSq( vv );
		}
		else
		{
			t = closest_t / segment_len;
		}
		return distsq;
	}

	//指定座標　＝＞　線分ベクトルまでの距離の算出.
	/// 点と直線の最短距離の２乗を返す.
	public static float	DistSqPoint3ToLine3( Vector3 P, CLine3 L, out float t )
	{
		float	retd2;

		Vector3	PP;	Vec3Sub( out PP, P, L.P );
		float	d1 = Vec3Dot( L.d, PP );//d1

		Vector3	ld;
		Vec3Scale( out ld, L.d, d1 );
		Vec3Add( out ld, L.P, ld );
		Vector3	vv;	Vec3Sub( out vv, P, ld );
		retd2 = Vec3LenSq( vv );
		t = d1;
		return	(retd2);
	}
	//----------------------.
}
