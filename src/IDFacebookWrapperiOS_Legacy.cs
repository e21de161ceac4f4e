using UnityEngine;

/// <summary>
/// Facebook Wrapper iOS Class
/// </summary>
public class IDFacebookWrapperiOS_Legacy : IDFacebookWrapper_Legacy 
{
// PUBLIC MEMBERS

// PRIVATE MEMBERS

// PUBLIC METHODS

// PRIVATE METHODS


}
