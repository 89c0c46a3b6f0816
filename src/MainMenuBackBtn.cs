/*
 * Slides one button in from the left edge near the top of the screen and reports a click as a
 * one-frame flag. Its tween has no transform, so Exec must run every frame to copy the tween
 * position onto the button.
 */
using UnityEngine;

public	class MainMenuBackBtn
{
	public	bool mBtnFlag = false;
	public	GameObject mBtnObj;
	private	MainMenuTween mTween;
	private	float mWidth;
	private	bool mOnClick = false;
	
	public	MainMenuBackBtn( GameObject btn_obj )
	{
		mBtnFlag = false;
		mBtnObj = btn_obj;
		Vector3 scl;
		
		float v;
		float h;
		float hbs;
		MainMenu.CalcScale( out v, out h, out hbs );
		v *= 1.0f;
		scl.x = v;
		scl.y = v;
		scl.z = v;
		mBtnObj.transform.localScale = scl;
		
		// 移動座標計算
		Transform tra_bg = mBtnObj.transform.Find("Background");
		scl = tra_bg.localScale;
		
		Vector3 move_up,move_down;
		move_up = new Vector3();
		move_up.x = -(Screen.width*0.5f);
		move_up.y = Screen.height*0.49f - scl.y*v*0.5f;
		move_up.z = 0.0f;
		move_down = move_up;
		// The hidden x is one scaled background width left of the shown x, which is
		// -Screen.width/2.
		move_down.x -= scl.x*v;
		
		mTween = new MainMenuTween( move_down, move_up );
		mTween.SetMoveSpeedSec(0.5f);
		
		mBtnObj.transform.localPosition = move_down;
	}
	
	public void AddOnClick( GameObject p_owner, string func_name )
	{
		MainMenuUtil.AddOnClick(
			mBtnObj,
			p_owner,
			func_name 
			);
	}
	
	/*!
	 * @brief 反応ボタン割り出し
	 */
	public	void OnClick()
	{
		if( mTween.IsEnd() )
		{
			mOnClick = true;
		}
	}
	
	public void MoveIn()
	{
		mTween.MoveFwd();
	}
	
	public void MoveOut()
	{
		mTween.MoveBack();
	}
	
	public	void Exec()
	{
		if( mTween.Exec() == false )
		{
			mBtnObj.transform.localPosition = mTween.mPosition;
		}
		// OnClick accepts a click only when the tween is stopped at its end position. mBtnFlag
		// then holds it for exactly one Exec, and the next Exec clears it.
		mBtnFlag = mOnClick;
		mOnClick = false;
	}
}
