/*
 * Drives the title sprites through a four-state machine that Exec steps each frame. In On the
 * start prompt blinks. ChangeOff fades the sprites out while a dim background fades in, ChangeOn
 * waits half a second and reverses that, and SetOff jumps straight to the hidden state.
 */
using UnityEngine;

public	class MainMenuTitle
{
	enum eMode
	{
		On = 0,
		On_Off,
		Off_On,
		Off,
	};

	private UISprite[] mSprBuf;

	private eMode mMode = eMode.On;
	private float mWaitCnt = 0.0f;
	private float mCnt = 0.0f;
	private float mAlpha = 1.0f;
	private GUITexture mBGScreen;
	
	public MainMenuTitle( GameObject p_panel, GUITexture bg_screen )
	{
		float v,h,hs;
		MainMenu.CalcScale( out v, out h, out hs );
		mBGScreen = bg_screen;
		
		string[] spr_name = new string[]{"Sprite_Logo","Sprite_Start","Sprite_Copyright"};
		float[] spr_scl = new float[]{ 1.5f,1.2f,1.0f };
		mSprBuf = new UISprite[spr_name.Length];
		for( int i = 0; i < mSprBuf.Length; ++i )
		{
			Transform tra = p_panel.transform.Find( spr_name[i] );
			Vector3 pos = tra.localPosition;
			// The third sprite keeps its scaled distance from 512, measured back from
			// Screen.width/2. For example, x 400 with v 1.5 on a 1024-wide screen gives off 168
			// and x 344.
			if( i == 2 )
			{
				float off = 512.0f - pos.x;
				off *= v;
				pos.x = Screen.width*0.5f - off;
			}
			pos.y *= v;
			tra.localPosition = pos;
			
			pos = tra.localScale;
			pos *= (v*spr_scl[i]);
			tra.localScale = pos;
			
			mSprBuf[i] = tra.GetComponent<UISprite>();
		}

		if( GlobalDataManage.IsLanguageJP() )
		{
			mSprBuf[0].spriteName = "title_logo";
		}
		else
		{
			mSprBuf[0].spriteName = "title_logoEN";
		}

		mMode = eMode.On;
		mWaitCnt = 0;
		mCnt = 0.0f;
		mAlpha = 1.0f;
		mBGScreen.color = Color.clear;
		mBGScreen.gameObject.SetActive(false);
	}
		
	public void ChangeOff()
	{
		mCnt = 1.0f;
		mMode = eMode.On_Off;
		mBGScreen.gameObject.SetActive(true);
		UpdateActive(true);
		UpdateColor(1.0f);
	}
	
	public void ChangeOn()
	{
		mWaitCnt = 0.5f;
		mCnt = 0.0f;
		mMode = eMode.Off_On;
		UpdateActive(true);
		UpdateColor(0.0f);
	}

	public void SetOff()
	{
		mMode = eMode.Off;
		UpdateActive(false);
		mBGScreen.gameObject.SetActive(true);
		UpdateColor(0.0f);
	}
	
	public void Exec()
	{
		switch( mMode )
		{
		case eMode.On:
			// The counter advances 0.625 per second and wraps at 1, so one blink takes 1.6 s.
			// Alpha falls to 0 over the first half and climbs back over the second.
			mCnt += (2.5f/4.0f) * Time.smoothDeltaTime;
			if( mCnt > 1f )
			{
				mCnt--;
			}

			if( mCnt <= 0.5f )
			{
				mAlpha = 1.0f - mCnt*2.0f;
			}
			else
			{
				mAlpha = (mCnt-0.5f)*2.0f;
			}

			mSprBuf[1].color = new Color( 1f, 1f, 1f, mAlpha );
			break;

		case eMode.On_Off:
			// At 3.125 per second, fading from 1 to 0 takes 0.32 s. The sprites are then
			// deactivated, but the background stays on.
			mCnt -= (25.0f/8.0f) * Time.smoothDeltaTime;
			if( mCnt <= 0.0f )
			{
				mCnt = 0.0f;
				UpdateActive(false);
				mMode = eMode.Off;
			}
			UpdateColor(mCnt);
			break;

		case eMode.Off_On:
			mWaitCnt -= Time.smoothDeltaTime;
			if( mWaitCnt <= 0.0f )
			{
				mCnt += (25.0f/8.0f) * Time.smoothDeltaTime;
				if( mCnt >= 1.0f )
				{
					mCnt= 1.0f;
					mMode = eMode.On;
					mBGScreen.gameObject.SetActive(false);
				}
				UpdateColor(mCnt);
			}
			break;

		case eMode.Off:
			break;
		}
	}

	private void UpdateActive( bool flg )
	{
		for( int i = 0; i < mSprBuf.Length; ++i )
		{
			mSprBuf[i].gameObject.SetActive( flg );
		}
	}

	private void UpdateColor( float aa )
	{
		Color set_cc = new Color( 1.0f, 1.0f, 1.0f, aa );
		for( int i = 0; i < mSprBuf.Length; ++i )
		{
			mSprBuf[i].color = set_cc;
		}

		// 背景用
		set_cc.a = (1f-set_cc.a) * 0.7f;
		set_cc *= 0.5f;
		mBGScreen.color = set_cc;
	}
}
