using UnityEngine;

/// <summary>
/// Maps a stage id to a background index.
/// </summary>
class CKiwiMapLoader : PjGlobal
{
    public static int ConvStageBg(int stage_id)
    {
        if (0 > stage_id)
        {
            return -1;
        }

        // Five stages share one background and the index wraps at 10, so stage 57 gives (57 / 5) %
        // 10 = 1.
        return (stage_id / 5) % 10;
    }
}
