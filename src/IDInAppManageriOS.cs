using UnityEngine;

/// <summary>
/// iOS In-App Manager Class
/// </summary>
public class IDInAppManageriOS : IDInAppManager 
{
// PUBLIC MEMBERS

// PRIVATE MEMBERS	

// PUBLIC METHODS	
	
// PRIVATE METHODS

}
