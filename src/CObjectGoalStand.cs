/*
 * Goal stand object. It registers a task ID, builds the goal model and places it without turning
 * drawing on. Each Disp then runs ExecCull to decide visibility.
 */
using UnityEngine;

////////////////////////////////////////////////////////////////////////////////
// ゴオブジェクトクラス
////////////////////////////////////////////////////////////////////////////////
class CObjectGoalStand : CObjectChipBase
{
    // コンストラクタ
    public CObjectGoalStand(CTask pParent, SObjectParam obj_param) : base(pParent, obj_param)
    {
        SetTaskID();

        mModel.MakeModel(KiwiResource.GetPref(KiwiResource.ePref_Goal));
        // Drawing is left as it is here and set by the first Disp's cull check.
        CalcMatrix(false);
    }

    // デストラクタ
    ~CObjectGoalStand()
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
        ExecCull();
    }
}
