/** @file      CObjectString.cs
 *  @version   0.0
 *  @date      2015.10.2
 *  @brief     NObjectSting
 */

/* ======================================================================= */
/* include                                                                 */
/* ======================================================================= */
using UnityEngine;

/* ---------------------------------------------------------------
    class NObjectSting
    @brief : NObjectStingクラス
*/
class NObjectSting {
	// エフェクト名
	const string  gStringEffName = "pc00pt_leaf";

	/*
	    関数名   NObjectSting
	    @brief  : コンストラクタ
	    @return : なし
	    @param  : なし
	*/
	public NObjectSting() {
	}
}
