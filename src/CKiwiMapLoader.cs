/*
 * Turns a stage id into a background (chapter) number. Any negative id gives -1.
 */
using UnityEngine;

class CKiwiMapLoader : PjGlobal
{
    // ConvStageBg の背景番号（チャプター番号）
    public const int eStage_BgRock = 4;
    public const int eStage_BgRockA = 5;
    public const int eStage_BgRockB = 7;
    public const int eStage_BgRenga = 8;
    public const int eStage_BgDebune = 9;

    public static int ConvStageBg(int stage_id)
    {
        if (0 > stage_id)
        {
            return -1;
        }

        // Ids from 0 to CHAPTER_STAGE_MAX-1 give 0 and the next block of ids gives 1. After
        // CHAPTER_MAX chapters the number wraps back to 0.
        return (stage_id / CHAPTER_STAGE_MAX) % CHAPTER_MAX;
    }
}
