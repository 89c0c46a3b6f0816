using UnityEngine;

/// <summary>
/// Empty MonoBehaviour; the drawing logic is in the static CRenderManage.
/// </summary>
public class RenderManage : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
