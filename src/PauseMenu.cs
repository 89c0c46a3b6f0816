/*
 * Tracks the in-game pause menu's open and selection state and drives GameMenu to show, hide and
 * read its buttons. The game loop calls Exec each frame while SetEnable(true) is in effect. Exec
 * either watches the pause button or, while open, handles close, retry and stage-select presses.
 * Callers then poll IsSelect and GetResult. The selection flag and result are only reset by the
 * constructor.
 */
using System;
using UnityEngine;
/****************************************************************/
//ポーズメニューを描画する.
/****************************************************************/
public class PauseMenu : IDisposable
{
/******************************************************************************/
	//メンバ変数.
	private bool mEnableFlag;//有効フラグ.
	private bool mOpenFlag;	//メニューを開いているか.
	private bool mSelectFlag;	//メニューで選んでいるか.
	//ﾒﾆｭｰの結果.
	public enum eResult {
		None,
		Restart,
		StageSelect,
	};
	/// <summary>
	/// Stays None until a retry or stage-select press.
	/// </summary>
	private eResult mResult = eResult.None;	//メニューの結果.
/******************************************************************************/
	//コンストラクタ.
	public PauseMenu()
	{
		mEnableFlag = false;
		mOpenFlag = false;
		mSelectFlag = false;
		mResult = eResult.None;
	}

	//ポーズボタンの判定矩形得る.
	public static Rect GetPauseButtonRect()
	{
		return GameMenu.GetPauseButtonRect();
	}

	//デストラクタ.
	~PauseMenu()
	{
	}
	public virtual void Dispose(){}

	/****************************************************************/
	//有効フラグ.
	public void SetEnable(bool flg)
	{
		mEnableFlag = flg;

		// Disabling while open also removes the displayed menu, so it cannot stay on screen.
		if(mOpenFlag && !flg){
			mOpenFlag =false;
			GameMenu.DeletePauseMenu();
		}

		// GameMenu's pause availability follows this flag on every call, whether or not the menu
		// was open.
		GameMenu.SetPauseEnable(flg);
	}
	//メニューを開いているか.
	public bool IsOpen()
	{
		return mOpenFlag;
	}
	//メニューで選んだか.
	public bool IsSelect()
	{
		return mSelectFlag;
	}

	//メニューの処理結果を取得.
	public eResult GetResult()
	{
		return mResult;
	}

/******************************************************************************/
//メインループ処理.
	public void	Exec()
	{
		//有効でなければ処理しない.
		if(!mEnableFlag){
			// While disabled no buttons are read, including the pause button.
			return;
		}

		//メニューを持っていないなら、メニューボタンを監視する.
		if(!mOpenFlag){
			//menu button が押されたら pause menu を表示する.
			if(GameMenu.CheckButton(GameMenu.eBtn.Pause))
			{
				// Creating the menu only once the button is seen keeps GameMenu's menu and
				// mOpenFlag in step.
				GameMenu.CreatePauseMenu();//pause menu 表示する.
				mOpenFlag = true;//ボタンが押されたらメニュー管理ﾌﾗｸﾞ立てる.
			}
		}else{
			//閉じるボタン押したら削除.
			if(GameMenu.CheckButton(GameMenu.eBtn.Pause_Play) || GameMenu.CheckButton(GameMenu.eBtn.Pause))
			{
				// Pause pressed again also closes, so the pause button toggles. The else-if chain
				// handles only one button per frame.
				GameMenu.DeletePauseMenu();
				mOpenFlag = false;
				CSoundManage.Play(CSND.SE_TouchCancel);
			}
			else if(GameMenu.CheckButton(GameMenu.eBtn.Pause_Retry))
			{
				//選択フラグ立てる.
				mSelectFlag = true;
				// The menu stays open after a choice; the caller acts on IsSelect and GetResult.
				mResult = eResult.Restart;
				CSoundManage.Play(CSND.SE_Touch);
			}
			else if(GameMenu.CheckButton(GameMenu.eBtn.Pause_Select))
			{
				//選択フラグ立てる.
				mSelectFlag = true;
				mResult = eResult.StageSelect;
				CSoundManage.Play(CSND.SE_Touch);
			}
		}

	}
/******************************************************************************/
/******************************************************************************/
/******************************************************************************/
}
