/*
 * Holds the shared state and identifiers for the game's score and achievement handling. It keeps
 * static buffers for a challenge's base score and name, and private enumerations that number the
 * achievements, per-stage challenge leaderboards and overall leaderboards from zero. The working
 * helpers map a chapter and stage to a flat index, decide whether a flat stage index has a
 * challenge leaderboard (only when iOSSystem reports OS6 support), and turn a formatted score
 * string back into an integer.
 */
using UnityEngine;

public class GameCenter : MonoBehaviour
{
	// ゲームセンター関連
	public Transform gpGameCenterManager = null;

	// インスタンス
	public static GameCenter gpInst = null;

	// 基準スコア
	public static int mChallengeBuffer_Score = 0;

	// 名前
	public static string mChallengeBuffer_Name;


	// アチーブメント

	private enum eAchievement
	{
		/// <summary>
		/// Numbered from 0 with no gaps, so Max equals the count of the 35 entries above it and can
		/// size arrays indexed by this enum.
		/// </summary>
		kiwi_ACclear_main02 = 0,
		kiwi_ACclear_main04,
		kiwi_ACclear_main06,
		kiwi_ACclear_main08,
		kiwi_ACclear_main10,
		kiwi_ACclear_extra02,
		kiwi_ACclear_extra04,
		kiwi_ACclear_extra06,
		kiwi_ACclear_extra08,
		kiwi_ACclear_extra10,
		kiwi_ACcomp_main05,
		kiwi_ACcomp_main10,
		kiwi_ACcomp_main20,
		kiwi_ACcomp_main30,
		kiwi_ACcomp_main40,
		kiwi_ACcomp_main50,
		kiwi_ACcomp_extra05,
		kiwi_ACcomp_extra10,
		kiwi_ACcomp_extra20,
		kiwi_ACcomp_extra30,
		kiwi_ACcomp_extra40,
		kiwi_ACcomp_extra50,
		kiwi_ACcomp_gold10,
		kiwi_ACcomp_gold30,
		kiwi_ACcomp_gold50,
		kiwi_ACcomp_gold70,
		kiwi_ACcomp_gold100,
		kiwi_ACget_mainBronze,
		kiwi_ACget_mainSilver,
		kiwi_ACget_mainGold,
		kiwi_ACget_extraBronze,
		kiwi_ACget_extraSilver,
		kiwi_ACget_extraGold,
		kiwi_ACscore_Grate,
		kiwi_ACscore_Ultra,
		Max
	};


	public static void OpenLeaderBoard()
	{
	}

	public static void OpenAchievement()
	{
	}

	public static void OpenChallenge()
	{
	}


	// アチーブメントチャレンジ

	private enum eChallenge
	{
		/// <summary>
		/// Each of the ten main stages takes five consecutive slots, so an entry's value is
		/// (stage-1)*5 + (slot-1), and kiwi_LBCscore_Max is 50. This is the same layout ConvStageNo
		/// produces.
		/// </summary>
		kiwi_LBCscore_main01_01 = 0,	// ターゲット 100%
		kiwi_LBCscore_main01_02,		// ターゲット アイテム100%
		kiwi_LBCscore_main01_03,		// ターゲット ミス回数
		kiwi_LBCscore_main01_04,		// 経過時間
		kiwi_LBCscore_main01_05,		// 最大スコア

		kiwi_LBCscore_main02_01,		// ターゲット 100%
		kiwi_LBCscore_main02_02,		// ターゲット アイテム100%
		kiwi_LBCscore_main02_03,		// ターゲット ミス回数
		kiwi_LBCscore_main02_04,		// 経過時間
		kiwi_LBCscore_main02_05,		// 最大スコア

		kiwi_LBCscore_main03_01,		// ターゲット 100%
		kiwi_LBCscore_main03_02,		// ターゲット アイテム100%
		kiwi_LBCscore_main03_03,		// ターゲット ミス回数
		kiwi_LBCscore_main03_04,		// 経過時間
		kiwi_LBCscore_main03_05,		// 最大スコア

		kiwi_LBCscore_main04_01,		// ターゲット 100%
		kiwi_LBCscore_main04_02,		// ターゲット アイテム100%
		kiwi_LBCscore_main04_03,		// ターゲット ミス回数
		kiwi_LBCscore_main04_04,		// 経過時間
		kiwi_LBCscore_main04_05,		// 最大スコア

		kiwi_LBCscore_main05_01,		// ターゲット 100%
		kiwi_LBCscore_main05_02,		// ターゲット アイテム100%
		kiwi_LBCscore_main05_03,		// ターゲット ミス回数
		kiwi_LBCscore_main05_04,		// 経過時間
		kiwi_LBCscore_main05_05,		// 最大スコア

		kiwi_LBCscore_main06_01,		// ターゲット 100%
		kiwi_LBCscore_main06_02,		// ターゲット アイテム100%
		kiwi_LBCscore_main06_03,		// ターゲット ミス回数
		kiwi_LBCscore_main06_04,		// 経過時間
		kiwi_LBCscore_main06_05,		// 最大スコア


		kiwi_LBCscore_main07_01,		// ターゲット 100%
		kiwi_LBCscore_main07_02,		// ターゲット アイテム100%
		kiwi_LBCscore_main07_03,		// ターゲット ミス回数
		kiwi_LBCscore_main07_04,		// 経過時間
		kiwi_LBCscore_main07_05,		// 最大スコア

		kiwi_LBCscore_main08_01,		// ターゲット 100%
		kiwi_LBCscore_main08_02,		// ターゲット アイテム100%
		kiwi_LBCscore_main08_03,		// ターゲット ミス回数
		kiwi_LBCscore_main08_04,		// 経過時間
		kiwi_LBCscore_main08_05,		// 最大スコア

		kiwi_LBCscore_main09_01,		// ターゲット 100%
		kiwi_LBCscore_main09_02,		// ターゲット アイテム100%
		kiwi_LBCscore_main09_03,		// ターゲット ミス回数
		kiwi_LBCscore_main09_04,		// 経過時間
		kiwi_LBCscore_main09_05,		// 最大スコア

		kiwi_LBCscore_main10_01,		// ターゲット 100%
		kiwi_LBCscore_main10_02,		// ターゲット アイテム100%
		kiwi_LBCscore_main10_03,		// ターゲット ミス回数
		kiwi_LBCscore_main10_04,		// 経過時間
		kiwi_LBCscore_main10_05,		// 最大スコア

		kiwi_LBCscore_Max,
	};

	private enum eLeaderboard
	{
		/// <summary>
		/// Numbered from 0, so Max is 3, the count of overall leaderboards.
		/// </summary>
		kiwi_LBscore_TrialAll = 0,
		kiwi_LBscore_mainAll,
		kiwi_LBscore_extraAll,
		Max
	};


	private static int ConvStageNo(int chapter,int stage)
	{
		// Both arguments are 1-based and stage is expected in 1..5. For example, chapter 3 and
		// stage 2 give 2*5+1 = 11, which is kiwi_LBCscore_main03_02. A stage of 6 would overlap
		// the next chapter, since (1,6) and (2,1) both give 5.
		return (chapter-1)*5+(stage-1);
	}


	public static void UploadAchievement()
	{
	}

	public static void UploadLeaderboard()
	{
	}

	public static void UploadLeaderboardChallenge(int stage_no, int score)
	{
	}

	public static void InitSendChallenge(int stage_no, int score)
	{
	}

	public static void RequestChallenge()
	{
	}

	// チャレンジ内容を確認する
	public static bool CheckChallenge()
	{
		return (false);
	}


	// ゲームセンタのデータをクリアする
	public static void ClearGameCenter()
	{
	}


	public static void InitShowReview( bool is_show )
	{
	}

	public static bool ExecShowReview()
	{
		return (false);
	}


	// リザルトを確認する
	public static void InitShowResult( bool is_show,int score )
	{
	}
	public static bool ExecShowResult()
	{
		return (false);
	}


	// 対応リーダーボードを有するステージ
	public static bool CheckChallengeStage( int stage_no )
	{
		// iOS6以下は無視する
		if ( !iOSSystem.IsEnableUpdateOS6() ) {
			// The OS check comes first, so on systems without OS6 support no stage reports a
			// challenge leaderboard, whatever its number.
			return (false);
		}

		// The int is cast straight to eChallenge, so any value outside the 22 listed cases,
		// including negatives and 50 or more, falls to default and returns false. The order of the
		// case labels has no effect.
		switch( (eChallenge)( stage_no ) ) {
		case eChallenge.kiwi_LBCscore_main08_03:
		case eChallenge.kiwi_LBCscore_main08_04:
		case eChallenge.kiwi_LBCscore_main08_05:
		case eChallenge.kiwi_LBCscore_main09_01:
		case eChallenge.kiwi_LBCscore_main09_05:
		case eChallenge.kiwi_LBCscore_main10_02:
		case eChallenge.kiwi_LBCscore_main10_05:
		case eChallenge.kiwi_LBCscore_main03_01:
		case eChallenge.kiwi_LBCscore_main03_02:
		case eChallenge.kiwi_LBCscore_main03_05:
		case eChallenge.kiwi_LBCscore_main04_02:
		case eChallenge.kiwi_LBCscore_main04_03:
		case eChallenge.kiwi_LBCscore_main05_01:
		case eChallenge.kiwi_LBCscore_main05_05:
		case eChallenge.kiwi_LBCscore_main06_02:
		case eChallenge.kiwi_LBCscore_main06_04:
		case eChallenge.kiwi_LBCscore_main07_01:
		case eChallenge.kiwi_LBCscore_main07_03:
		case eChallenge.kiwi_LBCscore_main01_01:
		case eChallenge.kiwi_LBCscore_main01_04:
		case eChallenge.kiwi_LBCscore_main02_01:
		case eChallenge.kiwi_LBCscore_main02_02:
			return (true);
		default:
			return (false);
		}
	}

	// フォーマットスコアを数値に変換する
	public  static int ConvFormatScore(string formattedValue)
	{
		// Builds the value from the decimal digits before the first '.', skipping any other
		// character. For example, "1,234.5" gives 1234. An empty string gives 0, and a null string
		// throws when Length is read.
		int score = 0;
		for ( int pos=0;pos<formattedValue.Length;pos++ ) {
			// Stopping at the first '.' drops the fractional part rather than adding its digits to
			// the integer.
			if ( formattedValue[pos] == '.' ) {
				break;
			}
			// -1 marks a character that is not a digit, so separators and signs leave score
			// unchanged.
			int cipher=-1;
			switch( formattedValue[pos] ) {
			case '0':
				cipher=0;
				break;
			case '1':
				cipher=1;
				break;
			case '2':
				cipher=2;
				break;
			case '3':
				cipher=3;
				break;
			case '4':
				cipher=4;
				break;
			case '5':
				cipher=5;
				break;
			case '6':
				cipher=6;
				break;
			case '7':
				cipher=7;
				break;
			case '8':
				cipher=8;
				break;
			case '9':
				cipher=9;
				break;
			default:
			break;
			}
			if ( cipher > -1 ) {
				// Shifts the digits read so far one decimal place left before adding the new
				// digit. Reading "12", score goes 0→1, then 1*10+2 = 12.
				score *= 10;
				score += cipher;
			}
		}
		return (score);
	}
}
