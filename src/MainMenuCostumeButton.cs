/*
 * Represents one costume button: an instantiated button prefab under the panel, with background
 * and check sprites, and a costume model shown inside it. The owning MainMenuCostume creates it,
 * gives it a slide tween through InitTween, and calls UpdateEnable, UpdateSelect, CheckClick and
 * Exec on it. The value Exec returns tells the owner when the buttons may be destroyed.
 */
using System;
using UnityEngine;

// 衣装ボタン
class MainMenuCostumeButton : System.IDisposable
{
	/// <summary>
	/// Set true in the constructor; when false, Exec returns false at once.
	/// </summary>
	public bool				mVisible;
	public bool				mEnable;
	public bool				mSelectFlag;
	
	public Transform		mTrans;
	public UISprite			mSprBackground;
	public UISprite			mSprCheck;
	public MainMenuTween	mTween;

	public CObjectModelEx	mMdl;
	/// <summary>
	/// True while the goal motion plays after a selection; Exec switches to run once the motion
	/// passes frame 58.
	/// </summary>
	public bool				mMtn_Goal;			// goalモーション
	
	// コンストラクタ
	public MainMenuCostumeButton( GameObject p_panel, GameObject p_pref_btn, GameObject p_pref_kiwi, int idx, bool select_flg )
	{
		// 残りのパラメータをセット
		if( idx == 0 )
		{
			mEnable = true;
		}
		else
		{
			// Button 0 is always enabled; button n checks saved costume n-1.
			mEnable = GlobalDataManage.CheckCostumeEnable( idx-1 );
		}
		mSelectFlag = select_flg;
		mVisible = true;
		mTween = null;

		// ボタン生成
		float ss_w = (float)Screen.width / MainMenu.BASE_SCREEN_WIDTH;
		float ss_h = (float)Screen.height / MainMenu.BASE_SCREEN_HEIGHT;
		// The uniform scale is the smaller screen ratio and is applied to the whole button.
		float ss = ss_w < ss_h ? ss_w : ss_h;
		Vector3 scale = new Vector3( ss, ss, ss );

		GameObject obj = (GameObject)GameObject.Instantiate( p_pref_btn );

		Transform trans = obj.transform;
		mTrans = trans;
		trans.parent = p_panel.transform;
		trans.localScale = scale;

		Transform tr = trans.Find("Background");
		tr.localPosition = new Vector3( 0.0f, 0.0f, 200.0f );
		mSprBackground = tr.GetComponent<UISprite>();
		mSprCheck = trans.Find("Spr_Check").GetComponent<UISprite>();

		// キーウィのモデル部分
		float s = 95.0f;		// サイズ
		mMdl = new CObjectModelEx();
		mMdl.MakeModel( p_pref_kiwi.transform );		// モデル準備
		mMdl.mpMdl.transform.parent = mTrans;
		mMdl.SetMatrix( new Vector3(0.0f,-24.0f,75.0f), new Vector3(0.0f,90.0f,0.0f), new Vector3(s,s,s) );
		MainMenuUtil.ChangeLayer( mMdl.mpMdl, LayerMask.NameToLayer("NGUI") );		// スプライトと上下関係を入れ替える
		
		// ボタン経由で見るのは1番目のキーウィのみのため、
		// Exec() 内での更新処理はいらない
		if( idx > 0 )
		{
			CostumeData.ChangeModel( mMdl.mpMdl, idx-1 );
		}
		mMdl.mpAnm.cullingType = AnimationCullingType.BasedOnRenderers;
		// The button that is preselected at creation starts in the run motion; the others wait.
		if( select_flg )
		{
			mMdl.ChangeMotion( "run" );
		}
		else
		{
			mMdl.ChangeMotion( "wait" );
		}
		mMtn_Goal = false;
		
		// 有効無効
		UpdateEnable();

		// 表示状態をセット
		if( !mVisible )
		{
			// モデル
			mMdl.SetDrawSwitch( false );

			// 2Dスプライト
			mSprBackground.enabled = false;
			mSprCheck.enabled = false;
		}
	}

	public virtual void Dispose()
	{
		if( mTrans != null )
		{
			mSprBackground = null;
			mSprCheck = null;
			GameObject.Destroy( mTrans.gameObject );
			mTrans = null;
		}
		if( mMdl != null )
		{
			mMdl.Dispose();
			mMdl = null;
		}
		mTween = null;
	}

	// Tween開始
	public void InitTween( Vector3 p0, Vector3 p1 )
	{
		mTween = new MainMenuTween( p0, p1, mTrans );
	}

	// 有効化状態に合わせて更新
	public void UpdateEnable()
	{
		// Unlocked buttons get the bought and equip art; locked ones get the plain and lock art.
		if( mEnable )
		{
			mSprBackground.spriteName = "kiwi_shopBtnBought";
			mSprCheck.spriteName = "kiwi_shopBtnEquip";
		}
		else
		{
			// 有効化されていない
			mSprBackground.spriteName = "kiwi_shopBtn";
			mSprCheck.spriteName = "kiwi_shopBtnLock";
		}
	}
	
	// 選択状態に合わせて更新
	public void UpdateSelect( bool flg )
	{
		// The motion changes only when the selection flips, so repeated calls keep the current
		// motion.
		if( mSelectFlag != flg )
		{
			if( flg )
			{
				mMdl.ChangeMotion( "goal" );
				mMtn_Goal = true;
			}
			else
			{
				mMdl.ChangeMotion( "wait" );
				mMtn_Goal = false;
			}
		}
		if( mEnable )	// 有効化されていないと、ボタンの状態は見えなくて良い
		{
			// On locked buttons the check sprite shows the lock icon, so its visibility is left
			// unchanged.
			mSprCheck.gameObject.SetActive( flg );
		}
		mSelectFlag = flg;
	}

	// タッチ判定
	public bool CheckClick( GameObject p_obj )
	{
		// A click counts only on this button's own object and only once its tween has stopped, so
		// taps during a slide are ignored.
		if( p_obj == mTrans.gameObject && mTween != null )
		{
			return mTween.IsStop();
		}
		return false;
	}

	// 更新処理
	public bool Exec()
	{
		if( !mVisible )
		{
			return false;
		}
		
		if( mTween != null )
		{
			mTween.Exec();
		}
		
		// goalモーション
		if( mMtn_Goal && mMdl.GetMotionFrame()>=58.0f )
		{
			mMtn_Goal = false;
			mMdl.ChangeMotion( "run", 0.5f, false );	// ループだと終了後、急に飛び跳ねて見栄えが悪い
		}

		// 移動開始判定を返す
		return mTween != null && mTween.IsStart();
	}
}
