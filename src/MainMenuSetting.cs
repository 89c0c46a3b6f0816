/*
 * Shows BGM and SE toggle buttons that slide in from the right, and flips the stored setting when
 * one is clicked. OnClick only records a button hit while its tween is stopped. The next Exec
 * applies the toggle, refreshes the sprites from the stored settings and plays the matching sound.
 */
using UnityEngine;

public	class MainMenuSetting
{
	private enum eBtn
	{
		BGM = 0,
		SE,

		Max,
	}
	private Transform[] mTransBuf = new Transform[(int)eBtn.Max];
	private MainMenuTween[] mTweenBuf = new MainMenuTween[(int)eBtn.Max];
	private UISprite[] mBGBuf = new UISprite[(int)eBtn.Max];

	private int mOnClickIdx = -1;

	public	MainMenuSetting( GameObject p_panel, GameObject p_click_owner, string p_click_func )
	{
		// オブジェクト検索しておく
		mTransBuf[(int)eBtn.BGM] = p_panel.transform.Find("Btn_BGM");
		mTransBuf[(int)eBtn.SE] = p_panel.transform.Find("Btn_SE");
		for( int i = 0; i < mTransBuf.Length; ++i )
		{
			mBGBuf[i] = mTransBuf[i].Find("Background").GetComponent<UISprite>();
			MainMenuUtil.AddOnClick( mTransBuf[i].gameObject, p_click_owner, p_click_func );
		}

		float v,h,hs;
		MainMenu.CalcScale( out v, out h, out hs );
		
		Vector3 scl = new Vector3(v,v,v);
		Vector3 tmp_scl = mBGBuf[0].transform.localScale;
		Vector3 move_left,move_right;

		float btn_h = tmp_scl.y * hs;
		float height = btn_h * 1.5f;

		move_right = Vector3.zero;
		move_right.y = height*0.5f + Screen.height*0.05f;
		move_left = move_right;
		// move_left is the hidden start position, to the right of the shown x of 0 by half the
		// screen width plus one scaled button width.
		move_left.x += Screen.width * 0.5f + tmp_scl.x * hs;

		// Each button sits 1.5 button heights below the last. For example, background height 80 at
		// hs 1 on a 768-high screen gives y 98.4 for BGM and -21.6 for SE.
		for( int i = 0; i < mTransBuf.Length; ++i )
		{
			// 大きさ更新
			mTransBuf[i].localScale = scl;
			
			// ツイーンセット
			mTweenBuf[i] = new MainMenuTween( move_left, move_right, mTransBuf[i] );
			
			// 次に移動する上・右側を計算しとく
			move_left.y -= height;
			move_right.y -= height;
		}

		UpdateSetting();
	}

	private void UpdateSetting()
	{
		UISprite spr = mBGBuf[(int)eBtn.BGM];
		if( GlobalDataManage.CheckSettingBGM() )
		{
			spr.spriteName = "kiwi_setBtnLbgmON";
		}
		else
		{
			spr.spriteName = "kiwi_setBtnLbgmOFF";
		}

		spr = mBGBuf[(int)eBtn.SE];
		if( GlobalDataManage.CheckSettingSE() )
		{
			spr.spriteName = "kiwi_setBtnLseON";
		}
		else
		{
			spr.spriteName = "kiwi_setBtnLseOFF";
		}
	}

	/*!
	 * @brief 反応ボタン割り出し
	 */
	public	void OnClick( GameObject p_obj )
	{
		for( int i = 0; i < mTransBuf.Length; ++i )
		{
			if( p_obj == mTransBuf[i].gameObject )
			{
				// 遷移中はボタンを押せないようにしてみる
				if( mTweenBuf[i].IsStop() )
				{
					mOnClickIdx = i;
				}
				break;
			}
		}
	}

	/*!
	 * @brief 登場
	 */
	public void MoveIn()
	{
		// Entry is staggered: BGM starts after 0.2 s and SE after 0.25 s.
		float wait = 0.2f;
		for( int i = 0; i < mTransBuf.Length; ++i )
		{
			mTweenBuf[i].MoveFwd(wait);
			wait += 0.05f;
		}
	}
	
	/*!
	 * @brief 退場
	 */
	public void MoveOut()
	{
		float wait = 0.0f;
		for( int i = mTransBuf.Length-1; i >= 0; --i )
		{
			mTweenBuf[i].MoveBack(wait);
			wait += 0.05f;
		}
	}

	/*!
	 * @brief 毎フレーム処理
	 */
	public	void Exec()
	{
		for( int i = 0; i < mTransBuf.Length; ++i )
		{
			mTweenBuf[i].Exec();
		}

		if( mOnClickIdx >= 0 )
		{
			bool flg = true;

			if( mOnClickIdx == (int)eBtn.BGM )
			{
				// The new value is stored before TitleBgm.UpdatePlaying is called.
				flg = ( !GlobalDataManage.CheckSettingBGM() );
				GlobalDataManage.SetSettingBGM( flg );
				TitleBgm.UpdatePlaying();
			}
			else if( mOnClickIdx == (int)eBtn.SE )
			{
				flg = ( !GlobalDataManage.CheckSettingSE() );
				GlobalDataManage.SetSettingSE( flg );
			}

			UpdateSetting();

			// The sound follows the new state: the on sound plays when the setting became true,
			// the off sound when it became false.
			if( flg )
			{
				CSoundManage.Play(CSoundManage.eSoundDesignerId.OnToggle);
			}
			else
			{
				CSoundManage.Play(CSoundManage.eSoundDesignerId.OffToggle);
			}
		}
		mOnClickIdx = -1;
	}

	/*!
	 * @brief 描画
	 */
	public	void OnGUI()
	{
		// The label is drawn only once the BGM button's tween has stopped at its end.
		if( mTweenBuf[0].IsEnd() == false )
		{
			return;
		}

		GUIStyle style = new GUIStyle();
		style.normal.textColor = new Color(0.15f,0.05f,0.0f,1.0f);
		style.alignment = TextAnchor.LowerRight;

		Rect rect = new Rect( 0.0f, 0.0f, Screen.width-32.0f, Screen.height-32.0f );
		GUI.Label( rect, "ver. 1.0.4", style );
	}
}
