/*
 * Builds and animates the main menu: the game-mode buttons, a footer bar, and a row of footer
 * buttons cloned from a prefab. The constructor sizes the footer first because the game-mode
 * layout reads mFotterSize. It then gives every eTrans slot a MainMenuTween, so MoveIn, MoveOut
 * and IsStop can loop over all slots. OnClick records the slot of a stopped button, and Exec
 * advances all tweens and turns that slot into one public flag for a single frame.
 */
using UnityEngine;

/*!
 * @brief 通常ゲームのトップ
 */
public class MainMenuMain
{
	/// <summary>
	/// These are slot indices for mTransBuf and mTweenBuf. Book through Setting are the footer
	/// buttons, and InitFotter indexes its sprite and flag tables by slot minus BtnStart, so those
	/// tables must follow this order.
	/// </summary>
	private enum eTrans
	{
		NormalBtn = 0,
		ExtraBtn,
		TrialBtn,
		FullBtn,
		Fotter,
		Book,
		Costume,
		LeaderBoard,
		Achievement,
		Challenge,
		Setting,

		Max,
		BtnStart = Book,
        BtnEnd = Setting,
	};

	/// モードtransフォームバッファ
	private Transform[] mTransBuf = new Transform[(int)eTrans.Max];
	/// モードオン／オフ切り替え
	private MainMenuTween[] mTweenBuf = new MainMenuTween[(int)eTrans.Max];
	/// フッタサイズ
	private Vector3 mFotterSize;

	private int mOnClickIdx = -1;

	/// 通常ゲーム
	public bool mBtnNormal = false;
	/// おまけゲーム
	public bool mBtnExtra = false;
	/// トライアルゲーム
	public bool mBtnTrial = false;
	/// フルゲーム
	public bool mBtnFull = false;

	/// 圖鑑
	public bool mBtnBook = false;
	/// 衣装
	public bool mBtnCostume = false;
	/// 設定
	public bool mBtnSetting = false;
	/// 實績表
	public bool mBtnAchievement = false;
	/// ランキング
	public bool mBtnLeaderBoard = false;
	/// 夢発見チャレンジ
	public bool mBtnChallenge = false;

	/*!
	 * @brief コンストラクタ
	 * @param[in] p_panel パネルゲームオブジェクト
	 * @param[in] p_pref_btn ボタンプレハブ
	 */
	public MainMenuMain( GameObject p_panel, GameObject p_pref_btn )
	{
		// オブジェクト検索しておく
		mTransBuf[(int)eTrans.NormalBtn] = p_panel.transform.Find("MainGame");
		mTransBuf[(int)eTrans.ExtraBtn] = p_panel.transform.Find("ExtraGame");
		mTransBuf[(int)eTrans.TrialBtn] = p_panel.transform.Find("TrialGame");
		mTransBuf[(int)eTrans.FullBtn] = p_panel.transform.Find("FullVersion");
		
		mTransBuf[(int)eTrans.Fotter] = p_panel.transform.Find("Fotter");
		InitFotter( p_panel, p_pref_btn );

		InitGameModeButton();
		// 残りをヌルで埋める
		for( int i = 0; i < (int)eTrans.Max; ++i )
		{
			// In full-game mode TrialBtn and FullBtn land here; otherwise NormalBtn and ExtraBtn
			// do. Any footer button whose prefab failed to instantiate also lands here.
			if( mTweenBuf[i] == null )
			{
				mTweenBuf[i] = new MainMenuTween( Vector3.zero, Vector3.zero, null );
			}
		}
	}

	private void InitFotter( GameObject _panel, GameObject _pref_btn )
	{
		float v,h,hs;
		MainMenu.CalcScale( out v, out h, out hs );

		Transform tra = mTransBuf[(int)eTrans.Fotter];
		Vector3 scl = tra.localScale;
		scl.x = Screen.width;
		scl.y *= v;
		tra.localScale = scl;
		mFotterSize = scl;

		Vector3 move_down, move_up;
		float height = scl.y + 32.0f;

		move_up = new Vector3( 0, Screen.height*-0.56f, 0 );
		move_down = move_up;
		move_down.y -= height;
		tra.localPosition = move_up;
		// The tween starts at move_down, one footer height plus 32 below move_up, so MoveFwd
		// raises the footer. Passing the transform also puts the footer at move_down right away.
		mTweenBuf[(int)eTrans.Fotter] = new MainMenuTween( move_down, move_up, tra );

		// メニュー生成
		string[] bg_sprite = new string[]{
			"kiwi_mainBtnBook",
			"kiwi_mainBtnCostume",
			"kiwi_mainBtnLeaderboard",
			"kiwi_mainBtnGCArchive",
			"kiwi_mainBtnGCChallenge",
			"kiwi_mainBtnSetting",
		};
		// In this table, true sends a button 10 spacings off to the side and false places it in
		// the row. visible_num counts the false entries.
		bool[] visible = new bool[]{
			false,
			false,
			true,
			true,
			true,
			false,
		};
		int max = bg_sprite.Length;

		// On iPhone the leaderboard and achievement buttons join the row, and the challenge button
		// joins too when iOSSystem.IsEnableUpdateOS6() is true.
		if( Application.platform == RuntimePlatform.IPhonePlayer )
		{
			visible[(int)eTrans.LeaderBoard-(int)eTrans.BtnStart] = false;
			visible[(int)eTrans.Achievement-(int)eTrans.BtnStart] = false;

			if( iOSSystem.IsEnableUpdateOS6() )
			{
				visible[(int)eTrans.Challenge-(int)eTrans.BtnStart] = false;
			}
		}

		float visible_num = 0.0f;
		foreach( bool b in visible )
		{
			if( !b )
			{
				visible_num += 1.0f;
			}
		}

		move_up.y = Screen.height * -0.56f + scl.y * 0.55f;
		move_down.y = move_up.y - height;

		// This centres the row: with 3 row buttons move_x starts at -1 and steps to 0 and then 1.
		float move_x = (visible_num-1) * -0.5f + 0.0f;

		float scl_value = 0.0f;
		float space_size = 1.15f;

		int over_idx = (int)eTrans.BtnStart;
		for( int i = 0; i < max; ++i, ++over_idx )
		{
			// ボタン生成
			GameObject obj = (GameObject)GameObject.Instantiate( _pref_btn );
			if( obj != null )
			{
				tra = obj.transform;
				mTransBuf[over_idx] = tra;
				
				// transform はオブジェクト作成時に実行しないとエラーになる
				tra.parent = _panel.transform;
				tra.localScale = Vector3.one;

				// コリジョンサイズ変更
				BoxCollider coll = tra.GetComponent<BoxCollider>();
				coll.size *= v;

				Transform tra_bg = tra.Find("Background");
				Vector3 bg_scl = tra_bg.localScale;

				// スケール計算
				if( scl_value <= 0.0f )
				{
					float w = bg_scl.x * v * space_size;
					w *= visible_num;
					w += bg_scl.x * v * 0.4f;
					if( w < Screen.width )
					{
						scl_value = v;
					}
					else
					{
						scl_value = v * (Screen.width/w);
					}
				}
				bg_scl.x *= scl_value;
				bg_scl.y *= scl_value;
				tra_bg.localScale = bg_scl;

				// スプライト更新
				UISprite spr = tra_bg.gameObject.GetComponent<UISprite>();
				if( spr != null )
				{
					spr.spriteName = bg_sprite[i];
				}

				move_down.x = move_up.x = move_x * bg_scl.x * space_size;
				if( visible[over_idx-(int)eTrans.BtnStart] )
				{
					move_down.x = move_up.x = 10.0f * bg_scl.x * space_size;
				}

				// 管理用ツイーンセット
				mTweenBuf[over_idx] = new MainMenuTween( move_down, move_up, tra );
			}

			// move_x advances only for row buttons, so buttons sent off to the side leave no gap.
			if( !visible[over_idx-(int)eTrans.BtnStart] )
			{
				move_x += 1.0f;
			}
		}
	}

	private void InitGameModeButton()
	{
		float v,h,hs;
		MainMenu.CalcScale( out v, out h, out hs );
		
		Vector3 scl = new Vector3(v,v,v);
		Vector3 move_up, move_down;

		// Full game stacks NormalBtn and ExtraBtn; otherwise TrialBtn and FullBtn sit side by
		// side. Each tween starts high above, and MoveFwd drops the button into place.
		if( GlobalDataManage.IsFullGame() )
		{
			float height,bg_height,padding;
			float body_top = Screen.height * 0.5f;
			float body_fotter = mFotterSize.y - Screen.height * 0.05f;
			body_fotter *= 0.5f;
			
			Vector3 bg_size = mTransBuf[(int)eTrans.NormalBtn].Find("Background").localScale;
			bg_height = bg_size.y * hs;
			padding = bg_height * 1.05f;
			height = body_top + bg_height + padding;
			move_down = Vector3.zero;
			move_down.y = body_fotter + padding * 1.0f;
			move_up = move_down;
			move_up.y += height;
			
			int[] idx_tbl = new int[]{(int)eTrans.NormalBtn,(int)eTrans.ExtraBtn};
			// Both positions shift down by half a padding, and the step grows to 1.25 paddings.
			// With hs 1, background height 100, footer height 128 and screen height 768: NormalBtn
			// shows at y 97.3 (hidden at 686.3), and ExtraBtn shows at -33.95 (hidden at 555.05).
			move_up.y -= padding * 0.5f;
			move_down.y -= padding * 0.5f;
			padding *= 1.25f;
			for( int j = 0; j < idx_tbl.Length; ++j )
			{
				int i = idx_tbl[j];
				// ボタンの大きさ更新
				mTransBuf[i].localScale = scl;

				// ツイーンセット
				mTweenBuf[i] = new MainMenuTween( move_up, move_down, mTransBuf[i] );
				
				// 次に移動する上側を計算しとく
				move_up.y -= padding;
				move_down.y -= padding;
			}

			// The net result is that NormalBtn and ExtraBtn are active, and TrialBtn and FullBtn
			// are inactive along with all their children.
			for( int i = (int)eTrans.NormalBtn; i <= (int)eTrans.TrialBtn; ++i )
			{
				MainMenuUtil.SetActiveRecursively( mTransBuf[i].gameObject, true );
			}
			MainMenuUtil.SetActiveRecursively( mTransBuf[(int)eTrans.FullBtn].gameObject, false );
			MainMenuUtil.SetActiveRecursively( mTransBuf[(int)eTrans.TrialBtn].gameObject, false );
		}
		else
		{
			float body_fotter = mFotterSize.y - Screen.height * 0.1f;
			body_fotter *= 0.5f;
			
			// 通常とおまけは消しとく
			for( int i = (int)eTrans.NormalBtn; i <= (int)eTrans.ExtraBtn; ++i )
			{
				MainMenuUtil.SetActiveRecursively( mTransBuf[i].gameObject, false );
			}
			// トライアル版とフル版表示
			for( int i = (int)eTrans.TrialBtn; i <= (int)eTrans.FullBtn; ++i )
			{
				MainMenuUtil.SetActiveRecursively( mTransBuf[i].gameObject, true );
			}
			
			Vector3 bg_trial_size = mTransBuf[(int)eTrans.TrialBtn].Find("Background").localScale;
			Vector3 bg_full_size = mTransBuf[(int)eTrans.FullBtn].Find("Background").localScale;
			
			// トライアル
			int idx = (int)eTrans.TrialBtn;

			// 表示位置
			move_down = Vector3.zero;
			move_down.y = body_fotter;
			
			// 退避位置
			move_up = move_down;
			move_up.y += Screen.height * 0.5f + bg_trial_size.y * hs * 1.25f;
			
			mTransBuf[idx].localScale = scl;
			
			// ツイーン作成
			mTweenBuf[idx] = new MainMenuTween( move_up, move_down, mTransBuf[idx] );
			
			// フル
			idx = (int)eTrans.FullBtn;

			// FullBtn sits to the right of TrialBtn (at x 0) by half of both widths plus 20,
			// scaled by v. Widths of 200 and 200 at v 1 give x 210.
			move_down.x = (bg_trial_size.x + 20.0f + bg_full_size.x) *0.5f * v;
			move_up.x = move_down.x;
			
			mTransBuf[idx].localScale = scl;
			
			// ツイーン作成
			mTweenBuf[idx] = new MainMenuTween( move_up, move_down, mTransBuf[idx] );
		}

		// This runs in both modes, so ExtraBtn's sprite is set even while ExtraBtn is hidden.
		UpdateExtraButton();
	}

	public	void UpdateExtraButton()
	{
		UISprite spr = mTransBuf[(int)eTrans.ExtraBtn].Find("Background").GetComponent<UISprite>();
		if( GlobalDataManage.CheckExtraStageOpen() )
		{
			spr.spriteName = "kiwi_mainBtnLextragame";
		}
		else
		{
			spr.spriteName = "kiwi_mainBtnLextragameLock";
		}
	}

	public	void UpdateGameModeButton()
	{
		// The rebuilt tweens start at their hidden positions, so the four game-mode slots are sent
		// forward again. Slots the current mode does not set keep their previous tweens.
		InitGameModeButton();
		for( int i = (int)eTrans.NormalBtn; i <= (int)eTrans.FullBtn; ++i )
		{		
			mTweenBuf[i].MoveFwd();
		}
	}

	/*!
	 * @brief 登場
	 * @param[in] title_flag タイトルから遷移してくるかどうか
	 */
	public void MoveIn( bool title_flag )
	{
		float wait = 0.5f;
		// MoveFwd starts only a stopped tween that has not yet reached its end, and it reverses
		// one that is moving.
		if( title_flag )
		{
			wait = 0.0f;
		}
		for( int i = 0; i < mTweenBuf.Length; ++i )
		{
			mTweenBuf[i].MoveFwd(wait);
		}
	}

	/*!
	 * @brief 退場
	 */
	public void MoveOut()
	{
		for( int i = 0; i < mTweenBuf.Length; ++i )
		{
			mTweenBuf[i].MoveBack();
		}
	}

	public bool IsStop()
	{
		for( int i = 0; i < mTweenBuf.Length; ++i )
		{
			if( mTweenBuf[i].IsStop() == false )
			{
				return false;
			}
		}
		return true;
	}

	/*!
	 * @brief ボタン反応登録
	 */
	public void AddOnClick( GameObject p_owner, string func_name )
	{
		for( int i = 0; i < (int)eTrans.Max; ++i )
		{
			// The footer bar is skipped because it is not a button and no flag maps to its slot.
			if( (eTrans)i == eTrans.Fotter )
			{
				continue;
			}
			MainMenuUtil.AddOnClick( mTransBuf[i].gameObject, p_owner, func_name );
		}
	}

	/*!
	 * @brief 反応ボタン割り出し
	 */
	public	void OnClick( GameObject p_obj )
	{
		for( int i = 0; i < mTransBuf.Length; ++i )
		{
			// The scan stops at the first matching slot. A click on a moving button is dropped,
			// not queued.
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
	 * @brief 毎フレーム処理
	 */
	public	void Exec()
	{
		for( int i = 0; i < mTransBuf.Length; ++i )
		{
			if( mTweenBuf[i] != null )
			{
				mTweenBuf[i].Exec();
			}
		}

		// The flags are cleared every frame, so each one is true for a single Exec. Read them
		// after Exec and before the next one.
		mBtnNormal = false;
		mBtnExtra = false;
		mBtnTrial = false;
		mBtnFull = false;
		mBtnBook = false;
		mBtnCostume = false;
		mBtnSetting = false;
		mBtnAchievement = false;
		mBtnLeaderBoard = false;
		mBtnChallenge = false;

		if( mOnClickIdx >= 0 )
		{
			switch( (eTrans)mOnClickIdx )
			{
			case eTrans.NormalBtn:
				mBtnNormal = true;
				break;
			case eTrans.ExtraBtn:
				mBtnExtra = true;
				break;
			case eTrans.TrialBtn:
				mBtnTrial = true;
				break;
			case eTrans.FullBtn:
				mBtnFull = true;
				break;
			case eTrans.Book:
				mBtnBook = true;
				break;
			case eTrans.Costume:
				mBtnCostume = true;
				break;
			case eTrans.Setting:
				mBtnSetting = true;
				break;
			case eTrans.Achievement:
				mBtnAchievement = true;
				break;
			case eTrans.LeaderBoard:
				mBtnLeaderBoard = true;
				break;
			case eTrans.Challenge:
				mBtnChallenge = true;
				break;
			}
		}
		mOnClickIdx = -1;
	}
}
