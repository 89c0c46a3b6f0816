using UnityEngine;

/// <summary>
/// Empty MonoBehaviour; game state lives in the static CGameManage.
/// </summary>
public class GameManage : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
