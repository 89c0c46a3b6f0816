/*
 * Plays one effect prefab once as a child task. A constructor builds the model from a resource
 * index and places it at the given position, turned 90 degrees about Y and optionally tilted about
 * Z. Each Exec kills the task once the motion has ended. Dispose releases the model before the
 * base task.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// モーション一回再生
/// </summary>
internal class CEffectOneShot : CTask
{
    /// <summary>
    /// エフェクトの種類（リソース番号）
    /// </summary>
    public enum eTYPE
    {
        SPLASH = KiwiResource.ePref_EffSuiteki,     // 水滴の着地
    };

    /// <summary>
    /// モデル
    /// </summary>
    public CObjectModelEx mModel;

    public CEffectOneShot(CTask pParent, int mdl_idx, Vector3 pos) : base(pParent)
    {
        mModel = new CObjectModelEx();
        mModel.MakeModel(KiwiResource.GetPref(mdl_idx));
        mModel.SetMatrix(pos, new Vector3(0.0f, 90.0f, 0.0f));
	}

    public CEffectOneShot(CTask pParent, int mdl_idx, Vector3 pos, float rot_z) : base(pParent)
    {
        mModel = new CObjectModelEx();
        mModel.MakeModel(KiwiResource.GetPref(mdl_idx));
        mModel.SetMatrix(pos, new Vector3(0.0f, 90.0f, rot_z));
	}

	~CEffectOneShot()
	{
	}

    /// <summary>
    /// 削除
    /// </summary>
	public override void Dispose()
    {
        PSTM_SAFE_DELETE(mModel);
        mModel = null;
        base.Dispose();
    }

    /// <summary>
    /// 実行
    /// </summary>
    public override void Exec()
    {
        // The task removes itself, so no owner has to track or delete the effect.
        if(mModel.CheckMotionEnd())
        {
            Kill();
        }
    }
}
