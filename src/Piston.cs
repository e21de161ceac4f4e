/*
 * Keeps two piston parts aimed at each other every frame, in the editor as well as in play.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Piston : MonoBehaviour 
{
	public Transform _Top;
	public Transform _Bottom;
	
	//---------------------------
	//--	MonoBehaviour funcs	--
	//---------------------------
	
	void LateUpdate()
	{
		if(_Top && _Bottom)
		{
			_Bottom.LookAt(_Top);
			_Top.LookAt(_Bottom);
		}
	}
}
