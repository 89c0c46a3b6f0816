using UnityEngine;

/// <summary>
/// Empty MonoBehaviour; Start and Update do nothing, so attaching it adds no behaviour.
/// </summary>
public class ObjectRouncRock : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
