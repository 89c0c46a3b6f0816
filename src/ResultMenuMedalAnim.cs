/*
 * Springs a Transform's scale from zero up to its original scale, with overshoot. Init records the
 * target and restarts the motion, and Exec is then called once per frame.
 */
using UnityEngine;

//メダルの拡大がシュンと入るアレを表現.
public class ResultMenuMedalAnim
{
	private Transform	mTgtTransform;		// ターゲットとなるTransform.
	private Vector3		mOrigScale;			// 元の拡大率.
	private float		mPos;				// 現在の位置.
	private float		mSpd;				// 現在の移動に使う速度.
	private bool		mMoveFlag;			// アニメーション中か.

	// デフォルトコンストラクタ.
	public ResultMenuMedalAnim()
	{
		mTgtTransform = null;
		mOrigScale = Vector3.one;
		mPos = 0.0f;
		mSpd = 0.0f;
		mMoveFlag= false;
	}

	// アニメーションに使用するパラメータの初期化.
	public void Init(Transform p_tra)
	{
		mTgtTransform = p_tra;
		mMoveFlag = true;
		// The scale at Init time is the end size; position 0 means scale zero.
		mOrigScale = p_tra.localScale;
		mPos = 0.0f;
		mSpd = 0.0f;
	}

	// アニメ再生.
	public bool Exec()
	{
		// 再生中なら.
		if(mMoveFlag){
			float length = 1.0f - mPos;

			// 目標点付近ならば.
			if(Mathf.Abs(mSpd) <= 0.05f && Mathf.Abs(length) < 0.05f){
				// ピッタリ置いて移動終了にする.
				mSpd = 0.0f;
				// Snapping to exactly 1 leaves the original scale with no residual error.
				mPos = 1f;
				mMoveFlag = false;
			}else{
				// 速度を求めて、位置を変える.
				mSpd += length * 0.25f;
				// Damping 0.8 after a pull of 0.25 times the distance: frame 1 gives position 0.2,
				// frame 2 gives 0.52, and it then overshoots and settles.
				mSpd *= 0.8f;
				mPos += mSpd;
			}
			// 実データにアニメ値を設定.
			mTgtTransform.localScale = mOrigScale * mPos;
			// Still returns true on the frame that finishes. Without Init it returns false.
			return true;
		}
		return false;
	}
}
