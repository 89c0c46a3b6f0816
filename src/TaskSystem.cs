using UnityEngine;

/// <summary>
/// Empty MonoBehaviour; the scheduler itself is the static CTaskSystem.
/// </summary>
public class TaskSystem : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
