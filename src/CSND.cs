//----------------------------------------------------------------------------
//  CSND.
//	メニューのサウンドＩＤ.
//----------------------------------------------------------------------------
class CSND
{
	/// <summary>
	/// Each constant gives a PjGlobal sound id a menu name; as a const, its value is compiled into
	/// every place that uses it.
	/// </summary>
	public const int	SE_TouchCancel		= PjGlobal.SND_SYSTEM_SYS_MENU_CANCEL;	// 24
	public const int	SE_Touch			= PjGlobal.SND_SYSTEM_SYS_MENU_DECIDE;	// 25
	public const int	SE_Cant				= PjGlobal.SND_SYSTEM_SYS_MENU_FAIL;	// 26
	public const int	SE_ChapterSelect	= PjGlobal.SND_SYSTEM_SYS_MENU_SELECT;	// 27
}
