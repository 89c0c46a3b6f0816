using UnityEngine;

/// <summary>
/// Unity component with empty Start and Update; the simulation is in CObjectString.
/// </summary>
public class ObjectString : MonoBehaviour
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
