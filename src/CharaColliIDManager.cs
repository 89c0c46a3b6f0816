/*
 * A MonoBehaviour whose constructor, Start and Update are all empty.
 */
using UnityEngine;

public class CharaColliIDManager : MonoBehaviour
{
	public CharaColliIDManager()
	{
	}

	private void Start()
	{
	}

	private void Update()
	{
	}
}
