/*
 * Holds one high-score record whose mScore also encodes its state: -1 means locked, 0 means opened
 * but not cleared, and any positive value means cleared.
 */
using UnityEngine;

// 高得点情報
class CHighScoreData {
	// メンバ変数--------
	public int mScore = -1;	// スコア
	public int mTime = 0;
	public bool mItemComplete = false;

	//================
	// 自前管理関数群.
	//================
	public CHighScoreData() {
		Init();
	}

	public void Init() {
		mScore = -1;
		mTime = 0;
		mItemComplete = false;
	}
	
	// 実績OPEN状態ならtrue
	public bool IsOpen() {
		return ( mScore >= 0 );
	}

	// 実績OPEN
	public void Open() {
		// Only a locked record is raised to 0, so opening never erases an existing score.
		if( mScore < 0 ) {
			mScore = 0;
		}
	}

	// クリアしているならtrue
	public bool IsCleared() {
		return ( mScore > 0 );
	}
}
