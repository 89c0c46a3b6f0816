/*
 * Records the real time since startup when this camera reaches pre-cull, pre-render and
 * post-render, in static fields that other code can read. Start sets all three back to zero.
 */
using UnityEngine;

/// <summary>
/// ゲームカメラ
/// </summary>

public class GameCamera : MonoBehaviour
{
    public static float gUpdatePreCullTime = 0.0f;
    public static float gUpdatePreRenderTime = 0.0f;
    public static float gUpdatePostRenderTime = 0.0f;

    void Start() {
        gUpdatePreCullTime = 0.0f;
        gUpdatePreRenderTime = 0.0f;
        gUpdatePostRenderTime = 0.0f;
    }

	void Update() {
	}

    //カメラの動作不備を調べるために入れてみた
    public void OnPreCull()//カリング前
    {
        gUpdatePreCullTime = Time.realtimeSinceStartup;
    }
    public void OnPreRender()//レンダリング前。
    {
        gUpdatePreRenderTime = Time.realtimeSinceStartup;
    }
    public void OnPostRender()//レンダリング直後
    {
        gUpdatePostRenderTime = Time.realtimeSinceStartup;
    }
}
