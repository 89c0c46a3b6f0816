/*
 * A ceiling water-drop chip. It builds its model from one fixed prefab and sets its matrix,
 * releases the model on Dispose, and only culls when drawn.
 */
using UnityEngine;

internal class CObjectWaterDropCeiling : CObjectChipBase
{
	public CObjectWaterDropCeiling(CTask pParent, SObjectParam obj_param) : base(pParent, obj_param)
	{
		mModel.MakeModel(KiwiResource.GetPref(KiwiResource.ePref_WaterCeiling));
		CalcMatrix();
	}

	~CObjectWaterDropCeiling()
	{
	}

	public override void Dispose()
	{
		mModel.ReleaseModel();
		base.Dispose();
	}

	public override void Disp()
	{
		ExecCull();
	}
}
