/*
 * Base class for map-chip objects. It owns a CObjectModelEx, places it from the inherited
 * transform, and culls by comparing the object's position with the player's camera target. The
 * cull test is a box with half sizes 12 by 10, widened to 24 in x when the render manager reports
 * two divisions. ExecCull applies the result to the draw switch and returns true when the object
 * is hidden.
 */
using System;

using UnityEngine;

////////////////////////////////////////////////////////////////////////////////
// マップチップ用の設置オブジェクト基本クラス
////////////////////////////////////////////////////////////////////////////////
class CObjectChipBase : CObjectBase
{
    protected CObjectModelEx mModel;

    public const float DEF_CULL_LEN_X = 12.0f;
    public const float DEF_CULL_LEN_Y = 10.0f;

    public CObjectChipBase(CTask pParent, SObjectParam obj_param) : base(pParent, obj_param)
    {
        mModel = new CObjectModelEx();
    }

    public static bool CheckCullPos(Vector3 pos, UInt32 player_id)
    {
        float len = 0f;
        return CheckCullPos(pos, player_id, ref len);
    }

    public static bool CheckCullPos(Vector3 pos, UInt32 player_id, ref float len)
    {
        Vector2 range_half;
        range_half.x = DEF_CULL_LEN_X;
        range_half.y = DEF_CULL_LEN_Y;
        if (CRenderManage.GetDivideNum() == 2)
        {
            range_half.x *= 2.0f;
        }

        return CheckCullPosRange(pos, range_half, player_id, ref len);
    }

    public static bool CheckCullPosRange(Vector3 pos, Vector2 range_half, UInt32 player_id)
    {
        float len = 0f;
        return CheckCullPosRange(pos, range_half, player_id, ref len);
    }

    public static bool CheckCullPosRange(Vector3 pos, Vector2 range_half, UInt32 player_id, ref float len)
    {
        Vector3 campos = CKiwiGame.GetCameraTargetPos(player_id);
        // lx and ly measure how far the object lies outside the box on each axis. With the camera
        // at (0,0) and the object at (15,3), lx = 3 and ly = -7, so the object is culled and len =
        // 3.
        float lx = PSTM_ABS(campos.x - pos.x) - range_half.x;
        float ly = PSTM_ABS(campos.y - pos.y) - range_half.y;
        // len is the larger overshoot, which is negative while the object is inside on both axes.
        len = PSTM_MAX(lx, ly);

        return (0 < lx || 0 < ly);
    }

    // デストラクタ
    ~CObjectChipBase()
    {
    }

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
    }

    /**
     * 描画
     */
    override public void Disp()
    {
    }

    public bool CalcMatrix()
    {
        return CalcMatrix(true);
    }

    /// <summary>
    /// With on_draw_sw false, the matrix is updated and the draw switch is left as it is.
    /// </summary>
    public bool CalcMatrix(bool on_draw_sw)
    {
        if (!mModel.IsValid())
        {
            return false;
        }

        mModel.SetMatrix(mPosition, mRotation, mScale);

        if (on_draw_sw)
        {
            mModel.SetDrawSwitch(true);
        }
        return true;
    }

    public bool CheckCull()
    {
        float len = 0f;
        return CheckCullPos(mPosition, mPlayerID, ref len);
    }

    public bool ExecCull()
    {
        bool is_disp_off = CheckCull();
        // Drawing is turned off when culled and on otherwise, so this overrides any earlier draw
        // switch setting.
        mModel.SetDrawSwitch(!is_disp_off);
        return is_disp_off;
    }
}
