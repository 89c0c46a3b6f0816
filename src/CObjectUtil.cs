using UnityEngine;

/// <summary>
/// オブジェクト用ユーティリティ
/// </summary>
internal class CObjectUtil : PjGlobal
{
    private const float ANG_DEG_FULL = 360.0f;  // 全周の角度
    private const float ANG_DEG_HALF = 180.0f;  // 半周の角度

	public CObjectUtil()
	{
	}

	/// <summary>
	/// ランダムで値を取得
	/// </summary>
	/// 0≦v﹤1の一様分布する浮動小数点数を、ランダムに1つ返します。
    public static float GetRandom()
    {
        float rnd_val;
        // 1を除く
        do
        {
            rnd_val = UnityEngine.Random.value;
        } while (rnd_val == 1.0f);

        return rnd_val;
    }

    /// <summary>
    /// ランダムでの角度(0≦t﹤360)を取得
    /// </summary>
    /// <returns></returns>
    public static float GetRandomAngDeg()
    {
        return GetRandom() * ANG_DEG_FULL;
    }

    /// <summary>
    /// 角度を正規化
    /// </summary>
    /// <param name="deg_ang"></param>
    /// <returns></returns>
    public static float NormalizeAngDeg(float deg_ang)
    {
        if (deg_ang >= 0.0f && deg_ang < ANG_DEG_FULL)
        {
            return deg_ang;
        }
        
        // C# % keeps the sign of the dividend, so a negative input leaves a negative remainder
        // that is shifted up below.
        float nrm_ret = deg_ang % ANG_DEG_FULL;

        if (nrm_ret < 0.0f)
        {
            nrm_ret += ANG_DEG_FULL;
        }
        else if (nrm_ret > ANG_DEG_FULL)
        {
            nrm_ret -= ANG_DEG_FULL;
        }

        return nrm_ret;
    }

    /// <summary>
    /// 符号付き半角度の取得
    /// </summary>
    /// <param name="deg_ang"></param>
    /// <returns></returns>
    public static float SignHalfAngDeg(float deg_ang)
    {
        if (deg_ang > ANG_DEG_HALF)
        {
            deg_ang -= ANG_DEG_FULL;
        }
        else if (deg_ang < -(ANG_DEG_HALF))
        {
            deg_ang += ANG_DEG_FULL;
        }

        return deg_ang;
    }

    /// <summary>
    /// 線形補間し正規化
    /// </summary>
    /// <param name="ang0"></param>
    /// <param name="ang1"></param>
    /// <param name="rate"></param>
    /// <returns></returns>
    public static float LerpAngDeg(float ang0, float ang1, float rate)
    {
        ang0 = NormalizeAngDeg(ang0);
        ang0 = SignHalfAngDeg(ang0);
        ang1 = NormalizeAngDeg(ang1);
        ang1 = SignHalfAngDeg(ang1);
        // The end is taken the near way round, so 170 to -170 runs through 180; the result is
        // brought back into ±180.
        ang1 = ang0 + SignHalfAngDeg(ang1 - ang0);

        return SignHalfAngDeg(ang0 * (1.0f - rate) + ang1 * rate);
    }

    /// <summary>
    /// 仰角の取得
    /// </summary>
    /// <param name="vec"></param>
    /// <returns></returns>
    public static float GetElevationAngDeg(Vector3 vec)
    {
        float re_val;
        float len_val = Vec3Len(vec);

        // A zero vector has no direction, so a level pitch of 0 is returned instead of dividing by
        // zero.
        if (len_val <= 0.0f)
        {
            return 0.0f;
        }

        re_val = vec.y / len_val;
        // Clamps y/len before Asin, because rounding can push it just past ±1 and Asin would then
        // return NaN.
        if (re_val >= 1.0f)
        {
            return -90.0f;
        }
        else if(re_val <= -1.0f)
        {
            return 90.0f;
        }
        return Mathf.Asin(-re_val) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// ベクトルから回転を角度で取得
    /// </summary>
    /// <param name="out_ang_x"></param>
    /// <param name="out_ang_y"></param>
    /// <param name="vec"></param>
    public static void GetVecRotXYAngDeg(out float out_ang_x, out float out_ang_y, Vector3 vec)
    {
        out_ang_x = CObjectUtil.GetElevationAngDeg(vec);
        out_ang_y = Mathf.Atan2(vec.x, vec.z) * Mathf.Rad2Deg;
    }
}
