/*
 * Singleton loader that reads a map set as raw bytes from a Resources TextAsset. Initialize runs
 * FinalizeEx to drop any earlier instance, then creates a new one. The static Load, UnLoad,
 * IsLoaded and GetDataBuff calls work on sInstance and return false or null when there is none.
 * gForceLoaded is a static flag that makes IsLoaded report true whatever the instance state; only
 * UnLoad clears it.
 */
using System;
using UnityEngine;

class CMapSetLoader
{
    /// <summary>
    /// These public values match the private eLoadState members 0, 1 and 2.
    /// </summary>
    public const int eLoadState_None = 0;
    public const int eLoadState_LoadWait = 1;
    public const int eLoadState_Loaded = 2;

    private enum eLoadState
    {
        e_eLoadState_None = 0,
        e_eLoadState_LoadWait,
        e_eLoadState_Loaded
    }

    public static CMapSetLoader sInstance = null;

    private SMapSetInfo mInfo;
    private UInt32 mMapID = 0;
    static bool gForceLoaded = false;

    public CMapSetLoader()
    {
        mInfo = new SMapSetInfo();
    }

    public static bool Initialize()
    {
        FinalizeEx();

        sInstance = new CMapSetLoader();

        return true;
    }

    public static void FinalizeEx()
    {
        UnLoad();
        sInstance = null;
    }

    public static CMapSetLoader GetInstance()
    {
        return sInstance;
    }

    public static bool Load(UInt32 map_id)
    {
        if (sInstance != null)
        {
            return sInstance.LoadMapSet(map_id);
        }

        return false;
    }

    public static void UnLoad()
    {
        gForceLoaded = false;

        if (sInstance != null)
        {
            sInstance.UnLoadMapSet();
        }
    }

    public static bool IsLoaded()
    {
        if (gForceLoaded)
        {
            return true;
        }
        if (sInstance != null)
        {
            return sInstance.IsLoadedMapSet();
        }

        return false;
    }

    public static byte[] GetDataBuff()
    {
        var loader = GetInstance();
        if (!IsLoaded()) return null;
        // Bytes are returned only when a set is reported as loaded and a buffer exists. Otherwise
        // the result is null.
        if (loader.mInfo.mpData == null) return null;

        return loader.mInfo.mpData;
    }

    /**
     * デストラクタ.
     */
    ~CMapSetLoader()
    {
        mInfo = null;
    }

    /**
     * マップセット読込処理.
     */
    public bool LoadMapSet(UInt32 map_id)
    {
        // Any state other than None returns true without reading. A second Load with a different
        // id keeps the first set until UnLoadMapSet resets the state.
        if (mInfo.mState != (int)eLoadState.e_eLoadState_None) return true;

        String path;

        // The id is zero-padded to three digits: 7 gives "map007", 42 gives "map042" and 123 gives
        // "map123".
        if (map_id < 10)
        {
            path = "map00" + map_id.ToString();

        }
        else
        {
            path = (map_id < 100 ? "map0" : "map") + map_id.ToString();
        }

        path = "MapSet/" + path;
        // The path is relative to a Resources folder and has no file extension.
        TextAsset asset = Resources.Load(path) as TextAsset;
        // On failure the state stays None, so a later Load can retry.
        if (asset == null)  // ロード失敗したら
        {
            return false;   // 失敗
        }

        mInfo.mpData = asset.bytes;
        mInfo.mState = (int)eLoadState.e_eLoadState_Loaded;

        return true;
    }

    /**
     * マップセット解放.
     */
    public void UnLoadMapSet()
    {
        mInfo.mpData = null;
        mInfo.mState = (int)eLoadState.e_eLoadState_None;
    }

    /**
     * ロードされた？
     */
    public bool IsLoadedMapSet()
    {
        return ((int)eLoadState.e_eLoadState_Loaded == mInfo.mState);
    }

    /**
     * 強制的にロード済みにする
     */
    public void ForceLoaded()
    {
        // The flag is static, so calling this on any instance affects IsLoaded for all of them.
        gForceLoaded = true;
    }

    private class SMapSetInfo
    {
        public int mState;
        public byte[] mpData;

        public SMapSetInfo()
        {
            mState = (int)eLoadState.e_eLoadState_None;
            mpData = null;
        }
    }
}
