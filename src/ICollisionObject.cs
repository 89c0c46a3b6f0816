using UnityEngine;

/// <summary>
/// Collision checks an object performs against the string and against the map.
/// </summary>
interface ICollisionObject
{
	/// <summary>
	/// 対象と糸を当たり判定する
	/// </summary>
	void CollisionString();
	
	/// <summary>
	/// オブジェクトとマップの当たり判定を行う
	/// </summary>
	void CollisionMap();
}
