/*
 * Holds two indices and a hit flag, which Clear resets to zero and false.
 */
using UnityEngine;

internal struct SHitStringInfo
{
    public int mPrevIdx;
    public int mNowIdx;
    public bool mHit;


    public void Clear()
    {
        this.mPrevIdx = 0;
        this.mNowIdx = 0;
        this.mHit = false;
    }
}
