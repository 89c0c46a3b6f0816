/*
 * Map chip variants that override CMapChipBlock's per-axis collision. They cover damage chips
 * whose harmful face is on the top or the bottom, a breakable rock that reports TYPE_BROKEN_BLOCK,
 * goal chips that only report the side of approach, and a goal chip that pays a one-time score on
 * landing. Each CollisionObjectX/Y takes the previous and current positions, the velocity, the
 * half extents and the chip centre. It may correct pos and vel, writes the chip type through
 * chipType, and returns -1, 0 or 1 for the side that was hit.
 */
using System;
using UnityEngine;

//ブロック
class CMapChipDamage_Top : CMapChipBlock
{
    ///<summary>障害物との当たり判定処理(X方向)</summary>
    public override int CollisionObjectX(ref Vector3 old, ref Vector3 pos, ref Vector2 vel, float hw, float hh, float chipX, float chipY, ref int chipType)
    {
        // A side push applies only where the object's vertical span overlaps the band from
        // chipY-CHIP_HALF up to chipY+CHIP_HALF-DMG_SPACE. An object level with the lowered top
        // strip gets TYPE_NONE and no push.
        if (pos.y - hh >= chipY + CHIP_HALF - DMG_SPACE || pos.y + hh <= chipY - CHIP_HALF)
        {
            chipType = TYPE_NONE;
            return 0;
        }

        return base.CollisionObjectX(ref old, ref pos, ref vel, hw, hh, chipX, chipY, ref chipType);
    }

    ///<summary>障害物との当たり判定処理(Y方向)</summary>
    public override int CollisionObjectY(ref Vector3 old, ref Vector3 pos, ref Vector2 vel, float hw, float hh, float chipX, float chipY, ref int chipType)
    {
        chipType = TYPE_BLOCK;
        int result = 0;
        // Comparing old.y with the chip centre picks the face. Coming from below, the object is
        // always placed under the chip without an overlap test. If old.y equals chipY, neither
        // branch runs and the call returns 0 with TYPE_BLOCK.
        if (old.y < (chipY))
        {
            //下から上へ衝突
            pos.y = chipY - CHIP_HALF - hh;

            result = -1;
        }
        else if (old.y > (chipY) && pos.y - hh < chipY + CHIP_HALF - DMG_SPACE && pos.y + hh > chipY - CHIP_HALF)
        {
            //上から下へ衝突
            pos.y = chipY + CHIP_HALF + hh - DMG_SPACE;

            result = 1;
            chipType = TYPE_DAMAGE;
        }

        //反射
        if (result * vel.y < 0.0f) vel.y = 0.0f;

        return result;
    }
}

class CMapChipDamage_Bottom : CMapChipBlock
{
    ///<summary>障害物との当たり判定処理(X方向)</summary>
    public override int CollisionObjectX(ref Vector3 old, ref Vector3 pos, ref Vector2 vel, float hw, float hh, float chipX, float chipY, ref int chipType)
    {
        // This mirrors the top variant: the bottom DMG_SPACE strip is left out of the side band,
        // and objects beside that strip get TYPE_NONE.
        if (pos.y - hh >= chipY + CHIP_HALF || pos.y + hh <= chipY - CHIP_HALF + DMG_SPACE)
        {
            chipType = TYPE_NONE;
            return 0;
        }

        return base.CollisionObjectX(ref old, ref pos, ref vel, hw, hh, chipX, chipY, ref chipType);
    }

    ///<summary>障害物との当たり判定処理(Y方向)</summary>
    public override int CollisionObjectY(ref Vector3 old, ref Vector3 pos, ref Vector2 vel, float hw, float hh, float chipX, float chipY, ref int chipType)
    {
        chipType = TYPE_BLOCK;
        int result = 0;
        if (old.y < (chipY))
        {
            // From below, the object is pushed only if it overlaps the raised bottom face. It is
            // then placed DMG_SPACE higher than a plain block would place it, and the hit is
            // marked as damage.
            if (pos.y - hh < chipY + CHIP_HALF && pos.y + hh > chipY - CHIP_HALF + DMG_SPACE)
            {
                //下から上へ衝突
                pos.y = chipY - CHIP_HALF - hh + DMG_SPACE;

                result = -1;

                chipType = TYPE_DAMAGE;
            }
        }
        else if (old.y > (chipY))
        {
            //上から下へ衝突
            pos.y = chipY + CHIP_HALF + hh;

            result = 1;
        }

        //反射
        if (result * vel.y < 0.0f) vel.y = 0.0f;

        return result;
    }
}

// ブロック
class CMapChipBrokenRock : CMapChipBlock
{
    // 障害物との当たり判定処理(X方向)
    public override int CollisionObjectX(ref Vector3 old, ref Vector3 pos, ref Vector2 vel, float hw, float hh, float chipX, float chipY, ref int chipType)
    {
        // The base result and position correction are kept. chipType is overwritten with
        // TYPE_BROKEN_BLOCK even when the result is 0.
        int result = base.CollisionObjectX(ref old, ref pos, ref vel, hw, hh, chipX, chipY, ref chipType);
        chipType = TYPE_BROKEN_BLOCK;

        return result;
    }

    // 障害物との当たり判定処理(Y方向)
    public override int CollisionObjectY(ref Vector3 old, ref Vector3 pos, ref Vector2 vel, float hw, float hh, float chipX, float chipY, ref int chipType)
    {
        int result = base.CollisionObjectY(ref old, ref pos, ref vel, hw, hh, chipX, chipY, ref chipType);
        chipType = TYPE_BROKEN_BLOCK;

        return result;
    }
}

// ブロック
class CMapChipGoal : CMapChipBlock
{
    ///<summary>障害物との当たり判定処理(X方向)</summary>
    public override int CollisionObjectX(ref Vector3 old, ref Vector3 pos, ref Vector2 vel, float hw, float hh, float chipX, float chipY, ref int chipType)
    {
        // Goal chips never change pos or vel. They only report the side of approach, so objects
        // can pass through them.
        chipType = TYPE_GOAL;
        int result = 0;
        if (old.x < chipX)
        {
            result = -1;
        }
        else if (old.x > chipX)
        {
            result = 1;
        }
        return result;
    }

    ///<summary>障害物との当たり判定処理(Y方向)</summary>
    public override int CollisionObjectY(ref Vector3 old, ref Vector3 pos, ref Vector2 vel, float hw, float hh, float chipX, float chipY, ref int chipType)
    {
        chipType = TYPE_GOAL;
        int result = 0;
        // An old.y exactly at the chip centre returns 0.
        if (old.y < chipY)
        {
            result = -1;
        }
        else if (old.y > chipY)
        {
            result = 1;
        }
        return result;
    }
}

// ブロック
class CMapChipGoal_AddScore : CMapChipBlock
{
    /// <summary>
    /// These are the scores paid on the first scoring landing. Both are zeroed afterwards, so the
    /// chip pays once.
    /// </summary>
    public UInt32 mScoreNormal;
    public UInt32 mScoreKirimomi;
    
    ///<summary>障害物との当たり判定処理(X方向)</summary>
    public override int CollisionObjectX(ref Vector3 old, ref Vector3 pos, ref Vector2 vel, float hw, float hh, float chipX, float chipY, ref int chipType)
    {
        int result = base.CollisionObjectX(ref old, ref pos, ref vel, hw, hh, chipX, chipY, ref chipType);

        return result;
    }

    ///<summary>障害物との当たり判定処理(Y方向)</summary>
    public override int CollisionObjectY(ref Vector3 old, ref Vector3 pos, ref Vector2 vel, float hw, float hh, float chipX, float chipY, ref int chipType)
    {
        int result = base.CollisionObjectY(ref old, ref pos, ref vel, hw, hh, chipX, chipY, ref chipType);
        // A positive result means the object landed on the chip from above. Only that case can
        // score.
        if (result > 0)
        {
            chipType = TYPE_GOAL;

            CObjectKiwi player = CKiwiGame.GetPlayer(0);
            Vector3 player_pos = player.GetPosition();
            // Scoring needs the corrected position to equal player 0's stored position exactly, so
            // landings by other objects do not score.
            bool is_hit = (pos.x == player_pos.x && pos.y == player_pos.y);
            // The player's eStat_DisableScoreMapChip status blocks scoring and is set right after
            // a score is paid.
            if (mScoreNormal > 0 && (!player.CheckStatus(CObjectKiwi.eStat_DisableScoreMapChip)) && is_hit)
            {
                UInt32 score = mScoreNormal;
                // The kirimomi score replaces the normal score while the player is in that state.
                if (player.IsKirimomi())
                {
                    score = mScoreKirimomi;
                }

                player.GainScore(score);
                player.SetStatus(CObjectKiwi.eStat_DisableScoreMapChip);

                mScoreNormal = 0;
                mScoreKirimomi = 0;
            }
        }

        return result;
    }

    public void SetScore(UInt32 type)
    {
        // Types above KIND_MAP-1 are ignored and leave the current scores as they are.
        if (type > CMapChip.KIND_MAP - 1) return;

        mScoreNormal = CMapChip.sScoreNormal[type];
        mScoreKirimomi = CMapChip.sScoreKirimomi[type];
    }
}
