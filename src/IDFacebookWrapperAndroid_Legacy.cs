using UnityEngine;
using System.Collections.Generic;
using Prime31;

/// <summary>
/// Facebook Android Wrapper Class
/// 
/// ADDITIONAL IMPLEMENTATION STEPS CAN BE FOUND IN THIS STACK OVERFLOW DISCUSSION
/// http://stackoverflow.com/questions/10837045/facebook-plugin-for-android-with-unity-3d
/// </summary>
public class IDFacebookWrapperAndroid_Legacy : IDFacebookWrapper_Legacy 
{
// PUBLIC MEMBERS

// PRIVATE MEMBERS	

// PUBLIC METHODS
	#region Initialization
	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		
		// Only the instance kept as the singleton sets up the plugin, so a duplicate component
		// that survives base.Awake() never calls init or adds a second set of handlers.
		if (TSingleton<IDFacebookWrapper_Legacy>.singleton == this)
		{
			FacebookAndroid.init(true);
		      	
        	FacebookManager.sessionOpenedEvent 				   += LoginSuccess;
	      	FacebookManager.reauthorizationSucceededEvent      += ReauthSuccess;
	      	FacebookManager.loginFailedEvent 				   += EvLogginFailed;
		}
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	protected override void OnDestroy()
	{
		// Mirrors the check in Awake, so only the instance that subscribed unsubscribes.
		if (TSingleton<IDFacebookWrapper_Legacy>.singleton == this)
		{
			// Remove Event Listeners
			FacebookManager.sessionOpenedEvent 				   -= LoginSuccess;
	      	FacebookManager.reauthorizationSucceededEvent      -= ReauthSuccess;
	      	FacebookManager.loginFailedEvent 				   -= EvLogginFailed;
		}
		
		base.OnDestroy();
	}
	#endregion
		
	#region Public methods
	public override void Logout()
	{
		// Logout Facebook Session
		FacebookAndroid.logout();

		// clear current permissions
		currentPermissions = null;
	}

	public override void Login()
	{		
		// Remove event to log the user
		FacebookManager.sessionOpenedEvent -= LoginSuccess;
		
		// Load after login finished
		FacebookManager.sessionOpenedEvent += LoginSuccess;
		
		// Resets the best score to -1, which is below any non-negative score, so the next
		// GetMyScore result replaces it.
		m_nBestScore	= -1;

        string[] scopeArray  = { "friends_games_activity", "user_games_activity" };
       
		FacebookAndroid.loginWithReadPermissions(scopeArray);
	}

	/// <summary>
	/// Checks the permissions.
	/// </summary>
	public override bool CheckPermissions(bool requestIfNeeded = true)
	{
		if (IsLoggedIn == false)
		{
			return false;
		}
		
		bool	bHasPermissions	= false;
		
        int permissionFound = 0;

        List<object> permissions = FacebookAndroid.getSessionPermissions();
        // A cached list takes priority over the session's permissions. Logout and
        // RequestPermissions clear the cache so that the list is read from the session again after
        // a reauthorization.
        if (currentPermissions != null)
        {
            permissions = currentPermissions;
        }
		
        // A null or empty list leaves the cache as it was and the count at zero, so the check
        // fails.
        if (permissions != null && permissions.Count > 0)
        {
            currentPermissions = new List<object>(permissions);

            // The foreach casts each element to string, so a non-string entry throws
            // InvalidCastException.
            foreach (string s in permissions)
            {
                // Each matching entry adds one, so all three names are normally needed to reach 3.
                // A repeated name also counts again.
                if (s == "friends_games_activity" || s == "user_games_activity" || s == "publish_actions")
                {
                    permissionFound++;    
                }
            }
        }

        // we've also got to check if we need to request additional permissions
        if (permissionFound >= 3)
		{
			bHasPermissions	= true;
		}
		
		// Check if user allade to request user call
        if (requestIfNeeded == true && bHasPermissions == false)
		{
			RequestPermissions();
		}
		
		// ReauthSuccess reads this flag after calling with requestIfNeeded false.
		m_bPermissionIsValid	= bHasPermissions;
		return bHasPermissions;
	}

	/// <summary>
	/// Requests the permissions.
	/// </summary>
	public override void RequestPermissions()
	{
		Debug.Log (this.GetType () + " >> RequestPermissions");

        currentPermissions = null;

        string[] scopeArray  = { "publish_actions" };
        FacebookAndroid.reauthorizeWithPublishPermissions(scopeArray, Prime31.FacebookSessionDefaultAudience.Everyone);
	}
	#endregion

	#region Web Services Facebook API methods
	/// <summary>
	/// Posts the score to wall.
	/// </summary>
	/// <param name="score">Score.</param>
	public override void PostScoreToWall(int score)
	{
        if (IsLoggedIn == false)
        {
            return;
        }
    
        string link 		= "http://www.gamesite.com";
        string title 		= "Beat my score of " + string.Format("{0:n0}", score) + " pts in My Mobile Game!";
        string picture	 	= ICON_URL;
        string caption	 	= "A caption for my game.";
        
        if (IsLoggedIn == true)
        {                
            Dictionary<string,string> parameters = new Dictionary<string,string>()
            {
                { "link",  		link        },
                { "name",  		title       },
                { "picture",	picture     },
                { "caption",    caption     }
            };
            FacebookAndroid.showDialog("stream.publish", parameters);
        }
	}

	/// <summary>
	/// Invites the player.
	/// </summary>
	public override void InvitePlayer()
	{
		string title = "Invite a Friend to Play!";
		string message = "Join me in playing a new game!";
			
		var parameters = new Dictionary<string,string>()
		{
			{ "message", message },
			{ "title",   title }
		};
		FacebookAndroid.showDialog("apprequests", parameters);
	}
    #endregion
	
	#region Event Handlers
    protected override void LoginSuccess()
    {
		// Unsubscribes so that only a new Login call makes a later session-opened event run this
		// again. CheckPermissions may ask for publish permission here, and success on that path
		// arrives in ReauthSuccess.
		FacebookManager.sessionOpenedEvent -= LoginSuccess;
		
		bool	bPermissions	= CheckPermissions();
		
		if (bPermissions == true)
		{
			GetMyScore();
		}
    }
	#endregion
}
