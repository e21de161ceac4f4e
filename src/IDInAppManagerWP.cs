/// <summary>
/// Windows Phone In-App Manager Class
/// </summary>
public class IDInAppManagerWP : IDInAppManager 
{
// PUBLIC MEMBERS
	
// PRIVATE MEMBERS

// PUBLIC METHODS
	
// PRIVATE METHODS
}
