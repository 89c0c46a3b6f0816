/*
 * A mutable class, so every algorithm handed the same instance reads and writes one shared camera
 * state.
 */
using UnityEngine;

//----------------------------------------------------------------------------
//  SCameraInfo.
//	カメラ情報(カメラアルゴリズムが書き換える).
//----------------------------------------------------------------------------
class SCameraInfo
{
	public Vector3	mCamPos;		// カメラ位置.
	public Vector3	mTgtPos;		// 注視点.
	public float	mFovyAngDeg;	// 画角(度).
	public float	mTwistAngDeg;	// ひねり(度).
}
