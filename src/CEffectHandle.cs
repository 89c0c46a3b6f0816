/*
 * Declares an empty handle class with only a parameterless constructor and no fields.
 */
using UnityEngine;

//----------------------------------------------------------------------------
//  CEffectHandle.
//	エフェクトハンドル.
//----------------------------------------------------------------------------
class CEffectHandle
{
	public CEffectHandle(){}
}
