/*
 * Assigns the _Android material to this object's renderer when it wakes.
 */
using UnityEngine;

public class PlatformMaterial : MonoBehaviour 
{
	public Material 	_iOS; 
	public Material 	_Android; 
	public Material 	_Amazon; 

	//----------------------------------------------------------
	private void Awake () 
	{
		renderer.material = _Android; 
	}
}
