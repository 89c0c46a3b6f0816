//----------------------------------------------------------------------------
//  CObjectMapManage.
//	水滴が下に探すマップチップ種別(CMap のチップ番号).
//	STOP: 固定の地面(その高さで止まる) / GOAL: 消える物など(マップ全体で判定する).
//----------------------------------------------------------------------------
class CObjectMapManage
{
	public enum eObjectMapManageMapType
	{
		e_STOP_DAMAGE_TOP		= CMap.CHIP_DAMAGE_TOP,		// とげ(上).
		e_STOP_DAMAGE_BOTTOM	= CMap.CHIP_DAMAGE_BOTTOM,	// とげ(下).
		e_STOP_DAMAGE_LEFT		= CMap.CHIP_DAMAGE_LEFT,	// とげ(左).
		e_STOP_DAMAGE_RIGHT		= CMap.CHIP_DAMAGE_RIGHT,	// とげ(右).
		e_STOP_BLOCK			= CMap.CHIP_BLOCK,			// ブロック.
		e_GOAL_BROKEN_ROCK		= CMap.CHIP_BROKEN_ROCK,	// 壊れる岩.
		e_GOAL_HARD_ROCK		= CMap.CHIP_HARD_ROCK,		// 固い岩.
		e_GOAL_ITEM_BLOCK		= CMap.CHIP_ITEM_BLOCK,		// アイテムブロック.
		e_GOAL_KEY_HEDGE		= CMap.CHIP_KEY_HEDGE,		// 生垣.
		e_GOAL					= CMap.CHIP_GOAL_1,			// ゴールブロック.
	};
}
