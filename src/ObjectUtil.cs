using UnityEngine;

/// <summary>
/// Empty MonoBehaviour; the angle helpers live in the static CObjectUtil.
/// </summary>
public class ObjectUtil : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
