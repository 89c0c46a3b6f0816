/*
 * Finds the vertical run of non-hard chips on map 0 that passes through the key block's chip cell.
 * The top row goes in y1 and the bottom row in y2, while x1 and x2 stay on the block's column.
 * Each scan starts next to the block and stops at the first hard chip or at the map edge.
 */
using System;
using UnityEngine;

class CCreateHedgeLength : CCreateHedge
{
    public CCreateHedgeLength()
    {
    }

    public void Create(out Int32 x1, out Int32 y1, out Int32 x2, out Int32 y2, CObjectKeyBlock obj)
    {
        // The world position is divided by CHIP_SIZE and truncated to get the chip column and row
        // that the scans start from.
        Int32 x = (Int32)(obj.GetPosition().x / CMap.CHIP_SIZE);
        Int32 y = (Int32)(obj.GetPosition().y / CMap.CHIP_SIZE);

        x1 = x;
        x2 = x;
        y1 = y;
        y2 = y;

        // 上方向に
        for (Int32 yy = y + 1; yy < CMap.MAP_Y; yy++)
        {
            if (CKiwiGame.GetMap(0).GetMapChipType(x, yy) == CBlock.eType_Hard)
            {
                break;
            }

            // y1 moves only past non-hard chips. With a hard chip at y+3 it ends at y+2, and with
            // one directly above the block it stays at y.
            y1 = yy;
        }

        // 下方向に
        for (Int32 yy = y - 1; yy >= 0; yy--)
        {
            if (CKiwiGame.GetMap(0).GetMapChipType(x, yy) == CBlock.eType_Hard)
            {
                break;
            }

            y2 = yy;
        }
    }
}
