/*
 * A short-lived task that plays the rock-break effect model at a given position and kills itself
 * when the model's motion ends.
 */
using UnityEngine;

/**
 * 壊れる岩のエフェクト
 */
class CObjectBrokenRockEffect : CTask
{
    public CObjectModelEx mModel;

    public CObjectBrokenRockEffect(CTask pParent, Vector3 pos) : base(pParent)
    {
        mModel = new CObjectModelEx();
        mModel.MakeModel(KiwiResource.GetPref(KiwiResource.ePref_eff_iwatubuteyu));

        Vector3 rot = Vector3.zero;
        rot.y = 180.0f; // 背面向き

        // pos is a Vector3 copy, so this one-unit z shift moves only the effect model and leaves
        // the caller's value as it was.
        pos.z--; // 正面

        mModel.SetMatrix(pos, rot);
    }

    /**
     * デストラクタ
     */
    ~CObjectBrokenRockEffect()
    {
    }

    /**
     * 開放
     */
    override public void Dispose()
    {
        PSTM_SAFE_DELETE(mModel);
        mModel = null;
        base.Dispose();
    }

    /**
     * 実行
     */
    override public void Exec()
    {
        // The task is killed on the first Exec after the motion reports it has ended.
        if (mModel.CheckMotionEnd())
        {
            Kill();
        }
    }
}
