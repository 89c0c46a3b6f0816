/*
 * Manages the costume-select panel: a title sprite and a grid of seven buttons, where button 0
 * means no costume and each other button is its costume index plus one. The buttons are built
 * lazily on MoveIn and destroyed by Exec once every button's Exec returns true, so each visit
 * rebuilds them from saved data. OnClick only records which button was tapped. Exec then acts on
 * the tap, either selecting an unlocked costume or starting a purchase that it polls through
 * ShopManage until it finishes.
 */
using UnityEngine;
using System;

// 衣装の設定
public class MainMenuCostume : System.IDisposable
{
	// 引数保存
	private	GameObject	mPanel = null;		// 格納するパネル
	private GameObject	mPrefBtn = null;	// ボタンのプレハブ
	private GameObject	mPrefKiwi = null;	// キーウィのプレハブ
	private GameObject	mClickOwner = null;	// クリック時のコールバック先
	private string		mClickFunc = "";	// クリック時のコールバック先

	// サブ
	private MainMenuCostumeButton[]	mButtonBuf = null;
	
	// 選択idx
	private	int mSelectIdx;					// 選択されてるidx
	/// <summary>
	/// OnClick sets this, and the end of every Exec resets it to -1, so each tap is acted on once.
	/// </summary>
	private int mOnClickIdx;				// タッチされたidx
	
	// タイトル
	private Transform mTitle = null;
	private MainMenuTween mTitleTween = null;
	
	// 課金用
	private	int			mShopCostumeIdx;	// 未開放だったら購入チェック開始
	/// <summary>
	/// While true, Exec polls the pending purchase and ignores taps; mShopCostumeIdx holds the
	/// costume index being bought, or -1.
	/// </summary>
	private	bool		mShopOpenFlag;		// true == チェック中
	
	// コンストラクタ
	public MainMenuCostume( GameObject p_panel, GameObject p_pref_btn, GameObject p_pref_kiwi,
						GameObject p_click_owner, string p_click_func )
	{
		mPanel = p_panel;
		mPrefBtn = p_pref_btn;
		mPrefKiwi = p_pref_kiwi;
		mClickOwner = p_click_owner;
		mClickFunc = p_click_func;
		mButtonBuf = null;
		mShopCostumeIdx = -1;
		mShopOpenFlag = false;
		
		// きせかえ！
		mTitle = p_panel.transform.Find("Sprite_CostumeSelect");
	    // Uses the smaller axis ratio, as MainMenu.CalcScale does, to scale the title sprite
	    // uniformly.
	    float ss_w = (float)Screen.width / MainMenu.BASE_SCREEN_WIDTH;
	    float ss_h = (float)Screen.height / MainMenu.BASE_SCREEN_HEIGHT;
	    float ss = ss_w < ss_h ? ss_w : ss_h;
		Vector3 pos_st = Vector3.zero;
		Vector3 pos_ed;
		Vector3 scale = mTitle.localScale;
		scale *= ss;
		mTitle.localScale = scale;
		pos_st.x = 0.0f;
		// The title rests at pos_st, two scaled heights below half the screen height. It is placed
		// first at pos_ed, 1.2 scaled heights above it, and the tween is built with that starting
		// position first.
		pos_st.y = Screen.height * 0.5f - scale.y * 2.0f;
		pos_ed =  pos_st;
		pos_ed.y = Screen.height * 0.5f + scale.y * 1.2f;
		mTitle.localPosition = pos_ed;
		mTitleTween = new MainMenuTween( pos_ed, pos_st, mTitle );
	}
	
	// 副産物作成
	private void Create()
	{
		// Keeps an existing set of buttons from being rebuilt.
		if( mButtonBuf != null )
		{
			return;
		}
		GameObject prefbtn = mPrefBtn;
		GameObject prefkiwi = mPrefKiwi;
		int total = 1+6;	// 無し + キーウィの個数
		// The saved costume index is shifted by one because button 0 is no costume, so saved
		// costume 2 selects button 3.
		mSelectIdx = GlobalDataManage.GetCostumeIdx()+1;	// 最初にどれか1つ選択中
		mOnClickIdx = -1;
		mShopCostumeIdx = -1;
		mShopOpenFlag = false;
		
		// ボタン作成
		mButtonBuf = new MainMenuCostumeButton[total];
		for( int i=0;i<total;++i )
		{
			mButtonBuf[i] = new MainMenuCostumeButton( mPanel, prefbtn, prefkiwi, i, (i==mSelectIdx) );
			MainMenuUtil.AddOnClick( mButtonBuf[i].mTrans.gameObject, mClickOwner, mClickFunc );
		}
		
		// ボタンの移動Tweenの生成
	    float ss_w = (float)Screen.width / MainMenu.BASE_SCREEN_WIDTH;
	    float ss_h = (float)Screen.height / MainMenu.BASE_SCREEN_HEIGHT;
	    Vector3 scrn_scale = new Vector3( ss_w, ss_h, 1.0f );
		Vector3 btn_scale = mButtonBuf[0].mSprBackground.transform.localScale;
		float btn_w = btn_scale.x * scrn_scale.x;
		float btn_h = btn_scale.y * scrn_scale.y;
		float space_x = btn_w * 0.1f;
		float space_y = btn_h * 0.1f;
		
		int width_num = 4;		// 横に何個並ぶか
		// With 7 buttons and 4 per row this gives 2 rows, holding 4 and 3 buttons.
		int height_num = total/width_num + 1;
		// The first row's y centres the rows vertically and is then lowered by 64 scaled units.
		float pos_y0 = (btn_h + space_y) * 0.5f * (height_num-1);
		pos_y0 -= scrn_scale.y * 64.0f;	// 衣装ボタンを押して欲しいので、下に移動
		int idx = 0;
		for( int j=0;j<height_num;++j )
		{
			int w_num = total-j*width_num;
			if( w_num > width_num ) w_num = width_num;
			// Centres each row on x: a row of 4 starts 1.5 button pitches left of centre, and a
			// row of 3 starts one pitch left.
			float pos_x0 = -( btn_w + space_x ) * 0.5f * (w_num-1);
			for( int i=0;i<w_num;++i )
			{
				Vector3 pos_ed = new Vector3( pos_x0, pos_y0, 0.0f );
				Vector3 pos_st = pos_ed;		// 画面の右端から、
				// Each button starts one screen width to the right of its grid slot and slides
				// into it.
				pos_st.x += Screen.width;	// ボタンを移動
				mButtonBuf[idx].InitTween( pos_st, pos_ed );
				++idx;
				pos_x0 += btn_w + space_x;
			}
			pos_y0 -= btn_h + space_y;
		}

		// 更新
		UpdateSelect();
	}
	
	// 削除
	private void Delete()
	{
		Dispose();
	}
	
	// 破棄
	public virtual void Dispose()
	{
		if( mButtonBuf != null )
		{
			for( int i=mButtonBuf.Length-1;i>=0;--i )
			{
				if( mButtonBuf[i] != null )
				{
					mButtonBuf[i].Dispose();
				}
			}
			mButtonBuf = null;
		}
	}
	
	// 有効化状態を更新
	private void UpdateEnable()
	{
		if( mButtonBuf != null )
		{
			for( int i=0;i<mButtonBuf.Length;++i )
			{
				mButtonBuf[i].UpdateEnable();
			}
		}
	}
	
	// 選択状態を更新
	private void UpdateSelect()
	{
		if( mButtonBuf != null )
		{
			for( int i=0;i<mButtonBuf.Length;++i )
			{
				mButtonBuf[i].UpdateSelect( mSelectIdx == i );
			}
		}
	}
	
	// コールバック
	public void OnClick( GameObject p_obj )
	{
		if( mButtonBuf != null )
		{
			for( int i=0;i<mButtonBuf.Length;++i )
			{
				if( mButtonBuf[i].CheckClick( p_obj ) )
				{
					mOnClickIdx = i;
					break;
				}
			}
		}
	}

	// 表示を開始
	public void MoveIn()
	{
		if( mButtonBuf == null )
		{
			Create();
		}
		// The time arguments rise by 0.05 per button from 0.25, so button 6 gets 0.55 and the grid
		// fills in order.
		mTitleTween.MoveFwd( 0.25f );
		if( mButtonBuf != null )
		{
			float time = 0.25f;
			for( int i=0;i<mButtonBuf.Length;++i )
			{
				mButtonBuf[i].mTween.MoveFwd( time );
				time += 0.05f;
			}
		}
	}
	
	// 表示を終了
	public void MoveOut()
	{
		mTitleTween.MoveBack();
		if( mButtonBuf != null )
		{
			float time = 0;
			// Leaving runs in reverse, starting at 0 with the last button.
			for( int i=mButtonBuf.Length-1;i>=0;--i )
			{
				mButtonBuf[i].mTween.MoveBack( time );
				time += 0.05f;
			}
		}
	}
	
	// 止まっているか
	public bool IsStop()
	{
		if( mButtonBuf != null )
		{
			for( int i=0;i<mButtonBuf.Length;++i )
			{
				if( !mButtonBuf[i].mTween.IsStop() )
				{
					return false;
				}
			}
		}
		return true;
	}

	// 更新
	public void Exec()
	{
		mTitleTween.Exec();
		if( mButtonBuf != null )
		{
			// flg stays true only if every button's Exec returns true, meaning each has a tween
			// reporting IsStart; the buttons are then destroyed and rebuilt on the next MoveIn.
			bool flg = true;
			for( int i=0;i<mButtonBuf.Length;++i )
			{
				flg &= mButtonBuf[i].Exec();
			}
			if( flg )
			{
				Delete();
				return;
			}
			else
			{
				// 課金中
				if( mShopOpenFlag )
				{
					// A successful purchase is written to saved data first. The button at costume
					// index plus one is then unlocked and selected.
					if( ShopManage.ExecBuy() )
					{
						// 購入結果を確認
						if( ShopManage.GetBuyResult() )	// 購入に成功
						{
							GlobalDataManage.SetCostumeEnable( mShopCostumeIdx );
							GlobalDataManage.SetCostumeIdx( mShopCostumeIdx );
							GlobalDataManage.SaveAll();
							int idx = mShopCostumeIdx+1;
							mButtonBuf[idx].mEnable = true;
							mButtonBuf[idx].UpdateEnable();
							mSelectIdx = idx;
							UpdateSelect();
						}

						// チェック終了
						mShopCostumeIdx = -1;
						mShopOpenFlag = false;
					}
				}
				else
				{
					if( mOnClickIdx >= 0 && mOnClickIdx >= 0 && mOnClickIdx < this.mButtonBuf.Length )
					{
						if( mButtonBuf[mOnClickIdx].mEnable )
						{
							// 有効化されている衣装
							if( mSelectIdx != mOnClickIdx )
							{
								mSelectIdx = mOnClickIdx;
								UpdateSelect();
								CSoundManage.Play( (int)CSoundManage.PlayId.S25_Menu00 );
								// 保存は別フレームで
								GlobalDataManage.SetCostumeIdx( mSelectIdx-1 );
							}
						}
						else
						{
							// 無効化されている衣装
							if( mOnClickIdx != 0 )	// 「なし」は常に有効
							{
								// 課金処理
								CSoundManage.Play( (int)CSoundManage.PlayId.S25_Menu00 );
								// A locked button starts a purchase, using the costume index plus
								// one as the shop item. A refused request leaves the flag clear,
								// so a later tap can try again.
								mShopCostumeIdx = mOnClickIdx-1;
								if( ShopManage.RequestBuy( (ShopManage.eItem)(1+mShopCostumeIdx) ) )
								{
									mShopOpenFlag = true;			// 課金チェック中
								}
							}
						}
					}
				}
			}
		}
		mOnClickIdx = -1;
	}
}
