/*
 * Android variant that ties cloud syncing to a game-service sign-in. Enabling while signed out
 * starts a login and defers the flush until EvPlayerAuthenticated. Logging out disables the cloud.
 * The store is saved on pause and on destroy, and pulled again on resume.
 */
using UnityEngine;

public class IDCloudManagerAndroid : IDCloudManager
{
	/// <summary>
	/// Set when an enable is waiting for sign-in; EvPlayerAuthenticated consumes it and clears it.
	/// </summary>
	bool				m_bFlushData;
	
	
	protected override void	Awake ()
	{
		base.Awake();
		
		if( this == singleton )
		{
			// base.Awake has subscribed to store changes before Init, so events raised during Init
			// are not missed.
			IDCloudWrapper.Init();
			
			IDGameCenterWrapper.EventLogInSuccess		+=	EvPlayerAuthenticated;
			IDGameCenterWrapper.EventLogOutCompleted	+=	EvLoggedOut;
		}
	}
	
	
	void Start ()
	{
		
	}

	
	protected override void	OnDestroy ()
	{
		if( this == singleton )
		{
			
			IDCloudWrapperAndroid.Save();
			
			IDGameCenterWrapper.EventLogInSuccess		-=	EvPlayerAuthenticated;
			IDGameCenterWrapper.EventLogOutCompleted	-=	EvLoggedOut;
		}
		
		base.OnDestroy();
	}
	
	
	public override void	EnableCloud()
	{
		// When signed in and already enabled, nothing is flushed or fired again.
		if( TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn )
		{
			if( !IDCloudWrapper.CloudEnabled )
			{
			IDCloudWrapper.CloudEnabled = true;
				
			FlushPlayerPrefsToiCloud();
			
			FireEventCloudEnabled();
		}
		}
		else
		{
			m_bFlushData = true;
			TSingleton<IDGameCenterWrapper>.singleton.LogIn();
		}
	}
	
	
	public override void	DisableCloud()
	{
		if( IDCloudWrapper.CloudEnabled )
		{
			IDCloudWrapper.CloudEnabled = false;
		}
		
		// A pending enable waiting for sign-in is dropped too.
		m_bFlushData = false;
	}
	
	
	void OnApplicationPause( bool bPause )
	{
		if( bPause )
		{
			IDCloudWrapperAndroid.Save();
		}
		else
		{
			IDCloudWrapper.synchronize();
		}
	}
	
	
	void EvPlayerAuthenticated()
	{
		// A successful login marks the cloud available whether or not an enable is pending.
		IDCloudWrapper.CloudAvailable = true;
		
		if( m_bFlushData )
		{
			IDCloudWrapper.CloudEnabled = true;
			
			FlushPlayerPrefsToiCloud();
			
			m_bFlushData = false;
			
			FireEventCloudEnabled();
		}
	}
	
	
	void EvLoggedOut()
	{
		DisableCloud();
	}
	
	
		[ContextMenu("FlushPlayerPrefsToiCloud")]
	public override void	FlushPlayerPrefsToiCloud()
	{
		if( IDCloudWrapper.CloudEnabled )
		{
			var iter = m_vKeys.GetEnumerator();
			while( iter.MoveNext() )
			{
				HandleDecryptedKeyDidChange( iter.Current.Key );
			}
			
			if( SaveGame.UpgradeLevelShield > 0 )
			{
				SaveGame.ShowTutorial = 0;
			}
			
			IDCloudWrapper.synchronize();
		}
	}
	
	
}
