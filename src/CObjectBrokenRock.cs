/*
 * A breakable rock placed on a map chip. The constructor builds the model and a fixed hurt column,
 * then starts a two-mode CActMode machine. Wait watches for the hero's body or hard attack. Break
 * spawns an effect, releases the model and collision, plays a sound, scores, clears the chip and
 * kills the task after about GROUND_SEC. Disp stores the cull result, and Exec skips the machine
 * while the latest Disp reported the rock as culled.
 */
using System;
using UnityEngine;

/**
 * 壊れる岩
 */
class CObjectBrokenRock : CObjectChipBase, IActModeInterface
{
    /// <summary>
    /// CEILING_SEC and GROUND_SEC serve as the column's header and footer heights. GROUND_SEC is
    /// also the break duration.
    /// </summary>
    const float CEILING_SEC = 2.0f;
    const float GROUND_SEC = 1.0f;
    const float COL_RADIUS = 0.4f;

    /// <summary>
    /// These values match the private eMode members used by ActExec.
    /// </summary>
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
    /// This counts Exec frames in the current mode and is reset by each mode's Init.
    /// </summary>
    UInt32 mCount;
    CHARACOLLI_ID mCharaColliID;
    /// <summary>
    /// The chip cell from the placement param, used to clear the map chip on breaking.
    /// </summary>
    Int32 mChipX;
    Int32 mChipY;

    bool mDispCull;

    /**
     * コンストラクタ
     */
    public CObjectBrokenRock(CTask pParent, SObjectParam obj_param) : base(pParent, obj_param)
    {
        mChipX = obj_param.x;
        mChipY = obj_param.y;
        mDispCull = false;

        // Without a map for this player the task is killed before any model or collision is made.
        CMap map = CKiwiGame.GetMap(mPlayerID);
        if (map == null)
        {
            Kill();
            return;
        }

        mModel.MakeModel(KiwiResource.GetPref(KiwiResource.ePref_map_tamaiwa));
        float header = CEILING_SEC;
        float footer = GROUND_SEC;
        // The column is centred on the rock's position and uses the HURT category.
        SEntryColliInfo pEntry = CCM_SHAPE_COLUMN(mPosition.x, mPosition.y, mPosition.z, header, footer, 1.0f);
        // The entry is registered with TASK_ID.Null rather than this task's id.
        mCharaColliID = NCharaColliSystem.EntryCharacterCollision(pEntry, TASK_ID.Null, CHARACOLLI_CATEGORY.HURT);
        NCharaColliUtil.SetValid_Search(mPlayerID, mCharaColliID, true);
 	    // The rock is marked with the fixed push level.
 	    NCharaColliSystem.SetPushLevel(mCharaColliID, NCharaColliSystem_Define.EPushLevel.cv_CC_PUSHLEVEL_FIXED);

        // This places the model from the inherited transform and switches drawing on.
        CalcMatrix();

        // The mode machine is cleared and then started in Wait, which runs Wait's Init and resets
        // mCount.
        mActMode.Clear();
        mActMode.Init(this, (int)eMode.e_eMode_Wait);
    }

    /**
     * デストラクタ
     */
    ~CObjectBrokenRock()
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
        // mDispCull comes from the previous Disp, so a rock outside the cull box neither detects
        // hits nor advances its timer.
        if (mDispCull) return;

        mActMode.Exec(this);
    }

    /**
     * 描画
     */
    override public void Disp()
    {
        mDispCull = ExecCull();
    }

    /**
     * 行動制御処理
     */
    public void ActExec(int mode, EActModeID act)
    {
        // CActMode calls this with the current mode and a phase: Init, Check, Exec or Exit.
        switch (mode)
        {
            case (int)eMode.e_eMode_Wait: ActExec_Wait(act); break;
            case (int)eMode.e_eMode_Break: ActExec_Break(act); break;
        }
    }

    /**
     * 行動制御処理：待機中
     */
    public void ActExec_Wait(EActModeID act)
    {
        switch (act)
        {
            case EActModeID.e_eAct_Init:
                {
                    mCount = 0;
                }
                break;
            case EActModeID.e_eAct_Check:
                {
                    // A nonzero task id means the column touched the hero's rigid body or hard
                    // attack in this player's search tree.
                    UInt32 col_task_id = NCharaColliSystem.CheckHit(mCharaColliID, CHARACOLLI_CATEGORY.HERO_RIGIDBODY | CHARACOLLI_CATEGORY.HERO_ATTACK_HARD, NCharaColliUtil.GetSearchTreeType(mPlayerID));
                    if (0 < col_task_id)
                    {
                        // The switch is only requested here, and CActMode carries it out.
                        mActMode.ChangeReq((int)eMode.e_eMode_Break);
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
     * 行動制御処理：追い出し中
     */
    public void ActExec_Break(EActModeID act)
    {
        switch (act)
        {
            case EActModeID.e_eAct_Init:
                {
                    mCount = 0;

                    // The effect is parented to the temporary task list, so it outlives this rock.
                    new CObjectBrokenRockEffect(CTaskSystem.TL_TEMP, mPosition);

                    mModel.ReleaseModel();
                    // The collision is released straight away, so the broken rock stops hurting
                    // and blocking during the timer.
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
                        // Clearing the chip removes the solid map cell that matched the rock.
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
        // This does the same as the base's CalcMatrix(true). It returns false without touching an
        // invalid model, for example one released by Break.
        if (!mModel.IsValid())
        {
            return false;
        }

        mModel.SetMatrix(mPosition, mRotation, mScale);
        mModel.SetDrawSwitch(true);

        return true;
    }
}
