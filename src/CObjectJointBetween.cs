/*
 * Plain data holder: a center, radius, two normals and a length.
 */
using UnityEngine;

class CObjectJointBetween
{
	public Vector2 mCenter;
	public float mRadius;
	public Vector2 mNormal;
	public Vector2 mPrevNormal;
	public float mLen;
    
	public CObjectJointBetween(){}
}
