/*
 * Draws a full-screen black overlay whose strength follows a fade rate, from one instance that
 * persists across scene loads. ReqFadeIn and ReqFadeOut only record a request; the next Update
 * turns it into a running fade. Until then IsEnd and IsOff return false. The rate moves with frame
 * time to 1 (black) or 0 (clear). With no instance, requests are ignored and both queries return
 * true.
 */
using UnityEngine;

/// <summary>
/// フェードクラス
/// </summary>

public class Fader : MonoBehaviour
{
	private static Fader gpInst = null;

	public Texture mBlackTex = null;		//黒テクスチャ

	/// <summary>
	/// Off_Black is a fade to black and Black_Off a fade to clear; Off and Black are the resting
	/// states.
	/// </summary>
	private enum eMode	//内部モード
	{
		Off=0,
		Off_Black,
		Black_Off,
		Black,
	};

	private enum eReq	//要求モード
	{
		None=0,
		Off,
		Black,
	};

	private eMode mMode;
	private float mFadeEndTime;
	private float mFadeCurrentTime;
	private float mFadeRate;

	private eReq mReqMode;
	private float mReqTime;

	/// <summary>
	/// フェードインのリクエスト処理する内部モードOff->Blackに変更
	/// </summary>

	public static void ReqFadeIn(float sec)
	{
		if (gpInst != null)
		{
			gpInst.mReqMode = eReq.Off;

			// A duration of zero or less becomes 0.01 s, so Update never divides the time by zero.
			if (sec <= 0.0f) sec = 0.01f;

			gpInst.mReqTime = sec;
        }
    }

	public static void ReqFadeOut(float sec)
	{
		if (gpInst != null)
		{
			gpInst.mReqMode = eReq.Black;
			
			if (sec <= 0.0f) sec = 0.01f;
			
			gpInst.mReqTime = sec;

		}
	}

	/// <summary>
	/// Clears the overlay at once, but a request still pending takes effect on the next Update.
	/// </summary>
	public static void ReqKill()
	{
		if (gpInst != null)
		{
			gpInst.mMode = eMode.Off;
			gpInst.mFadeRate = 0.0f;
		}
	}

    public static bool IsEnd()
	{
		if (gpInst != null)
		{
			return gpInst.IsEndCore();
		}

		return true;
	}

	public static bool IsOff()
	{
		if (gpInst != null)
		{
			return gpInst.IsOffCore();
		}

		return true;
	}

    /// <summary>
    /// A fade has ended when no request is pending and the mode rests at Off or Black.
    /// </summary>
    private bool IsEndCore()
    {
        if (mReqMode != eReq.None)
        {
            return false;
        }
        return (mMode == eMode.Off || mMode == eMode.Black);
    }

    private bool IsOffCore()
    {
        if (mReqMode != eReq.None)
        {
            return false;
        }
        return (mMode == eMode.Off);
    }

	public static void Draw() {
	}

	// 以降Unity通常関数

	void Awake() {
		if (gpInst == null) {
			gpInst = this;

			DontDestroyOnLoad(this.gameObject);
		}
	}

	void Start()
	{
		if (gpInst != this)
		{
			Destroy( this.gameObject );
		}

		mMode = eMode.Off;
		mFadeEndTime = 0.0f;
		mFadeCurrentTime = 0.0f;
		mFadeRate = 0.0f;

		mReqMode = eReq.None;
		mReqTime = 0.0f;
	}

	void Update()
	{
		// A new request restarts from the full opposite rate, so a fade-in always starts fully
		// black, whatever the current rate.
		if (mReqMode != eReq.None)
		{
			if (mReqMode == eReq.Off)
			{
				mMode = eMode.Black_Off;
				mFadeRate = 1.0f;
			}
			else
			{
				mMode = eMode.Off_Black;
				mFadeRate = 0.0f;
			}
			
			mReqMode = eReq.None;
			
			mFadeEndTime = mReqTime;
			mFadeCurrentTime = 0.0f;		
		}

        //遅延対策。心配はいらない

        float time_delta = Time.smoothDeltaTime;
        // During a fade, each step is at least one frame at targetFrameRate; at 60 that is about
        // 0.0167 s.
        if (mMode == eMode.Off_Black || mMode == eMode.Black_Off)
        {
            float limit = 1.0f / Application.targetFrameRate;
            if (time_delta < limit)
            {
                time_delta = limit;
            }
        }

        switch ( mMode )
		{
            case eMode.Off_Black:
                {
                    mFadeCurrentTime += time_delta;
                    if (mFadeCurrentTime > mFadeEndTime)
                    {
                        mFadeCurrentTime = mFadeEndTime;
                        mFadeRate = 1.0f;
                        mMode = eMode.Black;
                    }
                    else
                    {
                        // Halfway through, for example 0.5 s of a 1.0 s fade, the rate is 0.5.
                        mFadeRate = (mFadeCurrentTime / mFadeEndTime);
                    }
                }
                break;
            case eMode.Black_Off:
                {
                    mFadeCurrentTime += time_delta;
                    if (mFadeCurrentTime > mFadeEndTime)
                    {
                        mFadeCurrentTime = mFadeEndTime;
                        mFadeRate = 0.0f;
                        mMode = eMode.Off;
                    }
                    else
                    {
                        mFadeRate = 1.0f - (mFadeCurrentTime / mFadeEndTime);
                    }
                }
                break;
		}
	}

    void OnDestroy()
	{
		if (gpInst == this)
		{
			gpInst = null;
		}
	}

    /// <summary>
    /// The texture's alpha is 0.5 times mFadeRate, so a rate of 1 draws it at half alpha; nothing
    /// is drawn in Off.
    /// </summary>
    void OnGUI()
    {
        if (Event.current.type == EventType.Layout)
        {
            GUI.depth = 0;
        }
        if (Event.current.type == EventType.Repaint)
        {
            if (mMode != eMode.Off)
            {
                GUI.depth = 2;
                Graphics.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), mBlackTex, new Rect(0, 0, 1, 1), 0, 0, 0, 0, new Color(0.5f, 0.5f, 0.5f, 0.5f * mFadeRate));
            }
        }

    }
}
