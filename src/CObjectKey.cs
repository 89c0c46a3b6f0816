/*
 * A key item. It builds the key model and registers a sphere collision in the ITEM category that
 * carries its own task ID. Exec moves the collision to mPosition every frame, so a key moved with
 * SetPosition brings its collision along. Disp updates the model matrix without forcing it to
 * draw, then culls.
 */
using UnityEngine;

////////////////////////////////////////////////////////////////////////////////
//  鍵クラス
////////////////////////////////////////////////////////////////////////////////
class CObjectKey : CObjectChipBase
{
    private const float RADIUS = 0.5f;  // 半径

    public CHARACOLLI_ID mCharaColliID;  // キャラ当たり判定識別ID

    /**
     * コンストラクタ
     */
    public CObjectKey(CTask pParent, SObjectParam obj_param) : base(pParent, obj_param)
    {
        // The task ID must be set first, because the collision entry below stores GetTaskID().
        SetTaskID();

        mModel.MakeModel(KiwiResource.GetPref(KiwiResource.ePref_itemKey));

        SEntryColliInfo pEntry = CCM_SHAPE_SPHERE(mPosition.x, mPosition.y, mPosition.z, RADIUS, 1.0f);
        mCharaColliID = NCharaColliSystem.EntryCharacterCollision(pEntry, GetTaskID(), CHARACOLLI_CATEGORY.ITEM);
        NCharaColliUtil.SetValid_Search(mPlayerID, mCharaColliID, true);
    }

    /**
     * デストラクタ
     */
    ~CObjectKey()
    {
    }

    /**
     * 開放
     */
    override public void Dispose()
    {
        mModel.ReleaseModel();
        NCharaColliSystem.ReleaseCharacterCollision(ref mCharaColliID);

        base.Dispose();
    }

    /**
     * 実行
     */
    override public void Exec()
    {
        // The sphere's position is synced each frame from mPosition rather than only at
        // construction.
        NCharaColliSystem.SetPositionSingle(mCharaColliID, mPosition, false);
    }

    /**
     * 描画
     */
    override public void Disp()
    {
        // The matrix is updated without turning drawing on, so ExecCull alone decides visibility.
        CalcMatrix(false);
        ExecCull();
    }
}
