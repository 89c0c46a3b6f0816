/*
 * Drives the in-game heads-up display and its pop-up menus on NGUI. It scales the whole UI to the
 * screen and draws score, remaining time, chapter/stage, item count and challenge scores as rows
 * of digit sprites. It also spawns pause, game-over, result and tutorial panels under the top
 * panel. Start stores the instance in gpInst, and each public static entry point forwards to it,
 * doing nothing or returning a default while gpInst is null. Clicks reach mOnClickBuf through the
 * OnClick_ callbacks, and Exec must run once per cycle to move them into mBtnFlagBuf, which
 * CheckButton reads.
 */
using UnityEngine;
//=============================================================================
/*! @file   GameMenu.cs
@brief  ゲームメニュー用スクリプト
*/
//=============================================================================
public class GameMenu : MonoBehaviour {
    // ボタン行動判定
    public enum eBtn {
        /// <summary>
        /// Each value indexes mOnClickBuf and mBtnFlagBuf, and Max gives their length, so a new
        /// button goes before Max and needs its own OnClick_ callback that raises its slot.
        /// </summary>
        Pause = 0,      // ポーズ
        Pause_Play,     // ポーズ＞プレイ
        Pause_Retry,    // ポーズ＞リトライ
        Pause_Select,   // ポーズ＞セレクト
        GameOver_Retry, // ゲームオーバー＞リトライ
        GameOver_Select,// ゲームオーバー＞セレクト
        Result_Next,    // リザルト＞ネクスト
        Result_Retry,   // リザルト＞リトライ
        Result_Select,  // リザルト＞セレクト
        Result_Challenge,// リザルト＞チャレンジ
        Max,
    }
    // お知らせ要素
    public enum eInfo {
        /// <summary>
        /// The order must match the sprite-name table in ChangeInfo, which is indexed by the
        /// numeric value; Max is both that table's size and the upper bound checked there.
        /// </summary>
        Ready = 0,
        Start,
        Miss,
        Clear,
        Timeup,
        Max,
    }

    // 定数
    private const int ePanel_Score = 0;         // スコア
    /// <summary>
    /// These constants index mNodeBuf, and setDrawSwitchCore walks every index below ePanel_Max, so
    /// Start must fill each of those slots.
    /// </summary>
    private const int ePanel_ChapterTime = 1;   // チャプター＋時間
    private const int ePanel_Item = 2;          // アイテム数
    private const int ePanel_ChallengeEnemy = 3;// チャレンジ：アクア勝負
    private const int ePanel_ChallengePlayer = 4;// チャレンジ：クロ勝負
    private const int ePanel_Max = 5;
    /// <summary>
    /// Reference resolution for the layout; Start divides the screen size by these to get
    /// mBaseScale.
    /// </summary>
    private const float BASE_SCREEN_WIDTH = 1024.0f;
    private const float BASE_SCREEN_HEIGHT = 768.0f;

    // インスペクタ上でセットする変数
    public GameObject   m_TopPanel;         // トップパネル
    /// <summary>
    /// Start sizes the score digit buffer by the total number of UISprites under this node and
    /// looks them up as Sprite_num_0, Sprite_num_1 and so on.
    /// </summary>
    public GameObject   m_NodeScore;        // スコア
    public GameObject   m_NodeItem;         // アイテム数
    public GameObject   m_NodeChapterTime;  // チャプター＋時間
    /// <summary>
    /// Must contain a child named Button_Pause; its BoxCollider, if present, defines
    /// mPauseButtonRect.
    /// </summary>
    public GameObject   m_NodePause;        // ポーズボタン
    public GameObject   m_NodeInfo;         // お知らせ
    /// <summary>
    /// Needs children named Texture and Texture_BG with UITexture components for createTutorial.
    /// </summary>
    public GameObject   m_NodeTutorial;     // チュートリアル
    public GameObject   m_NodeChallenge;    // チャレンジ
    public GameObject   m_NodeChallengeEnemy;// アクア
    public GameObject   m_NodeChallengePlayer;// クロ
    /// <summary>
    /// Instantiated by createPauseMenuCore, which needs children Spr_BG, Button_Select,
    /// Button_Play, Button_Retry and Button_Challenge, each button with a Background sprite.
    /// </summary>
    public GameObject   m_PrefPauseMenu;    // ポーズメニューのプレハブ
    public GameObject   m_PrefResultMenu;   // リザルトメニュー用プレハブ
    
    /// <summary>
    /// Holds the five HUD panels at the ePanel_ indices so they can be shown or hidden in one loop.
    /// </summary>
    private GameObject[] mNodeBuf;          // ゲームオブジェクトバッファ
    private UISprite[] mScoreBuf;           // スコア用スプライトのバッファ
    private UISprite[] mTimeBuf;            // 時間用スプライトのバッファ
    /// <summary>
    /// Two sprites for the chapter number; mChapTop is shifted once the number reaches 10.
    /// </summary>
    private UISprite[] mChapChapBuf;        // チャプター用の＊＊チャプターのバッファ
    private UISprite[] mChapStgBuf;         // チャプター用の＊＊ステージのバッファ
    private UISprite[] mItemCntBuf;         // アイテム数用スプライトのバッファ
    private UISprite[] mChallengeEnemyBuf;  // アクア勝負用スプライトのバッファ
    private UISprite[] mChallengePlayerBuf; // クロ勝負用スプライトのバッファ
    /// <summary>
    /// Parent of the chapter digits, moved right for larger chapter numbers in updateChapStageCore.
    /// </summary>
    private Transform mChapTop;             // チャプターのトップ 

    /// <summary>
    /// Smaller of the width and height ratios to 1024x768, applied as this object's uniform scale;
    /// dividing a pixel size by it gives local UI units.
    /// </summary>
    private float       mBaseScale;     // 基準のスケール
    /// <summary>
    /// These cached values start at -1 in Start, and each update method redraws only when the new
    /// value differs, so the first different value always draws.
    /// </summary>
    private int         mScore;         // スコア
    private int         mTime;          // 残り時間
    private int         mChap_Chap;     // チャプター：＊＊チャプター
    private int         mChap_Stg;      // チャプター：＊＊ステージ
    private int         mItemCnt;       // アイテム数
    private int         mChallengeEnemy;// アクアスコア
    private int         mChallengePlayer;// クロスコア
    /// <summary>
    /// Starts true to match the panels' initial active state; setDrawSwitchCore acts only on a
    /// change.
    /// </summary>
    private bool        mDrawSwitch;    // 描画スイッチ
    /// <summary>
    /// Snapshot of clicks, indexed by eBtn, that CheckButton reads; rewritten on each updateButton.
    /// </summary>
    private bool[]      mBtnFlagBuf;    // ボタンフラグ
    /// <summary>
    /// Clicks gathered from callbacks and ForcePause since the last updateButton, which copies and
    /// then clears them.
    /// </summary>
    private bool[]      mOnClickBuf;    // ボタンクリックフラグ
    /// <summary>
    /// Shared by the pause, game-over and result selection menus; their Delete methods destroy
    /// whatever is held, and ForcePause is blocked while it is non-null.
    /// </summary>
    private GameObject  mPauseMenuObj;  // ポーズメニュー用オブジェクト
    /// <summary>
    /// Pause button area in pixels with y growing downward; zero size when the button has no
    /// BoxCollider.
    /// </summary>
    private Rect        mPauseButtonRect;// ポーズボタンの矩形

    private UISprite    mInfo;          // おしらせスプライト

    /// <summary>
    /// Stored key visibility, which setScoreEnable combines with its own flag.
    /// </summary>
    private bool        mKeyEnable;     // キー表示可能フラグ
    private UISprite    mKeySprite;     // キー用スプライト

    private bool        mChallengeEnable;// チャレンジ表示可能フラグ
    private UISprite    mChallengeSprite;// チャレンジ用スプライト
    private UISprite    mChallengeIconEnemy;// アクア(敵)マーク用スプライト
    private UISprite    mChallengeIconPlayer;// クロ(自分)マーク用スプライト
    /// <summary>
    /// Time accumulated toward the next icon frame swap; the swap happens once it passes 0.2.
    /// </summary>
    private float       mChallengeIconEnemySec; // アクア(敵)のアニメ補間値
    private float       mChallengeIconPlayerSec; // クロ(自分)のアニメ補間値
    /// <summary>
    /// Alternates between 0 and 1 and is appended to the icon sprite name.
    /// </summary>
    private int         mChallengeIconEnemyType; // アクアマークのアニメタイプ
    private int         mChallengeIconPlayerType;// クロマークのアニメタイプ
    /// <summary>
    /// Icon x for a score of zero; scores move both icons from here.
    /// </summary>
    private float       mChallengeIconDefaultX;  // マークの位置基準
    /// <summary>
    /// Switched with the challenge display and by setScoreEnable, and gates the icon frame
    /// animation.
    /// </summary>
    private bool        mChallengeIconAnime;    // マークの移動を更新するかどうか

    /// <summary>
    /// Root of the spawned result menu, returned by CreateResultMenu and destroyed by
    /// DeleteResultMenu.
    /// </summary>
    private GameObject  mResultMenuObj; // リザルトメニューのプレハブ

    /// <summary>
    /// Set in Start and cleared in OnDestroy only if it still points at the destroyed object, so
    /// the most recently started GameMenu is the one the static methods drive.
    /// </summary>
    public static GameMenu gpInst = null;

	//---------------------------------------------------------------
    //! @brief  開始時処理
	//---------------------------------------------------------------
	void Start () {
        // Published first so the static methods can reach this object; calls made before Start
        // runs do nothing.
        gpInst = this;
        
        mDrawSwitch = true;
        // Both buffers are sized by eBtn.Max and cleared so no click is reported before one
        // happens.
        mBtnFlagBuf = new bool[(int)eBtn.Max];
        mOnClickBuf = new bool[(int)eBtn.Max];
        for( int i = 0; i < (int)eBtn.Max; i++ ){
            mBtnFlagBuf[i] = false;
            mOnClickBuf[i] = false;
        }
        mPauseMenuObj = null;
        mResultMenuObj = null;

        // 基準の倍率を算出
        float scale_w = (float)UnityEngine.Screen.width / BASE_SCREEN_WIDTH;
        float scale_h = (float)UnityEngine.Screen.height / BASE_SCREEN_HEIGHT;
        // Taking the smaller ratio keeps the whole 1024x768 layout on screen: at 1920x1080 the
        // ratios are 1.875 and 1.40625, so mBaseScale is 1.40625 and width is left over.
        mBaseScale = scale_w < scale_h ? scale_w : scale_h;
        // NGUIが1pixel=1unityでの表示なため、基準の大きさの青1にスケールを設定しておく
        this.transform.localScale = new Vector3(
            mBaseScale,
            mBaseScale,
            mBaseScale );
            
        // 各ノードをまとめたり
        mNodeBuf = new GameObject[ePanel_Max];
        // Order follows the ePanel_ constants; setDrawSwitchCore relies on every slot being
        // filled.
        mNodeBuf[ePanel_Score] = m_NodeScore;
        mNodeBuf[ePanel_ChapterTime] = m_NodeChapterTime;
        mNodeBuf[ePanel_Item] = m_NodeItem;
        mNodeBuf[ePanel_ChallengeEnemy] = m_NodeChallengeEnemy;
        mNodeBuf[ePanel_ChallengePlayer] = m_NodeChallengePlayer;
        Transform tr;
        // ポーズボタン
        tr = m_NodePause.transform.Find("Button_Pause");
        // Registers OnClick_Pause on this object, by method name, as the pause button's click
        // handler.
        MainMenuUtil.AddOnClick( tr.gameObject, this.gameObject, "OnClick_Pause" );
        calcPauseButtonRect();
        setPauseEnable(false);

        // お知らせ
        mInfo = m_NodeInfo.GetComponentInChildren<UISprite>();
        // The notice starts hidden until ActiveInfo(true) is called.
        mInfo.gameObject.SetActive(false);

        // スコア
        UISprite[] buf = mNodeBuf[ePanel_Score].GetComponentsInChildren<UISprite>();
        // The buffer length is the total number of sprites under the score node, and slot i is the
        // one named Sprite_num_i; a sprite with any other name leaves a slot null.
        mScoreBuf = new UISprite[buf.Length];
        for (int i = 0; i < mScoreBuf.Length; i++ ) {
            mScoreBuf[i] = FindSprite( buf, "Sprite_num_" + i );
        }
        // チャレンジ
        // アクア勝負
        buf = mNodeBuf[ePanel_ChallengeEnemy].GetComponentsInChildren<UISprite>();
        mChallengeEnemyBuf = new UISprite[buf.Length];
        for (int i = 0; i < mChallengeEnemyBuf.Length; i++) {
            mChallengeEnemyBuf[i] = FindSprite(buf, "Sprite_num_" + i);
            // Challenge digits start hidden; SetNumber turns on only the ones it uses.
            mChallengeEnemyBuf[i].gameObject.SetActive(false);
        }
        // クロ勝負
        buf = mNodeBuf[ePanel_ChallengePlayer].GetComponentsInChildren<UISprite>();
        mChallengePlayerBuf = new UISprite[buf.Length];
        for (int i = 0; i < mChallengePlayerBuf.Length; i++) {
            mChallengePlayerBuf[i] = FindSprite(buf, "Sprite_num_" + i);
            mChallengePlayerBuf[i].gameObject.SetActive(false);
        }
        // チャプター＋時間
        buf = mNodeBuf[ePanel_ChapterTime].GetComponentsInChildren<UISprite>();
        // Time always uses three digit sprites, Sprite_Time_0 to Sprite_Time_2, found in the
        // chapter-and-time node's sprite list.
        mTimeBuf = new UISprite[3];
        for (int i = 0; i < mTimeBuf.Length; i++) {
            mTimeBuf[i] = FindSprite( buf, "Sprite_Time_" + i );
        }
        // チャプタ
        mChapChapBuf = new UISprite[2];
        mChapChapBuf[0] = FindSprite( buf, "Sprite_Chap0" );
        mChapChapBuf[1] = FindSprite( buf, "Sprite_Chap1" );
        mChapStgBuf = new UISprite[1];
        mChapStgBuf[0] = FindSprite( buf, "Sprite_Stage0" );
        // The Chap child, which updateChapStageCore moves to make room for wider chapter numbers.
        mChapTop = mNodeBuf[ePanel_ChapterTime].transform.Find("Chap");

        // アイテム数
        buf = mNodeBuf[ePanel_Item].GetComponentsInChildren<UISprite>();
        mItemCntBuf = new UISprite[2];
        mItemCntBuf[0] = FindSprite( buf, "Sprite_cnt_0" );
        mItemCntBuf[1] = FindSprite( buf, "Sprite_cnt_1" );

        // キー
        mKeyEnable = false;
        // The key sprite is a sibling of the item node, found through the item node's parent.
        mKeySprite = mNodeBuf[ePanel_Item].transform.parent.Find("Sprite_Key").GetComponent<UISprite>();
        setKeyEnable(false);

        // チャレンジ
        mChallengeEnable = false;
        mChallengeSprite = m_NodeChallenge.transform.Find("Sprite_Challenge").GetComponent<UISprite>();
        mChallengeSprite.gameObject.SetActive(false);
        // アクア(相手)マーク
        mChallengeIconEnemy = m_NodeChallenge.transform.Find("Sprite_IconEnemy").GetComponent<UISprite>();
        mChallengeIconEnemy.gameObject.SetActive(false);
        mChallengeIconEnemySec = 0.0f;
        mChallengeIconEnemyType = 0;
        // クロ(自分)マーク
        mChallengeIconPlayer = m_NodeChallenge.transform.Find("Sprite_IconPlayer").GetComponent<UISprite>();
        mChallengeIconPlayer.gameObject.SetActive(false);
        mChallengeIconPlayerSec = 0.0f;
        mChallengeIconPlayerType = 0;
        // 位置基準
        mChallengeIconDefaultX = mChallengeIconPlayer.gameObject.transform.localPosition.x;
        mChallengeIconAnime = false;

        // 更新チェック用の初期化
        mScore = -1;
        mTime = -1;
        mChap_Chap = -1;
        mChap_Stg = -1;
        mItemCnt = -1;
        mChallengeEnemy = -1;
        mChallengePlayer = -1;
        // 各部を全て更新
        updateScoreCore(0);
        // Returns at once here, since mChallengeEnable is still false; the challenge rows first
        // draw after SetChallengeEnable(true).
        updateChallengeScoreCore(0, 0);
        updateTimeCore(300);
        updateChapStageCore(1, 1);
        // This equals the -1 cache, so nothing is drawn, and the item sprites keep their scene
        // state until a different count arrives.
        updateItemCntCore(-1);
        
        // チュートリアルの削除
        deleteTutorial();

        // When GlobalDataManage reports a non-full game, the score panel moves by (-159, -60) and
        // the chapter/time panel by (-320, +10) in local units, with ofs at 1.
        if (!GlobalDataManage.IsFullGame()) {
            // ライトバージョンの場合はスコア表示をプレミアムと部品の間に持ってくる
            Vector3 pos;
            float ofs = 1.0f;

            // スコア表示位置調整（仮座標）
            {
                pos = mNodeBuf[ePanel_Score].transform.localPosition;
                pos.x -= 159.0f * ofs;
                pos.y -= 60.0f * ofs;
                mNodeBuf[ePanel_Score].transform.localPosition = pos;
            }

            // チャプタ、タイム　表示位置調整（仮座標）
            {
                pos = mNodeBuf[ePanel_ChapterTime].transform.localPosition;
                pos.x -= 320.0f * ofs;
                pos.y += 10.0f * ofs;
                mNodeBuf[ePanel_ChapterTime].transform.localPosition = pos;
            }
        }
	}
    
    //---------------------------------------------------------------
    //! @brief  名前から該当するスプライトを返す
    //---------------------------------------------------------------
    private static UISprite FindSprite( UISprite[] sprite_buf, string name ) {
        // Linear search by GameObject name that returns the first match, or null for a null buffer
        // or no match; callers use the result unguarded, so the named child must exist.
        if( sprite_buf != null ) {
            foreach( var sp in sprite_buf ) {
                if( sp.gameObject.name == name ) {
                    return sp;
                }
            }
        }
        return null;
    }
    
    //---------------------------------------------------------------
    //! @brief  終了時処理
    //---------------------------------------------------------------
    private void OnDestroy() {
        // Clears the static only if it still refers to this object, so destroying an older
        // instance leaves a newer one reachable.
        if( this == gpInst ) {
            gpInst = null;
        }
    }

    //---------------------------------------------------------------
    //! @brief  スプライトの数字変更
    //! @param[in]  種類が違うスプライト達
    //! @param[in]  変更する数値
    //---------------------------------------------------------------
    public static void SetNumber( UISprite[] num_buf, int val, bool zero_flag = false, bool minus_ok = false )    {
        // Negative values are drawn only when minus_ok is set: the magnitude is drawn and a minus
        // sprite follows the digits.
        bool minus_check = false;
        if( minus_ok && 0 > val ) {
            minus_check = true;
            val = -val;
        }
        var num = num_buf.Length;
        // MenuUtilEx.ConvertNum gets the value, the number of sprites available and zero_flag, and
        // the length of its result decides how many sprites show digits; only the time display
        // passes zero_flag as true.
        var num_val = MenuUtilEx.ConvertNum( val, num, zero_flag );
        int i = 0;
        for( ; i < num_val.Length; i++ ) {
            // Sprite i shows element i of that result, appended to the digit sprite prefix, and
            // MakePixelPerfect resizes it to the new sprite.
            num_buf[i].spriteName = "kiwi_StageNumS" + (num_val[i].ToString());
            num_buf[i].MakePixelPerfect();
            num_buf[i].gameObject.SetActive(true);
        }
        // マイナスを最後から一つ前に入れる
        if( minus_check ) {
            // Goes in the first slot after the digits, so a negative value needs one more sprite
            // than its digit count.
            num_buf[i].spriteName = "kiwi_StageNumSminus";
            num_buf[i].MakePixelPerfect();
            num_buf[i].gameObject.SetActive(true);
            i++;
        }
        // Every remaining sprite is hidden, so a shorter number leaves no digits from a longer one
        // behind.
        for( ; i < num; i++ ) {
            num_buf[i].gameObject.SetActive(false);
        }
    }
    
    //---------------------------------------------------------------
    //! @brief  描画設定
    //---------------------------------------------------------------
    public static void SetDrawSwitch( bool flg ) {
        // Like the other static entry points below, this forwards to the live instance and does
        // nothing when gpInst is null.
        if( gpInst != null ) {
            gpInst.setDrawSwitchCore(flg);
        }
    }
    //---------------------------------------------------------------
    //! @brief  スコア更新
    //---------------------------------------------------------------
    public static void UpdateScore( int score ) {
        if( gpInst != null ) {
            gpInst.updateScoreCore( score );
        }
    }
    //---------------------------------------------------------------
    //! @brief  チャレンジスコア更新
    //---------------------------------------------------------------
    public static void UpdateChallengeScore( int player_score, int enemy_score ) {
        if (gpInst != null) {
            gpInst.updateChallengeScoreCore( player_score, enemy_score );
        }
    }
    //---------------------------------------------------------------
    //! @brief  残り時間更新
    //---------------------------------------------------------------
    public static void UpdateTime( int time ) {
        if( gpInst != null ) {
            gpInst.updateTimeCore( time );
        }
    }
    //---------------------------------------------------------------
    //! @brief  チャプタとステージの更新
    //---------------------------------------------------------------
    public static void UpdateChapStage( int chap_idx, int stage_idx ) {
        if( gpInst != null ) {
            gpInst.updateChapStageCore( chap_idx, stage_idx );
        }
    }
    //---------------------------------------------------------------
    //! @brief  アイテム数の更新
    //---------------------------------------------------------------
    public static void UpdateItemCnt( int item_cnt ) {
        if( gpInst != null ) {
            gpInst.updateItemCntCore( item_cnt );
        }
    }
    //---------------------------------------------------------------
    //! @brief  スコアの有効フラグ
    //---------------------------------------------------------------
    public static void SetScoreEnable( bool flg ) {
        if( gpInst != null ) {
            gpInst.setScoreEnable( flg );
        }
    }
    //---------------------------------------------------------------
    //! @brief  カギ表示の有効フラグ
    //---------------------------------------------------------------
    public static void SetKeyEnable( bool flg ) {
        if( gpInst != null ) {
            gpInst.setKeyEnable( flg );
        }
    }
    //---------------------------------------------------------------
    //! @brief  チャレンジ用表示の有効フラグ
    //---------------------------------------------------------------
    public static void SetChallengeEnable( bool flg ) {
        if (gpInst != null) {
            gpInst.setChallengeEnable(flg);
        }
    }
    //---------------------------------------------------------------
    //! @brief  お知らせ要素更新
    //---------------------------------------------------------------
    public static void ChangeInfo( eInfo info_id ) {
        if( gpInst != null ) {
            int idx = (int)info_id;
            // Out-of-range ids are ignored and leave the current sprite in place.
            if( 0 <= idx && (int)eInfo.Max > idx ) {
                string[] info_spr_buf = new string[(int)eInfo.Max]{
                    "kiwi_gameReady",
                    "kiwi_gameStart",
                    "kiwi_gameMiss",
                    "kiwi_gameClear",
                    "kiwi_gameTimeup",
                };
                // Only the sprite changes; visibility is left to ActiveInfo and fading to
                // SetInfoAlpha.
                gpInst.mInfo.spriteName = info_spr_buf[idx];
                gpInst.mInfo.MakePixelPerfect();
            }
        }
    }
    //---------------------------------------------------------------
    //! @brief  お知らせ要素①透過度
    //---------------------------------------------------------------
    public static void SetInfoAlpha( float aa ) {
        if( gpInst != null ) {
            // Color is a struct, so it is copied, changed and written back to apply the alpha.
            Color color = gpInst.mInfo.color;
            color.a = aa;
            gpInst.mInfo.color = color;
        }
    }
    //---------------------------------------------------------------
    //! @brief  お知らせ要素①有効化
    //---------------------------------------------------------------
    public static void ActiveInfo( bool flg ) {
        if( gpInst != null ) {
            gpInst.mInfo.gameObject.SetActive( flg );
        }
    }
    //---------------------------------------------------------------
    //! @brief  トップパネル取得
    //---------------------------------------------------------------
    public static GameObject GetTopPanel() {
        if( gpInst != null ) {
            return gpInst.m_TopPanel;
        }
        return null;
    }
    //---------------------------------------------------------------
    //! @brief  ボタン押したフラグを取得
    //---------------------------------------------------------------
    public static bool CheckButton( eBtn btn_idx ) {
        if( gpInst != null ) {
            // Reads the snapshot from the last Exec rather than the live clicks, so a click is
            // reported for one Exec cycle only.
            return gpInst.mBtnFlagBuf[(int)btn_idx];
        }
        return false;
    }
    //---------------------------------------------------------------
    //! @brief  外部処理考慮用ボタン更新処理
    //---------------------------------------------------------------
    public static void Exec() {
        if( gpInst != null ) {
            gpInst.updateButton();
        }
    }
    //---------------------------------------------------------------
    //! @brief  ポーズボタンの有効フラグ
    //---------------------------------------------------------------
    public static void SetPauseEnable( bool flg ) {
        if( gpInst != null ) {
            gpInst.setPauseEnable( flg );
        }
    }
    //---------------------------------------------------------------
    //! @brief  ポーズボタン矩形取得
    //---------------------------------------------------------------
    public static Rect GetPauseButtonRect() {
        if( gpInst != null ) {
            return gpInst.mPauseButtonRect;
        }
        // Zero rect when no GameMenu exists.
        return new Rect(0, 0, 0, 0);
    }
    //---------------------------------------------------------------
    //! @brief  ポーズメニュー生成
    //---------------------------------------------------------------
    public static void CreatePauseMenu() {
        if( gpInst != null ) {
            gpInst.createPauseMenu();
        }
    }
    //---------------------------------------------------------------
    //! @brief  ポーズメニュー削除
    //---------------------------------------------------------------
    public static void DeletePauseMenu() {
        if( gpInst != null ) {
            // Destroys whichever menu mPauseMenuObj holds, whether pause, game-over or result
            // selection.
            GameObject.Destroy( gpInst.mPauseMenuObj );
            gpInst.mPauseMenuObj = null;
        }
    }
    //---------------------------------------------------------------
    //! @brief  ゲームオーバーメニュー生成
    //---------------------------------------------------------------
    public static void CreateGameOverMenu() {
        if( gpInst != null ) {
            gpInst.createGameOverMenu();
        }
    }
    //---------------------------------------------------------------
    //! @brief  ゲームオーバーメニュー削除
    //---------------------------------------------------------------
    public static void DeleteGameOverMenu() {
        if( gpInst != null ) {
            // The game-over menu lives in the same slot as the pause menu, so this clears that
            // shared slot.
            GameObject.Destroy( gpInst.mPauseMenuObj );
            gpInst.mPauseMenuObj = null;
        }
    }
    //---------------------------------------------------------------
    //! @brief  リザルト要素生成
    //---------------------------------------------------------------
    public static GameObject CreateResultMenu() {
        if( gpInst != null ) {
            gpInst.createResultMenu();
            // Returns the new result menu root so the caller can fill it in.
            return gpInst.mResultMenuObj;
        }
        return null;
    }
    //---------------------------------------------------------------
    //! @brief  リザルト要素削除
    //---------------------------------------------------------------
    public static void DeleteResultMenu() {
        if( gpInst != null ) {
            GameObject.Destroy( gpInst.mResultMenuObj );
            gpInst.mResultMenuObj = null;
        }
    }
    
    //---------------------------------------------------------------
    //! @brief  リザルト選択要素生成
    //---------------------------------------------------------------
    public static void CreateResultSelectMenu( bool list_flag, bool retry_flag, bool next_stage_flag, bool challenge_flg ) {
        if( gpInst != null ) {
            gpInst.createResultSelectMenu( list_flag, retry_flag, next_stage_flag, challenge_flg );
        }
    }
    //---------------------------------------------------------------
    //! @brief  リザルト選択要素削除
    //---------------------------------------------------------------
    public static void DeleteResultSelectMenu() {
        if( gpInst != null ) {
            // The result selection menu is also held in mPauseMenuObj.
            GameObject.Destroy( gpInst.mPauseMenuObj );
            gpInst.mPauseMenuObj = null;
        }
    }

    //---------------------------------------------------------------
    //! @brief  チュートリアル生成
    //---------------------------------------------------------------
    public static void CreateTutorial( int idx ) {
        if (gpInst != null) {
            gpInst.createTutorial( idx );
        }
    }
    //---------------------------------------------------------------
    //! @brief  チュートリアル削除
    //---------------------------------------------------------------
    public static void DeleteTutorial() {
        if ( gpInst != null ) {
            gpInst.deleteTutorial();
        }
    }

    //---------------------------------------------------------------
    //! @brief  外部ポーズ呼び出し
    //---------------------------------------------------------------
    public static void ForcePause() {
        // Queues a pause click as if the button were pressed, but only once Start has allocated
        // the buffers and while no menu is held in mPauseMenuObj; it shows up at the next Exec.
        if( gpInst != null && gpInst.mOnClickBuf != null && null == gpInst.mPauseMenuObj ) {
            gpInst.mOnClickBuf[(int)eBtn.Pause] = true;
        }
    }

    //-----------------------------------------------------------
    //! @brief  ボタン更新処理
    //-----------------------------------------------------------
    public void updateButton() {
        // ボタン情報初期化
        for( int i = 0; i < mBtnFlagBuf.Length; i++ ) {
            // Copying then clearing makes each click visible for one cycle; a click arriving after
            // this runs waits for the next call.
            mBtnFlagBuf[i] = mOnClickBuf[i];
            mOnClickBuf[i] = false;
        }
    }

    //---------------------------------------------------------------
    //! @brief  OnClickコールバック関数
    //---------------------------------------------------------------
    // ポーズ
    public void OnClick_Pause( GameObject p_obj ) {
        // These callbacks are registered by name through MainMenuUtil.AddOnClick; each only raises
        // its eBtn slot, and the reaction is left to code polling CheckButton.
        mOnClickBuf[(int)eBtn.Pause] = true;
    }
    // プレイ
    public void OnClick_Pause_Play( GameObject p_obj ) {
        mOnClickBuf[(int)eBtn.Pause_Play] = true;
    }
    // リトライ
    public void OnClick_Pause_Retry( GameObject p_obj ) {
        mOnClickBuf[(int)eBtn.Pause_Retry] = true;
    }
    // セレクト
    public void OnClick_Pause_Select( GameObject p_obj ) {
        mOnClickBuf[(int)eBtn.Pause_Select] = true;
    }
    // ゲームオーバー：リトライ
    public void OnClick_GameOver_Retry( GameObject p_obj ) {
        mOnClickBuf[(int)eBtn.GameOver_Retry] = true;
    }
    // ゲームオーバー：セレクト
    public void OnClick_GameOver_Select( GameObject p_obj ) {
        mOnClickBuf[(int)eBtn.GameOver_Select] = true;
    }
    // リザルト：ネクスト
    public void OnClick_Result_Next( GameObject p_obj ) {
        mOnClickBuf[(int)eBtn.Result_Next] = true;
    }
    // リザルト：リトライ
    public void OnClick_Result_Retry( GameObject p_obj ) {
        mOnClickBuf[(int)eBtn.Result_Retry] = true;
    }
    // リザルト：セレクト
    public void OnClick_Result_Select( GameObject p_obj ) {
        mOnClickBuf[(int)eBtn.Result_Select] = true;
    }
    // リザルト：チャレンジ
    public void OnClick_Result_Challenge( GameObject p_obj ) {
        mOnClickBuf[(int)eBtn.Result_Challenge] = true;
    }

    //-----------------------------------------------------------
    //! @brief  表示切替
    //-----------------------------------------------------------
    private void setDrawSwitchCore( bool flg ) {
        // Acts only on a change of state and toggles the five panels in mNodeBuf.
        if( flg != mDrawSwitch ) {
            mDrawSwitch = flg;
            for( int i = 0; i < ePanel_Max; i++ ) {
                mNodeBuf[i].gameObject.SetActive( flg );
            }
        }
    }

    //-----------------------------------------------------------
    //! @brief  スコア更新
    //-----------------------------------------------------------
    private void updateScoreCore( int score ) {
        // Skips the redraw when unchanged; a negative score gets no minus sign, since minus_ok is
        // false here.
        if( mScore == score ) {
            return;
        }
        mScore = score;
        SetNumber( mScoreBuf, mScore, false, false );
    }
    //-----------------------------------------------------------
    //! @brief  チャレンジスコア更新
    //-----------------------------------------------------------
    private void updateChallengeScoreCore( int player_score, int enemy_score ) {
        // Does nothing while the challenge display is off, including the icon animation.
        if( !mChallengeEnable ) {
            return;
        }
        // プレイヤースコア.
        float def_x = Screen.width - mChallengeIconDefaultX;
        // Units per score point are (Screen.width - mChallengeIconDefaultX) / mBaseScale / 27000;
        // with width 1024, mBaseScale 1 and default x 100, that is 924 / 27000, so a score of
        // 13500 puts the icon at 100 + 462 = 562.
        float player_scale = (1.0f / 27000.0f) * (def_x / mBaseScale);
        if( mChallengePlayer != player_score ) {
            mChallengePlayer = player_score;
            SetNumber( mChallengePlayerBuf, mChallengePlayer, false, true );
            float set_x = mChallengeIconDefaultX + (player_score * player_scale);
            // The player icon sits at y 60 and the enemy icon at y 22; only x follows the score.
            mChallengeIconPlayer.gameObject.transform.localPosition = new Vector3(set_x, 60.0f, 0.0f);
        }
        if( mChallengeIconAnime ) {
            // Adds the fixed time step per call rather than real elapsed time, so the swap rate
            // depends on how often this method is called; past 0.2 the frame flips between 0 and
            // 1.
            mChallengeIconPlayerSec +=  Time.fixedDeltaTime;
            if( mChallengeIconPlayerSec > 0.2f) {
                mChallengeIconPlayerSec = 0.0f;
                mChallengeIconPlayerType = (mChallengeIconPlayerType + 1) % 2;
                mChallengeIconPlayer.spriteName = "kiwi_chicon0" + mChallengeIconPlayerType.ToString();
                mChallengeIconPlayer.MakePixelPerfect();
            }
        }
        // エネミースコア
        if( mChallengeEnemy != enemy_score ) {
            mChallengeEnemy = enemy_score;
            SetNumber( mChallengeEnemyBuf, mChallengeEnemy, false, true );
            // The enemy icon uses the same origin and player_scale, so equal scores put both icons
            // at the same x.
            float set_x = mChallengeIconDefaultX + (enemy_score * player_scale);
            mChallengeIconEnemy.gameObject.transform.localPosition = new Vector3(set_x, 22.0f, 0.0f);
        }
        if( mChallengeIconAnime ) {
            // Same timing rule as the player icon, but with its own timer and sprite prefix, so
            // the two icons can flip out of step.
            mChallengeIconEnemySec +=  Time.fixedDeltaTime;
            if( mChallengeIconEnemySec > 0.2f) {
                mChallengeIconEnemySec = 0.0f;
                mChallengeIconEnemyType = (mChallengeIconEnemyType + 1) % 2;
                mChallengeIconEnemy.spriteName = "kiwi_chicon1" + mChallengeIconEnemyType.ToString();
                mChallengeIconEnemy.MakePixelPerfect();
            }
        }
    }
    //-----------------------------------------------------------
    //! @brief  残り時間更新
    //-----------------------------------------------------------
    private void updateTimeCore( int time ) {
        // Time is drawn with zero_flag true, passed through to ConvertNum for the three time
        // sprites.
        if( mTime == time ) {
            return;
        }
        mTime = time;
        SetNumber( mTimeBuf, mTime, true, false );
    }
    //-----------------------------------------------------------
    //! @brief  句チャプタ　ステージ設定
    //-----------------------------------------------------------
    private void updateChapStageCore( int chap_idx, int stage_idx ) {
        if( mChap_Chap != chap_idx ) {
            // Shifts the chapter block right as the number needs more room: x 0 below 10, 7 for 10
            // to 19 and 9 from 20 up, so chapter 12 puts mChapTop at x 7.
            if( chap_idx < 10 ) {
                mChapTop.localPosition = Vector3.zero;
            } else if( chap_idx < 20 ) {
                mChapTop.localPosition = new Vector3(7.0f, 0.0f, 0.0f );
            } else {
                mChapTop.localPosition = new Vector3(9.0f, 0.0f, 0.0f );
            }
            mChap_Chap = chap_idx;
            SetNumber( mChapChapBuf, mChap_Chap, false, false );
        }
        if( mChap_Stg != stage_idx ) {
            mChap_Stg = stage_idx;
            // The stage uses one sprite, so ConvertNum gets a slot count of 1.
            SetNumber( mChapStgBuf, mChap_Stg, false, false );
        }
    }
    //-----------------------------------------------------------
    //! @brief  アイテム数更新
    //-----------------------------------------------------------
    public void updateItemCntCore( int item_cnt ) {
        if( mItemCnt == item_cnt ) {
            return;
        }
        mItemCnt = item_cnt;
        SetNumber( mItemCntBuf, mItemCnt, false, false );
    }
    //-----------------------------------------------------------
    //! @brief  スコア表示切替
    //-----------------------------------------------------------
    public void setScoreEnable( bool flg ) {
        // Shows or hides the chapter/time, item and score panels with all their children, and
        // switches the challenge icon animation with them.
        MainMenuUtil.SetActiveRecursively( m_NodeChapterTime, flg );
        MainMenuUtil.SetActiveRecursively( m_NodeItem, flg );
        MainMenuUtil.SetActiveRecursively( m_NodeScore, flg );
        // The combined value is stored back into mKeyEnable, so hiding the score also clears the
        // key flag, and showing it again keeps the key hidden until SetKeyEnable(true).
        setKeyEnable( mKeyEnable && flg );
        mChallengeIconAnime = flg;
    }
    //-----------------------------------------------------------
    //! @brief  カギ表示切替
    //-----------------------------------------------------------
    public void setKeyEnable( bool flg ) {
        mKeyEnable = flg;
        mKeySprite.gameObject.SetActive( flg );
    }
    //-----------------------------------------------------------
    //! @brief  チャレンジ表示切替
    //-----------------------------------------------------------
    private void setChallengeEnable( bool flg ) {
        // Switches the challenge sprite and both icons together; the digit rows appear only
        // through SetNumber in updateChallengeScoreCore.
        mChallengeEnable = flg;
        mChallengeIconAnime = flg;
        gpInst.mChallengeSprite.gameObject.SetActive(flg);
        gpInst.mChallengeIconEnemy.gameObject.SetActive(flg);
        gpInst.mChallengeIconPlayer.gameObject.SetActive(flg);
    }
    //-----------------------------------------------------------
    //! @brief  ポーズボタン表示切替
    //-----------------------------------------------------------
    private void setPauseEnable( bool flg ) {
        // calcPauseButtonRect reads only transforms and the collider, not active state.
        MainMenuUtil.SetActiveRecursively( m_NodePause, flg );
        calcPauseButtonRect();
    }

    //-----------------------------------------------------------
    //! @brief  ポーズボタンの矩形計算
    //-----------------------------------------------------------
    private void calcPauseButtonRect() {
        // Maps the collider through the button's parent container only (its scale and position),
        // then mBaseScale, and flips y twice so the rect grows downward.
        Transform tr_button = m_NodePause.transform.Find("Button_Pause");
        BoxCollider bc = tr_button.GetComponent<BoxCollider>();
        if (bc != null) {
            Transform tr_cont = tr_button.parent;
            Vector3 scl = tr_cont.localScale;
            Vector3 pos = tr_cont.localPosition;
            
            Vector3 pos1, pos2;
            Vector3 el = (bc.size / 2.0f);
            el.y *= -1.0f;// Ｙ軸反転

            // With collider size (80, 60) at center 0, container scale 1 at (460, 340) and
            // mBaseScale 1, el is (40, -30), so pos1 (-40, 30) and pos2 (40, -30) become (420,
            // -370) and (500, -310), giving the rect (420, -370, 80, 60).
            pos1 = bc.center - el;
            pos2 = bc.center + el;

            pos1.x = (((pos1.x * scl.x) + pos.x) * mBaseScale);
            pos1.y = (((pos1.y * scl.y) + pos.y) * mBaseScale) * -1.0f;// Ｙ軸反転

            pos2.x = (((pos2.x * scl.x) + pos.x) * mBaseScale);
            pos2.y = (((pos2.y * scl.y) + pos.y) * mBaseScale) * -1.0f;// Ｙ軸反転

            mPauseButtonRect.Set(
                pos1.x,
                pos1.y,
                (pos2.x - pos1.x),
                (pos2.y - pos1.y) );
        } else {
            // No collider gives an empty rect, the same value GetPauseButtonRect returns with no
            // instance.
            mPauseButtonRect.Set(0, 0, 0, 0);
        }
    }

    //-----------------------------------------------------------
    //! @brief  リザルトメニュー生成
    //-----------------------------------------------------------
    private void createResultMenu() {
        // Setting transform.parent keeps the world transform and rewrites the local values, so the
        // prefab's local position and scale are saved first and restored after parenting.
        GameObject obj = GameObject.Instantiate( m_PrefResultMenu ) as GameObject;
        var position = obj.transform.localPosition;
        var scale = obj.transform.localScale;
        obj.transform.parent = m_TopPanel.transform;
        obj.transform.localPosition = position;
        obj.transform.localScale = scale;
        mResultMenuObj = obj;
    }

    //-----------------------------------------------------------
    //! @brief  ポーズメニュー生成
    //-----------------------------------------------------------
    private GameObject createPauseMenuCore( int btn_num, string[] tex_buf, string[] on_click_buf ) {
        GameObject obj = GameObject.Instantiate( m_PrefPauseMenu ) as GameObject;
        // Unlike the result menu, the pause menu keeps the position the reparenting leaves and
        // gets unit scale.
        obj.transform.parent = m_TopPanel.transform;
        obj.transform.localScale = Vector3.one;

        // 背景の横幅調整
        if( (mBaseScale * BASE_SCREEN_WIDTH) < Screen.width ) {
            var sprite_bg = obj.transform.Find("Spr_BG");
            var bg_scale = sprite_bg.localScale;
            bg_scale.x *= ((float)Screen.width / BASE_SCREEN_WIDTH) / mBaseScale;
            sprite_bg.localScale = bg_scale;
        }

        // Nodes sit in the fixed order Select, Play, Retry, Challenge, and later steps match
        // tex_buf and on_click_buf to them by index, not name; in the pause menu the node named
        // Button_Play gets the retry sprite and OnClick_Pause_Retry.
        var btn_buf = new GameObject[4];
        btn_buf[0] = obj.transform.Find("Button_Select").gameObject;
        btn_buf[1] = obj.transform.Find("Button_Play").gameObject;
        btn_buf[2] = obj.transform.Find("Button_Retry").gameObject;
        btn_buf[3] = obj.transform.Find("Button_Challenge").gameObject;
        // 横の座標を詰める
        if( btn_num == 1 ) {
            // 1つなら、プレイだけ表示
            GameObject.Destroy( btn_buf[0] );
            GameObject.Destroy( btn_buf[2] );
            GameObject.Destroy( btn_buf[3] );
            // With one button, slot 0 takes the Play node so the callback loop binds it.
            btn_buf[0] = btn_buf[1];
        } else if( btn_num == 2 ) {
            // ２つなら、プレイをリトライに持ってくる
            GameObject.Destroy( btn_buf[1] );
            GameObject.Destroy( btn_buf[3] );
            // With two, the Select and Retry nodes take slots 0 and 1, and their x is halved
            // toward 0: a button at x -200 moves to -100.
            btn_buf[1] = btn_buf[2];
            for( int i = 0; i < 2; i++ ) {
                var btn_tr = btn_buf[i].transform;
                var btn_pos = btn_tr.localPosition;
                btn_pos.x = btn_pos.x * 0.5f;
                btn_tr.localPosition = btn_pos;
            }
        } else if( btn_num == 3 ) {
            // With three, only the Challenge node is removed and the positions stay.
            GameObject.Destroy( btn_buf[3] );
        } else if( btn_num == 4 ) {
            // With four, every button moves left by half the gap between the Select and Play
            // nodes: with them at -200 and 0, all four shift by -100.
            float mv_x = (btn_buf[1].transform.localPosition.x - btn_buf[0].transform.localPosition.x) * 0.5f;
            for( int i = 0; i < 4; i++ ) {
                var btn_tr = btn_buf[i].transform;
                var btn_pos = btn_tr.localPosition;
                btn_pos.x = btn_pos.x - mv_x;
                btn_tr.localPosition = btn_pos;
            }
        }
        // 不必要なボタンを削除する
        if( btn_num == 3 || btn_num == 4 ) {
            // Slots whose sprite name is null are destroyed; only the result selection menu nulls
            // entries, through its flags.
            for( int i = 0; i < tex_buf.Length; i++ ) {
                if( null == tex_buf[i] ) {
                    GameObject.Destroy( btn_buf[i] );
                    btn_buf[i] = null;
                }
            }
        }
        // ボタンのコールバックを設定する
        for( var i = 0; i < btn_num; i++ ) {
            // Removed slots are skipped; btn_num bounds the loop, so tex_buf and on_click_buf need
            // at least btn_num entries.
            if( null != btn_buf[i] ) {
                MainMenuUtil.AddOnClick( btn_buf[i], this.gameObject, on_click_buf[i] );
                // Each button needs a Background child with a UISprite that takes the slot's
                // sprite name.
                var spr = btn_buf[i].transform.Find("Background").GetComponent<UISprite>();
                spr.spriteName = tex_buf[i];
            }
        }

        return obj;
    }
    //-----------------------------------------------------------
    //! @brief  ポーズメニュー生成
    //-----------------------------------------------------------
    private void createPauseMenu() {
        // Index order is Select, Retry, Play, which createPauseMenuCore binds to the Select, Play
        // and Retry nodes in turn.
        string[] tex_buf = new string[3] {
            "kiwi_menuStageBtn",// セレクト
            "kiwi_menuReplayBtn",// リトライ
            "kiwi_menuPlayBtn", // プレイ
        };
        string[] on_click_buf = new string[3] {
            "OnClick_Pause_Select",
            "OnClick_Pause_Retry",
            "OnClick_Pause_Play",
        };
        mPauseMenuObj = createPauseMenuCore( 3, tex_buf, on_click_buf );
    }

    //-----------------------------------------------------------
    //! @brief  ゲームオーバーメニュー生成
    //-----------------------------------------------------------
    private void createGameOverMenu() {
        // With two buttons the core removes the Play and Challenge nodes, so the Select and Retry
        // nodes carry select and retry.
        string[] tex_buf = new string[2] {
            "kiwi_menuStageBtn",// セレクト
            "kiwi_menuReplayBtn",// リトライ
        };
        string[] on_click_buf = new string[2] {
            "OnClick_GameOver_Select",
            "OnClick_GameOver_Retry",
        };
        mPauseMenuObj = createPauseMenuCore( 2, tex_buf, on_click_buf );
    }

    //-----------------------------------------------------------
    //! @brief  リザルト用ポーズメニュー生成(切替)
    //-----------------------------------------------------------
    private void createResultSelectMenu( bool list_flag, bool retry_flag, bool next_stage_flag, bool challenge_flg ) {
        int btn_num = 0;
        string[] tex_buf = new string[4] {
            "kiwi_menuStageBtn",// セレクト
            "kiwi_menuReplayBtn",// リトライ
            "kiwi_menuNextBtn",// ネクスト
            "kiwi_menuChallengeBtn",//チャレンジ
        };
        string[] on_click_buf = new string[4] {
            "OnClick_Result_Select",
            "OnClick_Result_Retry",
            "OnClick_Result_Next",
            "OnClick_Result_Challenge",
        };
        // A false flag nulls that slot's sprite name, and createPauseMenuCore then destroys the
        // matching node; slot 2, the next button, is the Button_Retry node.
        if( !list_flag ) {
            tex_buf[0] = null;
        }
        if( !retry_flag ) {
            tex_buf[1] = null;
        }
        if( !next_stage_flag ) {
            tex_buf[2] = null;
        }
        // The challenge flag only decides whether a fourth button exists; with three, the
        // Challenge node is removed and the others keep their places.
        if( challenge_flg ) {
            btn_num = 4;
        } else {
            btn_num = 3;
        }
        GameObject obj = mPauseMenuObj = createPauseMenuCore( btn_num, tex_buf, on_click_buf );

        if( !next_stage_flag ) {
            // Removes the Button_Retry node, which holds the next slot, when there is no next
            // stage.
            GameObject.Destroy( obj.transform.Find("Button_Retry").gameObject );
        }
        var obj_tr = obj.transform;
        var obj_pos = obj_tr.localPosition;
        var bg_scale = obj_tr.Find("Spr_BG").localScale;
        // Puts the menu at the bottom of the screen: the screen height in local units is
        // Screen.height / mBaseScale, the origin goes to the lower edge and rises by 0.49 of the
        // background's y scale, so with height 768, mBaseScale 1 and a y scale of 200, y is -384 +
        // 98 = -286.
        float all_y = (float)UnityEngine.Screen.height / mBaseScale;
        obj_pos.y = -all_y * 0.5f;
        obj_pos.y += bg_scale.y * 0.49f;
        obj_tr.localPosition = obj_pos;
    }

    //-----------------------------------------------------------
    //! @brief  チュートリアル生成
    //-----------------------------------------------------------
    private void createTutorial( int idx ) {
        // Only indices 0 to 2 are accepted; the loaded resource name ends in idx + 1, so 0 loads
        // tutorial_01.
        if( idx < 0 || idx >= 3 ) {
            return;
        }
        MainMenuUtil.SetActiveRecursively( m_NodeTutorial, true );
        Transform tr;
        UITexture uitex;
        Texture tex;
        Material mat;
        // テクスチャ貼り付け
        tr = m_NodeTutorial.transform.Find("Texture");
        uitex = tr.GetComponent<UITexture>();
        tex = Resources.Load("Texture/tutorial_0" + (idx + 1)) as Texture;
        // A new Material copied from the current one receives the texture, leaving the existing
        // material unchanged; each call makes another copy.
        mat = new Material(uitex.material);
        mat.mainTexture = tex;
        uitex.material = mat;
        // 背景テクスチャ貼り付け
        tr = m_NodeTutorial.transform.Find("Texture_BG");
        uitex = tr.GetComponent<UITexture>();
        tex = Resources.Load("Texture/kiwi_pauseBG") as Texture;
        mat = new Material(uitex.material);
        mat.mainTexture = tex;
        uitex.material = mat;

        Vector3 mv = tr.localScale;
        // Stretches the background across the full screen width in local units by dividing out
        // mBaseScale.
        mv.x = (float)Screen.width / mBaseScale;
        tr.localScale = mv;
    }

    //-----------------------------------------------------------
    //! @brief  チュートリアル削除
    //-----------------------------------------------------------
    private void deleteTutorial() {
        // Used by Start to hide the tutorial at launch and by DeleteTutorial; the textures already
        // set stay on their materials.
        MainMenuUtil.SetActiveRecursively( m_NodeTutorial, false );
    }


	//---------------------------------------------------------------
	//! @brief	毎フレーム更新
	//---------------------------------------------------------------
	void Update () {
	
	}
}
