// 簡易的なスタート演出用スクリプト

using UnityEngine;

public class StartScene : MonoBehaviour {
	void Start() {
		mCnt = 0;
	}	

	void Update() {
		mCnt += 1;
		// Loads the main menu on the second Update, after one frame has been shown.
		if (mCnt == 2) {
			Application.LoadLevel("KiwiMainMenu");
		}
	}

	int mCnt;
};
