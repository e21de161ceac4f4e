/*
 * Runs a social screen that lists friends' leaderboard scores once the player is signed in to
 * Facebook or the game-services account handled by IDGameCenterWrapper, and offers sign-in,
 * sign-out and push-notification prompts. Showing the dialog through Visible subscribes to login
 * and friend-retrieval events, resets the list and requests friends. Hiding it unsubscribes them.
 * Results arrive in EvRetrieveAllAppFriendsCompleted, are trimmed to a window around the player in
 * DelayedShowSlots, and are laid out as rows by InitSlots. InitSlots also rebuilds _Components
 * from the m_vDefaultButtons snapshot taken in Awake. Many handlers defer their work by one frame
 * through coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class DialogGameCenter : TDialog
{
	/// <summary>
	/// SetLoginStateFB uses this state to choose the Facebook control it shows: Login shows none of
	/// them, Logging shows the progress object, and Logout shows the logout button.
	/// </summary>
	enum FBLoginState { Login, Logging, Logout }
	FBLoginState m_FBLoginState;

	/// <summary>
	/// Awake formats this number into the first-time Facebook text, so a text containing {0} shows
	/// the value, for example 250.
	/// </summary>
	public int _NumStarsForLogInToFB = 250;
	
	public GameObject	_FriendPrefab;
	public GameObject	_InviteFriendPrefab;
	public Transform	_AllItems;
	public DialogCOScrollerOpt _Scroll;
	public Color		_PlayerNameColor;
	public int			_MaxNumFriendsToInvite = 5;
	/// <summary>
	/// Size of the row window that DelayedShowSlots cuts out of the friend list.
	/// </summary>
	public int			_MaxNumFriendsToShow = 10;
	public TButton		_LoginToFbFirstTime_iOS;
	public TButton		_LoginToFb_iOS;
	public GameObject	_LoggingToFb_iOS;
	public TButton		_LoginOutFb_iOS;
	public GameObject	_LoggingToFb;
	public TButton		_LoginOutFb;
	public GameObject	_LoggingToGoogle;
	public TButton		_LoginOutGoogle;
	public GameObject	_ActivatePushButton;
	public TextMesh		_TextLogToFBFirstTime;
	public Transform	_ScrollBar;
	public float		_ScrollBarScaleYGCNotActive = 110.87f;
	public float		_PosYItemsGCNotActive;
	public float		_HeightItemsGCNotActive;
	public TButton		_BtnBack;
	public TextMesh		_DialogStatus;
	public DialogAnimInOutNormalized _PushInfoPopup;
	public DialogSocials _DialogSocial;
    public GameObject _TopLine;

	/// <summary>
	/// Recorded when the app pauses. If it is false when the app resumes while the dialog is
	/// visible, the list is reloaded.
	/// </summary>
	bool	m_bWasInternetBeforePause = true;
	/// <summary>
	/// Index in m_vFriendsSlot of the player's own row, or -1 when the player is not among the rows
	/// shown. The scroller is focused on this index.
	/// </summary>
	int		m_nPlayerIndex = -1;
	/// <summary>
	/// Copy of _Components taken in Awake. InitSlots builds each new button array from this copy,
	/// so only one invite button is ever added at a time.
	/// </summary>
	List<TDialogComponent>		m_vDefaultButtons = new List<TDialogComponent>();
	/// <summary>
	/// Rows in scroll order: the friend rows, then the invite row, then possibly six inactive
	/// filler rows.
	/// </summary>
	List<GUIFriend>				m_vFriendsSlot = new List<GUIFriend>();
	/// <summary>
	/// Maps a friend id to its row so that a repeated id in the results is skipped.
	/// </summary>
	Dictionary<string , GUIFriend> m_vFriendsSlotDictionary = new Dictionary<string, GUIFriend>();
	/// <summary>
	/// Friends from the last retrieval. DelayedShowSlots replaces it with the trimmed window that
	/// is actually displayed.
	/// </summary>
	List<IDGameCenterWrapper.GCFriend> m_vFriendsScores = new List<IDGameCenterWrapper.GCFriend>();

	/// <summary>
	/// Raised after the Facebook login request has been started from this dialog.
	/// </summary>
	public static event System.Action EventBtnLoginToFbPressed;
	public static event System.Action EventBtnLoginToGCPressed;

	public override bool Visible
	{
		get { return base.Visible; }
		set
		{
			base.Visible = value;
			if(value)
			{
				RegisterEvents();
				InitDialog();
				RetrieveFriends();
				// Until the player opens the push popup, which sets "DGC_SNoti" to 1, each opening
				// increments "DGC_NumNoti". From the second opening on, the popup is scheduled for
				// the moment the fade screen finishes hiding.
				if(PlayerPrefsWrapper.GetInt("DGC_SNoti") == 0)
				{
					int nTimesOpenNotificationDialog = PlayerPrefsWrapper.GetInt("DGC_NumNoti");
					nTimesOpenNotificationDialog++;
					PlayerPrefsWrapper.SetInt("DGC_NumNoti" , nTimesOpenNotificationDialog);
					if(nTimesOpenNotificationDialog >= 2)
					{
						// Removing before adding keeps a single subscription when the dialog is
						// opened repeatedly.
						FadeScreen.EventEndHiding -= EvShowNotificationDialog;
						FadeScreen.EventEndHiding += EvShowNotificationDialog;
					}
				}
			}
			else
			{
				UnregisterEvents();
			}
		}
	}

	public override void Awake()
	{
		base.Awake();
		// Must run before InitSlots ever replaces _Components, so that the snapshot holds only the
		// default buttons.
		m_vDefaultButtons.AddRange(_Components);
		_DialogSocial.Init();
		_DialogSocial.ShowStageHiScore = false;
		_TextLogToFBFirstTime.text = string.Format(_TextLogToFBFirstTime.text , _NumStarsForLogInToFB);
	}

	public override void OnDestroy()
	{
		UnregisterEvents();
		base.OnDestroy();
	}

	protected override void Start()
	{
		base.Start();
		// Hiding at start also unregisters events, leaving the dialog inert until it is shown.
		Visible = false;
		GamePadSetFocus(GetDialogComponent("BtnBack"));
	}

	void RegisterEvents()
	{
		// Clears the previous subscriptions first, so showing the dialog twice never doubles a
		// handler. Removing a handler that is not subscribed does nothing in C#.
		UnregisterEvents();
		FriendsManager.EventLogInToGCSuccess += EvLogInToGCSuccess;
		FriendsManager.EventLogInToFBSuccess += EvLoggedToFbSuccess;
		IDGameCenterWrapper.EventLogInFailed += EvLogInToGCFailed;
        IDFacebookWrapper.EventLogInFailed += EvLogInToFacebookFailed;
		FriendsManager.EventStartLoggingToFb += EvStartLogginToFb;
		FriendsManager.EventRetrieveAllAppFriendsCompleted += EvRetrieveAllAppFriendsCompleted;
		FriendsManager.EventLogoutFromFb += EvLogOutFromFb;
		FriendsManager.EventLogoutFromGC += EvLogOutFromGC;
		FriendsManager.EventStartLoggingToGC += EvStartLogginToGC;
		NetConfig.EventRefreshedConfig += EvRefreshedNetConfig;
		GPGManager.userSignedOutEvent	+= EvUserLogedOutFromGC;
	}

	void UnregisterEvents()
	{
		IDGameCenterWrapper.EventLogInFailed -= EvLogInToGCFailed;
		IDFacebookWrapper.EventLogInFailed -= EvLogInToFacebookFailed;
		FriendsManager.EventLogInToFBSuccess -= EvLoggedToFbSuccess;
		FriendsManager.EventLogInToGCSuccess -= EvLogInToGCSuccess;
		FriendsManager.EventStartLoggingToFb -= EvStartLogginToFb;
		FriendsManager.EventRetrieveAllAppFriendsCompleted -= EvRetrieveAllAppFriendsCompleted;
		FriendsManager.EventLogoutFromFb -= EvLogOutFromFb;
		FriendsManager.EventLogoutFromGC -= EvLogOutFromGC;
		FriendsManager.EventStartLoggingToGC -= EvStartLogginToGC;
		// These last removals also drop handlers that were added elsewhere: the fade-screen prompt
		// in Visible and the one-shot Facebook refresh handlers in RetrieveFriends and
		// EvRefreshedNetConfig.
		FadeScreen.EventEndHiding -= EvShowNotificationDialog;
		NetConfig.EventRefreshedConfig -= EvRefreshedNetConfig;
		IDFacebookWrapper.EventLoginSuccess -= EvRefreshedFBSuccess;
		IDFacebookWrapper.EventLogInFailed -= EvRefreshedFBFailed;
		// Undoes the disabling done by RetrieveFriends, so hiding mid-retrieval does not leave the
		// logout buttons disabled.
		SetBtnLogOutEnabled( true );
		GPGManager.userSignedOutEvent	-= EvUserLogedOutFromGC;
	}

	/// <summary>
	/// Syncs the sign-in controls with the current login state. The logout buttons stay disabled
	/// while FriendsManager is still retrieving friends.
	/// </summary>
	void InitFBButtons()
	{
		if(IDFacebookWrapper.IsLoggedIn)
		{
			SetLoginStateFB( FBLoginState.Logout );
		}
		else
		{
			SetLoginStateFB( FBLoginState.Login );
		}
		_LoggingToGoogle.SetActive( false );
		_LoginOutGoogle.Visible = TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn;
		SetBtnLogOutEnabled( !TSingleton<FriendsManager>.singleton.IsRetrievingFriends );
	}

	/// <summary>
	/// When either service is signed out, the social panel is shown so the player can sign in. When
	/// both are signed in, it is hidden and Facebook is put into the Logout state. Both branches
	/// fall back to ShowError when offline.
	/// </summary>
	void InitSocialDialog()
	{
		if(!IDFacebookWrapper.IsLoggedIn || !TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn)
		{
			if(!SystemManager.IsInternetConnection)
			{
				ShowError("Error");
			}
			else
			{
				_DialogStatus.gameObject.SetActive(false);
				ShowSocial(true);
			}
		}
		else
		{
			if(!SystemManager.IsInternetConnection)
			{
				ShowError("Error");
			}
			else
			{
				_DialogStatus.gameObject.SetActive(false);
				SetLoginStateFB( FBLoginState.Logout );
				ShowSocial(false);
			}
		}
	}

	/// <summary>
	/// Returns the list to an empty state before a new retrieval. Existing rows are only
	/// deactivated here; InitSlots destroys them later.
	/// </summary>
	void InitDialog()
	{
		InitFBButtons();
		InitSocialDialog();

        _TopLine.SetActive(false);

		m_vFriendsSlotDictionary.Clear();
		m_vFriendsScores.Clear();
		m_nPlayerIndex = -1;

		for(int i = 0 ; i < m_vFriendsSlot.Count ; ++i)
		{
			m_vFriendsSlot[i].gameObject.SetActive(false);
		}
		_Scroll._Slider.Visible = false;

        // The activate-push button is hidden only when "PushAllowed" is stored and is nonzero. A
        // missing key leaves it as it is.
        if (PlayerPrefsWrapper.HasKey("PushAllowed"))
        {
            int nPushAllowed = PlayerPrefsWrapper.GetInt("PushAllowed"); 

            if (nPushAllowed != 0)
            {
                //push notification enabled
                _ActivatePushButton.SetActive(false);
            }
		}
	}

	/// <summary>
	/// Destroys all previous rows and builds one row per distinct friend id, then the invite row,
	/// then optional filler rows. It hands every row to the scroller.
	/// </summary>
	void InitSlots(List<IDGameCenterWrapper.GCFriend> vAllAppFriends)
	{
		_DialogStatus.gameObject.SetActive(false);

		_DialogSocial.ResetPos();	

		// The last row is normally the invite row, whose button was added to _Components.
		// RemoveBtn returns true only if that button was still registered.
		if(m_vFriendsSlot.Count > 0 && RemoveBtn(m_vFriendsSlot[m_vFriendsSlot.Count - 1]._InviteButton))
		{
			Destroy(m_vFriendsSlot[m_vFriendsSlot.Count - 1].gameObject);
			m_vFriendsSlot.RemoveAt(m_vFriendsSlot.Count - 1);
		}

		// Any remaining rows are destroyed as well, and any invite buttons they carry are taken
		// out of _Components.
		for(int i = 0 ; i < m_vFriendsSlot.Count ; ++i)
		{
			RemoveBtn(m_vFriendsSlot[i]._InviteButton);
			Destroy(m_vFriendsSlot[i].gameObject);
		}
		m_vFriendsSlot.Clear();

		m_vFriendsSlotDictionary.Clear();
		_DialogStatus.gameObject.SetActive(false);	

        _TopLine.SetActive(true);

		Vector3 vInitialPos = Vector3.zero;
		// Rows start at the prefab's local y and step down by the scroller's item height. For
		// example, with y 0 and a height of 40, the rows sit at 0, -40, -80.
		vInitialPos.y = _FriendPrefab.transform.localPosition.y;

		for(int i = 0 ; i < vAllAppFriends.Count ; ++i)
		{
			// A repeated id is logged and skipped, so the row count can be smaller than the input
			// count.
			if(!m_vFriendsSlotDictionary.ContainsKey(vAllAppFriends[i]._Id))
			{
				GameObject oInstantiated = Instantiate(_FriendPrefab) as GameObject;
				m_vFriendsSlot.Add(oInstantiated.GetComponent<GUIFriend>());
				Transform t = oInstantiated.transform;
				t.parent = _AllItems;
				t.localPosition = vInitialPos;
				vInitialPos -= Vector3.up * _Scroll._ItemExt.y;

				m_vFriendsSlotDictionary.Add(vAllAppFriends[i]._Id , m_vFriendsSlot[m_vFriendsSlot.Count - 1]);
			
				// The parity argument (i + 1) % 2 comes from the source index i, not from the row
				// count, giving 1, 0, 1, ... The score is truncated to int.
				m_vFriendsSlot[m_vFriendsSlot.Count - 1].InitForGC(vAllAppFriends[i]._Rank , vAllAppFriends[i]._Alias , (int)vAllAppFriends[i]._Value , (i + 1)%2 , true , vAllAppFriends[i]._Id);
			
				if(vAllAppFriends[i]._Avatar)
				{
					m_vFriendsSlot[m_vFriendsSlot.Count - 1]._AvatarRenderer.material.mainTexture =  vAllAppFriends[i]._Avatar;
				}

				// The player's own row is highlighted in _PlayerNameColor, and its index is kept
				// for scrolling.
				if(TSingleton<FriendsManager>.singleton.IsPlayerID(vAllAppFriends[i]._Id))
				{
					m_vFriendsSlot[m_vFriendsSlot.Count - 1]._AvatarBgr.SetActive(true);
					m_vFriendsSlot[m_vFriendsSlot.Count - 1]._FriendName.color	= _PlayerNameColor;
					m_vFriendsSlot[m_vFriendsSlot.Count - 1]._FriendScore.color	= _PlayerNameColor;
					m_nPlayerIndex = m_vFriendsSlot.Count - 1;
				}
				else
				{
					m_vFriendsSlot[m_vFriendsSlot.Count - 1]._AvatarBgr.SetActive(false);
				}
			}
			else
			{
				print("Dany Wpis juz istnieje -> " + vAllAppFriends[i]._Id + " -> " + vAllAppFriends[i]._Alias);
			}
		}

		bool bInviteButton = true;
		if(bInviteButton)
		{
			GameObject oInstantiated = Instantiate(_InviteFriendPrefab) as GameObject;
			m_vFriendsSlot.Add(oInstantiated.GetComponent<GUIFriend>());
			Transform t = oInstantiated.transform;
			t.parent = _AllItems;
			t.localPosition = vInitialPos;
			vInitialPos -= Vector3.up * _Scroll._ItemExt.y;

			int nInviteBtnId = m_vFriendsSlot.Count - 1;
			List<TDialogComponent> vButtons = new List<TDialogComponent>();
			// Naming the button "0" sends its presses to the numeric default branch of
			// ButtonPressed, which calls EvBtnChallengePressed.
			m_vFriendsSlot[nInviteBtnId]._InviteButton.name = "0";
			vButtons.AddRange(m_vDefaultButtons);
			// Inserted at index 10 of a fresh copy of the defaults. DelayedShowSlots later reads
			// _Components[10] expecting to find this button.
			vButtons.Insert(10 , m_vFriendsSlot[nInviteBtnId]._InviteButton);
			_Components = vButtons.ToArray();
		}

		// While a service is signed out, the social panel is parented under the last row at a
		// fixed offset so it scrolls with the list. Six inactive filler rows are added after it to
		// extend the scroll range.
		if(!IDFacebookWrapper.IsLoggedIn || !TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn)
		{
			if(m_vFriendsSlot.Count > 0)
			{
				Transform lSocialTrans = _DialogSocial.transform;
				lSocialTrans.parent = m_vFriendsSlot[m_vFriendsSlot.Count - 1].transform;
				lSocialTrans.localPosition = new Vector3(0.0f , -39.0f , 1.5f);	
				for(int i = 0; i < 6; ++i )
				{
					GameObject oInstantiated = Instantiate(_FriendPrefab) as GameObject;
					
					m_vFriendsSlot.Add(oInstantiated.GetComponent<GUIFriend>());
					Transform t = oInstantiated.transform;
					t.parent = _AllItems;
					t.localPosition = vInitialPos;
					vInitialPos -= Vector3.up * _Scroll._ItemExt.y;
					oInstantiated.SetActive(false);
				}
			}
			else
			{
				_DialogSocial.ResetPos();
			}
			ShowSocial(true);
		}
		else
		{
			ShowSocial(false);
		}
		// The scroller receives every row transform, inactive fillers included.
		Transform[] lTransforms = new Transform[m_vFriendsSlot.Count];
		for(int i = 0 ; i < lTransforms.Length; ++i)
			lTransforms[i] = m_vFriendsSlot[i].transform;
		_Scroll.SetItems(lTransforms);
	}

	/// <summary>
	/// Returns true only when a request was started, which needs at least one signed-in service and
	/// an internet connection. Otherwise it changes nothing and returns false.
	/// </summary>
	bool RetrieveFriends()
	{
		if(IDFacebookWrapper.IsLoggedIn || TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn)
		{
			if(SystemManager.IsInternetConnection)
			{
				_DialogStatus.gameObject.SetActive(true);
				_DialogStatus.text = TSingleton<LocalizationManager>.singleton.GetText("ID_M_082");
				
				SetBtnLogOutEnabled( false );
				ShowSocial(false);
				
				// Without NetConfig.IDLeaderboards the config is downloaded instead, and
				// EvRefreshedNetConfig then restarts the retrieval.
				if(NetConfig.IDLeaderboards)
				{
					// When Facebook is signed in but reports zero friends, player data is fetched
					// first. The one-shot refresh handlers then call InitDialog and
					// RetrieveFriends again.
					if(IDFacebookWrapper.IsLoggedIn && TSingleton<IDFacebookWrapper>.singleton.NumFriends == 0)
					{
						IDFacebookWrapper.EventLoginSuccess -= EvRefreshedFBSuccess;
						IDFacebookWrapper.EventLoginSuccess += EvRefreshedFBSuccess;
                        IDFacebookWrapper.EventLogInFailed -= EvRefreshedFBFailed;
                        IDFacebookWrapper.EventLogInFailed += EvRefreshedFBFailed;
						TSingleton<IDFacebookWrapper>.singleton.GetPlayerData();
					}
					else
					{
						TSingleton<FriendsManager>.singleton.RetrieveAllAppFriends("GlobalHS");
					}
				}
				else
				{
					TSingleton<NetConfig>.singleton.DownloadConfig();
				}
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Hides every Facebook control, the iOS ones included, and then shows at most one non-iOS
	/// control for the new state.
	/// </summary>
	void SetLoginStateFB( FBLoginState state )
	{
		m_FBLoginState = state;
		
		_LoginOutFb_iOS.Visible = false;
		_LoginToFb_iOS.Visible = false;
		_LoggingToFb_iOS.SetActive( false );
		_LoginToFbFirstTime_iOS.Visible = false;
		
		_LoginOutFb.Visible = false;
		_LoggingToFb.SetActive( false );
		
		switch ( state )
		{
		case FBLoginState.Login:
			break;
			
		case FBLoginState.Logging:
			_LoggingToFb.SetActive( true );
			break;
			
		case FBLoginState.Logout:
			_LoginOutFb.Visible = true;
			break;
		}
	}

	/// <summary>
	/// Dispatches on the GameObject name of the pressed component. Several names share a handler;
	/// for example, both Facebook sign-in variants call EvBtnLogInToFB.
	/// </summary>
	protected override void ButtonPressed(TDialogComponent coDialogComponent , int nTouchID , Camera coCamera)
	{
		switch(coDialogComponent.name)
		{
		case "BtnNext":
			EvBtnNextPressed();
			break;
		case "BtnBack":
			EvBtnBackPressed();
			break;
		case "BtnLogOutFromFB":
			EvBtnLogOutFromFB();
			break;
		case "BtnLogInToGC":
			EvBtnLoginToGCPressed();
			break;
		case "BtnLogOutFromGoogle":
			EvBtnLogOutFromGC();
			break;
		case "BtnGameCenter":
			EvBtnGameCenterPressed();
			break;
        case "BtnActivatePush":
            EvBtnActivatePushPressed();
			break;
		case "BtnNotificationNo":
            EvBtnNotificationNoPressed();
			break;
		case "BtnNotificationYes":
            EvBtnNotificationYesPressed();
			break;
		case "BtnAchievements":
			EvBtnAchievementsPressed();
			break;
		case "BtnAndroidLogInFb":
			EvBtnLogInToFB();
			break;
		case "BtnAndroidLogInG+":
			EvBtnLoginToGCPressed();
			break;
		case "BtnLogInToFB":
			EvBtnLogInToFB();
			break;
		case "BtnLogInFristTime":
			EvBtnLogInToFB();
			break;
		default:
			// Any name that parses as an integer, such as the invite button's "0", is treated as a
			// challenge press.
			int nBtnIndex = 0;
			if(int.TryParse(coDialogComponent.name , out nBtnIndex))
			{
				EvBtnChallengePressed(nBtnIndex);
			}
			break;
		}
	}

	/// <summary>
	/// Stopping other coroutines keeps a pending delayed leaderboard or invite from also firing.
	/// The music fades out, and the achievements panel opens after 0.5 seconds.
	/// </summary>
	void EvBtnAchievementsPressed()
	{
		StopAllCoroutines();
		TSingleton<MainMenuMusicManager>.singleton.FadeOut();
		StartCoroutine(DelayShowAchievements());
	}

	void SetBtnLogOutEnabled( bool bEnabled )
	{
		_LoginOutFb.Enabled = bEnabled;
		_LoginOutGoogle.Enabled = bEnabled;
	}

	/// <summary>
	/// Clears the list, shows the status text and hides the social panel before the login request.
	/// The login events then update the buttons.
	/// </summary>
	void EvBtnLogInToFB()
	{
		InitDialog();
		_DialogStatus.gameObject.SetActive(true);
		_DialogStatus.text = TSingleton<LocalizationManager>.singleton.GetText("ID_M_082");
		ShowSocial(false);
		TSingleton<FriendsManager>.singleton.LogInToFb();
		if(EventBtnLoginToFbPressed != null)
			EventBtnLoginToFbPressed.Invoke();
	}

	void EvBtnLoginToGCPressed()
	{
		InitDialog();
		_DialogStatus.gameObject.SetActive(true);
		_DialogStatus.text = TSingleton<LocalizationManager>.singleton.GetText("ID_M_082");
		ShowSocial(false);
		TSingleton<FriendsManager>.singleton.LogInToGC();
		if(EventBtnLoginToGCPressed != null)
			EventBtnLoginToGCPressed.Invoke();
	}

	/// <summary>
	/// Setting Visible to true again runs the full subscribe, reset and retrieve sequence with the
	/// new login state.
	/// </summary>
	void EvBtnLogOutFromGC()
	{
		_DialogSocial.ResetPos();	
		TSingleton<FriendsManager>.singleton.LogOutFromGC();
		Visible = true;
	}
	
	/// <summary>
	/// Defers the sign-out handling by one frame instead of running it inside the event callback.
	/// </summary>
	void EvUserLogedOutFromGC()
	{
		StartCoroutine(DelayLogOutFromGC());
	}
	
	IEnumerator DelayLogOutFromGC()
	{
		yield return null;
		EvBtnLogOutFromGC();
	}
	
	void EvBtnLogOutFromFB()
	{
		_DialogSocial.ResetPos();
		TSingleton<FriendsManager>.singleton.LogOutFromFB();
		Visible = true;
	}

	/// <summary>
	/// The screen switch waits until the fade screen is fully shown. Removing before adding avoids
	/// a double switch on repeated presses.
	/// </summary>
	void EvBtnNextPressed()
	{
		StopAllCoroutines();
		FadeScreen.EventEndShowing -= EvFadeScreenEndShowingBtnNext;
		FadeScreen.EventEndShowing += EvFadeScreenEndShowingBtnNext;
		TSingleton<FadeScreen>.singleton.Visible = true;
	}

	void EvBtnBackPressed()
	{
		StopAllCoroutines();
		FadeScreen.EventEndShowing -= EvFadeScreenEndShowingBtnBack;
		FadeScreen.EventEndShowing += EvFadeScreenEndShowingBtnBack;
		TSingleton<FadeScreen>.singleton.Visible = true;
	}

	void EvBtnNotificationNoPressed()
	{
		_PushInfoPopup.Visible = false;
	}

	/// <summary>
	/// Storing 1 makes InitDialog hide the activate-push button on later openings as well.
	/// </summary>
	void EvBtnNotificationYesPressed()
	{
		PlayerPrefsWrapper.SetInt("PushAllowed", 1);

		if(PushNotifications.singleton != null)
			PushNotifications.singleton.Register();

		_PushInfoPopup.Visible = false;
		_ActivatePushButton.SetActive(false);
	}

    void EvBtnActivatePushPressed()
	{
		// Setting this flag stops Visible from counting openings and prompting automatically.
		PlayerPrefsWrapper.SetInt("DGC_SNoti" , 1);
		_PushInfoPopup.Visible = true;
	}

	void EvBtnGameCenterPressed()
	{
		StopAllCoroutines();
		TSingleton<MainMenuMusicManager>.singleton.FadeOut();
		StartCoroutine(DelayShowLeaderboard());
	}

	void EvBtnChallengePressed(int nBntIndex)
	{
		StartCoroutine(DelaysChallengeFriends());
	}

	/// <summary>
	/// ESC closes the push popup when it is open, and otherwise acts as Back.
	/// </summary>
	public override void EvKeyESCPressed()
	{
		if(_PushInfoPopup.Visible)
			EvBtnNotificationNoPressed();
		else
			EvBtnBackPressed();
	}

	/// <summary>
	/// The handler removes itself so it runs once per press. Setting Visible to false also
	/// unregisters this dialog's events before the loading screen appears.
	/// </summary>
	public void EvFadeScreenEndShowingBtnNext()
	{
		Visible = false;
		FadeScreen.EventEndShowing -= EvFadeScreenEndShowingBtnNext;
		TSingleton<LevelLoadingScreen>.singleton.Visible = true;
		TSingleton<FadeScreen>.singleton.Visible = false;
	}

	public void EvFadeScreenEndShowingBtnBack()
	{
		Visible = false;
		FadeScreen.EventEndShowing -= EvFadeScreenEndShowingBtnBack;
		TSingleton<DialogManager>.singleton.ShowDialog("DialogSelectStage");
		TSingleton<FadeScreen>.singleton.Visible = false;
	}

	void EvShowNotificationDialog()
	{
        EvBtnActivatePushPressed();
		GamePadSetFocus(GetDialogComponent("BtnNotificationNo"));
	}
	

	/// <summary>
	/// Each login success or failure, for either service, rebuilds the sign-in buttons one frame
	/// later through DelayedInitFBButtons.
	/// </summary>
	void EvLoggedToFbSuccess()
	{
		StopCoroutine("DelayedInitFBButtons");
		StartCoroutine(DelayedInitFBButtons());
    }

    void EvLogInToFacebookFailed(string strError)
    {
        StopCoroutine("DelayedInitFBButtons");
        StartCoroutine(DelayedInitFBButtons());
    }

    void EvLogInToGCSuccess()
	{
		StopCoroutine("DelayedInitFBButtons");
		StartCoroutine(DelayedInitFBButtons());
	}

	void EvLogInToGCFailed(string strError)
	{
		StopCoroutine("DelayedInitFBButtons");
		StartCoroutine(DelayedInitFBButtons());
	}

	/// <summary>
	/// Resets the list the same way InitDialog does, then shows the Google progress object and the
	/// status text while the login runs.
	/// </summary>
	void EvStartLogginToGC()
	{
		m_vFriendsSlotDictionary.Clear();
		m_vFriendsScores.Clear();
		m_nPlayerIndex = -1;

		for(int i = 0 ; i < m_vFriendsSlot.Count ; ++i)
		{
			m_vFriendsSlot[i].gameObject.SetActive(false);
		}
		_Scroll._Slider.Visible = false;

		
		_LoginOutGoogle.SetVisible( false );
		_LoggingToGoogle.SetActive( true );
		_DialogStatus.gameObject.SetActive(true);
		_DialogStatus.text = TSingleton<LocalizationManager>.singleton.GetText("ID_M_082");
	}

	void EvStartLogginToFb()
	{
		m_vFriendsSlotDictionary.Clear();
		m_vFriendsScores.Clear();
		m_nPlayerIndex = -1;

		for(int i = 0 ; i < m_vFriendsSlot.Count ; ++i)
		{
			m_vFriendsSlot[i].gameObject.SetActive(false);
		}
		_Scroll._Slider.Visible = false;

		SetLoginStateFB( FBLoginState.Logging );
		_DialogStatus.gameObject.SetActive(true);
		_DialogStatus.text = TSingleton<LocalizationManager>.singleton.GetText("ID_M_082");
	}
	
	void EvLogOutFromFb()
	{
		SetLoginStateFB( FBLoginState.Login );
	}
	
	void EvLogOutFromGC()
	{
		StartCoroutine(DelayEvLogOutFromGC());
	}

	/// <summary>
	/// After one frame, clears the Google controls and reopens the dialog so the list reflects the
	/// signed-out state.
	/// </summary>
	IEnumerator DelayEvLogOutFromGC()
	{
		yield return null;
		_LoggingToGoogle.SetActive( false );
		_LoginOutGoogle.Visible = false;
		_DialogSocial.ResetPos();
		Visible = true;
	}
	
	/// <summary>
	/// Retrieval has finished, so the logout buttons are re-enabled. An empty result shows a
	/// localized error on the next frame. Otherwise the results are copied and the rows are built
	/// on the next frame.
	/// </summary>
	void EvRetrieveAllAppFriendsCompleted(List<IDGameCenterWrapper.GCFriend> vAllAppFriends)
	{			
		SetBtnLogOutEnabled( true );

		if(vAllAppFriends.Count == 0)
		{
			StartCoroutine(DelayShowError(TSingleton<LocalizationManager>.singleton.GetText("ID_M_078")));
		}
		else
		{
			m_vFriendsScores.Clear();
			m_vFriendsScores.AddRange(vAllAppFriends);
			StartCoroutine(DelayedShowSlots());
		}
	}

	/// <summary>
	/// Copies _Components and removes the first entry equal to coButton. The array is replaced, and
	/// true is returned, only when the button was found.
	/// </summary>
	bool RemoveBtn(TDialogComponent coButton)
	{
		List<TDialogComponent> vButtons = new List<TDialogComponent>(_Components);
		if(vButtons.Contains(coButton))
		{
			vButtons.Remove(coButton);
			_Components = vButtons.ToArray();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Offline, it shows the localized offline text whatever the login state. Online, it shows the
	/// social panel if a service is signed out, and strError if both are signed in. The cached
	/// scores are always cleared.
	/// </summary>
	void ShowError(string strError)
	{
		m_vFriendsScores.Clear();
		if(!IDFacebookWrapper.IsLoggedIn || !TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn)
		{
			if(!SystemManager.IsInternetConnection)
			{
				_DialogStatus.gameObject.SetActive(true);
				_DialogStatus.text = TSingleton<LocalizationManager>.singleton.GetText("ID_M_083");
				ShowSocial(false);
			}
			else
			{
				_DialogStatus.gameObject.SetActive(false);
				ShowSocial(true);
			}
		}
		else
		{
			if(!SystemManager.IsInternetConnection)
			{
				_DialogStatus.gameObject.SetActive(true);
				_DialogStatus.text = TSingleton<LocalizationManager>.singleton.GetText("ID_M_083");
				ShowSocial(false);
			}
			else
			{
				_DialogStatus.gameObject.SetActive(true);
				ShowSocial(false);
				_DialogStatus.text = strError;
			}
		}
	}

    /// <summary>
    /// Comparison for List.Sort that orders by _Value from high to low. For example, values 10 and
    /// 30 sort as 30 then 10, and equal values return 0.
    /// </summary>
    int SortFriendsByValue(IDGameCenterWrapper.GCFriend cFr1, IDGameCenterWrapper.GCFriend cFr2)
    {
        if (cFr1._Value < cFr2._Value)
        {
            return 1;
        }
        else if (cFr1._Value > cFr2._Value)
        {
            return -1;
        }

        return 0;
    }

	/// <summary>
	/// The connection state is stored on pause. On resume, a dialog that was visible and offline
	/// reloads at once, or waits for a connection.
	/// </summary>
	void OnApplicationPause(bool bPause)
	{
		if(bPause)
		{
			m_bWasInternetBeforePause = SystemManager.IsInternetConnection;
		}
		else
		{
			if(!m_bWasInternetBeforePause && Visible)
			{
				if(SystemManager.IsInternetConnection)
				{
					InitDialog();
					RetrieveFriends();
				}
				else
				{
					StartCoroutine(WaitForInternetConnection());
				}
			}
		}
		// Music fades back in on every resume while the music manager exists.
		if(!bPause && TSingleton<MainMenuMusicManager>.singleton)
		{
			TSingleton<MainMenuMusicManager>.singleton.FadeIn();
		}
	}	

	/// <summary>
	/// Polls every 0.1 seconds until a connection exists, then follows the same Facebook,
	/// friend-list or config branches as RetrieveFriends.
	/// </summary>
	IEnumerator WaitForInternetConnection()
	{
		while(!SystemManager.IsInternetConnection)
		{
			yield return new WaitForSeconds(0.1f);
		}
		if(NetConfig.IDLeaderboards)
		{
			if(IDFacebookWrapper.IsLoggedIn && TSingleton<IDFacebookWrapper>.singleton.NumFriends == 0)
			{
				IDFacebookWrapper.EventLoginSuccess -= EvRefreshedFBSuccess;
				IDFacebookWrapper.EventLoginSuccess += EvRefreshedFBSuccess;
				TSingleton<IDFacebookWrapper>.singleton.GetPlayerData();
			}
			else
			{
				InitDialog();
				RetrieveFriends();
			}
		}
		else
		{
			TSingleton<NetConfig>.singleton.DownloadConfig();
		}
	}	

	void ShowSocial(bool bShow)
	{
		if(bShow)
			_DialogSocial.Show();
		else
			_DialogSocial.Hide();
	}

	IEnumerator DelayShowError(string strError)
	{
		yield return null;
		ShowError(strError);
	}

	/// <summary>
	/// After 0.5 seconds, opens the email composer with no recipient and the localized invite title
	/// and body.
	/// </summary>
	IEnumerator DelaysChallengeFriends()
	{
		yield return new WaitForSeconds(0.5f);
		EtceteraWrapper.ShowEmailComposer(string.Empty , TSingleton<LocalizationManager>.singleton.GetText("ID_INVITE_EMAIL_TITLE") , TSingleton<LocalizationManager>.singleton.GetText("ID_INVITE_EMAIL_BODY_A") , true);
	}

	IEnumerator DelayShowLeaderboard()
	{
		yield return new WaitForSeconds(0.5f);
		TSingleton<IDGameCenterWrapper>.singleton.ShowPanelLeaderboard("GlobalHS");
	}

	IEnumerator DelayShowAchievements()
	{
		print("Show Achievements");
		yield return new WaitForSeconds(0.5f);
		TSingleton<IDGameCenterWrapper>.singleton.ShowPanelAchievements();
	}

	IEnumerator DelayedInit()
	{
		yield return null;
		Visible = true;
	}

	/// <summary>
	/// Ranks follow list order starting at 1. The loop stops at the player, so _Rank is set here
	/// only for entries up to the player. If the player is not found, the whole list is shown.
	/// </summary>
	IEnumerator DelayedShowSlots()
	{
		yield return null;
		int nStartIndex = 0;
		int nEndIndex = m_vFriendsScores.Count - 1;
		int player_index = -1;
		{
			var i = 0;
			while(i < m_vFriendsScores.Count){
				m_vFriendsScores[i]._Rank = i + 1;
				if(TSingleton<FriendsManager>.singleton.IsPlayerID(m_vFriendsScores[i]._Id))
				{
					player_index = i;
					// The window applies only when Count - 1 exceeds the limit. With a limit of 10
					// and 25 friends, a player at index 14 gives start 14 - 10 + 2 = 6 and end 15,
					// so rows 6 to 15 show one friend below the player. A player at index 3 gives
					// rows 0 to 9. With 11 friends, all 11 are shown.
					if(m_vFriendsScores.Count - 1 > _MaxNumFriendsToShow)
					{
						if(player_index + 1 > _MaxNumFriendsToShow)
						{
							nStartIndex = Mathf.Clamp(player_index - _MaxNumFriendsToShow + 2 , 0 , m_vFriendsScores.Count - 1);
							nEndIndex = Mathf.Clamp(player_index + 1 , 0 , m_vFriendsScores.Count - 1);
						}
						else
						{
							nStartIndex = 0;
							nEndIndex = _MaxNumFriendsToShow - 1;
						}
					}
					else
					{
						nStartIndex = 0;
						nEndIndex = m_vFriendsScores.Count - 1;
					}
					break;
				}
				i+=1;
			}
		}
		
		// The trimmed window replaces the cached list before the rows are built from it.
		m_vFriendsScores = m_vFriendsScores.GetRange(nStartIndex , nEndIndex - nStartIndex + 1);
		InitSlots(m_vFriendsScores);
		if(m_nPlayerIndex > -1)
			_Scroll.SetFocusOnItemNoOffset(m_nPlayerIndex);
		
		if(m_vFriendsScores.Count > 0)
		{
			string[] profileImagesID = new string[m_vFriendsScores.Count];
			var i = 0;
			while(i < m_vFriendsScores.Count){
				profileImagesID[i] = m_vFriendsScores[i]._Id;
				i++;
			}
		}
		
		// Turns the invite button at index 10 off and on when it is active, so that Unity's
		// disable and enable callbacks run on it again.
		if(_Components[10].gameObject.activeSelf)
		{
			_Components[10].gameObject.SetActive(false);
			_Components[10].gameObject.SetActive(true);
		}
	}

	IEnumerator DelayedInitFBButtons()
	{
		yield return null;
		InitFBButtons();
	}

	/// <summary>
	/// After a config refresh, reloads at once if Facebook reports friends. Otherwise it first
	/// fetches Facebook player data through the one-shot refresh handlers.
	/// </summary>
	void EvRefreshedNetConfig()
	{
		if(TSingleton<IDFacebookWrapper>.singleton.NumFriends > 0)
		{
			InitDialog();
			RetrieveFriends();
		}
		else
		{
			IDFacebookWrapper.EventLoginSuccess -= EvRefreshedFBSuccess;
			IDFacebookWrapper.EventLoginSuccess += EvRefreshedFBSuccess;
			IDFacebookWrapper.EventLogInFailed -= EvRefreshedFBFailed;
			IDFacebookWrapper.EventLogInFailed += EvRefreshedFBFailed;
			TSingleton<IDFacebookWrapper>.singleton.GetPlayerData();
		}
	}

	/// <summary>
	/// Unsubscribes itself so that one refresh triggers exactly one reload.
	/// </summary>
	void EvRefreshedFBSuccess()
	{
		IDFacebookWrapper.EventLoginSuccess -= EvRefreshedFBSuccess;
		InitDialog();
		RetrieveFriends();
	}

    void EvRefreshedFBFailed(string strError)
    {
        IDFacebookWrapper.EventLogInFailed -= EvRefreshedFBFailed;
        InitDialog();
        RetrieveFriends();
    }

	/// <summary>
	/// Editor-only context menu that rotates _Components so the last entry becomes the first. For
	/// example, [A, B, C] becomes [C, A, B].
	/// </summary>
	[ContextMenu("MoveLastToFirst")]
	public void MovelastToFirst()
	{
		List<TDialogComponent> vComponents = new List<TDialogComponent>(_Components);
		vComponents.Insert(0 , vComponents[vComponents.Count - 1]);
		vComponents.RemoveAt(vComponents.Count - 1);
		_Components = vComponents.ToArray();
	}
}
