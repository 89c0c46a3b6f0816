/*
 * Decides whether the game runs as a trial and returns the fixed list of stage numbers playable in
 * it. A trial applies when g_TrialGameFlag forces it or the full game is not unlocked.
 */
using UnityEngine;

public class TrialManage {
	//---------
	// 定数等
	public static bool g_TrialGameFlag = false;		//試用体験の場合 or リリース版でも体験してみる場合 true

	public const int TRIAL_STAGE_MAX = 5;

	public static readonly int[] TRIAL_STAGE_IDX_BUF = {
		0, 1, 5, 6, 10,
	};

	////////////////////////////////////////////////////
	/// 関数

	//-------
	// 試用体験かを判定
	public static bool IsTrialGame() {
		return g_TrialGameFlag || !GlobalDataManage.IsFullGame();
	}
	public static void SetTrialGame(bool flg) {
		g_TrialGameFlag = flg;
	}

	//-------
	// お試しステージの取得系
	public static int GetTrialStageMax() {
		return TRIAL_STAGE_MAX;
	}
	public static int GetTrialStageNo(int idx) {
		if ((idx < 0) || (idx >= TRIAL_STAGE_MAX)) {
			// An out-of-range index falls back to the first trial stage.
			idx = 0;
		}

		return TRIAL_STAGE_IDX_BUF[idx];
	}
	public static int GetTrialNextStageNo(int stg_no) {
		for (int i=0; i<GetTrialStageMax(); i++) {
			if (stg_no == GetTrialStageNo(i)) {
				int tmp = i + 1;
				if (tmp >= GetTrialStageMax()) {
					tmp = 0;		//終了で先頭へループ
				}
				return GetTrialStageNo(tmp);
			}
		}

		// A stage not on the list also leads to the first trial stage.
		return GetTrialStageNo(0);
	}

	//-------
	// 次のステージが生成可能かチェック
	public static bool CheckTrialNextStageOK(int stg_no) {
		for (int i=0; i<GetTrialStageMax(); i++) {
			int tmp_no = GetTrialStageNo(i);
			if (stg_no == tmp_no) {
				return true;
			}

			// A listed stage is allowed only if every listed stage before it is cleared; e.g.
			// stage 5 needs 0 and 1 cleared.
			if (!GlobalDataManage.CheckStageClear(tmp_no)) {
				return false;
			}
		}

		return false;
	}
}
