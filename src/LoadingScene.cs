/*
 * Shows a pulsing loading sprite while a scene loads additively in the background. Once the load
 * is done, it removes itself and requests a one-second fade-in; until then, it calls Fader.ReqKill
 * every frame.
 */
using UnityEngine;

public class LoadingScene : MonoBehaviour
{
    public GameObject m_Panel;

    // 不透明度
    float   mAlpha;
    // カウンタ
    float   mCnt;

    // sprite
    UISprite    mSpr;

    // アセット非同期ロード用のオブジェクト
    private AsyncOperation  mAsyncOp;

    void Awake()
    {
        // 複数のシーンを重ねてシーンを読み込む。
        mAsyncOp = Application.LoadLevelAdditiveAsync("KiwiBookJP");
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
    }

    // Use this for initialization
	void Start ()
    {
        mAlpha = 1.0f;
        mCnt = 0.0f;

        float   scl_x, scl_w, scl_h;
        MainMenu.CalcScale(out scl_x, out scl_w, out scl_h);
        scl_x *= 1.5f;
        m_Panel.transform.localScale = new Vector3(scl_x, scl_x, 1.0f);

        mSpr = m_Panel.transform.Find("Sprite_Loading").GetComponent<UISprite>();
	}

    // 更新
    void Update()
    {
        mCnt += 200.0f * Time.smoothDeltaTime;
        if (mCnt >= 360.0f)
        {
            mCnt -= 360.0f;
        }

        mAlpha = Mathf.Cos(mCnt * Mathf.Deg2Rad);
        // The cosine is mapped to 0-1, halved to 0-0.5, then raised by 0.5, so alpha pulses
        // between 0.5 and 1.0; at 200 degrees per second, one cycle takes 1.8 s.
        mAlpha = (mAlpha + 1.0f) * 0.5f * 0.5f + 0.5f;
        mSpr.color = new Color(1.0f, 1.0f, 1.0f, mAlpha);

        if (mAsyncOp.isDone)
        {
            // 自分自身を削除
            Destroy(gameObject);

            // フェードイン開始
            Fader.ReqFadeIn(1.0f);
        }
        else
        {
            Fader.ReqKill();
        }
    }
}
