using UnityEngine;

/*
 * 構造体CCapsule
 * 線分と半径を持つカプセルを定義
 */
struct CCapsule
{
	/* 軸線分 */
	public CSegment3 S;
	/* 半径 */
	public float r;
}

/*
 * 構造体CSphere
 * 中心点と半径を持つ球を定義
 */
struct CSphere
{
	/* 中心 */
	public Vector3 C;
	/* 半径 */
	public float r;
}

/* 
 * 構造体CCylinder
 * 半径と高さを持つ円柱を定義
 */
struct CCylinder
{
	/* 半径 */
	public float r;
	/* 高さ */
	public float h;
}

/// <summary>
/// Gives out two integer corner points built from a key block.
/// </summary>
interface CCreateHedge
{
	void Create(out int x1, out int y1, out int x2, out int y2, CObjectKeyBlock obj);
}
