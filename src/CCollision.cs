using UnityEngine;

class CCollision : PjGlobal
{
	public CCollision()
	{
	}
	
	//--------------------------------------------------------------
	// 線分と線分の判定	※境界値では、判定きかない
	public static bool Segment_Segment(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2, ref Vector2 pOut)
	{
		Vector2 va = Vector2.zero;
		Vector2 vb = Vector2.zero;
		
		// 外積の向きで判定(境界値では、判定きかない)
		PjGlobal.Vec2Sub(out va, a2, a1);
		PjGlobal.Vec2Sub(out vb, b1, a1);

		float va1 = va.x * vb.y - va.y * vb.x;
		PjGlobal.Vec2Sub(out vb, b2, a1);

		float va2 = va.x * vb.y - va.y * vb.x;
		// Both ends of b on the same side of a, or one end exactly on a, counts as no
		// intersection.
		if (va1 * va2 >= 0)
		{	// 交差しない!!
			return false;
		}
		
		PjGlobal.Vec2Sub(out va, b2, b1);
		PjGlobal.Vec2Sub(out vb, a1, b1);
		va1 = va.x * vb.y - va.y * vb.x;
		
		PjGlobal.Vec2Sub(out vb, a2, b1);
		va2 = va.x * vb.y - va.y * vb.x;
		if (va1 * va2 >= 0)
		{	// 交差しない!!
			return false;
		}
		
		// 交点、計算
		// va1 and va2 are the cross products of b with a1 and a2, in proportion to their distances
		// from line b, so the crossing lies this share of the way from a1 to a2.
		float rate = va1 / (va1 - va2);
		
		// 交点
		pOut.x = a1.x + (a2.x - a1.x) * rate;
		pOut.y = a1.y + (a2.y - a1.y) * rate;
		
		return true;
	}
	
	/// <summary>
	/// Line b is unbounded; only segment a must cross it.
	/// </summary>
	public static bool Segment_Line(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2, ref Vector2 pOut)
	{
		Vector2 va = Vector2.zero;
		Vector2 vb = Vector2.zero;
		
		// 外積の向きで判定(境界値では、判定きかない)
		PjGlobal.Vec2Sub(out va, b2, b1);
		PjGlobal.Vec2Sub(out vb,a1, b1);
		float va1 = va.x * vb.y - va.y * vb.x;
		PjGlobal.Vec2Sub(out vb,a2, b1);
		float va2 = va.x * vb.y - va.y * vb.x;
		if (va1 * va2 >= 0)
		{	// 交差しない!!
			return false;
		}
		
		// 交点、計算
		float rate = va1 / (va1 - va2);
		
		// 交点
		pOut.x = a1.x + (a2.x - a1.x) * rate;
		pOut.y = a1.y + (a2.y - a1.y) * rate;
		return true;
	}

	/// <summary>
	/// A point is inside when all edge cross products share a sign; a zero product does not break
	/// this, so points on an edge count as inside.
	/// </summary>
	public static bool ConvexPolygon_Point(uint num, Vector2[] poly, Vector2 p)
	{
		float[] cross = new float[num];
		for (uint i = 0; i < num; i++)
		{
			// The modulo wraps the last vertex back to the first.
			uint j = (i + 1) % num;
			Vector2 a = Vector2.zero;
			Vector2 b = Vector2.zero;
			PjGlobal.Vec2Set(out a, poly[j].x - poly[i].x, poly[j].y - poly[i].y);
			PjGlobal.Vec2Set(out b, p.x - poly[i].x, p.y - poly[i].y);
			cross[i] = a.x * b.y - a.y * b.x;
		}

		bool inside = true;
		for (uint i = 0; i < num; i++)
		{
			uint j = (i + 1) % num;
			if (cross[i] * cross[j] < 0)
			{
				inside = false;
				break;
			}
		}
		return inside;
	}

	//--------------------------------------------------------------
	// コリジョン判定 ＜円/円＞
	public static bool Circle_Circle(Vector2 p1, float r1, Vector2 p2, float r2)
	{
		Vector2 d = Vector2.zero;
		PjGlobal.Vec2Sub(out d, p1, p2);
		float r = r1 + r2;
		
		//--- 距離の判定.
		return (r * r) > ((d.x * d.x) + (d.y * d.y));
	}
	
	//--------------------------------------------------------------
	// コリジョン判定 ＜接触なしcheck済み ＞
	public static bool AABB_AABB(
		Vector2 aMin, 
		Vector2 aMax,
		Vector2 bMin, 
		Vector2 bMax)
	{
		// Strict comparisons mean boxes that only share an edge do not overlap.
		if ((aMin.x < bMax.x) && 
			(aMax.x > bMin.x) && 
			(aMin.y < bMax.y) && 
			(aMax.y > bMin.y))
		{
			return true;
		}

		return false;
	}

} // CCollision.
