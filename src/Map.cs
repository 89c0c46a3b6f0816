using UnityEngine;

/// <summary>
/// Empty Unity component. All of the map logic is in CMap.
/// </summary>
public class Map : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
