/*
 * Holds an inspector-filled array of Transforms indexed by chapter number and exposes it through a
 * static instance set in Start. Get returns null when no instance is registered, when the buffer
 * is null, or when the index lies outside 0 to Length - 1.
 */
using UnityEngine;

public class KiwiResourceMap : MonoBehaviour {
	public Transform[] gPrefBuf = null;
	public static KiwiResourceMap gpInst = null;
	public static Transform Get( int chap_no )
	{
		if( gpInst != null ) {
			return gpInst.GetCore( chap_no );
		}

		return null;
	}
	public Transform GetCore( int chap_no )
	{
		if( gPrefBuf != null ) {
			if( chap_no >= 0 && chap_no < gPrefBuf.Length ) {
				return gPrefBuf[chap_no];
			}
		}
		return null;
	}		
	public void OnDestroy()
	{
		if( gpInst == this ) {
			gpInst = null;
		}
	}

	// Use this for initialization
	void Start () {
		if( KiwiResourceMap.gpInst != null ) {//すでに先に起動しているものがあれば破棄する
			GameObject.Destroy( KiwiResourceMap.gpInst );
		}
		KiwiResourceMap.gpInst = this;	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
