/*
 * Collects the inspector-assigned music and sound-effect clips into g_SndBuf at fixed integer
 * slots during Start and serves them through the static GetAudioClip. A single instance is kept in
 * gpInst, and a newer instance destroys the earlier one when it starts. Callers pass a slot number
 * and get null for any slot with no clip, for any index outside the array, or before an instance
 * has started.
 */
using UnityEngine;

public class KiwiResourceSE : MonoBehaviour {
	/// <summary>
	/// Each clip field is set in the inspector and copied into its g_SndBuf slot when Start runs;
	/// changing a field later does not update the buffer.
	/// </summary>
	[SerializeField] public AudioClip       g_SND_BGM_STAGE01   	= null; // 演出（BGM）：ステージ＿ノーマル
	[SerializeField] public AudioClip       g_SND_BGM_STAGE02   	= null; // 演出（BGM）：ステージ＿ジャングル
	[SerializeField] public AudioClip       g_SND_BGM_STAGE03 	    = null; // 演出（BGM）：ステージ＿大地
	[SerializeField] public AudioClip       g_SND_BGM_STAGE04  	    = null; // 演出（BGM）：ステージ＿大空
	[SerializeField] public AudioClip       g_SND_BGM_STAGE05  	    = null; // 演出（BGM）：ステージ＿竜宮
	[SerializeField] public AudioClip       g_SND_BGM_INVINCIBLE    = null; // 演出（BGM）：無敵状態
	[SerializeField] public AudioClip       g_SND_JNG_game_start   	= null; // 演出（SE）：ゲームスタート
	[SerializeField] public AudioClip       g_SND_JNG_goal   	    = null; // 演出（SE）：ゴール
	[SerializeField] public AudioClip   g_SND_JNG_clock ;	// 演出（SE）：制限時間
	[SerializeField] public AudioClip   g_SND_JNG_keyopen ;	// 演出（SE）：カギを開けた
	[SerializeField] public AudioClip   g_SND_JNG_lifeup ;	// 演出（SE）：1アップ
	[SerializeField] public AudioClip   g_SND_JNG_miss ;	// 演出（SE）：ミス

	[SerializeField] public AudioClip   g_SND_OBJ_WATER_DROP ;	// オブジェクト（SE）：水滴（天井）
	[SerializeField] public AudioClip   g_SND_OBJ_NEEDLE ;	// オブジェクト（SE）：植物とげ
	[SerializeField] public AudioClip   g_SND_OBJ_ENEMY_MOUSE ;	// オブジェクト（SE）：敵（ネズミ）
	[SerializeField] public AudioClip   g_SND_OBJ_ENEMY_CROW ;	// オブジェクト（SE）：敵（カラス）
	[SerializeField] public AudioClip   g_SND_OBJ_ROCK_GROUND ;	// オブジェクト（SE）：岩と地面の接触
	
	[SerializeField] public AudioClip   g_SND_PC_RUN ;	// 主人公（SE）：走る
	[SerializeField] public AudioClip   g_SND_PC_GROUND ;	// 主人公（SE）：主人公着地
	[SerializeField] public AudioClip   g_SND_PC_ROLLING_ATTACK ;	// 主人公（SE）：ローリングアタック
	[SerializeField] public AudioClip   g_SND_PC_GOALJOY ;	// 主人公（SE）：ゴールの喜び
	[SerializeField] public AudioClip   g_SND_PC_DEAD ;	// 主人公（SE）：ミス
	[SerializeField] public AudioClip   g_SND_PC_DEAD_HIT ;	// 主人公（SE）：主人公被ダメ
	[SerializeField] public AudioClip   g_SND_PC_DEAD_FALL ;	// 主人公（SE）：主人公落下
	[SerializeField] public AudioClip   g_SND_PC_INVINCIBLEITEM ;	// 主人公（SE）：無敵状態
	[SerializeField] public AudioClip   g_SND_PC_SCOREITEM ;	// 主人公（SE）：スコアを獲得
	[SerializeField] public AudioClip   g_SND_PC_WATER_DAMAGE ;	// 主人公（SE）：主人公水ダメ
	[SerializeField] public AudioClip   g_SND_PC_BREAKROCK ;	// 主人公（SE）：岩を破壊
	[SerializeField] public AudioClip   g_SND_PC_HOLD_IVY ;	// 主人公（SE）：石につかまる
	[SerializeField] public AudioClip   g_SND_PC_MAKE_IVY ;	// 主人公（SE）：蔦生成
	[SerializeField] public AudioClip   g_SND_PC_PULL_IVY ;	// 主人公（SE）：蔦引っ張る
	[SerializeField] public AudioClip   g_SND_PC_RELEASE_IVY ;	// 主人公（SE）：蔦外れる
	[SerializeField] public AudioClip   g_SND_PC_SNAP_IVY ;	// 主人公（SE）：蔦切れる
	
	[SerializeField] public AudioClip   g_SND_SYS_MENU_CANCEL ;	// システム（SE）：メニュー項目キャンセル
	[SerializeField] public AudioClip   g_SND_SYS_MENU_DECIDE ;	// システム（SE）：メニュー項目決定
	[SerializeField] public AudioClip   g_SND_SYS_MENU_FAIL ;	// システム（SE）：メニュー項目失敗
	[SerializeField] public AudioClip   g_SND_SYS_MENU_SELECT ;	// システム（SE）：メニュー項目選択
	[SerializeField] public AudioClip   g_SND_SYS_SCORE_COUNT ;	// システム（SE）：スコア上げ

	/// <summary>
	/// Replaced in Start with a fresh array of PjGlobal.SND_MAX slots, so inspector contents are
	/// discarded.
	/// </summary>
	[SerializeField] public AudioClip[] g_SndBuf ;	// サウンド辞書

	public static KiwiResourceSE gpInst = null;

	// サウンドデータ
	public static AudioClip GetAudioClip( int idx ) {
		if( gpInst != null ) {
			if( idx >= 0 && idx < gpInst.g_SndBuf.Length ) {
				return gpInst.g_SndBuf[idx];
			}
		}

		return null;
	}

	// 初期化
	void Start () {
		// The old instance is destroyed before this one registers, so GetAudioClip reads from the
		// newest clips.
		if( KiwiResourceSE.gpInst != null ) {//すでに先に起動しているものがあれば破棄する
			GameObject.Destroy( KiwiResourceSE.gpInst );
		}
		KiwiResourceSE.gpInst = this;

		// PjGlobal.SND_MAX must be at least 45, because the highest slot written below is 44.
		g_SndBuf = new AudioClip[PjGlobal.SND_MAX];
		// Slots are cleared so that any number not assigned below, such as 0, 6, 7, 9, 18, 19 or
		// 21, yields null.
		for( int i = 0; i < PjGlobal.SND_MAX; i++ ) {
			g_SndBuf[i] = null;
		}
		// Slot numbers are written out directly rather than taken from an enum, so a clip's number
		// here must match the number callers pass to GetAudioClip. The order of assignments does
		// not matter because each slot is set once.
		g_SndBuf[ 1] = g_SND_BGM_STAGE01 ;
		g_SndBuf[ 2] = g_SND_BGM_STAGE02 ;
		g_SndBuf[ 3] = g_SND_BGM_STAGE03 ;
		g_SndBuf[ 4] = g_SND_BGM_STAGE04 ;
		g_SndBuf[ 5] = g_SND_BGM_STAGE05 ;
		g_SndBuf[ 8] = g_SND_BGM_INVINCIBLE ;
		g_SndBuf[12] = g_SND_JNG_lifeup ;
		g_SndBuf[13] = g_SND_JNG_game_start ;
		g_SndBuf[14] = g_SND_JNG_goal ;
		g_SndBuf[15] = g_SND_JNG_clock ;
		g_SndBuf[22] = g_SND_JNG_keyopen ;
		g_SndBuf[23] = g_SND_JNG_miss ;
		g_SndBuf[11] = g_SND_OBJ_NEEDLE ;
		g_SndBuf[10] = g_SND_OBJ_WATER_DROP ;
		g_SndBuf[17] = g_SND_OBJ_ENEMY_MOUSE ;
		g_SndBuf[16] = g_SND_OBJ_ENEMY_CROW ;
		g_SndBuf[20] = g_SND_OBJ_ROCK_GROUND ;
		g_SndBuf[41] = g_SND_PC_RUN ;
		g_SndBuf[39] = g_SND_PC_GROUND ;
		g_SndBuf[38] = g_SND_PC_ROLLING_ATTACK ;
		g_SndBuf[32] = g_SND_PC_GOALJOY ;
		g_SndBuf[29] = g_SND_PC_DEAD ;
		g_SndBuf[44] = g_SND_PC_DEAD_HIT ;
		g_SndBuf[43] = g_SND_PC_DEAD_FALL ;
		g_SndBuf[40] = g_SND_PC_INVINCIBLEITEM ;
		g_SndBuf[31] = g_SND_PC_SCOREITEM ;
		g_SndBuf[42] = g_SND_PC_WATER_DAMAGE ;
		g_SndBuf[30] = g_SND_PC_BREAKROCK ;
		g_SndBuf[33] = g_SND_PC_HOLD_IVY ;
		g_SndBuf[34] = g_SND_PC_MAKE_IVY ;
		g_SndBuf[35] = g_SND_PC_PULL_IVY ;
		g_SndBuf[36] = g_SND_PC_RELEASE_IVY ;
		g_SndBuf[37] = g_SND_PC_SNAP_IVY ;
		g_SndBuf[24] = g_SND_SYS_MENU_CANCEL ;
		g_SndBuf[25] = g_SND_SYS_MENU_DECIDE ;
		g_SndBuf[26] = g_SND_SYS_MENU_FAIL ;
		g_SndBuf[27] = g_SND_SYS_MENU_SELECT ;
		g_SndBuf[28] = g_SND_SYS_SCORE_COUNT ;

	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
