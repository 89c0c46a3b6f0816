/*
 * Goal marker object. It builds the goal model, does nothing in Exec, and in Disp draws the model
 * only while it is inside the cull box.
 */
using UnityEngine;

////////////////////////////////////////////////////////////////////////////////
// ゴオブジェクトクラス
////////////////////////////////////////////////////////////////////////////////
class CObjectGoal : CObjectChipBase
{
    private bool mGoal;

    // コンストラクタ
    public CObjectGoal(CTask pParent, SObjectParam obj_param) : base(pParent, obj_param)
    {
        mModel.MakeModel(KiwiResource.GetPref(KiwiResource.ePref_Goal));
    }

    // デストラクタ
    ~CObjectGoal()
    {
    }

    /**
     * 実行
     */
    override public void Exec()
    {
    }

    /**
     * 描画
     */
    override public void Disp()
    {
        // This is the same as ExecCull without using the return value.
        if (CheckCull())
        {
            mModel.SetDrawSwitch(false);
        }
        else
        {
            mModel.SetDrawSwitch(true);
        }
    }
}
