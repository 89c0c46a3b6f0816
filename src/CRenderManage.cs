/*
 * Static holder for the scene camera and the camera-algorithm buffer. Initialize creates the
 * buffer, and callers register algorithms through CameraEntry and CameraRelease. Each Disp lets
 * the buffer compute a camera, then copies its position, aim, twist and field of view onto the
 * Unity camera; it also applies the pause flag to Time.timeScale. After FinalizeEx drops the
 * buffer, entries fail and Disp leaves the camera alone.
 */
using UnityEngine;

/// <summary>
/// 描画管理
/// </summary>
internal class CRenderManage : PjGlobal
{
    public static Camera                mpCamera    = null; // カメラオブジェクト
    public static SCameraInfo           mpCameraInfo;       // カメラ情報
    public static CCameraGoblin         mpCamGobBuf;        // カメラゴブリン
    /// <summary>
    /// Read by Disp on each call: true sets Time.timeScale to 0 and false sets it back to 1, so a
    /// pause takes effect on the next Disp.
    /// </summary>
    public static bool                  sPauseFlag;              // ポーズフラグ

    /// <summary>
    /// 初期化
    /// </summary>
    public static void Initialize()
    {
        mpCamera        = null;
        mpCameraInfo    = new SCameraInfo();
        mpCamGobBuf     = new CCameraGoblin();
        sPauseFlag      = false;
    }

    /// <summary>
    /// 明示的終了
    /// </summary>
    public static void FinalizeEx()
    {
        sPauseFlag      = false;
        mpCamera = null;
        if (mpCamGobBuf != null)
        {
            mpCamGobBuf.Dispose();
            mpCamGobBuf = null;
        }
    }

    /// <summary>
    /// カメラの設置
    /// </summary>
    /// <param name="cam"></param>
    public static void SetCamera(Camera cam)
    {
        mpCamera = cam;
    }

    /// <summary>
    /// カメラの取得
    /// </summary>
    /// <returns></returns>
    public static Camera GetCamera()
    {
        return mpCamera;
    }

    /// <summary>
    /// 分割数の取得
    /// </summary>
    /// <returns></returns>
    public static uint GetDivideNum()
    {
        return 1;
    }

    /// <summary>
    /// 変動フレームレートの有効可変
    /// </summary>
    /// <param name="flg"></param>
    public static void SetEnableFlexFramerate(bool flg)
    {
    }

    /// <summary>
    /// カメラ位置の取得
    /// </summary>
    /// <param name="out_pos"></param>
    public static void GetCameraPosition(out Vector3 out_pos)
    {
        // Unity's object test is false for both a null and a destroyed camera; without a camera,
        // out_pos is filled by Vec3Clear.
        if (mpCamera)
        {
            out_pos = mpCamera.transform.position;
        }
        else
        {
            Vec3Clear(out out_pos);
        }
    }

    /// <summary>
    /// カメラエントリ
    /// </summary>
    /// <param name="cam_idx"></param>
    /// <param name="p_func"></param>
    /// <returns></returns>
    public static CAM_ENTRY_ID CameraEntry(uint cam_idx, ICameraAlgorithm p_func)
    {
        // cam_idx is ignored and every entry goes to the single buffer (GetDivideNum is 1);
        // without a buffer the invalid id is returned.
        if (mpCamGobBuf != null)
        {
            return mpCamGobBuf.EntryTop(p_func);
        }
        return CAM_ENTRY_ID.CAM_ENTRY_ID_INVALID;
    }

    /// <summary>
    /// カメラリリース
    /// </summary>
    /// <param name="cam_idx"></param>
    /// <param name="cam_entry_id"></param>
    public static void CameraRelease(uint cam_idx, ref CAM_ENTRY_ID cam_entry_id)
    {
        if (mpCamGobBuf != null && cam_entry_id != CAM_ENTRY_ID.CAM_ENTRY_ID_INVALID)
        {
            mpCamGobBuf.Release(cam_entry_id);
            // Resetting the caller's id makes a second release a no-op; if the buffer is already
            // gone, the id is left as it was.
            cam_entry_id = CAM_ENTRY_ID.CAM_ENTRY_ID_INVALID;
        }
    }

    /// <summary>
    /// 描画
    /// </summary>
    public static void Disp()
    {
        if (sPauseFlag == true)
        {
            Time.timeScale = 0.0f;
        }
        else
        {
            Time.timeScale = 1.0f;
        }

        if (mpCamGobBuf != null)
        {
            mpCamGobBuf.Disp();

            SCameraInfo cam_info = mpCamGobBuf.GetCameraInfo();
            if (mpCamera != null)
            {
                mpCamera.transform.localPosition = cam_info.mCamPos;
                float ang_x, ang_y;
                // Aim comes from the camera-to-target vector. For (0,1,1) the elevation is
                // asin(-0.707) = -45, a look upward, and yaw is atan2(0,1) = 0, facing +Z; a zero
                // vector gives 0 and 0.
                Vector3 cam_to_tgt = cam_info.mTgtPos - cam_info.mCamPos;
                CObjectUtil.GetVecRotXYAngDeg(out ang_x, out ang_y, cam_to_tgt);
                mpCamera.transform.localRotation = Quaternion.Euler(ang_x, ang_y, cam_info.mTwistAngDeg);
                mpCamera.fieldOfView         = cam_info.mFovyAngDeg;
            }
        }
    }

    public static void Pause(bool flg)
    {
        sPauseFlag = flg;
    }

    public static bool CheckPause()
    {
        return sPauseFlag;
    }

    ~CRenderManage()
    {
    }
}
