/** @file      CObjectJoint.cs
 *  @version   0.0
 *  @date      2015.9.21
 *  @brief     
 */

/* ======================================================================= */
/* include                                                                 */
/* ======================================================================= */
using UnityEngine;

/* ---------------------------------------------------------------
    class CObjectJoint
    @brief : CObjectJointクラス
*/

// 接続物
class CObjectJoint : CObjectMoveBase {
	// 動かない
	public const int FLAG_FIX = (1 << 0);
	// 切れる
	public const uint FLAG_CUT = (1 << 1);
	// 前回の向き
	public Vector2 mPrevDir;
	// フラグ
	public uint mFlag;
	// 親的な文字
	public CObjectString mpParentString;

	/*
	    関数名   コンストラクタ
	    @brief : コンストラクタ
	*/
	public CObjectJoint() {
		// A joint with no parent returns null from GetParentString, so callers must check for it.
		mpParentString = null;
	}
	// 親の文字を取得
	public CObjectString	GetParentString(){
		return mpParentString;
	}
}
