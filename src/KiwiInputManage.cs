using UnityEngine;

/// <summary>
/// Empty MonoBehaviour; input is polled by CKiwiInputManage.Exec.
/// </summary>
public class KiwiInputManage : MonoBehaviour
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
