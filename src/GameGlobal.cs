//----------------------------------------------------------------------------
//  GameGlobal.
//	ゲーム共通定義.
//----------------------------------------------------------------------------
class GameGlobal
{
	public const int	ITEM_PLAYER_MAX			= PjGlobal.PLAYER_MAX;	// プレイヤー数.
	/// <summary>
	/// 0xffffffff is uint.MaxValue, every bit set; read as an int it would be -1.
	/// </summary>
	public const uint	ITEM_PLAYER_NUM_NONE	= 0xffffffff;			// プレイヤーなし.
}
