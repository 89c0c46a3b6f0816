/*
 * Keeps the game's persistent progress and settings in one object that survives scene loads. It
 * holds a best score, best time and item-complete flag for each of 100 stages (0-49 normal, 50-99
 * extra), plus unlock flags, the costume choice, BGM/SE switches and three counters. Awake
 * registers the first instance in gpInst, allocates the buffers, resets them with InitWork, and
 * then either loads through SaveDataManage or creates a fresh save. Callers use the static
 * wrappers, which return fixed defaults when no instance exists. Setters change memory only; a
 * Save* call writes the keys and, through ExecSave, an HMAC-SHA1 hash over all fields, which
 * LoadSaveData checks and resets everything on a mismatch.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;

public class GlobalDataManage : MonoBehaviour
{
    // global data manage オブジェクトへの参照ポインタ
    private static GlobalDataManage gpInst;

    // 各ステージのハイスコア管理を行うバッファへの参照ポインタ
    private CHighScoreData[] mHighScoreBuf;
    // エクストラ出現フラグ取得済みかどうかを見る
    private bool mExtraOpen;
    // エンディング見たフラグ取得済みかどうかを見る
    private bool mEndingFlag;
    // 現在選択されている着せ替えのインデックス
    private int mCostumeIdx;
    // 着せ替えが使用可能かどうかのフラグ管理バッファ
    private bool[] mCostumeOpenBuf;
    // BGMのON/OFF設定
    private bool mSettingBGM;
    // SEのON/OFF設定
    private bool mSettingSE;
    // ハッシュ文字列
    private string mHashString;
    // 無料/製品版ゲームのオープン判定フラグ
    private bool mFullGame;
    // ゲームチャレンジの挑戦回数
    private int mChallengeNum;
    // クリア回数
    private int mStageClearNum;
    // プレミアム解放回数
    private int mPrmGuideNum;


    // セーブデータID
    private static string SAVE_DATA_ID = "kiwi_save_data";
    // (キー)ハイスコア情報へのフォーマット
    private static string FMT_KEY_HIGH_SCORE = "high_score_{0:D2}";
    // (キー)クリア時間へのフォーマット
    private static string FMT_KEY_TIME = "time_{0:D2}";
    // (キー)アイテム入手達成フラグへのフォーマット
    private static string FMT_KEY_COMP = "comp_{0:D2}";
    // (キー)着せ替え時のインデックス値の管理
    private static string COSTUME_SELECT_IDX = "costume_select";
    // (キー)着せ替えの使用可能フラグへのフォーマット
    private static string FMT_COSTUME_OPEN = "costume_{0:D2}";
    // (キー)BGMのON/OFF
    private static string KEY_SETTING_BGM = "setting_bgm";
    // (キー)SEのON/OFF
    private static string KEY_SETTING_SE = "setting_se";

    // (キー)エクストラ出現条件取得フラグ
    private static string KEY_EXTRA_OPEN = "padding1";
    // (キー)エンディング見たフラグ
    private static string KEY_ENDING = "ending";

    // (キー)セーブデータに対するハッシュ
    private static string KEY_HASH = "position";
    // (キー)フルゲームフラグ
    private static string KEY_FULL_GAME = "padding2";

    // エクストラを開くフラグ
    private static int VALUE_EXTRA_OPEN = 421;
    // フルゲームに変えたフラグ
    private static int VALUE_FULL_GAME = 39;


    // ハッシュ用のメッセージ(クライアントと呼ばれるキー群)
    private static string OPTION_MESSAGE_C = "HASH_MESSAGE_PLACEHOLDER";
    // ハッシュ用のメッセージ(サーバと呼ばれるキー)
    private static string OPTION_MESSAGE_S = "HASH_KEY_PLACEHOLDER";

    // (キー)ゲーム挑戦回数
    private static string KEY_CHALLENGE_NUM = "gc_challenge_num";
    // (キー)クリア回数
    private static string KEY_CLEAR_NUM = "clear_num";
    // (キー)プレミアム解放回数
    private static string KEY_PREMIUM_GUIDE_NUM = "prm_guide_num";

    // ----------------------------------------------------
    // セーブ
    static public void SaveAll()
    {
        // Like every wrapper here, this does nothing without a registered instance. SaveAll
        // rewrites every key; the narrower Save* calls below write one group of keys, yet each
        // still recomputes the hash over all fields through ExecSave.
        if (gpInst != null)
        {
            gpInst.SaveSaveData();
        }
    }
    static public void SaveStage(int stg_no)
    {
        if (gpInst != null)
        {
            gpInst.SaveSaveDataStage(stg_no);
        }
    }
    static public void SaveCostume()
    {
        if (gpInst != null)
        {
            gpInst.SaveSaveDataCostume();
        }
    }
    static public void SaveSetting()
    {
        if (gpInst != null)
        {
            gpInst.SaveSaveDataSetting();
        }
    }
    static public void SaveChallenge()
    {
        if (gpInst != null)
        {
            gpInst.SaveSaveDataChallenge();
        }
    }
    static public void SaveClearNum()
    {
        if (gpInst != null)
        {
            gpInst.SaveSaveDataClearNum();
        }
    }
    static public void SavePrmGuide()
    {
        if (gpInst != null)
        {
            gpInst.SaveSaveDataPrmGuide();
        }
    }
    // ----------------------------------------------------
    // 言語を日本語で表示しているかどうかを見る
    static public bool IsLanguageJP()
    {
        return (Application.systemLanguage == SystemLanguage.Japanese);
    }

    static public eLangID GetLangID()
    {
        // Returns JP whatever the system language is; IsLanguageJP is not consulted here.
        eLangID lang = eLangID.JP;
        return lang;
    }

    // ------------------------------------------------------
    // フル/トライアルかを見る
    static public bool IsAppTypeFull()
    {
        // Constant false; it does not read the stored mFullGame flag that IsFullGame returns.
        return false;
    }

    // -----------------------------------------------------
    // フルゲームがオープンしているかを取得する
    static public bool IsFullGame()
    {
        // Unity's bool conversion of gpInst is also false for a destroyed instance, so these
        // wrappers fall back to their defaults in that case too.
        if (gpInst)
        {
            return gpInst.mFullGame;
        }
        return false;
    }

    // -------------------------------------------------------
    // フルゲームにする
    static public void OpenFullGame()
    {
        if (gpInst)
        {
            gpInst.OpenFullGameCore();
        }
    }
    // -------------------------------------------------------
    // エクストラステージを出す
    static public void OpenExtraStage()
    {
        if (gpInst)
        {
            gpInst.OpenExtraStageCore();
        }
    }

    // 指定ステージがクリアされているかを見る
    static public bool CheckStageClear(int stg_no)
    {
        if (gpInst)
        {
            return gpInst.CheckStageClearCore(stg_no);
        }
        return false;
    }

    // 通常ステージが全てクリアされているかを見る
    static public bool CheckNormalStageAllClear()
    {
        if (gpInst)
        {
            return gpInst.CheckNormalStageAllClearCore();
        }
        return false;
    }

    // エクストラステージが出ているかを見る
    static public bool CheckExtraStageOpen()
    {
        if (gpInst)
        {
            return gpInst.mExtraOpen;
        }
        return false;
    }

    // 通常ステージの中で選択可能なステージのインデックスの最大値を取得する
    static public int GetOpenStageMax_Normal()
    {
        if (gpInst)
        {
            return gpInst.GetOpenStageMax_Normal_Core();
        }
        return 0;
    }

    // 次のステージが解放可能かどうかチェックする
    static public bool UpdateOpenStageMax(int stg_no)
    {
        if (gpInst)
        {
            return gpInst.UpdateOpenStageMaxCore(stg_no);
        }
        return false;
    }

    // トライアルメニューで次に選択できるステージを解放するかどうか調べる
    static public bool UpdateOpenTrialStage(int stg_no)
    {
        if (gpInst)
        {
            return gpInst.UpdateOpenTrialStageCore(stg_no);
        }
        return false;
    }

    // エンディングが完了したかどうかを取得する
    static public bool CheckEndingFinish()
    {
        if (gpInst)
        {
            return gpInst.mEndingFlag;
        }
        return false;
    }

    // エンディングが完了したフラグをセットする
    static public void SetEndingFinish(bool flg)
    {
        if (gpInst)
        {
            // Changes memory only; KEY_ENDING is written only by WriteStage, so the flag reaches
            // storage with the next SaveAll.
            gpInst.mEndingFlag = flg;
        }
    }

    // スコアを更新する
    static public bool UpdateScore(int stg_no, int score)
    {
        if (gpInst)
        {
            return gpInst.UpdateScoreCore(stg_no, score);
        }
        return false;
    }

    // クリア時間を更新する
    static public bool UpdateTime(int stg_no, bool item_comp, int time)
    {
        if (gpInst)
        {
            return gpInst.UpdateTimeCore(stg_no, item_comp, time);
        }
        return false;
    }

    // ステージのスコアを取得する
    static public void GetStageInfo(int stg_no, out bool open_flag, out int score, out bool item_comp, out int time_msec)
    {
        if (gpInst)
        {
            gpInst.GetStageInfoCore(stg_no, out open_flag, out score, out item_comp, out time_msec);
        }
        else
        {
            open_flag = false;
            score = 0;
            item_comp = false;
            // Value for "no time": (99*60+59)*1000+999 = 5,999,999 ms, i.e. 99:59.999, the same
            // value GetStageInfoCore and the total-time methods report.
            time_msec = (99 * 60 + 59) * 1000 + 999;
        }
    }

    // ステージのスコアを取得する
    static public int GetScore(int stg_no)
    {
        if (gpInst)
        {
            return gpInst.GetScoreCore(stg_no);
        }
        return 0;
    }

    // ステージのクリア時間を取得する
    static public bool GetTime(int stg_no, ref int time_msec)
    {
        if (gpInst)
        {
            return gpInst.GetTimeCore(stg_no, ref time_msec);
        }
        return false;
    }

    // ステージのクリア時間を取得する
    static public bool GetAllTime_Normal(ref int time_msec)
    {
        if (gpInst)
        {
            // Passing 0 makes GetAllTimeCore sum stages 0-49; the Extra variants pass 50 to select
            // stages 50-99.
            return gpInst.GetAllTimeCore(ref time_msec, 0);
        }
        return false;
    }

    // ステージのクリア時間を取得する
    static public bool GetAllTime_Extra(ref int time_msec)
    {
        if (gpInst)
        {
            return gpInst.GetAllTimeCore(ref time_msec, 50);
        }
        return false;
    }

    // スコアを取得する
    static public int GetAllScore_Normal()
    {
        if (gpInst)
        {
            return gpInst.GetAllScoreCore(0);
        }
        return 0;
    }

    // スコアを取得する
    static public int GetAllScore_Extra()
    {
        if (gpInst)
        {
            return gpInst.GetAllScoreCore(50);
        }
        return 0;
    }

    // トライアル : ステージのクリア時間を取得する
    static public bool GetAllTime_Trial(ref int time_msec)
    {
        if (gpInst)
        {
            return gpInst.GetAllTimeCore_Trial(ref time_msec);
        }
        return false;
    }

    // トライアル : ステージのスコアを取得する
    static public int GetAllScore_Trial()
    {
        if (gpInst)
        {
            return gpInst.GetAllScoreCore_Trial();
        }
        return 0;
    }

    // ----------------------------------------------------------
    // 着せ替えのインデックスを見る
    static public bool CheckCostumeEnable(int mdl_idx)
    {
        // Valid indices are 0-5, the six slots of mCostumeOpenBuf; any other index reads as
        // locked.
        if ((mdl_idx < 0) || (mdl_idx >= 6))
        {
            return false;
        }
        if (gpInst)
        {
            return gpInst.mCostumeOpenBuf[mdl_idx];
        }
        return false;
    }

    // ----------------------------------------------------------
    // 着せ替えで指定したidxが使えるかどうかのフラグを有効にする
    static public void SetCostumeEnable(int mdl_idx)
    {
        if ((mdl_idx < 0) || (mdl_idx >= 6))
        {
            return;
        }
        if (gpInst)
        {
            gpInst.mCostumeOpenBuf[mdl_idx] = true;
        }
    }

    // 今どの着せ替えが選択されているのかをセットする
    static public void SetCostumeIdx(int mdl_idx)
    {
        if (gpInst)
        {
            // Out-of-range indices clear the selection to -1; an in-range index that is not yet
            // unlocked leaves the current selection unchanged.
            if (mdl_idx < 0)
            {
                gpInst.mCostumeIdx = -1;
            }
            else if (mdl_idx >= 6)
            {
                gpInst.mCostumeIdx = -1;
            }
            else
            {
                if (gpInst.mCostumeOpenBuf[mdl_idx])
                {
                    gpInst.mCostumeIdx = mdl_idx;
                }
            }
        }
    }

    // どの着せ替えが選択されているのかを取得する
    static public int GetCostumeIdx()
    {
        if (gpInst)
        {
            return gpInst.mCostumeIdx;
        }
        return -1;
    }

    // BGMが有効がどうか
    static public bool CheckSettingBGM()
    {
        if (gpInst)
        {
            return gpInst.mSettingBGM;
        }

        // Without an instance, sound defaults to on, matching InitWork and the load defaults.
        return true;
    }

    // BGMと有効にするかどうかをセットする
    static public void SetSettingBGM(bool flg)
    {
        if (gpInst) gpInst.mSettingBGM = flg;
    }

    // SEが有効がどうか
    static public bool CheckSettingSE()
    {
        if (gpInst)
        {
            return gpInst.mSettingSE;
        }

        return true;
    }

    // SEと有効にするかどうかをセットする
    static public void SetSettingSE(bool flg)
    {
        if (gpInst) gpInst.mSettingSE = flg;
    }

    // ------------------------------------------------------------
    // アイテムを入手したステージ数のチェック
    static public int GetItemCompNum_Normal()
    {
        if (gpInst)
        {
            return gpInst.GetItemCompNum_NormalCore();
        }

        return 0;
    }

    // アイテムを入手したステージ数のチェック
    static public int GetItemCompNum_Extra()
    {
        if (gpInst)
        {
            return gpInst.GetItemCompNum_ExtraCore();
        }

        return 0;
    }

    // ------------------------------------------------------------
    // 金メダルをもったステージ数のチェック
    static public int GetGoldMedalNum()
    {
        if (gpInst)
        {
            return gpInst.GetGoldMedalNumCore();
        }

        return 0;
    }

    // 各章のスコア取得
    static public int GetChapterScore_Normal(int chapter_no)
    {
        if (gpInst)
        {
            // Chapters are 1-based here. Chapter 1 maps to GetChapterScoreCore(0), which sums
            // stages 0-4; chapter 2 sums stages 5-9.
            return gpInst.GetChapterScoreCore(chapter_no - 1);
        }
        return (0);
    }

    // 各章のスコア取得
    static public int GetChapterScore_Extra(int chapter_no)
    {
        if (gpInst)
        {
            // Extra chapters start at core chapter 10, so extra chapter 1 sums stages 50-54.
            return gpInst.GetChapterScoreCore(10 + chapter_no - 1);
        }
        return (0);
    }

    // ゲームチャレンジの挑戦回数
    static public int GetChallengeNum()
    {
        if (gpInst)
        {
            return gpInst.mChallengeNum;
        }

        return 0;
    }

    // ゲームチャレンジの挑戦回数を一つ進める
    static public void AddChallengeNum()
    {
        if (gpInst)
        {
            // Counter changes stay in memory until SaveChallenge or SaveAll writes them.
            gpInst.mChallengeNum++;
        }
    }

    // クリア回数を取得する
    static public int GetStageClearNum()
    {
        if (gpInst)
        {
            return gpInst.mStageClearNum;
        }

        // Unlike the other counters, this one falls back to -1 rather than 0 when no instance
        // exists.
        return -1;
    }

    // クリア回数を追加する
    static public void AddStageClearNum()
    {
        if (gpInst)
        {
            gpInst.mStageClearNum++;
        }
    }

    // プレミアム解放回数を取得する
    static public int GetPrmGuideNum()
    {
        if (gpInst)
        {
            return gpInst.mPrmGuideNum;
        }

        return 0;
    }

    // プレミアム解放回数を追加する
    static public void AddPrmGuideNum()
    {
        if (gpInst)
        {
            gpInst.mPrmGuideNum++;
        }
    }

    // 次のステージへ進めるか
    static public bool CheckNextStageOK(int stage_no)
    {
        if (gpInst)
        {
            return gpInst.CheckNextStageOKCore(stage_no);
        }
        return false;
    }

    // 起動直後に呼ばれる
    private void Awake()
    {
        // 多重生成を防ぐ
        if (gpInst != null)
        {
            // Any later copy destroys its own GameObject, so gpInst keeps the first instance and
            // the data it loaded.
            Destroy(gameObject);
        }
        else
        {
            gpInst = this;

            // シーンをまたぐときに、このオブジェクトは引き継ぐ(自動では削除されない)
            DontDestroyOnLoad(gpInst);

            // ハイスコア情報バッファを生成
            mHighScoreBuf = new CHighScoreData[100];
            // Both buffers must exist before InitWork, which indexes and hashes them. Index
            // layout: 0-49 are normal stages and 50-99 are extra stages.
            for (int i = 0; i < 100; i++)
            {
                mHighScoreBuf[i] = new CHighScoreData();
            }

            // 着せ替えオープンフラグを生成
            mCostumeOpenBuf = new bool[6];

            // ワークを初期化
            InitWork();

            // セーブデータをロード
            if (SaveDataManage.HasKey(SAVE_DATA_ID))
            {
                // Only the presence of SAVE_DATA_ID decides between loading and creating; its
                // stored value is never read.
                LoadSaveData();
            }
            else
            {
                CreateSaveData();
            }
        }
    }

    // 破棄直前に呼ばれる
    private void OnDestroy()
    {
        // Only the registered instance clears gpInst, so destroying a duplicate does not
        // unregister the live one.
        if (gpInst == this)
        {
            gpInst = null;
        }
    }

    /// <summary>
    /// ワークを初期化する
    /// </summary>
    private void InitWork()
    {
        // ハイスコア情報の初期化
        for (int i = 0; i < 100; i++)
        {
            mHighScoreBuf[i].Init();
        }
        // After a reset, stage 0 is the only open stage. UpdateOpenStageMaxCore never opens stage
        // 0 itself, so this is where it gets opened.
        mHighScoreBuf[0].Open();

        // エクストラ開放フラグ
        mExtraOpen = false;

        // エンディングフラグ
        mEndingFlag = false;

        // 着せ替えワークの初期化
        mCostumeIdx = -1;

        // 着せ替えオープンフラグの初期化
        for (int i = 0; i < 6; i++)
        {
            // These defaults are also the state LoadSaveData falls back to on a hash mismatch;
            // mHashString is recomputed from them at the end.
            mCostumeOpenBuf[i] = false;
        }

        // BGMは有効
        mSettingBGM = true;

        // SEは有効
        mSettingSE = true;

        // トライアルバージョン状態
        mFullGame = false;

        // ゲームチャレンジ挑戦回数
        mChallengeNum = 0;

        // クリア回数
        mStageClearNum = 0;

        // プレミアム解放回数
        mPrmGuideNum = 0;

        //　ハッシュ計算
        mHashString = CalcSaveDataHash();
    }

    // ロード
    void LoadSaveData()
    {
        // ハイスコア状態の把握
        for (int i = 0; i < mHighScoreBuf.Length; i++)
        {
            // 初期化する
            mHighScoreBuf[i].Init();

            // スコア
            string key = string.Format(FMT_KEY_HIGH_SCORE, i);
            // A missing score key yields -1, which GetScoreCore and the score totals treat as no
            // score.
            mHighScoreBuf[i].mScore = SaveDataManage.GetInt(key, -1);

            // クリア時間
            key = string.Format(FMT_KEY_TIME, i);
            mHighScoreBuf[i].mTime = SaveDataManage.GetInt(key);

            // アイテム完了フラグ
            key = string.Format(FMT_KEY_COMP, i);
            mHighScoreBuf[i].mItemComplete = SaveDataManage.GetBool(key);
        }

        // エクストラ開放条件フラグ
        {
            int work = SaveDataManage.GetInt(KEY_EXTRA_OPEN, -1);
            // True only when the stored int equals VALUE_EXTRA_OPEN. Both the missing-key default
            // of -1 and the 0 that WriteStage writes for a closed extra give false.
            mExtraOpen = (work == VALUE_EXTRA_OPEN) ? true : false;
        }
        // エンディングが最後まで視聴出来たかのフラグ
        mEndingFlag = SaveDataManage.GetBool(KEY_ENDING, false);

        // 着せ替え系の処理
        mCostumeIdx = SaveDataManage.GetInt(COSTUME_SELECT_IDX, -1);
        // mCostumeIdx is taken as stored, without being checked against the open flags read in
        // this loop.
        for (int i = 0; i < mCostumeOpenBuf.Length; i++)
        {
            mCostumeOpenBuf[i] = SaveDataManage.GetBool(string.Format(FMT_COSTUME_OPEN, i));
        }

        // BGMとSEの設定状態の把握
        mSettingBGM = SaveDataManage.GetBool(KEY_SETTING_BGM, true);
        mSettingSE = SaveDataManage.GetBool(KEY_SETTING_SE, true);

        // フルゲーム状態の把握
        {
            int work = SaveDataManage.GetInt(KEY_FULL_GAME, -1);
            // Uses the same scheme as the extra flag: only a stored VALUE_FULL_GAME counts as a
            // full game.
            mFullGame = (work == VALUE_FULL_GAME) ? true : false;
        }

        // ゲームチャレンジの挑戦回数
        mChallengeNum = SaveDataManage.GetInt(KEY_CHALLENGE_NUM, 0);

        // クリア回数
        mStageClearNum = SaveDataManage.GetInt(KEY_CLEAR_NUM, 0);

        // プレミアム解放回数
        mPrmGuideNum = SaveDataManage.GetInt(KEY_PREMIUM_GUIDE_NUM, 0);

        // ハッシュの状態を把握
        mHashString = SaveDataManage.GetString(KEY_HASH);
        {
            // The hash is recomputed from the values just loaded, so a stored key changed outside
            // this class makes it differ from the stored hash.
            string calc_str = CalcSaveDataHash();

            if (string.Compare(mHashString, calc_str) != 0)
            {
                Debug.Log("global data manage");

                // On a mismatch, all progress and settings return to the InitWork defaults, and
                // SaveSaveData overwrites every key and stores a fresh hash.
                InitWork();
                SaveSaveData();
            }
        }
    }

    // セーブデータの作成
    void CreateSaveData()
    {
        // Writes the marker key that Awake checks, then stores the InitWork defaults together with
        // their hash.
        SaveDataManage.SetInt(SAVE_DATA_ID, 0);
        SaveSaveData();
    }

    // 指定番号のスコア状態をセーブする
    private void SaveHighScore(int stg_no, CHighScoreData score)
    {
        // スコア
        string key = string.Format(FMT_KEY_HIGH_SCORE, stg_no);
        // Key names use two-digit stage numbers, so stage 7 becomes high_score_07, time_07 and
        // comp_07; stages 0-99 all fit the D2 width.
        SaveDataManage.SetInt(key, score.mScore);

        // クリア時間
        key = string.Format(FMT_KEY_TIME, stg_no);
        SaveDataManage.SetInt(key, score.mTime);

        // アイテム完了フラグ
        key = string.Format(FMT_KEY_COMP, stg_no);
        SaveDataManage.SetInt(key, (score.mItemComplete ? 1 : 0));
    }

    // セーブデータの保存
    private void SaveSaveData()
    {
        // 各セーブデータを書き込む
        WriteStage();
        // Each Write* only sets keys; ExecSave then adds the hash and flushes, so the stored hash
        // covers the values just written.
        WriteCostume();
        WriteSetting();
        WriteChallenge();
        WriteClearNum();
        WritePrmGuide();
        // セーブ実行
        ExecSave();
    }

    // ステージ情報のセーブ
    private void SaveSaveDataStage(int stg_no)
    {
        // Numbers outside 0-99 skip the stage write, but ExecSave still runs.
        if (CheckStageNo(stg_no))
        {
            SaveHighScore(stg_no, mHighScoreBuf[stg_no]);
        }

        // セーブ実行
        ExecSave();
    }

    // セーブデータの保存
    private void SaveSaveDataCostume()
    {
        // データを書き込む
        WriteCostume();
        // セーブ実行
        ExecSave();
    }

    // セーブデータの保存
    private void SaveSaveDataSetting()
    {
        // データを書き込む
        WriteSetting();
        // セーブ実行
        ExecSave();
    }

    // ゲームチャレンジのセーブデータの保存
    private void SaveSaveDataChallenge()
    {
        // データを書き込む
        WriteChallenge();
        // セーブ実行
        ExecSave();
    }

    // セーブデータの保存
    private void SaveSaveDataClearNum()
    {
        // データを書き込む
        WriteClearNum();
        // セーブ実行
        ExecSave();
    }

    // セーブデータの保存
    private void SaveSaveDataPrmGuide()
    {
        // データを書き込む
        WritePrmGuide();
        // セーブ実行
        ExecSave();
    }

    // スコアデータ書き込む
    private void WriteStage()
    {
        // 各ステージのスコアを書き込む
        for (int stg_no = 0; stg_no < mHighScoreBuf.Length; stg_no++)
        {
            // Writes all 100 stages, then the extra flag as VALUE_EXTRA_OPEN or 0, then the ending
            // flag.
            SaveHighScore(stg_no, mHighScoreBuf[stg_no]);
        }

        // エクストラ開放フラグ
        SaveDataManage.SetInt(KEY_EXTRA_OPEN, mExtraOpen ? VALUE_EXTRA_OPEN : 0);
        // エンディングフラグ
        SaveDataManage.SetBool(KEY_ENDING, mEndingFlag);
    }

    // 着せ替え情報を書き込む
    private void WriteCostume()
    {
        // 着せ替え用のワークをセーブする
        SaveDataManage.SetInt(COSTUME_SELECT_IDX, mCostumeIdx);
        for (int i = 0; i < mCostumeOpenBuf.Length; i++)
        {
            // Costume flags are written as 1/0 ints under costume_00 to costume_05.
            SaveDataManage.SetInt(string.Format(FMT_COSTUME_OPEN, i), mCostumeOpenBuf[i] ? 1 : 0);
        }
    }

    // 設定情報を書き込む
    private void WriteSetting()
    {
        // BGM/SEの設定情報をセーブ
        SaveDataManage.SetBool(KEY_SETTING_BGM, mSettingBGM);
        // The full-game flag is written together with the settings, which is why OpenFullGameCore
        // saves through SaveSaveDataSetting.
        SaveDataManage.SetBool(KEY_SETTING_SE, mSettingSE);

        // フルゲーム情報
        SaveDataManage.SetInt(KEY_FULL_GAME, mFullGame ? VALUE_FULL_GAME : 0);
    }

    // ゲームチャレンジ情報を書き込む
    private void WriteChallenge()
    {
        SaveDataManage.SetInt(KEY_CHALLENGE_NUM, mChallengeNum);
    }

    // クリア回数を書き込む
    private void WriteClearNum()
    {
        SaveDataManage.SetInt(KEY_CLEAR_NUM, mStageClearNum);
    }

    // プレミアム解放回数を書き込む
    private void WritePrmGuide()
    {
        SaveDataManage.SetInt(KEY_PREMIUM_GUIDE_NUM, mPrmGuideNum);
    }

    // ハッシュデータを計算する
    private string CalcSaveDataHash()
    {
        // ハッシュ値計算用の文字列を作る
        StringBuilder build_str = new StringBuilder();
        // ハイスコア
        for (int i = 0; i < mHighScoreBuf.Length; i++)
        {
            // The hashed text is every field appended in a fixed order with no separators: ints in
            // decimal and bools as True/False. Reordering, adding or removing a field changes the
            // hash for existing saves, so LoadSaveData would reset them.
            build_str.Append(mHighScoreBuf[i].mScore);
            build_str.Append(mHighScoreBuf[i].mTime);
            build_str.Append(mHighScoreBuf[i].mItemComplete);
        }
        // エクストラ出現フラグ
        build_str.Append(mExtraOpen);
        // エンディングフラグ
        build_str.Append(mEndingFlag);
        // 着せ替えキーの値
        build_str.Append(mCostumeIdx);
        // 着せ替えオープンフラグ
        for (int i = 0; i < mCostumeOpenBuf.Length; i++)
        {
            build_str.Append(mCostumeOpenBuf[i]);
        }
        // BGMセッテイングフラグ
        build_str.Append(mSettingBGM);
        // SEセッテイングフラグ
        build_str.Append(mSettingSE);
        // フルゲームのフラグ
        build_str.Append(mFullGame);
        // ゲームチャレンジの挑戦回数
        build_str.Append(mChallengeNum);
        // クリア回数
        build_str.Append(mStageClearNum);
        // プレミアム解放回数
        build_str.Append(mPrmGuideNum);

        // ハッシュ計算用の追加メッセージ
        build_str.Append(OPTION_MESSAGE_C);

        // ハッシュ値計算用のオブジェクトを作る
        HMACSHA1 hash = new HMACSHA1();

        // ハッシュ値を求める時に必要なキーを設定する
        hash.Key = System.Text.Encoding.ASCII.GetBytes(OPTION_MESSAGE_S);

        // ハッシュ値を求める対象の文字列を作る
        byte[] targetBytes = System.Text.Encoding.ASCII.GetBytes(build_str.ToString());

        // ハッシュ値を求める
        byte[] hashBytes = hash.ComputeHash(targetBytes);

        // 文字列に変換する
        string hashString = System.Convert.ToBase64String(hashBytes);
        // Returns the Base64 text of the 20-byte HMAC-SHA1 of the ASCII bytes of the built text,
        // with OPTION_MESSAGE_C appended and the ASCII bytes of OPTION_MESSAGE_S as the key; this
        // is the string stored under KEY_HASH.
        return (hashString);
    }

    // ハッシュを書き込む
    private void WriteHash()
    {
        // Refreshes mHashString from current memory so that it matches what is being written.
        mHashString = CalcSaveDataHash();
        SaveDataManage.SetString(KEY_HASH, mHashString);
    }

    /// 実行をセーブ
    private void ExecSave()
    {
        // ハッシュを書き込む
        WriteHash();
        // ファイルに書き込む
        SaveDataManage.Save();
    }

    // ステージナンバーのチェック
    private bool CheckStageNo(int stg_no)
    {
        // Valid stage numbers are 0-99, the size of mHighScoreBuf.
        if ((0 <= stg_no) && (stg_no < 100))
        {
            return true;
        }

        // ふせいな値
        return false;
    }

    // スコアを更新する
    private bool UpdateScoreCore(int stg_no, int score)
    {
        if (! CheckStageNo(stg_no))
        {
            return false;
        }

        // Only a strictly higher score replaces the best one. With 1200 stored, a score of 1300
        // updates and returns true, while 1200 returns false.
        if (score > mHighScoreBuf[stg_no].mScore)
        {
            mHighScoreBuf[stg_no].mScore = score;
            return true;
        }

        return false;
    }

    // ステージのスコアを取得する
    private void GetStageInfoCore(int stg_no, out bool open_flag, out int score, out bool item_comp, out int time_msec)
    {
        // ステージ番号が大丈夫かどうか
        open_flag = false;
        if ((0 <= stg_no) && (stg_no < 100))
        {
            // Out-of-range stages report as closed and get the default values from the else
            // branch.
            open_flag = mHighScoreBuf[stg_no].IsOpen();
        }

        // 開いている？
        if (open_flag)
        {
            score = mHighScoreBuf[stg_no].mScore;
            item_comp = mHighScoreBuf[stg_no].mItemComplete;
            time_msec = mHighScoreBuf[stg_no].mTime;
        }
        else
        {
            score = 0;
            item_comp = false;
            time_msec = (99 * 60 + 59) * 1000 + 999;
        }
    }

    // ステージのスコアを取得する
    private int GetScoreCore(int stg_no)
    {
        // ステージ番号が大丈夫かどうか
        if (! CheckStageNo(stg_no))
        {
            return 0;
        }

        // スコアの取得
        int score = mHighScoreBuf[stg_no].mScore;
        // Negative scores, such as the -1 loaded for a missing key, read as 0.
        if (score < 0)
        {
            return 0;
        }
        return (score);
    }

    // クリア時間を更新する
    private bool UpdateTimeCore(int stg_no, bool item_comp, int time)
    {
        if (! CheckStageNo(stg_no))
        {
            return false;
        }

        // クリア出来ていない場合は更新無し
        if (! item_comp)
        {
            // Times are recorded only for runs where item_comp is true.
            return false;
        }

        if (mHighScoreBuf[stg_no].mItemComplete)
        {
            // Once a stage has an item-complete time, only a strictly faster time replaces it.
            // With 30000 stored, 28000 updates the time, but another 30000 does not.
            if (time < mHighScoreBuf[stg_no].mTime)
            {
                mHighScoreBuf[stg_no].mTime = time;
                return true;
            }
        }
        else
        {
            // The first item-complete run marks the stage and takes its time, whatever that time
            // is.
            mHighScoreBuf[stg_no].mItemComplete = true;
            mHighScoreBuf[stg_no].mTime = time;
            return true;
        }

        return false;
    }

    // ステージのクリア時間を取得する
    private bool GetTimeCore(int stg_no, ref int time_msec)
    {
        if (CheckStageNo(stg_no))
        {
            if (mHighScoreBuf[stg_no].mItemComplete)
            {
                time_msec = mHighScoreBuf[stg_no].mTime;
                return true;
            }
        }
        // Stages that are out of range or have no item-complete time give 0 and false.
        time_msec = 0;
        return false;
    }

    // 通常ステージが全てクリアされているかどうか
    private bool CheckNormalStageAllClearCore()
    {
        // Only the normal block 0-49 is checked; extra stages do not count.
        for (int i = 0; i < 50; i++)
        {
            if (! mHighScoreBuf[i].IsCleared())
            {
                return false;
            }
        }
        return true;
    }

    // 通常ステージの中で選択可能なステージのインデックスの最大値を取得する
    private int GetOpenStageMax_Normal_Core()
    {
        int max = 0;

        for (int i = 0; i < 50; i++)
        {
            // Counts only the unbroken run of open stages from 0. With stages 0, 1 and 2 open and
            // 3 closed, the result is 2 even if later stages are open; if stage 0 is closed, the
            // result is also 0.
            if (! mHighScoreBuf[i].IsOpen())
            {
                break;
            }
            max = i;
        }
        return max;
    }

    // 次のステージが解放可能かどうかチェックする
    private bool UpdateOpenStageMaxCore(int stg_no)
    {
        // Stage 0 is rejected here; InitWork opens it directly.
        if ((stg_no <= 0) || (stg_no >= 100))
        {
            return false;
        }

        // エクストラステージが使えるかどうかの確認
        if (stg_no >= 50)
        {
            // Extra stages can only be opened after OpenExtraStageCore has set mExtraOpen.
            if (! mExtraOpen)
            {
                return false;
            }
        }

        // 次のステージがすでに使えた場合は抜ける
        if (mHighScoreBuf[stg_no].IsOpen())
        {
            // A stage that is already open counts as success without rewriting anything.
            return true;
        }

        // 始めから次のステージまで調べる
        int start;
        if (stg_no < 50)
        {
            start = 0;
        }
        else
        {
            start = 50;
        }

        bool open_flag = true;
        // Every stage from the block start up to stg_no-1 must be open; for stg_no 53 that means
        // stages 50, 51 and 52.
        for (int i = start; i < stg_no; i++)
        {
            if (! mHighScoreBuf[i].IsOpen())
            {
                open_flag = false;
                break;
            }
        }

        // 開けそうか？
        if (open_flag)
        {
            // SaveHighScore sets this stage's keys, but ExecSave is not called here, so the hash
            // and the flush wait for a later Save* call.
            mHighScoreBuf[stg_no].Open();

            // 変更する
            SaveHighScore(stg_no, mHighScoreBuf[stg_no]);
        }

        return open_flag;
    }

    // トライアルメニューで次に選択できるステージを解放するかどうか調べる
    private bool UpdateOpenTrialStageCore(int stg_no)
    {
        int trial_No = -1;

        // Finds stg_no's position among the five trial stages from TrialManage; a stage not in
        // that list yields -1 and is rejected.
        for (int i = 0; i < 5; i++)
        {
            if (stg_no == TrialManage.GetTrialStageNo(i))
            {
                trial_No = i;
                break;
            }
        }

        // 有効なステージ番号であるかを確認する
        if (trial_No < 0)
        {
            return false;
        }

        // 次のステージがすでに使えた場合は抜ける
        if (mHighScoreBuf[stg_no].IsOpen())
        {
            return true;
        }

        bool open_flag = true;
        // Every trial stage listed before this one must be open; for example, the third trial
        // stage needs the first two to be open.
        for (int i = 0; i < trial_No; i++)
        {
            int no = TrialManage.GetTrialStageNo(i);
            if (!mHighScoreBuf[no].IsOpen())
            {
                open_flag = false;
                break;
            }
        }

        // 条件が整っていれば変更する
        if (open_flag)
        {
            mHighScoreBuf[stg_no].Open();

            // 変更する
            SaveHighScore(stg_no, mHighScoreBuf[stg_no]);
            return true;
        }
        return false;
    }

    // エクストラステージを出す
    private void OpenExtraStageCore()
    {
        // Sets the flag and opens stage 50 in memory only; nothing is written until a later save.
        mExtraOpen = true;
        mHighScoreBuf[50].Open();
    }

    public bool CheckStageClearCore(int stg_no)
    {
        if ((stg_no < 0) || (stg_no >= 100))
        {
            return false;
        }

        return mHighScoreBuf[stg_no].IsCleared();
    }

    // ステージのクリア時間を取得する
    public bool GetAllTimeCore(ref int time_msec, int stg_no)
    {
        int start;
        int end;

        // stg_no only picks the block: a value below 50 gives stages 0-49, and any other value
        // gives stages 50-99.
        if (stg_no < 50)
        {
            start = 0;
            end = 50;
        }
        else
        {
            start = 50;
            end = 100;
        }

        time_msec = 0;
        for (int i = start; i < end; i++)
        {
            // If any stage in the block lacks an item-complete time, the total is invalid:
            // 5,999,999 ms is returned with false.
            if (! mHighScoreBuf[i].mItemComplete)
            {
                time_msec = (99 * 60 + 59) * 1000 + 999;
                return false;
            }
            time_msec += mHighScoreBuf[i].mTime;
        }

        return true;
    }

    // ステージのクリア時間を取得する
    public bool GetAllTimeCore_Trial(ref int time_msec)
    {
        time_msec = 0;
        for (int i = 0; i < 5; i++)
        {
            // TrialManage's five trial stage numbers are used directly as buffer indices.
            int stg_no = TrialManage.GetTrialStageNo(i);

            if (!mHighScoreBuf[stg_no].mItemComplete)
            {
                time_msec = (99 * 60 + 59) * 1000 + 999;
                return false;
            }
            time_msec += mHighScoreBuf[stg_no].mTime;
        }

        return true;
    }

    // ステージのスコアを取得する
    public int GetAllScoreCore(int stg_no)
    {
        int start;
        int end;

        if (stg_no < 50)
        {
            start = 0;
            end = 50;
        }
        else
        {
            start = 50;
            end = 100;
        }

        int score = 0;
        for (int i = start; i < end; i++)
        {
            // Negative scores, meaning no score was ever set, are skipped, so an unplayed stage
            // adds nothing.
            if (mHighScoreBuf[i].mScore >= 0)
            {
                score += mHighScoreBuf[i].mScore;
            }
        }
        return score;
    }

    // ステージのスコアを取得する
    public int GetAllScoreCore_Trial()
    {
        int score = 0;
        for (int i = 0; i < 5; i++)
        {
            int stg_no = TrialManage.GetTrialStageNo(i);

            if (mHighScoreBuf[stg_no].mScore >= 0)
            {
                score += mHighScoreBuf[stg_no].mScore;
            }
        }

        return score;
    }

    // フルゲームにする
    public void OpenFullGameCore()
    {
        mFullGame = true;

        // Opening the full game also opens stage 1 when stage 0 is already cleared; otherwise
        // stage 1 waits for the normal unlock path.
        if (mHighScoreBuf[0].IsCleared())
        {
            mHighScoreBuf[1].Open();
        }

        // セーブをしておく
        SaveSaveDataSetting();
    }

    // アイテムを入手した通常ステージの数をチェックする
    public int GetItemCompNum_NormalCore()
    {
        int num = 0;
        for (int i = 0; i <= 49; i++)
        {
            // Counts item-complete flags across stages 0-49 whether or not each stage is open.
            if (mHighScoreBuf[i].mItemComplete)
            {
                num++;
            }
        }

        return num;
    }

    // アイテムを入手したエクストラステージの数をチェックする
    public int GetItemCompNum_ExtraCore()
    {
        int num = 0;
        for (int i = 50; i <= 99; i++)
        {
            if (mHighScoreBuf[i].mItemComplete)
            {
                num++;
            }
        }

        return num;
    }

    // 金メダルをとった個数をチェックする
    public int GetGoldMedalNumCore()
    {
        int num = 0;
        for (int i = 0; i < 100; i++)
        {
            if (mHighScoreBuf[i].IsOpen() && mHighScoreBuf[i].mItemComplete)
            {
                // A stage counts only if it is open, is item-complete, and MedalTimeData rates its
                // best time as Gold.
                if (MedalTimeData.GetRank(i, mHighScoreBuf[i].mTime) == MedalTimeData.eRank.Gold)
                {
                    num++;
                }
            }
        }

        return num;
    }

    public int GetChapterScoreCore(int chapter_no)
    {
        int add_score = 0;

        // Core chapter n covers stages 5n to 5n+4. Scores come through GetScoreCore, so unset or
        // out-of-range stages add 0.
        int index = chapter_no * 5;
        for (int i = 0; i < 5; i++)
        {
            add_score +=  GetScoreCore(index + i);
        }

        return (add_score);
    }

    // 次のステージへ進めるか
    public bool CheckNextStageOKCore(int stage_no)
    {
        if ((stage_no < 0) || (stage_no > 100))
        {
            return false;
        }

        // For stage 0 or 50 there is no earlier stage in the block, so the loop is empty and the
        // result is true; otherwise every earlier stage in the same block must be cleared.
        int start = stage_no < 50 ? 0 : 50;

        for (int i = start; i < stage_no; i++)
        {
            if (!mHighScoreBuf[i].IsCleared())
            {
                return false;
            }
        }
        return true;
    }

    // 言語IDのパブリック定義
    public enum eLangID
    {
        /// <summary>
        /// The language values run from 0 to 5, and Max takes the value 6.
        /// </summary>
        JP = 0,                     // 日本語
        EN = 1,                     // 英語
        FR = 2,                     // フランス語
        IT = 3,                     // イタリア語
        GE = 4,                     // ドイツ語
        SP = 5,                     // スペイン語
        Max
    }
};
