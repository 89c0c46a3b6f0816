using UnityEngine;

//----------------------------------------------------------------------------
//  Project.
//	プロジェクト機能.
//----------------------------------------------------------------------------
public class Project : MonoBehaviour
{
    // Use this for initialization
    void Start ()
	{
	    
	}
	
	// Update is called once per frame
	void Update ()
	{
	    
	}
}
