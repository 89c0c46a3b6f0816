/*
 * Helpers that link or unlink a collision ID in a tree chosen by a flag, and that map search
 * numbers onto consecutive tree types.
 */
using UnityEngine;

class NCharaColliUtil : PjGlobal
{
	public static void SetValid(CHARACOLLI_ID c_id, NCharaColliSystem_Define.ETreeType entry_type, bool valid_flag)
	{
		if (valid_flag)
		{
			NCharaColliSystem.ValidCharacterCollision(c_id, entry_type);
		}
		else
		{
			NCharaColliSystem.InvalidCharacterCollision(c_id, entry_type);
		}
	}

	public static void SetValid_Search(uint search_id, CHARACOLLI_ID c_id, bool valid_flag)
	{
		SetValid(c_id, GetSearchTreeType(search_id), valid_flag);
	}

	public static NCharaColliSystem_Define.ETreeType GetSearchTreeType(uint search_id)
	{
		// Search numbers count up from CC_TREE_0, so search_id 2 gives CC_TREE_0 + 2; any value is
		// accepted.
		return NCharaColliSystem_Define.ETreeType.CC_TREE_0 + (int)search_id;
	}
}
