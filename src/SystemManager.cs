using UnityEngine;
using System.Collections;

/// <summary>
/// General System Manager Class
/// </summary>
public class SystemManager : MonoBehaviour 
{
// PUBLIC MEMBERS
    public static event System.Action<ScreenOrientation> EventScreenOrientationChanged;	
	public static event System.Action EventStartRefreshingInternetConnection;	
	public static event System.Action<bool> EventEndRefreshingInternetConnection;	
	
	public IDInAppManager.InAppData[]	_InAppsData;
	
// PRIVATE MEMBERS

// PUBLIC METHODS
    void Awake()
    {
	    // Pre-allocate memory to grow the managed heap
	    
		int countloads = 8192;
		object[] bloads = new object[countloads];
	    for(int i=0 ; i< countloads ; i++)
		{
			bloads[i] = new byte[1024];
		}
		bloads=null;
		System.GC.Collect();	    
	    
		#if UNITY_ANDROID
			gameObject.AddComponent<IDInAppManagerAndroid>()._InApps	= _InAppsData;
		 	gameObject.AddComponent<FriendsManager>();
		
			// Load facebook wrapper
			gameObject.AddComponent<IDFacebookWrapperAndroid>();

		 	gameObject.AddComponent<IDGameCenterWrapperAndroid>();	
	
			// Load the cloud manager
			gameObject.AddComponent<IDCloudManagerAndroid>();
		#else
			#if UNITY_WP8
				gameObject.AddComponent<IDInAppManagerWP>();
				gameObject.AddComponent<IDFacebookWrapperWP>();
			#else
				gameObject.AddComponent<IDInAppManageriOS>();
				gameObject.AddComponent<IDInAppManager>();
				gameObject.AddComponent<FriendsManager>();
		
				// Load the facebook wrapper
				gameObject.AddComponent<IDFacebookWrapperiOS>();

			 	gameObject.AddComponent<IDGameCenterWrapperiOS>();
				
				// Load the iCloud Library
				gameObject.AddComponent<IDCloudManager>();
			#endif
		#endif
		
		// Keep the system alive between scenes
		DontDestroyOnLoad(gameObject);
    }
	
	void Start()
	{
		if (QualityManager._Selected == null)
		{
			Application.targetFrameRate = 60;
		}
	}
	
	/// <summary>
	/// Gets a value indicating whether this instance is internet connection.
	/// </summary>
	/// <value><c>true</c> if this instance is internet connection; otherwise, <c>false</c>.</value>
	public static bool IsInternetConnection
	{
		get
		{
			return (Application.internetReachability != NetworkReachability.NotReachable);
		}
	}
	
    /// <param name="fMinOSVersion">F minimum OS versio.</param>
    public static bool IsMinOSVersion(float fMinOSVersion)
    {
		return false;
    }
	
	/// <summary>
	/// Raises the application pause event.
	/// </summary>
	/// <param name="bPause">If set to <c>true</c> b pause.</param>
	void OnApplicationPause(bool bPause)
	{
		if (bPause == false)
		{
			StopAllCoroutines();
			StartCoroutine(RefreshInternetConnection());
		}
	}
	
	/// <summary>
	/// Refreshs the internet connection.
	/// </summary>
	/// <returns>The internet connection.</returns>
	private IEnumerator RefreshInternetConnection() 
	{
		if (EventStartRefreshingInternetConnection != null)
		{
			EventStartRefreshingInternetConnection();
		}
		
		int	numRefreshing	= 0;
		
		while (IsInternetConnection == false && numRefreshing < 10) 
		{
			yield return new WaitForSeconds(0.3f);
			
			numRefreshing++;
		}
		
		if (EventEndRefreshingInternetConnection != null)
		{
			EventEndRefreshingInternetConnection(IsInternetConnection);
		}
    }
}
