//----------------------------------------------------------------------------
//  CAM_ENTRY_ID.
//	カメラゴブリンのエントリーＩＤ(有効なＩＤは1から).
//----------------------------------------------------------------------------
enum CAM_ENTRY_ID
{
	/// <summary>
	/// Both names carry the same PjGlobal value, so comparing an id with either one gives the same
	/// result.
	/// </summary>
	CAM_ENTRY_ID_INVALID	= PjGlobal.CAM_ENTRY_ID_NONE,
	CAM_ENTRY_ID_NONE		= PjGlobal.CAM_ENTRY_ID_NONE,
}
