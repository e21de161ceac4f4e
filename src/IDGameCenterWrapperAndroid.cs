using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Collections.Generic;

using UnityEngine;

using Prime31;

#if UNITY_ANDROID
using com.prime31;
#endif

public class IDGameCenterWrapperAndroid : IDGameCenterWrapper
{
	public const string GOOGLE_PLAY_CLIENT_ID = "YOUR_GOOGLE_PLAY_CLIENT_ID.apps.googleusercontent.com";

	#region google_play_services

	#if UNITY_ANDROID
//#region members

	private bool	m_bPlayerAuthentificated	= false;

	private string	m_strRetrieveScorePlayerID	= string.Empty;

	private int		m_nCounterFriendsLeaderboards;

	private Dictionary< string, string > m_vLeaderboadDictionary;
	private Dictionary< string, string > m_vInvertLeaderboadDictionary;

	private Dictionary< string, string > m_vAchiementDictionary;
	private Dictionary< string, string > m_vInvertAchiementDictionary;

	private List< string > m_vRetrieveFriendsData							= new List< string >();

	private bool m_bRetrieveAvatars;

	private GPGPlayerInfo m_PlayerInfo       = null;

	private Dictionary< string, Texture2D > m_vPlayersAvatars				= new Dictionary< string, Texture2D >();


	private string m_strAvatarsPath;


	public override string ServiceName
	{
        get{ return "GOOGLE PLAY SERVICES"; }
	}

    public override string ShortServiceName
    {
        get	{ return "g+";	}
    }

//#endregion

//#region monobehaviour

	protected override void Awake()
	{
		base.Awake();
		if(this == singleton)
		{
			GPGManager.authenticationSucceededEvent 		+=	EvLogInSuccess;
			GPGManager.userSignedOutEvent					+=	EvLogOutSuccess;

			GPGManager.authenticationFailedEvent			+=	EvPlayerLogInFailed;

			GPGManager.loadScoresSucceededEvent				+=	EvRetrievedAppFriendsSuccess;
			GPGManager.loadScoresFailedEvent				+=	EvRetrievedAppFriendsFailed;

			GPGManager.loadPlayerCompletedEvent				+=	EvloadPlayerCompleted;

			GPGManager.submitScoreSucceededEvent			+=	EvReportScoreSuccess;
			GPGManager.submitScoreFailedEvent				+=	EvReportScoreFailed;

			GPGManager.unlockAchievementSucceededEvent		+=	EvAwardAchievementSucceeded;


			m_vLeaderboadDictionary	= new Dictionary< string, string >()
			{
				{ "GlobalHS"    ,"LEADERBOARD_ID_GLOBALHS"	},
			};

			m_vInvertLeaderboadDictionary	= new Dictionary< string, string >();
			foreach( KeyValuePair< string, string > item in m_vLeaderboadDictionary )
			{
				m_vInvertLeaderboadDictionary.Add( item.Value, item.Key );
			}

			m_vAchiementDictionary	= new Dictionary< string, string >()
			{
				{ "SFA_00"	,"ACHIEVEMENT_ID_SFA_00"	},

				{ "SFA_01"		,"ACHIEVEMENT_ID_SFA_01"			},
				{ "SFA_02"		,"ACHIEVEMENT_ID_SFA_02"			},
				{ "SFA_03"		,"ACHIEVEMENT_ID_SFA_03"			},
				{ "SFA_04"		,"ACHIEVEMENT_ID_SFA_04"			},
				{ "SFA_05"		,"ACHIEVEMENT_ID_SFA_05"			},
				{ "SFA_06"		,"ACHIEVEMENT_ID_SFA_06"			},
				{ "SFA_07"		,"ACHIEVEMENT_ID_SFA_07"			},
				{ "SFA_08"		,"ACHIEVEMENT_ID_SFA_08"			},
				{ "SFA_09"		,"ACHIEVEMENT_ID_SFA_09"			},
				{ "SFA_10"		,"ACHIEVEMENT_ID_SFA_10"			},
				{ "SFA_11"		,"ACHIEVEMENT_ID_SFA_11"			},
				{ "SFA_12"		,"ACHIEVEMENT_ID_SFA_12"			},
				{ "SFA_13"		,"ACHIEVEMENT_ID_SFA_13"			},
				{ "SFA_14"		,"ACHIEVEMENT_ID_SFA_14"			},
				{ "SFA_15"		,"ACHIEVEMENT_ID_SFA_15"			},
				{ "SFA_16"		,"ACHIEVEMENT_ID_SFA_16"			},
				{ "SFA_17"		,"ACHIEVEMENT_ID_SFA_17"			},
				{ "SFA_18"		,"ACHIEVEMENT_ID_SFA_18"			},
				{ "SFA_19"		,"ACHIEVEMENT_ID_SFA_19"			},
				{ "SFA_20"		,"ACHIEVEMENT_ID_SFA_20"			},
				{ "SFA_21"		,"ACHIEVEMENT_ID_SFA_21"			},
				{ "SFA_22"		,"ACHIEVEMENT_ID_SFA_22"			},
				{ "SFA_23"		,"ACHIEVEMENT_ID_SFA_23"			},
				{ "SFA_24"		,"ACHIEVEMENT_ID_SFA_24"			},
				{ "SFA_25"		,"ACHIEVEMENT_ID_SFA_25"			},
				{ "SFA_26"		,"ACHIEVEMENT_ID_SFA_26"			},
			};

			m_vInvertAchiementDictionary	= new Dictionary< string, string >();
			foreach( KeyValuePair< string, string > item in m_vAchiementDictionary )
			{
				m_vInvertAchiementDictionary.Add( item.Value, item.Key );
			}

			m_strAvatarsPath = Application.persistentDataPath + "/Avatars";
			try
			{
				if( !Directory.Exists( m_strAvatarsPath ) )
				{
					Directory.CreateDirectory( m_strAvatarsPath );
				}
			}
			catch( Exception ex )
			{
				Debug.LogWarning( "Nie udalo sie utworzyc katalogu " + m_strAvatarsPath + "\n" + ex.Message );
			}

			PlayGameServices.init( GOOGLE_PLAY_CLIENT_ID, true, false, true );
		}
	}

	protected override void OnDestroy()
	{
		if( this == singleton )
		{
			GPGManager.authenticationSucceededEvent 	-=	EvLogInSuccess;
			GPGManager.userSignedOutEvent				-=	EvLogOutSuccess;

			GPGManager.authenticationFailedEvent		-=	EvPlayerLogInFailed;

			GPGManager.loadScoresSucceededEvent			-=	EvRetrievedAppFriendsSuccess;
			GPGManager.loadScoresFailedEvent			-=	EvRetrievedAppFriendsFailed;

			GPGManager.loadPlayerCompletedEvent			-=	EvloadPlayerCompleted;

			GPGManager.submitScoreSucceededEvent		-=	EvReportScoreSuccess;
			GPGManager.submitScoreFailedEvent			-=	EvReportScoreFailed;

			GPGManager.unlockAchievementSucceededEvent	-=	EvAwardAchievementSucceeded;
		}
		base.OnDestroy();
	}
//#endregion

//#region login_logout
	public override string	PlayerIdentifier
	{
		get
		{
			return m_PlayerInfo != null ? m_PlayerInfo.playerId : string.Empty;
		}
	}
	public override string	PlayerAlias
	{
		get	
		{
			return m_PlayerInfo != null ? m_PlayerInfo.name : string.Empty;
		}
	}

	public override void		LoadProfilePhotoForLocalPlayer()
	{
		if( IsLoggedIn )
		{
			GetUserAvatar(PlayerIdentifier);
		}
	}

	public override bool IsLoggedIn
	{
		get
		{
			return m_bPlayerAuthentificated && PlayGameServices.isSignedIn();
		}
	}

	public override void LogIn()
	{
		if( !PlayGameServices.isSignedIn() && !m_bIsLoggingIn )
		{
			m_bIsLoggingIn = true;
			PlayGameServices.authenticate();
		}
	}

	public override void LogOut()
	{
		if( PlayGameServices.isSignedIn() && !m_bIsLoggingIn )
		{
			// force authentication in the future, so that it shows again the accounts
			m_bPlayerAuthentificated = false; 
			PlayGameServices.signOut();
			FireEventLogOutCompleted();
		}
	}

	private void EvLogOutSuccess()
	{
		// A sign-out made through LogOut was reported there already.
		if( m_bPlayerAuthentificated )
		{
			FireEventLogOutCompleted();
		}
	}


	protected new void EvLogInSuccess( string strPlayedID )
	{
		m_bPlayerAuthentificated = true;
		m_PlayerInfo       = PlayGameServices.getLocalPlayerInfo();

		RetrieveFriends( false, false );

		// send alias
		SendGCAlias();

		if( TSingleton<IDCloudManager>.singleton != null && PlayerPrefs.GetInt( "BtnCloudPressed", 0 ) == 0 )
		{
			TSingleton<IDCloudManager>.singleton.EnableCloud();
		}

		base.EvLogInSuccess();
	}
		
	protected override void EvPlayerLogInFailed( string strError )
	{
		m_bPlayerAuthentificated = false;
		base.EvPlayerLogInFailed( strError );	
	}

//#endregion

//#region friends
	public override void RetrieveFriends( bool bLoadProfileImages, bool bLoadLargeProfileImages )
	{
		if( IsLoggedIn )
		{
			m_nCounterFriendsLeaderboards		= m_vLeaderboadDictionary.Count;


                Dictionary<string,string>.Enumerator iter = m_vLeaderboadDictionary.GetEnumerator();
                while( iter.MoveNext() )
			{
                    RetrieveAppFriends( iter.Current.Key );
			}
		}
	}

	public override void RetrieveAppFriends( string strLeadernboardID )
	{
		if( IsLoggedIn )
		{
			PlayGameServices.loadScoresForLeaderboard( m_vLeaderboadDictionary[strLeadernboardID], GPGLeaderboardTimeScope.AllTime, true, false );
		}
	}

	private void EvRetrievedAppFriendsSuccess( List< GPGScore > list )
	{
		if( list.Count > 0 )
		{
			string strLeaderboardID = list[ 0 ].leaderboardId;
			if( !m_vAppFriends.ContainsKey( strLeaderboardID ) )
				m_vAppFriends.Add( strLeaderboardID, new Dictionary< string, GCFriend >() );

			for( int i=0; i<list.Count; ++i )
			{
				if( !m_vAppFriends[strLeaderboardID].ContainsKey( list[i].playerId ) )
				{
					m_vAppFriends[strLeaderboardID].Add( list[i].playerId, new GCFriend(list[i]) );
				}
				else
				{
					m_vAppFriends[strLeaderboardID][list[i].playerId].Init( list[i] );
				}

				if( !m_vFriends.ContainsKey( list[i].playerId ) )
				{
					m_vFriends.Add( list[i].playerId, new GCFriend( list[i] ) );
				}
				else
				{
					m_vFriends[list[i].playerId].Init( list[i] );
				}
			}

			FireEventRetrieveAppFriendsSuccess( strLeaderboardID, m_vAppFriends[strLeaderboardID] );
		}
		else
		{
			FireEventNoAppFriendsRetrieved();
		}

		if( m_nCounterFriendsLeaderboards > 0 )
		{
			--m_nCounterFriendsLeaderboards;
			if( m_nCounterFriendsLeaderboards == 0 )
			{
				FireEventRetrieveFriendsSuccess( m_vFriends );

				if( m_vRetrieveFriendsData.Count > 0 )
				{
					Dictionary< string, GCFriend > vData = new Dictionary< string, GCFriend >();
					for( int i=0; i<m_vRetrieveFriendsData.Count; ++i )
					{
						if (m_vFriends.ContainsKey(m_vRetrieveFriendsData[i]))
						{
                            vData.Add(m_vRetrieveFriendsData[i], new GCFriend( m_vFriends[m_vRetrieveFriendsData[i]] ));
							if(m_bRetrieveAvatars)
							{
								PlayGameServices.loadPlayer(m_vFriends[m_vRetrieveFriendsData[i]]._Id);
							}
						}
					}
					m_bRetrieveAvatars = false;
					FireEventRetrieveUsersDataSuccess(vData);
				}
			}
		}
	}

	private void EvRetrievedAppFriendsFailed(string strLeaderboard, string strError)
	{
		if( m_nCounterFriendsLeaderboards > 0 )
		{
			--m_nCounterFriendsLeaderboards;
			if( m_nCounterFriendsLeaderboards == 0 )
			{
				FireEventRetrieveFriendsSuccess( m_vFriends );
				if( m_vRetrieveFriendsData.Count > 0 )
				{
					Dictionary< string, GCFriend > vData = new Dictionary< string, GCFriend >();
					for( int i=0; i<m_vRetrieveFriendsData.Count; ++i )
					{
						if (m_vFriends.ContainsKey(m_vRetrieveFriendsData[i]))
						{
                            vData.Add(m_vRetrieveFriendsData[i], new GCFriend(m_vFriends[m_vRetrieveFriendsData[i]]));
							if(m_bRetrieveAvatars)
							{
								PlayGameServices.loadPlayer(m_vFriends[m_vRetrieveFriendsData[i]]._Id);
							}
						}
					}
					m_bRetrieveAvatars = false;
					FireEventRetrieveUsersDataSuccess(vData);
				}
			}
		}
	}
//#endregion

//#region avatars

	private void EvloadPlayerCompleted( GPGPlayerInfo playerInfo, string strError )
	{
		if(playerInfo != null)
		{
			if( m_vFriends.ContainsKey( playerInfo.playerId ) )
			{
				m_vFriends[playerInfo.playerId]._AvatarPath = playerInfo.avatarUrl;
				LoadAvatar(playerInfo.playerId, playerInfo.avatarUrl);
			}
		}
	}


	public void LoadAvatar(string strPlayerID, string strAvatarPath)
	{
		if(!string.IsNullOrEmpty(strAvatarPath) && !string.IsNullOrEmpty(strPlayerID))
		{
			if( !m_vPlayersAvatars.ContainsKey( strPlayerID ) )
			{
				StartCoroutine(DownloadAvatar(strPlayerID, strAvatarPath));
			}
			else
			{
				FireEventLoadUserAvatarSuccess(strPlayerID);
			}
		}
	}


	protected IEnumerator DownloadAvatar(string strPlayerID, string strAvatarPath)
	{
		WWW www = new WWW(strAvatarPath);
		yield return www;

		float elapsedTime = 0.0f;

		while(!www.isDone)
		{
			elapsedTime += Time.deltaTime;
			if (elapsedTime >= 4.0f)
				break;
			
			yield return null;
		}

		if( string.IsNullOrEmpty( www.error ) && www.texture && !string.IsNullOrEmpty(strPlayerID) && m_vFriends.ContainsKey(strPlayerID))
		{
			m_vFriends[strPlayerID]._Avatar = www.texture;

			string image_path = m_strAvatarsPath + "/" + strPlayerID + ".jpg";
			try
			{
				m_vFriends[strPlayerID]._AvartarStoragePath = image_path;
				File.WriteAllBytes(image_path, www.bytes);
			}
			catch( Exception ex )
			{
				Debug.LogWarning("Nie udalo sie zapisac zdjecie gracza " + image_path + "\n" + ex.Message);
			}

			FireEventLoadUserAvatarSuccess(strPlayerID);

		}
		else if( !string.IsNullOrEmpty(strPlayerID) && m_vFriends.ContainsKey(strPlayerID))
		{
			m_vFriends[strPlayerID]._Avatar = LoadUserAvatar(m_strAvatarsPath + "/" + strPlayerID + ".jpg");
			FireEventLoadUserAvatarSuccess(strPlayerID);
		}
	}

	public override void ReleaseAvatars()
	{
		base.StopAllCoroutines();
		m_vPlayersAvatars.Clear();
	}

	public override void RetrieveUsersData(string[] strPlayerIdArray, bool bLoadProfileImages, bool bLoadLargeProfileImages)
	{
		if( IsLoggedIn )
		{
			m_vRetrieveFriendsData.Clear();
			m_vRetrieveFriendsData.AddRange(strPlayerIdArray);

			m_bRetrieveAvatars = bLoadProfileImages;

			RetrieveFriends( bLoadProfileImages, bLoadLargeProfileImages );
		}
	}

	public Texture2D LoadUserAvatar(string strImagePath)
	{
		Texture2D texAvatar = null;
		if( !string.IsNullOrEmpty( strImagePath ) && File.Exists( strImagePath ) )
		{
			try
			{
				byte[] image = File.ReadAllBytes( strImagePath );
				if( image != null )
				{
					texAvatar = new Texture2D( 128, 128, TextureFormat.ARGB32, false );
					texAvatar.LoadImage( image );
				}

				// check if the image has been loaded or has remained blurry
				if( texAvatar != null && texAvatar.width < 64 ) 
				{
					Destroy( texAvatar );
					texAvatar = null;
				}
			}
			catch( Exception ex )
			{
				Debug.LogWarning("Nie udalo sie zaladowac zdjecie gracza " + strImagePath + "\n" + ex.Message);
				return null;
			}
		}

		return texAvatar;
	}

	public override Texture2D GetUserAvatar( string strUserID )
	{
		GCFriend vFriend = GetFriend(strUserID);
		if(vFriend != null)
		{
			if( !vFriend._Avatar )
			{
				vFriend._Avatar = LoadUserAvatar( vFriend._AvartarStoragePath );
			}
			return vFriend._Avatar;
		}

		return null;
	}
//#endregion

//#region scores

	public override void ReportScore( long lScore, string strLeaderboardName, bool bReportOnFacebook )
	{
		CacheScore( lScore, strLeaderboardName );

        if (bReportOnFacebook)
        {
            TSingleton<IDFacebookWrapper>.singleton.ReportScore((int)lScore, strLeaderboardName);
        }

		if( IsLoggedIn && m_vLeaderboadDictionary.ContainsKey( strLeaderboardName ) )
		{
			PlayGameServices.submitScore( m_vLeaderboadDictionary[ strLeaderboardName ], lScore );
		}
	}
  
	private void EvReportScoreSuccess( string strCathegory, Dictionary< string, object > vExtraData )
	{
		if( m_vCashedLeaderboards.ContainsKey( m_vInvertLeaderboadDictionary[strCathegory] ) )
		{
			m_vCashedLeaderboards.Remove( m_vInvertLeaderboadDictionary[strCathegory] );
		}

		FireEventReportScoreSuccess( strCathegory );
	}

	private void EvReportScoreFailed( string strLeaderboardID, string strError )
	{
		FireEventReportScoreFailed(strError);
	}

	public override void SubmitCachedScores()
	{
		if( IsLoggedIn )
		{
			Dictionary<string, long>.Enumerator iter = m_vCashedLeaderboards.GetEnumerator();
			while( iter.MoveNext() )
			{
				if( m_vLeaderboadDictionary.ContainsKey( iter.Current.Key ) )
				{
					PlayGameServices.submitScore( m_vLeaderboadDictionary[ iter.Current.Key ], iter.Current.Value );
				}
			}
		}
	}

	public override void RetrieveLocalPlayerScore( string strLeaderboardID, bool bOnlyFriends )
	{
		if( IsLoggedIn )
		{
            Debug.LogError("Android -> RetrieveLocalPlayerScore -> Not Implemented!");
            return;
		}
	}

	public override void RetrieveUserScore( string strLeaderboardID, string strUserID )
	{
		if( IsLoggedIn )
		{
            Debug.LogError("Android -> RetrieveLocalPlayerScore -> Not Implemented!");
            return;
		}
	}

	public override void RetrieveUsersScores( string[] strPlayerIdArray, string strLeaderboardId )
	{
        Debug.LogError("Android -> RetrieveUsersScores -> Not Implemented!");
        return;
	}
//#endregion

//#region achievements
	public override void ReportAchievement( string strAchievementID )
	{
		ReportAchievement( strAchievementID, 100.0f );
	}

	public override void ReportAchievement( string strAchievementID, float fPercent )
	{
		if( !m_vCompletedAchievements.ContainsKey(strAchievementID) )
		{
			if( fPercent >= 100.0f )
			{
				m_vCompletedAchievements.Add( strAchievementID, fPercent );
			}

			CacheAchievement( strAchievementID, fPercent );

			if ( IsLoggedIn )
			{
				if( m_vAchiementDictionary.ContainsKey( strAchievementID ) )
				{
					if( fPercent >= 100.0f && m_vAchiementDictionary.ContainsKey( strAchievementID ) )
					{
						PlayGameServices.unlockAchievement( m_vAchiementDictionary[strAchievementID], true );
					}
				}
				else
				{
					Debug.LogError( "Nie ma achievementu o ID = " + strAchievementID );
				}
			}
		}
	}


	protected override void SubmitCachedAchievements()
	{
		if( IsLoggedIn )
		{
			Dictionary< string, float >.Enumerator iter = m_vCashedAchievements.GetEnumerator();
			while( iter.MoveNext() )
			{
				if( iter.Current.Value >= 100.0f )
				{
					if( m_vAchiementDictionary.ContainsKey( iter.Current.Key ) )
					{
						PlayGameServices.unlockAchievement( m_vAchiementDictionary[iter.Current.Key], true );
					}
				}
			}
		}
	}

	public override void ResetAchievements()
	{
		Debug.LogError("Android -> ResetAchievements -> Not Implemented");
	}

	private void EvAwardAchievementSucceeded( string strAchievementID, bool bNewlyUnlocked )
	{
		if( m_vCashedAchievements.ContainsKey( m_vInvertAchiementDictionary[strAchievementID] ) )
		{
			m_vCashedAchievements.Remove( m_vInvertAchiementDictionary[strAchievementID] );
		}
	}

//#endregion

//#region challenges

	public override void IssueScoreChallenge( int nScore, int nContext, string strLeaderboardId, string[] tPlayerIds, string strMessage )
	{
        Debug.LogError("Android -> IssueScoreChallenge -> Not Implemented!");
        return;
	}

//#endregion

//#region panels
	
	public override void ShowPanelLeaderboard()
	{
		if( IsLoggedIn )
		{
			SubmitCachedScores();
			PlayGameServices.showLeaderboards();
		}
		else if( IsServiceReady )
		{
			m_LoginCallback = ShowPanelLeaderboard;
			LogIn();
		}
	}

	public override void ShowPanelLeaderboard(string strLeaderboardID)
	{
		if( IsLoggedIn )
		{
			SubmitCachedScores();
			string strLeaderboardShowID = string.Empty;
			if( m_vLeaderboadDictionary.TryGetValue( strLeaderboardID, out strLeaderboardShowID ) )
			{
				PlayGameServices.showLeaderboard( strLeaderboardShowID, GPGLeaderboardTimeScope.AllTime );
			}
			else
			{
				PlayGameServices.showLeaderboards();
			}
		}
		else if( IsServiceReady )
		{
			m_LoginCallback_string = this.ShowPanelLeaderboard;
			m_strLoginCallback_val = strLeaderboardID;

			LogIn();
		}
	}

	public override void ShowPanelAchievements()
	{
		if( IsLoggedIn )
		{
			SubmitCachedAchievements();
			PlayGameServices.showAchievements();
		}
		else if( IsServiceReady )
		{
			m_LoginCallback = ShowPanelAchievements;
			LogIn();
		}
	}

	public override void ShowPanel()
	{
		PlayGameServices.showLeaderboards();
	}

//#endregion


	protected override void SendGCAlias()
	{
		string strSentAlias = PlayerPrefsWrapper.GetString("GC_Alias", string.Empty);
		if(!string.IsNullOrEmpty(PlayerAlias) && PlayerAlias != strSentAlias)
		{
			Hashtable tParams = new Hashtable();
			tParams.Add( "id",		PlayerIdentifier );
			tParams.Add( "alias",	PlayerAlias		 );
			NetTransporter.SendData("send_ggsalias", Json.encode(tParams), EvSendAliasCompleted);
		}
	}

	private void EvSendAliasCompleted(bool bSuccess, string json)
	{
		if(bSuccess)
		{
			PlayerPrefsWrapper.SetString("GC_Alias", PlayerAlias);
		}
	}

	public override void RetrieveAliases(string[] tPlayersID)
	{
		NetTransporter.SendData("get_ggsalias", Json.encode(tPlayersID), EvRetrieveAliasesCompleted);
	}

    #endif // UNITY_ANDROID

    #endregion
}
