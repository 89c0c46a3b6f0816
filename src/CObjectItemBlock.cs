/*
 * A fruit item block. When the hero's body touches its collision column, it breaks: it disables
 * further hits, clears the map chip one row above its position's cell, scores, releases its model
 * and plays a sound. mBroken and mCount then drive a countdown of about SEC seconds. At the end
 * the block spawns a 1UP fruit if CKiwiGame allows one, then kills itself.
 */
using System;
using UnityEngine;

////////////////////////////////////////////////////////////////////////////////
//「 フルーツ 」アイテム獲得ブロッククラス
////////////////////////////////////////////////////////////////////////////////
class CObjectItemBlock : CObjectChipBase
{
    private const float RADIUS = 0.5f;  // 半径
    /// <summary>
    /// This is the countdown length in seconds, 4/15 of a second, turned into frames when the block
    /// breaks.
    /// </summary>
    private const float SEC = 4.0f / 15.0f;

    public CHARACOLLI_ID mCharaColliID;  // キャラ当たり判定識別ID
    /// <summary>
    /// This is set on breaking and then decremented once per Exec.
    /// </summary>
    public Int32 mCount; // タイマー
    /// <summary>
    /// False while the block is waiting for a hit. True once it is broken and counting down.
    /// </summary>
    public bool mBroken; // アイテムを出す判定

    /**
     * @brief コンストラクタ
     *
     * @param  pParent    親タスクオブジェクト
     * @param  obj_param  配置パラメータ
     *
     * @return 　なし
     */
    public CObjectItemBlock(CTask pParent, SObjectParam obj_param) : base(pParent, obj_param)
    {
        mCharaColliID = CHARACOLLI_ID.Null;

        // This must run before anything asks the task for its ID.
        SetTaskID();

        CMap map = CKiwiGame.GetMap(mPlayerID);
        if (map == null)
        {
            Kill();
            return;
        }

        Vector3 rot;
        // The model and its rotation are chosen by the block model index at the placement's chip
        // cell.
        Int32 model_id = CBlockManage.GetBlockModelResID(CBlockManage.GetBlockModelIndex((UInt32)obj_param.x, (UInt32)obj_param.y), out rot);
        mModel.MakeModel(KiwiResource.GetPref(model_id));
        mRotation = rot;
        CalcMatrix();

        float header = 2.0f; // 判定の高さ
        float footer = 1.0f; // 判定の深さ
        // The column is raised 0.5 above the position. The same offset is used for the cleared
        // chip row and for the fruit's spawn height.
        SEntryColliInfo pEntry = CCM_SHAPE_COLUMN(mPosition.x, mPosition.y + 0.5f, mPosition.z, header, footer, 1.0f);
        mCharaColliID = NCharaColliSystem.EntryCharacterCollision(pEntry, TASK_ID.Null, CHARACOLLI_CATEGORY.HURT);
        NCharaColliUtil.SetValid_Search(mPlayerID, mCharaColliID, true);
        NCharaColliSystem.SetPushLevel(mCharaColliID, NCharaColliSystem_Define.EPushLevel.cv_CC_PUSHLEVEL_FIXED);

        mBroken = false;
        mCount = 0;
    }

    /**
     * @brief デストラクタ
     * @return なし
     */
    ~CObjectItemBlock()
    {
    }

    override public void Dispose()
    {
        mModel.ReleaseModel();
        NCharaColliSystem.ReleaseCharacterCollision(mCharaColliID);

        base.Dispose();
    }

    /**
     * @brief 実行制御
     * @return なし
     */
    override public void Exec()
    {
        if (!mBroken)
        {
            // A nonzero task id means the hero's rigid body touched the column.
            UInt32 col_task_id = NCharaColliSystem.CheckHit(mCharaColliID, CHARACOLLI_CATEGORY.HERO_RIGIDBODY, NCharaColliUtil.GetSearchTreeType(mPlayerID));
            if (0 < col_task_id)
            {
                mCount = PROJECT_SEC_COUNT(SEC); // 4 * 60 / 60.0f で約 0.26秒間(keyの2倍)

                mBroken = true;
                // Search is turned off right away so the block cannot break a second time.
                NCharaColliUtil.SetValid_Search(mPlayerID, mCharaColliID, false);

                CMap map = CKiwiGame.GetMap(mPlayerID);
                if (map != null)
                {
                    // The cleared chip is one row above the row that holds the block's position.
                    map.SetMapChipNone((Int32)(mPosition.x / CMap.CHIP_SIZE), (Int32)(mPosition.y / CMap.CHIP_SIZE) + 1);
                }

                CObjectKiwi player = CKiwiGame.GetPlayer(mPlayerID);
                if (player != null)
                {
                    player.GainScore(SCORE_BREAK_BLOCK);
                }

                mModel.ReleaseModel();
                CSoundManage.Play((uint)CSoundManage.eSound_NormalEtc.cue_SE_BALLBREAK, SND_PC_BREAKROCK);
            }

        }
        else
        {
            mCount--;
            // mCount starts at the SEC frame count and must fall below zero, so the fruit appears
            // one frame after the count runs out.
            if (mCount < 0)
            {
                // 1UP フルーツを生成
                if (CKiwiGame.CheckOneUpItemEnable())
                {
                    SObjectParam obj_param;
                    obj_param = new SObjectParam();
                    obj_param.x = (Int32)(mPosition.x / CMap.CHIP_SIZE);
                    obj_param.y = (Int32)(mPosition.y / CMap.CHIP_SIZE) + 1;
                    obj_param.mPlayerID = mPlayerID;
                    Vec3Set(out obj_param.position, mPosition.x, mPosition.y + 0.5f, 0.0f);
                    // The fruit is parented to the object root task of this player's map.
                    new CObjectOneUp(CKiwiGame.GetMap(mPlayerID).GetObjectRootTask(), obj_param);

                    CSoundManage.Play((UInt32)CSoundManage.eSound_NormalEtc.cue_SE_RELEASE);
                }
                Kill();
            }
        }
    }

    /**
     * 描画.
     */
    override public void Disp()
    {
        ExecCull();
    }
}
