//----------------------------------------------------------------------------
//  CharaColli.
//	キャラクター衝突(ver.3).
//----------------------------------------------------------------------------

using UnityEngine;

//----------------------------------------------------------------------------
//	ユニークなＩＤ取得可能.
//----------------------------------------------------------------------------
struct CHARACOLLI_ID
{
	/// <summary>
	/// Raw identifier value; the two implicit conversions let a CHARACOLLI_ID be passed or compared
	/// wherever a uint is expected, and the other way round.
	/// </summary>
	uint	id;

	/// <summary>
	/// The invalid ID is PjGlobal.CID_NONE, which is 0xffffffff. A default-constructed struct holds
	/// id 0, not this value, so an empty ID must be assigned Null explicitly.
	/// </summary>
	public const uint	Null				= PjGlobal.CID_NONE;	//無効ＩＤ.
	/// <summary>
	/// Same value as Null, so either constant can be used when checking for an invalid ID.
	/// </summary>
	public const uint	CHARACOLLI_ID_NULL	= PjGlobal.CID_NONE;	//無効ＩＤ.

	//イニシャライザ.
	public CHARACOLLI_ID( uint vv ){ id = vv; }

	//管理ＩＤ => 変数.
	public static implicit operator uint( CHARACOLLI_ID vv ){ return vv.id; }

	//変数 => 管理ＩＤ.
	public static implicit operator CHARACOLLI_ID( uint vv ){ return ( new CHARACOLLI_ID( vv ) ); }
}

//----------------------------------------------------------------------------
//	エントリーをカテゴリー分けして管理できる.
//----------------------------------------------------------------------------
struct CHARACOLLI_CATEGORY
{
	/// <summary>
	/// Holds a category bit mask as a plain uint. Because of the conversions it can be combined
	/// with | and tested with PjGlobal.PSTM_TEST_BIT, which returns true when (val &amp; idx) != 0.
	/// </summary>
	uint		id;

	//登録するカテゴリー(NCharaColliSystem.CC_CATEGORY_* の1ビットずつ).
	public const uint	CHARACOLLI_CATEGORY_KIWI		= NCharaColliSystem.CC_CATEGORY_PLAYER;		//キウィ本体(鍵ブロックは 1u で探す).
	public const uint	CHARACOLLI_CATEGORY_ENEMY_HIT	= NCharaColliSystem.CC_CATEGORY_ATTACK;		//キウィの攻撃(きりもみ・無敵).
	public const uint	ENEMY							= NCharaColliSystem.CC_CATEGORY_ENEMY_AIR;	//カラス.
	public const uint	HATE_PLAYER						= NCharaColliSystem.CC_CATEGORY_ENEMY;		//ネズミ.
	public const uint	CHARACOLLI_CATEGORY_GIMMICK		= NCharaColliSystem.CC_CATEGORY_WATER_DAMAGE;//水滴.
	public const uint	cv_CC_CATEGORY_ROUNDROCK		= NCharaColliSystem.CC_CATEGORY_OBJECT;		//転がる岩.
	public const uint	cv_CC_CATEGORY_ROUNDROCK_ATK	= NCharaColliSystem.CC_CATEGORY_DAMAGE;		//転がる岩の攻撃.
	public const uint	cv_CC_CATEGORY_EVENT			= NCharaColliSystem.CC_CATEGORY_ETC;		//羽.
	public const uint	cv_CC_CATEGORY_STAR				= NCharaColliSystem.CC_CATEGORY_MUTEKI;		//星(無敵).
	public const uint	cv_CC_CATEGORY_ONEUP			= NCharaColliSystem.CC_CATEGORY_1UP;		//1UP.
	public const uint	ITEM							= NCharaColliSystem.CC_CATEGORY_KEY;		//鍵.
	/// <summary>
	/// Three kinds of object share this one bit, so a hit on this category alone cannot tell them
	/// apart.
	/// </summary>
	public const uint	HURT							= NCharaColliSystem.CC_CATEGORY_BREAK;		//壊れる岩・固い岩・アイテムブロック.
	public const uint	FIXED							= NCharaColliSystem.CC_CATEGORY_NPC;		//鍵ブロック.
	//探すカテゴリー(上の組み合わせ).
	public const uint	CHARACOLLI_CATEGORY_ENEMY_BODY	= ENEMY | HATE_PLAYER;						//キウィのダメージ:敵.
	public const uint	CHARACOLLI_CATEGORY_ENEMY_ATTACK= cv_CC_CATEGORY_ROUNDROCK_ATK;				//キウィのダメージ:転がる岩.
	/// <summary>
	/// This is CC_CATEGORY_NONE, which is 0. Testing any value against it gives (val &amp; 0) == 0,
	/// so PSTM_TEST_BIT is always false.
	/// </summary>
	public const uint	CHARACOLLI_CATEGORY_PUT			= PjGlobal.CC_CATEGORY_NONE;				//キウィのダメージ:置物(登録なし).
	/// <summary>
	/// Equal to the gimmick bit, so for a single-bit registration an equality check and a bit test
	/// agree.
	/// </summary>
	public const uint	CHARACOLLI_CATEGORY_MISS		= CHARACOLLI_CATEGORY_GIMMICK;				//キウィのダメージ:水滴(水滴と同値で比べる).
	public const uint	CHARACOLLI_CATEGORY_DRESS		= cv_CC_CATEGORY_ROUNDROCK;					//キウィの押し出し:転がる岩.
	public const uint	CHARACOLLI_CATEGORY_ITEM		= cv_CC_CATEGORY_EVENT;						//キウィが取る:羽.
	public const uint	CHARACOLLI_CATEGORY_ITEM_BUFF_1	= cv_CC_CATEGORY_STAR;						//キウィが取る:星.
	public const uint	CHARACOLLI_CATEGORY_ITEM_SHORTEN= ITEM;										//キウィが取る:鍵.
	public const uint	CHARACOLLI_CATEGORY_ITEM_1UP	= cv_CC_CATEGORY_ONEUP;						//キウィが取る:1UP.
	/// <summary>
	/// HIT_PLAYER_ATTACK and HERO_RIGIDBODY both alias the KIWI bit, while PLAYER_VULNERABLE and
	/// HERO_ATTACK_HARD both alias the attack bit. Changing a base constant moves every alias with
	/// it.
	/// </summary>
	public const uint	HIT_PLAYER_ATTACK				= CHARACOLLI_CATEGORY_KIWI;					//敵を押す:キウィ本体.
	public const uint	PLAYER_VULNERABLE				= CHARACOLLI_CATEGORY_ENEMY_HIT;			//敵を倒す:キウィの攻撃.
	public const uint	HERO_RIGIDBODY					= CHARACOLLI_CATEGORY_KIWI;					//岩を壊す:キウィ本体.
	public const uint	HERO_ATTACK_HARD				= CHARACOLLI_CATEGORY_ENEMY_HIT;			//岩を壊す:キウィの攻撃.
	/// <summary>
	/// Also 0, so like CHARACOLLI_CATEGORY_PUT it tests false against every value.
	/// </summary>
	public const uint	cv_CC_CATEGORY_STRING			= PjGlobal.CC_CATEGORY_NONE;				//転がる岩を押す:ひも(登録なし).

	//イニシャライザ.
	public CHARACOLLI_CATEGORY( uint vv ){ id = vv; }

	//カテゴリー => 変数.
	public static implicit operator uint( CHARACOLLI_CATEGORY	vv ){ return vv.id; }

	//変数 => カテゴリー.
	public static implicit operator CHARACOLLI_CATEGORY( uint vv ){ return ( new CHARACOLLI_CATEGORY( vv ) ); }
}

//---Info---------------------------------------------------------------------
public class CharaColliDefine : MonoBehaviour
{
	/// <summary>
	/// A MonoBehaviour with empty Start and Update; it carries no state and takes no part in
	/// collision handling.
	/// </summary>
	public CharaColliDefine(){}

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}
}

//----------------------------------------------------------------------------
//	CCS_define_alg.
//	キャラ衝突(method).
//----------------------------------------------------------------------------
class NCharaColliSystem_Define:PjGlobal
{
	// 木のタイプ.
	enum eCCTreeType
	{
		/// <summary>
		/// The push-out tree is index 0 and the four search trees take indices 1 to 4.
		/// </summary>
		e_CC_TREETYPE_PUSHED	= 0x00,	// 押し出し判定.
		e_CC_TREETYPE_SEARCH_0,			// 情報探索用.
		e_CC_TREETYPE_SEARCH_1,			// 情報探索用.
		e_CC_TREETYPE_SEARCH_2,			// 情報探索用.
		e_CC_TREETYPE_SEARCH_3,			// 情報探索用.

		/// <summary>
		/// Equals 5, one past the last tree index, so it can serve as a count of trees.
		/// </summary>
		e_CC_TREETYPE_MAX,				// 最大定義.
	};
	/// <summary>
	/// Wraps a tree index as an int with conversions both ways.
	/// </summary>
	public struct ETreeType
	{
		int			id;

		//イニシャライザ.
		public ETreeType( int vv ){ id = vv; }

		//種別 => 変数.
		public static implicit operator int( ETreeType vv ){ return vv.id; }

		//変数 => 種別.
		public static implicit operator ETreeType( int vv ){ return ( new ETreeType( vv ) ); }

		/// <summary>
		/// Equals CC_TREETYPE_PUSHED, which is 0.
		/// </summary>
		public const int	CC_TREE_INFO	= CC_TREETYPE_PUSHED;	// 押し出し判定の木.
		/// <summary>
		/// Equals 1; the other search trees are 2 to 4.
		/// </summary>
		public const int	CC_TREE_0		= CC_TREETYPE_SEARCH_0;	// 最初の情報探索の木.
	}
	/// <summary>
	/// Status flags are separate bits: bit 0 here and bit 2 below, with bit 1 unassigned. Combining
	/// both gives 5.
	/// </summary>
	public const uint			CC_STATUS_SINGLE		= (1<<0);//最後にチェックを一つだけする.
	public const uint			CC_STATUS_GROUND		= (1<<2);//地形を探索する.
	public const int			CC_TREETYPE_PUSHED		= ((int)eCCTreeType.e_CC_TREETYPE_PUSHED);
	public const int			CC_TREETYPE_SEARCH_0	= ((int)eCCTreeType.e_CC_TREETYPE_SEARCH_0);
	public const int			CC_TREETYPE_SEARCH_1	= ((int)eCCTreeType.e_CC_TREETYPE_SEARCH_1);
	public const int			CC_TREETYPE_SEARCH_2	= ((int)eCCTreeType.e_CC_TREETYPE_SEARCH_2);
	public const int			CC_TREETYPE_SEARCH_3	= ((int)eCCTreeType.e_CC_TREETYPE_SEARCH_3);
	public const int			CC_TREETYPE_MAX			= ((int)eCCTreeType.e_CC_TREETYPE_MAX);
	//
	public enum	EGroupType
	{
		CC_GROUPTYPE_SINGLE	= 0,	// 単一.
		CC_GROUPTYPE_GROUP,			// グループ.
		/// <summary>
		/// NONE is 2, so a default-initialised EGroupType (0) reads as SINGLE rather than unset.
		/// </summary>
		CC_GROUPTYPE_NONE,			// 未設定.
	}
	//
	public struct SCheckHitWork//
	{
		public CHARACOLLI_ID		hit_id;			///< 自身のコリジョンＩＤが入る.
		public int					hit_no;			///< 自身のエントリーＩＤが入る.
		public Vector3				hit_pos;		///< 押し戻った後の、自身の座標.
		public int					search_no;		///< 判定最中に取得したエントリー番号.
		/// <summary>
		/// Penetration depth measured during the check.
		/// </summary>
		public float				intersection;	///< 衝突めり込み量.
	};
	//
	public enum EShapeType
	{
		e_CC_SHAPETYPE_SPHERE	= 0,
		e_CC_SHAPETYPE_COLUMN,
		e_CC_SHAPETYPE_MAX,
	};
	public const EShapeType CC_SHAPETYPE_SPHERE	= EShapeType.e_CC_SHAPETYPE_SPHERE;
	public const EShapeType CC_SHAPETYPE_COLUMN	= EShapeType.e_CC_SHAPETYPE_COLUMN;
	public const EShapeType CC_SHAPETYPE_MAX	= EShapeType.e_CC_SHAPETYPE_MAX;
	/// <summary>
	/// NONE shares the value 2 with MAX, so any shape equal to MAX counts as having no shape. A
	/// default EShapeType is 0, which is a sphere.
	/// </summary>
	public const EShapeType CC_SHAPETYPE_NONE	= EShapeType.e_CC_SHAPETYPE_MAX;

	// 押し戻しレベル.
	public enum	EPushLevel//
	{
		/// <summary>
		/// Values rise from FIXED (0) to LOWEST (5) in declaration order.
		/// </summary>
		cv_CC_PUSHLEVEL_FIXED	= 0x00,	// 固定キャラ.
		cv_CC_PUSHLEVEL_HEAVY,			// 全く押し戻されない.
		cv_CC_PUSHLEVEL_PLAYER,			// プレイヤーは移動させる.
		cv_CC_PUSHLEVEL_MIDDLE,			// 中.
		cv_CC_PUSHLEVEL_LIGHT,			// 軽い.
		cv_CC_PUSHLEVEL_LOWEST,			// 最低.
	};
	/// <summary>
	/// Each CC_PUSHLEVEL_* constant mirrors one enum member with the same value.
	/// </summary>
	public const EPushLevel CC_PUSHLEVEL_FIXED	= EPushLevel.cv_CC_PUSHLEVEL_FIXED;
	public const EPushLevel CC_PUSHLEVEL_HEAVY	= EPushLevel.cv_CC_PUSHLEVEL_HEAVY;
	public const EPushLevel CC_PUSHLEVEL_PLAYER	= EPushLevel.cv_CC_PUSHLEVEL_PLAYER;
	public const EPushLevel CC_PUSHLEVEL_MIDDLE	= EPushLevel.cv_CC_PUSHLEVEL_MIDDLE;
	public const EPushLevel CC_PUSHLEVEL_LIGHT	= EPushLevel.cv_CC_PUSHLEVEL_LIGHT;
	public const EPushLevel CC_PUSHLEVEL_LOWEST	= EPushLevel.cv_CC_PUSHLEVEL_LOWEST;

}
//----------------------.
