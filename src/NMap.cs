//----------------------------------------------------------------------------
//  NMap.
//	マップ配置物のリソース番号.
//----------------------------------------------------------------------------
class NMap
{
	public enum eMap
	{
		/// <summary>
		/// Members take KiwiResource's values, so casting one to int gives the resource number it
		/// names.
		/// </summary>
		eMap_Ingame_Mouse		= KiwiResource.ePref_Nezumi,	// ネズミ.
		eMap_Ingame_Mover_X		= KiwiResource.ePref_Karasu,	// カラス.
	};
}
