/*
 * A hard rock on a map chip that works like the breakable rock with a few differences. Only the
 * hero's hard attack breaks it, and Wait keeps no timer. Exec runs the mode machine every frame,
 * and Disp only culls. The constructor does not check for a map. Breaking spawns the effect,
 * releases the model and collision, plays a sound, scores, clears the chip and kills the task
 * after about GROUND_SEC.
 */
using System;
using UnityEngine;

/**
 * ハードロック
 */
class CObjectHardRock : CObjectChipBase, IActModeInterface
{
    /// <summary>
    /// CEILING_SEC and GROUND_SEC serve as the column's header and footer heights. GROUND_SEC is
    /// also the break duration.
    /// </summary>
    const float CEILING_SEC = 2.0f;
    const float GROUND_SEC = 1.0f;
    const float COL_RADIUS = 0.4f;

    public const int eMode_Wait = 0;
    public const int eMode_Break = 1;
    public const int eMode_Max = 2;

    private enum eMode
    {
        e_eMode_Wait = 0,
        e_eMode_Break,

        e_eMode_Max
    };

    CActMode mActMode;
    /// <summary>
    /// This counts Exec frames during Break only. It is reset in Break's Init.
    /// </summary>
    UInt32 mCount;
    CHARACOLLI_ID mCharaColliID;
    /// <summary>
    /// The chip cell from the placement param, cleared from the map when the rock breaks.
    /// </summary>
    Int32 mChipX;
    Int32 mChipY;

    /**
     * コンストラクタ
     */
    public CObjectHardRock(CTask pParent, SObjectParam obj_param) : base(pParent, obj_param)
    {
        mChipX = obj_param.x;
        mChipY = obj_param.y;

        mModel.MakeModel(KiwiResource.GetPref(KiwiResource.ePref_map_tamaiwa_hard));

        // The model turns 180 degrees about y. This is set before CalcMatrix so the first
        // placement already uses it.
        mRotation.y = 180.0f;

        float header = CEILING_SEC;
        float footer = GROUND_SEC;
        SEntryColliInfo pEntry = CCM_SHAPE_COLUMN(mPosition.x, mPosition.y, mPosition.z, header, footer, 1.0f);
        // A fixed HURT column centred on the rock, registered with TASK_ID.Null.
        mCharaColliID = NCharaColliSystem.EntryCharacterCollision(pEntry, TASK_ID.Null, CHARACOLLI_CATEGORY.HURT);
        NCharaColliUtil.SetValid_Search(mPlayerID, mCharaColliID, true);
        NCharaColliSystem.SetPushLevel(mCharaColliID, NCharaColliSystem_Define.EPushLevel.cv_CC_PUSHLEVEL_FIXED);

        CalcMatrix();

        // The mode machine is cleared and then started in Wait.
        mActMode.Clear();
        mActMode.Init(this, (int)eMode.e_eMode_Wait);
    }

    /**
     * デストラクタ
     */
    ~CObjectHardRock()
    {
    }

    /**
     * 開放
     */
    override public void Dispose()
    {
        // The current mode is exited before the collision and model are released.
        mActMode.Exit(this);
        NCharaColliSystem.ReleaseCharacterCollision(ref mCharaColliID);
        mModel.ReleaseModel();

        base.Dispose();
    }

    /**
     * 実行
     */
    override public void Exec()
    {
        // Unlike the breakable rock, this runs every frame whether or not the rock is culled.
        mActMode.Exec(this);
    }

    /**
     * 描画
     */
    override public void Disp()
    {
        ExecCull();
    }

    /**
     * 行動制御処理
     */
    public void ActExec(int mode, EActModeID act)
    {
        switch (mode)
        {
            case (int)eMode.e_eMode_Wait: ActExec_Wait(act); break;
            case (int)eMode.e_eMode_Break: ActExec_Break(act); break;
        }
    }

    /**
     * 行動制御処理：待機中
     */
    private void ActExec_Wait(EActModeID act)
    {
        switch (act)
        {
            case EActModeID.e_eAct_Init:
                break;
            case EActModeID.e_eAct_Check:
                {
                    // Only the hero's hard attack category is tested, so simply touching the rock
                    // does not break it.
                    UInt32 col_task_id = NCharaColliSystem.CheckHit(mCharaColliID, CHARACOLLI_CATEGORY.HERO_ATTACK_HARD, NCharaColliUtil.GetSearchTreeType(mPlayerID));
                    if (0 < col_task_id)
                    {
                        // The switch is only requested here, and CActMode carries it out.
                        mActMode.ChangeReq((int)eMode.e_eMode_Break);
                    }
                }
                break;
            case EActModeID.e_eAct_Exec:
                break;
            case EActModeID.e_eAct_Exit:
                break;
        }
    }

    /**
     * 行動制御処理：追い出し中
     */
    private void ActExec_Break(EActModeID act)
    {
        switch (act)
        {
            case EActModeID.e_eAct_Init:
                {
                    mCount = 0;

                    // The effect is parented to the temporary task list, so it outlives this rock.
                    new CObjectBrokenRockEffect(CTaskSystem.TL_TEMP, mPosition);

                    mModel.ReleaseModel();
                    // The collision is released straight away, so the broken rock stops blocking
                    // during the timer.
                    NCharaColliSystem.ReleaseCharacterCollision(ref mCharaColliID);

                    CSoundManage.Play((UInt32)CSoundManage.eSound_NormalEtc.cue_SE_BALLBREAK, SND_PC_BREAKROCK);

                    CObjectKiwi player = CKiwiGame.GetPlayer(mPlayerID);
                    if (player != null)
                    {
                        player.GainScore(SCORE_BREAK_BLOCK);
                    }

                    CMap map = CKiwiGame.GetMap(mPlayerID);
                    if (map != null)
                    {
                        map.SetMapChipNone(mChipX, mChipY);
                    }
                }
                break;
            case EActModeID.e_eAct_Check:
                {
                    // The task is killed once the counter passes the frame count for GROUND_SEC.
                    if (PROJECT_SEC_COUNT(GROUND_SEC) < mCount)
                    {
                        Kill();
                    }
                }
                break;
            case EActModeID.e_eAct_Exec:
                {
                    mCount++;
                }
                break;
            case EActModeID.e_eAct_Exit:
                break;
        }
    }

    /**
     * 行列計算
     */
    public bool CalcMatrix()
    {
        // This does the same as the base's CalcMatrix(true) and returns false while the model is
        // not valid.
        if (!mModel.IsValid())
        {
            return false;
        }

        mModel.SetMatrix(mPosition, mRotation, mScale);
        mModel.SetDrawSwitch(true);

        return true;
    }
}
