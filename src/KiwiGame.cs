using UnityEngine;

/// <summary>
/// Empty MonoBehaviour; the game logic runs through the CKiwiGame task.
/// </summary>
public class KiwiGame : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}
}
