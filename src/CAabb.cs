/*
 * Value types for 3D geometry: a segment as two endpoints, an axis-aligned box as min and max
 * corners, and a line built from a segment as a start point plus a normalized direction.
 */
using UnityEngine;

struct CSegment3 {
	public Vector3 P0;
	public Vector3 P1;
	
	public CSegment3 (Vector3 v0, Vector3 v1){
		P0 = v0;
		P1 = v1;
	}
}

struct CAabb {
	public Vector3 Pmin;
	public Vector3 Pmax;
	
	/// <summary>
	/// Swaps components axis by axis so that Pmin never exceeds Pmax.
	/// </summary>
	public void Normalize() {
		float temp;
		if (Pmin.x > Pmax.x) {
			temp = Pmax.x;
			Pmax.x = Pmin.x;
			Pmin.x = temp;
		}
		if (Pmin.y > Pmax.y) {
			temp = Pmax.y;
			Pmax.y = Pmin.y;
			Pmin.y = temp;
		}
		if (Pmin.z > Pmax.z) {
			temp = Pmax.z;
			Pmax.z = Pmin.z;
			Pmin.z = temp;
		}
	}
}

struct CLine3 {
	public Vector3 P;
	public Vector3 d;
	
	public void Set(CSegment3 S) {
		P = S.P0;
		PjGlobal.Vec3Sub(out d, S.P1, S.P0);
		Normalize();
	}
	public void Normalize() {
		PjGlobal.Vec3Normalize(out d, d);
	}
}
