/*
 * Works like the back button, but is anchored near the bottom edge and adds a MoveIn overload that
 * delays the start. Exec must run each frame, because the tween only stores the position and has
 * no transform.
 */
using UnityEngine;

public	class MainMenuMoreBtn
{
	public	GameObject mBtnObj;
	private	MainMenuTween mTween;
	private	float mWidth;
	private	bool mOnClick = false;
	
	public	MainMenuMoreBtn( GameObject btn_obj )
	{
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
		
		Vector3 move_down,move_up;
		move_up = new Vector3();
		move_up.x = -(Screen.width*0.5f);
		// The shown y is -0.49 of the screen height plus half the scaled background height.
		move_up.y = Screen.height*-0.49f + scl.y*v*0.5f;
		move_up.z = 0.0f;
		move_down = move_up;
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
	
	public void MoveIn( float wait_sec )
	{
		mTween.MoveFwd( wait_sec );
	}
	
	public void MoveOut()
	{
		mTween.MoveBack();
	}
	
	public	void Exec()
	{
		// Tween Exec returns false on every moving frame, including the arrival frame, so the
		// final position is applied too.
		if( mTween.Exec() == false )
		{
			mBtnObj.transform.localPosition = mTween.mPosition;
		}
		mOnClick = false;
	}
}
