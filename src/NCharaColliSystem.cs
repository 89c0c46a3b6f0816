/*
 * Static front end to a character collision system. Callers describe a sphere or an upright column
 * with SEntryColliInfo, and EntryCharacterCollision builds a collision object and returns its ID.
 * Every later call passes that ID, which the ID manager resolves back to the object. Initialize
 * must run first to create the ID manager and the collision manager; until then lookups return
 * null and most calls fail quietly. Objects join search trees through ValidCharacterCollision,
 * Server runs each update, and CheckHit and GetHitInfo query hits against a category mask.
 */
using UnityEngine;

/// <summary>
/// Describes a shape to register: p1 and p2 hold the sphere center or the column's bottom and top
/// points, r holds the radius, and w holds the weight copied into the collision response.
/// </summary>
struct SEntryColliInfo
{
	public NCharaColliSystem_Define.EShapeType entryType;
	public Vector3 p1;
	public Vector3 p2;
	public float r;
	public float w;

	public SEntryColliInfo(NCharaColliSystem_Define.EShapeType tt)
	{
		entryType = tt;
		p1 = Vector3.zero;
		p2 = Vector3.zero;
		r = 0;
		w = 0;
	}

	public static SEntryColliInfo ccm_SHAPE_SPHERE(float xx, float yy, float zz,
					float rad,
					float weight)
	{
		SEntryColliInfo entryInfo = new SEntryColliInfo(NCharaColliSystem_Define.EShapeType.e_CC_SHAPETYPE_SPHERE);
		PjGlobal.Vec3Set(out entryInfo.p1, xx, yy, zz);
		PjGlobal.Vec3Clear(out entryInfo.p2);
		entryInfo.r = rad;
		entryInfo.w = weight;
		return entryInfo;
	}

	public static SEntryColliInfo ccm_SHAPE_COLUMN(float xx, float yy, float zz,
					float hh,
					float rad,
					float weight)
	{
		SEntryColliInfo entryInfo = new SEntryColliInfo(NCharaColliSystem_Define.EShapeType.e_CC_SHAPETYPE_COLUMN);
		// A column is given by its center and height and stored as bottom and top points. Center y
		// 1 with height 2 gives p1.y 0 and p2.y 2, which EntryCharacterCollision turns back into
		// height 2 around y 1.
		PjGlobal.Vec3Set(out entryInfo.p1, xx, yy - hh * 0.5f, zz);
		PjGlobal.Vec3Set(out entryInfo.p2, xx, yy + hh * 0.5f, zz);
		entryInfo.r = rad;
		entryInfo.w = weight;
		return entryInfo;
	}
};

class NCharaColliSystem : NCharaColliSystem_Struct
{
	/// <summary>
	/// Category bits are OR-ed into masks such as the one CheckHit takes; CC_CATEGORY_ALL sets
	/// every bit.
	/// </summary>
	public const uint CC_CATEGORY_PLAYER = 0x00000001;
	public const uint CC_CATEGORY_OBJECT = 0x00000002;
	public const uint CC_CATEGORY_NPC = 0x00000004;
	public const uint CC_CATEGORY_ENEMY = 0x00000008;
	public const uint CC_CATEGORY_ATTACK = 0x00000010;
	public const uint CC_CATEGORY_DAMAGE = 0x00000020;
	public const uint CC_CATEGORY_BREAK = 0x00000040;
	public const uint CC_CATEGORY_MUTEKI = 0x00000080;
	public const uint CC_CATEGORY_KEY = 0x00000100;
	public const uint CC_CATEGORY_ENEMY_AIR = 0x00000200;
	public const uint CC_CATEGORY_1UP = 0x00000400;
	public const uint CC_CATEGORY_ETC = 0x00000800;
	public const uint CC_CATEGORY_WATER_DAMAGE = 0x00001000;
	public const uint CC_CATEGORY_ALL = 0xFFFFFFFF;

	public const uint CHARA_COLLI_ENTRY_MAX = 640;
	public const uint CHARA_COLLI_HIT_MAX = 64;

	static CCharaColliManager mpCharaColliManager = null;
	static CCharaColliIDManager mpCharaColliIDManager = null;

	/// <summary>
	/// Resolves the ID and casts the result to a single-shape object. An unknown ID gives null, and
	/// the cast throws if the ID belongs to a different tree-base subtype.
	/// </summary>
	static SCharaColliSingle GetColliPtrSingle(CHARACOLLI_ID c_id)
	{
		SCharaColliTreeBase pTree = GetCharaColliPtr(c_id);
		if (pTree == null)
		{
			return null;
		}
		return (SCharaColliSingle)pTree;
	}

	/********************************************************************************
 *
 * NCharaColliSystem
 *
 *******************************************************************************/

	/*======================================================*/
	// 初期化
	public static bool Initialize(uint entry_max, uint hit_max)
	{
		mpCharaColliManager = CCharaColliManager.Create(hit_max);
		mpCharaColliIDManager = CCharaColliIDManager.Create(entry_max);
		return true;
	}

	// 解放
	public static void FinalizeEx()
	{
		CCharaColliIDManager.Delete(mpCharaColliIDManager);
		mpCharaColliIDManager = null;

		CCharaColliManager.Delete(mpCharaColliManager);
		mpCharaColliManager = null;
	}

	// サーバー
	public static void Server()
	{
		// Responses are cleared before CalcJostle runs. Nothing happens before Initialize or after
		// FinalizeEx.
		if (mpCharaColliManager != null)
		{
			mpCharaColliManager.ClearResponce();
			mpCharaColliManager.CalcJostle();
		}
	}

	/*======================================================*/
	// 疑似コンストラクタ

	public static CHARACOLLI_ID EntryCharacterCollision(SEntryColliInfo entryInfo,
			TASK_ID t_id, CHARACOLLI_CATEGORY category)
	{
		if (mpCharaColliIDManager == null)
		{
			return CHARACOLLI_ID.CHARACOLLI_ID_NULL;
		}

		// The tree-base constructor already registers the new object with the ID manager, so the
		// failure path below deletes it instead of just dropping it.
		SCharaColliSingle pColli = new SCharaColliSingle();
		if (pColli == null)
		{
			return CHARACOLLI_ID.CHARACOLLI_ID_NULL;
		}

		pColli.SetTaskID(t_id);
		pColli.SetCategory(category);
		pColli.mResponce.weight = entryInfo.w;

		// The shape is built around the default center first and then moved with SetCenter, which
		// updates both the bounding sphere and the shape. Any other shape type, or a setter that
		// returns false, falls through to the deletion below.
		switch (entryInfo.entryType)
		{
			case NCharaColliSystem_Define.EShapeType.e_CC_SHAPETYPE_SPHERE:
				if (!pColli.SetSphere(entryInfo.r))
				{
					break;
				}

				pColli.SetCenter(entryInfo.p1);
				return pColli.GetCharaColliID();

			case NCharaColliSystem_Define.EShapeType.e_CC_SHAPETYPE_COLUMN:
				if (!pColli.SetCylinder(entryInfo.r, entryInfo.p2.y - entryInfo.p1.y))
				{
					break;
				}

				pColli.SetCenter((entryInfo.p1 + entryInfo.p2) * 0.5f);
				return pColli.GetCharaColliID();
		}

		PjGlobal.PSTM_SAFE_DELETE(pColli);
		return CHARACOLLI_ID.CHARACOLLI_ID_NULL;
	}

	/*======================================================*/
	// 疑似デストラクタ

	public static void ReleaseCharacterCollision(CHARACOLLI_ID c_id)
	{
		// An unknown or already released ID resolves to null and is ignored.
		SCharaColliTreeBase pColli = GetCharaColliPtr(c_id);
		if (pColli != null)
		{
			PjGlobal.PSTM_SAFE_DELETE(pColli);
		}
	}

	public static void ReleaseCharacterCollision(ref CHARACOLLI_ID c_id)
	{
		ReleaseCharacterCollision(c_id);
		// Clearing the caller's variable keeps the released ID from being used again.
		c_id = CHARACOLLI_ID.CHARACOLLI_ID_NULL;
	}

	/*======================================================*/
	// サーチ参加関連

	public static bool ValidCharacterCollision(CHARACOLLI_ID c_id, NCharaColliSystem_Define.ETreeType entry_type)
	{
		if (mpCharaColliManager == null)
		{
			return false;
		}

		return mpCharaColliManager.EntryColliTree(GetCharaColliPtr(c_id), entry_type);
	}

	public static void InvalidCharacterCollision(CHARACOLLI_ID c_id, NCharaColliSystem_Define.ETreeType entry_type)
	{
		if (mpCharaColliManager != null)
		{
			mpCharaColliManager.ReleaseColliTree(GetCharaColliPtr(c_id), entry_type);
		}
	}

	public static bool CheckValidCharacterCollision(CHARACOLLI_ID c_id, NCharaColliSystem_Define.ETreeType entry_type)
	{
		if (mpCharaColliManager == null)
		{
			return false;
		}

		SCharaColliTreeBase pTree = GetCharaColliPtr(c_id);
		if (pTree == null)
		{
			return false;
		}

		// Membership in a tree is judged only by that tree's prev link: the object counts as
		// linked when the link is set.
		if (pTree.prev[entry_type] == null)
		{
			return false;
		}

		return true;
	}

	/*======================================================*/
	// セッター

	public static bool SetPushLevel(CHARACOLLI_ID c_id, NCharaColliSystem_Define.EPushLevel level)
	{
		SCharaColliTreeBase pColli = GetCharaColliPtr(c_id);
		if (!pColli)
		{
			return false;
		}
		// While the object is linked into the info tree, it is removed and entered again around
		// the level change, so its tree entry is made with the new level. Otherwise the level is
		// simply stored.
		if (pColli.prev[NCharaColliSystem_Define.ETreeType.CC_TREE_INFO])
		{
			mpCharaColliManager.ReleaseColliTree(pColli, NCharaColliSystem_Define.ETreeType.CC_TREE_INFO);
			pColli.mPushLevel = level;
			mpCharaColliManager.EntryColliTree(pColli, NCharaColliSystem_Define.ETreeType.CC_TREE_INFO);
		}
		else
		{
			pColli.mPushLevel = level;
		}

		return true;
	}

	/*======================================================*/
	// ゲッター共通

	public static CHARACOLLI_CATEGORY GetCollisionCategory(CHARACOLLI_ID c_id)
	{
		SCharaColliTreeBase pColli = GetCharaColliPtr(c_id);
		if (!pColli)
		{
			// An unknown ID reports CC_CATEGORY_NONE rather than failing.
			return CC_CATEGORY_NONE;
		}

		return pColli.mCategory;
	}

	/*======================================================*/
	// ゲッター単形状関数

	public static bool GetShapeTypeSingle(CHARACOLLI_ID c_id, out NCharaColliSystem_Define.EShapeType shape_type)
	{
		SCharaColliSingle pSingle = GetColliPtrSingle(c_id);
		if (!pSingle)
		{
			// e_CC_SHAPETYPE_MAX serves as the no-shape marker, as it does in a freshly built
			// object.
			shape_type = NCharaColliSystem_Define.EShapeType.e_CC_SHAPETYPE_MAX;
			return false;
		}

		shape_type = pSingle.GetShapeType();
		return true;
	}

	public static bool GetSphereInfoSingle(CHARACOLLI_ID c_id, ref CSphere info)
	{
		SCharaColliSingle pSingle = GetColliPtrSingle(c_id);
		if (!pSingle)
		{
			return false;
		}

		// Also returns false when the object holds a column rather than a sphere.
		return pSingle.GetSphereInfo(ref info);
	}

	/*======================================================*/
	// セッター単形状関数

	public static bool SetPositionSingle(CHARACOLLI_ID c_id, Vector3 position, bool ground = false)
	{
		SCharaColliSingle pSingle = GetColliPtrSingle(c_id);
		if (!pSingle)
		{
			return false;
		}

		// The ground flag is a status bit stored alongside the position; every call sets or clears
		// it.
		if (ground)
		{
			PjGlobal.PSTM_SET_BIT(ref pSingle.mStatus, CC_STATUS_GROUND);
		}
		else
		{
			PjGlobal.PSTM_CLEAR_BIT(ref pSingle.mStatus, CC_STATUS_GROUND);
		}

		pSingle.SetCenter(position);
		return true;
	}

	public static bool SetSphereSingle(CHARACOLLI_ID c_id, float radius)
	{
		SCharaColliSingle pSingle = GetColliPtrSingle(c_id);
		if (!pSingle)
		{
			return false;
		}

		// The setter's result is not passed on, so true only means that the ID resolved. A column
		// is replaced by a sphere of this radius at the same center.
		pSingle.SetSphere(radius);
		return true;
	}

	/********************************************************************************
 *
 * NCharaColliSystem_IDManager
 *
 *******************************************************************************/
	public static CHARACOLLI_ID EntryCharaColliID(SCharaColliTreeBase pColli)
	{
		// Called from the tree-base constructor; any object built before Initialize gets
		// CHARACOLLI_ID_NULL.
		if (mpCharaColliIDManager == null)
		{
			return CHARACOLLI_ID.CHARACOLLI_ID_NULL;
		}

		return mpCharaColliIDManager.EntryCharaColliID(pColli);
	}

	public static void ReleaseCharaColliID(CHARACOLLI_ID c_id)
	{
		if (mpCharaColliIDManager != null)
		{
			mpCharaColliIDManager.ReleaseCharaColliID(c_id);
		}
	}

	public static SCharaColliTreeBase GetCharaColliPtr(CHARACOLLI_ID c_id)
	{
		if (mpCharaColliIDManager == null)
		{
			return null;
		}
		return mpCharaColliIDManager.GetCharaColliPtr(c_id);
	}

	public static TASK_ID GetEntryTaskID(CHARACOLLI_ID c_id)
	{
		SCharaColliTreeBase pColli = GetCharaColliPtr(c_id);
		if (!pColli)
		{
			return TASK_ID.TASK_ID_NONE;
		}

		return pColli.GetTaskID();
	}

	public static uint CheckHit(CHARACOLLI_ID checkColliID, uint checkCategory, NCharaColliSystem_Define.ETreeType checkTree)
	{
		if (!mpCharaColliManager)
		{
			return 0;
		}

		// Returns the manager's hit count after a successful check, or 0 when no manager exists or
		// the check fails.
		if (!mpCharaColliManager.CheckHit(checkColliID, checkCategory, checkTree))
		{
			return 0;
		}

		return mpCharaColliManager.GetHitNum();
	}

	public static bool GetHitInfo(out NCharaColliSystem_Define.SCheckHitWork info, uint hit_no)
	{
		// info is given a default value before any check, so it is assigned even when no manager
		// exists.
		info = new NCharaColliSystem_Define.SCheckHitWork();
		if (!mpCharaColliManager)
		{
			return false;
		}

		return mpCharaColliManager.GetHitInfo(ref info, hit_no);
	}

}
