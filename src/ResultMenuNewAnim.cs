/*
 * Plays a short appear effect on a sprite: a fade-in with slide into place, then a
 * horizontal-stretch pulse. Init stores the sprite's original position and scale and starts the
 * counter at 1. Each Exec lowers the counter by 0.1 and reapplies the pose, until it reaches 0.
 */
using UnityEngine;

public class ResultMenuNewAnim
{
	private UISprite	mTgtSprite;	//スプライト.
	private Vector3		mOrigPos;	//表示ﾊﾟﾗﾒｰﾀを保存：座標.
	private Vector3		mOrigScale;	//表示ﾊﾟﾗﾒｰﾀを保存：大きさ.
	private float		mFltCnt;	//経過時間.

	//コンストラクタ.
	public ResultMenuNewAnim()
	{
		mTgtSprite	= null;
		mOrigPos	= Vector3.zero;
		mOrigScale	= Vector3.one;
		mFltCnt		= 0.0f;
	}

	//初期化.
	//  p_spr::対象スプライト.
	public void	Init(UISprite p_spr)
	{
		mTgtSprite	= p_spr;
		mOrigPos	= p_spr.transform.localPosition;
		mOrigScale	= p_spr.transform.localScale;
		// Counter 1 puts the sprite fully transparent and offset by (24,48) before the first Exec.
		mFltCnt		= 1.0f;
		Update();
	}
		
	//---------------------------------------------.
	//実行処理．
	public bool Exec()
	{
		if(mFltCnt > 0)
		{
			// Roughly ten Exec calls bring the counter to 0; the clamp makes the last pose exactly
			// the counter-0 pose.
			mFltCnt-=0.1f;
			if(mFltCnt < 0.0f){
				mFltCnt = 0.0f;
			}
			//Update関数が止まってるかもしれないので実行.
			Update();
			return true;
		}
		return false;
	}

	//---------------------------------------------.
	//表示更新.
	private void	Update()
	{
		// Update is called only from Init and Exec here, since the class is not a MonoBehaviour.
		if(mTgtSprite == null){
			return;
		}

		//最初はフェードイン,その後拡大縮小.

		if(mFltCnt > 0.5f)
		{
			// Maps the counter from 1..0.5 to 1..0, so alpha rises to 1 and the offset shrinks to
			// zero.
			float param = (mFltCnt - 0.5f) * 2.0f;
			float param_inv = 1.0f-param;
			
			// フェード.
			mTgtSprite.color = new Color(1.0f, 1.0f, 1.0f, param_inv);
			
			// 移動.
			Vector3 add_pos = new Vector3(24.0f, 48.0f, 0);
			float scl = param;
			mTgtSprite.transform.localPosition = mOrigPos + add_pos * scl;//最初は中央から落下.
		}else{
			//普通の表示：シンプルなフレッシュアニメ.
			float param = mFltCnt * 2.0f;
			// Parabola over the second half: 0 at counter 0.5 and 0, peak 1 at counter 0.25.
			param = (param - 0.5f) * 2.0f;
			param *= param;
			param = (1.0f-param);
			
			mTgtSprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			
			Vector3 scale = mOrigScale;
			// At the peak the width is 1.2 times and the height 0.8 times the original.
			scale.x = mOrigScale.x * (1.0f + param* 0.2f);
			scale.y = mOrigScale.y * (1.0f - param* 0.2f);
			mTgtSprite.transform.localScale = scale;
			
			//中心がずれるので補正.
			Vector3 pos = mOrigPos;
			// Shifts position by half the scale change, so a width of 1.2 from 1 moves x by +0.1.
			pos.x -= (mOrigScale.x - scale.x) * 0.5f;
			pos.y -= (mOrigScale.y - scale.y) * 0.5f;
			mTgtSprite.transform.localPosition = pos;
		}
	}
};
