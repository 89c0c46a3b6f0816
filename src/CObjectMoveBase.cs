/** @file      CObjectMoveBase.cs
 *  @version   0.0
 *  @date      2015.5.10
 *  @brief     CObjectMoveBase
 */

/* ======================================================================= */
/* include                                                                 */
/* ======================================================================= */
using UnityEngine;

/* ---------------------------------------------------------------
    class CObjectMoveBase
    @brief : CObjectMoveBaseクラス
*/

class CObjectMoveBase : PjGlobal {
	// 座標
	public Vector3 mPosition;
	// 回転
	public Vector3 mRotation;
	// 拡縮
	public Vector3 mScale;
	// 前回の位置
	public Vector3 mPrevPos;
	// 移動量
	public Vector2 mVelocity;
	// 加速度
	public Vector2 mAccel;
	// 方向
	public Vector2 mDirection;
	// オフセット
	public Vector2 mOffset;
	// 接触している面の傾き
	public Vector2 mSlope;

	/*
	    関数名   コンストラクタ
	    @brief : コンストラクタ
	*/
	public CObjectMoveBase() {
		// Position, rotation and previous position start at the origin.
		Vec3Clear(out mPosition);
		Vec3Clear(out mRotation);
		// Scale starts at one so an object renders at model size until set otherwise.
		Vec3Set(out mScale, 1f, 1f, 1f);
		Vec3Clear(out mPrevPos);
		Vec2Clear(out mVelocity);
		// Direction and slope default to the unit x axis, so code reading them before any contact
		// sees a flat rightward surface.
		Vec2Set(out mDirection, 1f, 0f);
		Vec2Clear(out mOffset);
		Vec2Set(out mSlope, 1f, 0f);
	}
	/*
	    関数名   デストラクタ
	    @brief : デストラクタ
	*/
	~CObjectMoveBase() {
	}
	/*
	    関数名   Exec
	    @brief  : Exec
	    @return : なし
	    @param  : なし
	*/
	public virtual void Exec() {
	}
	/*
	    関数名   Disp
	    @brief  : Disp
	    @return : なし
	    @param  : なし
	*/
	public virtual void Disp() {
	}
	/*
	    関数名   SetPosition
	    @brief  : setter
	    @return : なし
	    @param  : なし
	*/
	public void SetPosition(float x, float y, float z) {
		// The setters overwrite every component; none of them validates or normalises its input.
		Vec3Set(out mPosition, x, y, z);
	}
	/*
	    関数名   SetRotation
	    @brief  : setter
	    @return : なし
	    @param  : なし
	*/
	public void SetRotation(float x, float y, float z) {
		Vec3Set(out mRotation, x, y, z);
	}
	/*
	    関数名   SetScale
	    @brief  : setter
	    @return : なし
	    @param  : なし
	*/
	public void SetScale(float x, float y, float z) {
		Vec3Set(out mScale, x, y, z);
	}
	/*
	    関数名   SetPrevPos
	    @brief  : setter
	    @return : なし
	    @param  : なし
	*/
	public void SetPrevPos(float x, float y, float z) {
		Vec3Set(out mPrevPos, x, y, z);
	}
	/*
	    関数名   SetVelocity
	    @brief  : setter
	    @return : なし
	    @param  : なし
	*/
	public void SetVelocity(float x, float y) {
		// Velocity and acceleration are 2D, so movement here is confined to the x and y plane
		// while position stays 3D.
		Vec2Set(out mVelocity, x, y);
	}
	/*
	    関数名   SetAccel
	    @brief  : setter
	    @return : なし
	    @param  : なし
	*/
	public void SetAccel(float x, float y) {
		Vec2Set(out mAccel, x, y);
	}
	/*
	    関数名   SetDirection
	    @brief  : setter
	    @return : なし
	    @param  : なし
	*/
	public void SetDirection(float x, float y) {
		Vec2Set(out mDirection, x, y);
	}
	/*
	    関数名   SetOffset
	    @brief  : setter
	    @return : なし
	    @param  : なし
	*/
	public void SetOffset(float x, float y) {
		Vec2Set(out mOffset, x, y);
	}
	/*
	    関数名   SetSlope
	    @brief  : setter
	    @return : なし
	    @param  : なし
	*/
	public void SetSlope(float x, float y) {
		Vec2Set(out mSlope, x, y);
	}
	/*
	    関数名   GetPosition
	    @brief  : getter
	    @return : Vector3
	    @param  : なし
	*/
	public Vector3 GetPosition() {
		return mPosition;
	}
	/*
	    関数名   GetRotation
	    @brief  : getter
	    @return : Vector3
	    @param  : なし
	*/
	public Vector3 GetRotation() {
		return mRotation;
	}
	/*
	    関数名   GetScale
	    @brief  : getter
	    @return : Vector3
	    @param  : なし
	*/
	public Vector3 GetScale() {
		return mScale;
	}
	/*
	    関数名   GetPrevPos
	    @brief  : getter
	    @return : Vector3
	    @param  : なし
	*/
	public Vector3 GetPrevPos() {
		return mPrevPos;
	}
	/*
	    関数名   GetVelocity
	    @brief  : getter
	    @return : Vector2
	    @param  : なし
	*/
	public Vector2 GetVelocity() {
		return mVelocity;
	}
	/*
	    関数名   GetAccel
	    @brief  : getter
	    @return : Vector2
	    @param  : なし
	*/
	public Vector2 GetAccel() {
		return mAccel;
	}
	/*
	    関数名   GetDirection
	    @brief  : getter
	    @return : Vector2
	    @param  : なし
	*/
	public Vector2 GetDirection() {
		return mDirection;
	}
	/*
	    関数名   GetOffset
	    @brief  : getter
	    @return : Vector2
	    @param  : なし
	*/
	public Vector2 GetOffset() {
		return mOffset;
	}
	/*
	    関数名   GetSlope
	    @brief  : getter
	    @return : Vector2
	    @param  : なし
	*/
	public Vector2 GetSlope() {
		return mSlope;
	}
	/*
	    関数名   AddVelocity
	    @brief  : 移動量へ足し込み
	    @return : なし
	    @param  : なし
	*/
	public void AddVelocity(float x, float y) {
		// Adds to the current velocity rather than replacing it, so several calls in one frame
		// accumulate.
		mVelocity.x += x;
		mVelocity.y += y;
	}
	/*
	    関数名   AddOffset
	    @brief  : オフセットへ足し込み
	    @return : なし
	    @param  : なし
	*/
	public void AddOffset(float x, float y) {
		// Offset also accumulates; whoever consumes it is expected to clear it.
		mOffset.x += x;
		mOffset.y += y;
	}
}
