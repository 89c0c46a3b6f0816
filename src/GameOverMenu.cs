/*
 * Wraps the game-over menu. Open creates the menu UI through GameMenu and resets the choice to
 * Restart. Exec is polled to record which button was pressed. The caller then reads IsSelect and
 * GetResult, and calls Close to delete the UI.
 */
using UnityEngine;

// ゲームオーバーメニュー
public class GameOverMenu : System.IDisposable {
	public bool					mSelectFlag = false;

	private	eResult				mResult = eResult.Restart;

	//==========
	// 内部識別用.
	//==========
	public enum eResult {
		Restart = 0, 		// 再挑戦
		StageSelect, 		// ステージ選択へ戻る
	};

	//==========
	// 動作関数.
	//==========
	public GameOverMenu() {
	}
	~GameOverMenu() {
	}

	public virtual void Dispose() {
	}

	//=========
	// 外部関数.
	//=========
	public void Open() {
		GameMenu.CreateGameOverMenu();
		mSelectFlag = false;
		mResult = eResult.Restart;
	}

	public void Close() {
		GameMenu.DeleteGameOverMenu();
	}

	// 選択されたかどうか
	public bool IsSelect() {
		return mSelectFlag;
	}

	// 結果取得
	public eResult GetResult() {
		return mResult;
	}

	public void Exec() {
		// Retry is checked first, so if both buttons report pressed in the same call, Restart
		// wins.
		if( GameMenu.CheckButton(GameMenu.eBtn.GameOver_Retry) == true ) {
			mSelectFlag = true;
			mResult = eResult.Restart;
			CSoundManage.Play( CSoundManage.eSeCategory.Btn_Decide );
		} else if( GameMenu.CheckButton(GameMenu.eBtn.GameOver_Select) == true ) {
			mSelectFlag = true;
			mResult = eResult.StageSelect;
			CSoundManage.Play( CSoundManage.eSeCategory.Btn_Decide );
		}
	}
}
