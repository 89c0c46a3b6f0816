/*
 * Finds the horizontal run of non-hard chips on map 0 that passes through the key block's chip
 * cell. The rightmost column goes in x1 and the leftmost in x2, while y1 and y2 stay on the
 * block's row. Each scan stops at the first hard chip or at the map edge.
 */
using System;
using UnityEngine;

class CCreateHedgeSide : CCreateHedge
{
    public CCreateHedgeSide()
    {
    }

    public void Create(out Int32 x1, out Int32 y1, out Int32 x2, out Int32 y2, CObjectKeyBlock obj)
    {
        Int32 x = (Int32)(obj.GetPosition().x / CMap.CHIP_SIZE);
        Int32 y = (Int32)(obj.GetPosition().y / CMap.CHIP_SIZE);

        x1 = x;
        x2 = x;
        y1 = y;
        y2 = y;

        // 右方向に
        for (Int32 xx = x + 1; xx < CMap.MAP_X; xx++)
        {
            if (CKiwiGame.GetMap(0).GetMapChipType(xx, y) == CBlock.eType_Hard)
            {
                break;
            }

            // x1 moves only past non-hard chips. With a hard chip at x+3 it ends at x+2, and with
            // one directly to the right it stays at x.
            x1 = xx;
        }

        // 左方向に
        for (Int32 xx = x - 1; xx >= 0; xx--)
        {
            if (CKiwiGame.GetMap(0).GetMapChipType(xx, y) == CBlock.eType_Hard)
            {
                break;
            }

            x2 = xx;
        }
    }
}
