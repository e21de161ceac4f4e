using UnityEngine;
using Prime31;

/// <summary>
/// Facebook Wrapper Class
/// </summary>
public class IDFacebookWrapperAmazon_Legacy : TSingleton<IDFacebookWrapperAmazon_Legacy> 
{
// PUBLIC MEMBERS

// PRIVATE MEMBERS	

// PUBLIC METHODS

// PRIVATE METHODS
}
