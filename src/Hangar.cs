/*
 * Keeps the player's plane count and regenerates planes over time, as a singleton that survives
 * scene loads. Seconds build up in m_fTimePassed, and each full m_fCurrentTimeProduction becomes
 * one plane, up to a capacity raised by purchases and cards. Time comes from frame deltas in
 * Update while enabled and from real-time stamps while disabled. Across app pauses and quits it
 * comes from wall-clock time saved to prefs and read back on resume and in Init. Production time
 * grows with the player's upgrade levels and is recomputed after each new plane; game, ad,
 * purchase and card events change the count or the limits.
 */
using System;
using UnityEngine;

public class Hangar: TSingleton<Hangar> 
{
	//##########################################################
	#region - Public Declarations -	
	public static event Action<int> EventNewPlanesInHangar; 
	#endregion - Public Declarations -

	//##########################################################
	#region - Public -	
	//NOTE: set to false to pause the timer - needed for ex. in shops ..
	public bool EnableCounter
	{
		// Turning the counter off disables the component, which stops Update, and stamps the real
		// time. Turning it back on adds the real time spent off to m_fTimePassed, so time is still
		// counted, only by another path. Enabling is refused while the hangar is full, leaving the
		// component disabled.
		set	
		{
			if (enabled != value)
			{
				if (!value)
				{
					enabled = value; 
					m_fLastRecordedTime = Time.realtimeSinceStartup; 
				}
				else if (!IsMaxPlanesInHangar)
				{
					enabled = value; 
					m_fTimePassed = m_fTimePassed + (Time.realtimeSinceStartup - m_fLastRecordedTime); 
				}
			}			
		}
		get 
		{
			return enabled; 
		}		
	} 

	//-----------------------------------------------------------
	public int MaxNumPlanesInHangar
	{
		get 
		{
			// Base capacity plus extra slots from collected cards.
			return _MaxNUmPlanesInhangar + m_nNumExraSpaceInHangar; 
		}		
	} 

	//-----------------------------------------------------------
	public int TotalTimeProduction
	{
		get
		{
			// Starts from the base time per plane. Once the intro has been played, each of the
			// five upgrade tracks adds GetProductionTime(i) for every level from 0 through its
			// current one, so level 0 already adds a step. With the field defaults and all levels
			// at 0 this gives 600 + 5 × 600 = 3600 seconds before the clamp.
			int	nRetVal = _PlaneTimeProdution; 

			if (SaveGame.IsIntroPlayed)
			{
				for (int i = 0; i <= Mathf.Clamp(SaveGame.UpgradeLevelShield, 0, _MAX_UPGRADE_LEVEL_POSSIBLE /*done because of a bug introduced in V1.1 (character's shield level = 255)*/); i++)
				{
					nRetVal += GetProductionTime(i); 
				}

				for (int i = 0; i <= SaveGame.UpgradeLevelSingleShotFrequency; i++)
				{
					nRetVal += GetProductionTime(i); 
				}

				for (int i = 0; i <= SaveGame.UpgradeLevelDoubleShotFrequency; i++)
				{
					nRetVal += GetProductionTime(i); 
				}

				for (int i = 0; i <= SaveGame.UpgradeLevelMissileShotFrequency; i++)
				{
					nRetVal += GetProductionTime(i); 
				}

				for (int i = 0; i <= SaveGame.UpgradeLevelMagnet; i++)
				{
					nRetVal += GetProductionTime(i); 
				}
			}

			// The clamp comes before the card factor, so a factor of 0.5 turns a clamped 120 into
			// 60.
			nRetVal = Mathf.Clamp(nRetVal, 0, _PlaneTimeProdutionClamp); 	
			nRetVal = Mathf.RoundToInt(nRetVal * m_fProductionSpeedUpValue); 	
			return nRetVal; 
		} 
	} 

	//-----------------------------------------------------------
	private int GetProductionTime(int level)
	{
		// Level 0 returns the flat base. Higher levels interpolate _UpgradeExtraTimeProduction,
		// with each _MaxUpgradeVal levels spanning one pair of entries. With _MaxUpgradeVal 4,
		// level 7 becomes 6, giving nLeft 1 and fRight 0.5, halfway between entries 1 and 2; the
		// table needs entry nLeft + 1 for the highest level reached.
		int		nRetVal = _BaseUpgradeExtraTimeProduction; 

		if (level > 0)
		{
			level--; 

			int nLeft = level / TSingleton<GlobalGameData>.singleton._MaxUpgradeVal; 
			float	fRight = (float)(level % TSingleton<GlobalGameData>.singleton._MaxUpgradeVal) / (float)TSingleton<GlobalGameData>.singleton._MaxUpgradeVal; 

			nRetVal = Mathf.RoundToInt(Mathf.Lerp(_UpgradeExtraTimeProduction[nLeft], _UpgradeExtraTimeProduction[nLeft+1], fRight)); 
		}
		
		return nRetVal; 
	}

	//-----------------------------------------------------------
	public int NumPlanesInHangar
	{
		set
		{
			//reset timer if max planes reached ..
			if (IsMaxPlanesInHangar)
			{
				// The check uses the count before the change, so leaving a full hangar counts the
				// next plane from this moment with a freshly computed production time.
				m_fTimePassed = 0.0f; 
				m_fLastRecordedTime = Time.realtimeSinceStartup; 
				m_fCurrentTimeProduction = TotalTimeProduction; 
			}

			//clamp here ..
			m_nNumPlanesInHangar = Mathf.Clamp(value, 0, MaxNumPlanesInHangar); 

			//save
			PlayerPrefsWrapper.SetIntSecure("HangarNumPlanes", m_nNumPlanesInHangar); 
		}
		get 
		{
			return m_nNumPlanesInHangar; 
		} 
	}

	//-----------------------------------------------------------
	public bool IsMaxPlanesInHangar 
	{
		get 
		{
			// Exact equality; the setter's clamp keeps the count from going past the maximum.
			return m_nNumPlanesInHangar == MaxNumPlanesInHangar; 
		} 
	} 

	//-----------------------------------------------------------
	public bool IsPlaneInHangar 
	{
		get 
		{
			return m_nNumPlanesInHangar > 0; 
		} 
	} 

	//-----------------------------------------------------------
	public int SpeedUpCost
	{
		get
		{
			// Charges _SpeedUpCost per remaining minute, rounded up. With 600 seconds per plane
			// and 170 passed, 430 remain and the cost is ceil(10 × 430 / 60) = 72.
			return Mathf.CeilToInt(_SpeedUpCost * (m_fCurrentTimeProduction - (Mathf.Clamp(m_fTimePassed, 0, m_fCurrentTimeProduction))) / 60.0f); 
		}

	}
	#endregion - Public -

	//##########################################################
	#region - Public Variables -
	//extra production time per upgrade level
	public int[]	_UpgradeExtraTimeProduction; 

	public int		_MaxNUmPlanesInhangar = 20; 
	public int		_PlaneTimeProdution = 600; 
	public int		_PlaneTimeProdutionClamp = 99999; 
	public int		_SpeedUpCost = 10; 
	public int		_BaseUpgradeExtraTimeProduction = 600; 
	public int		_UpgradedHangarMaxNumPlanesInHangar = 20; 
	public int		_UpgradedHangarPlaneTimeProdutionClamp = 120; 
	#endregion - Public Variables -

	
	#region - Private Data -	
	private const int	_MAX_UPGRADE_LEVEL_POSSIBLE = 10; 

	//general stuff
	private int 	m_nNumExraSpaceInHangar; 
	/// <summary>
	/// Seconds gathered toward the next plane; it may exceed one production span until
	/// UpdateNumPlanesInHangar converts it.
	/// </summary>
	private float 	m_fTimePassed; 
	/// <summary>
	/// Real-time stamp for spans spent disabled; each reader re-stamps after adding the span.
	/// </summary>
	private float 	m_fLastRecordedTime; 

	/// <summary>
	/// Seconds needed for the plane in production. It is kept apart from TotalTimeProduction so
	/// that a value restored from prefs or set by a purchase holds until the next plane is built.
	/// </summary>
	private float 	m_fCurrentTimeProduction; 

	private int 	m_nNumPlanesInHangar = 20; 
	/// <summary>
	/// Card multiplier applied at the end of TotalTimeProduction.
	/// </summary>
	private float 	m_fProductionSpeedUpValue = 1.0f; 
	/// <summary>
	/// Set at the end of Init; resume handling in OnApplicationPause waits for it.
	/// </summary>
	private bool 	m_bInitialized; 
	#endregion - Private Data -


	//##########################################################
	#region - Component Methods -
	//-----------------------------------------------------------
	protected override void Awake() 
	{
		base.Awake();

		// Only the registered singleton subscribes and is kept across scenes. OnDestroy uses the
		// same guard so subscriptions stay balanced.
		if (TSingleton<Hangar>.singleton == this)
		{
			//listen to some global events ..
			DialogSelectStage.EventBtnStartStagePressed 		+= EvBtnStartStagePressed; 
			DialogSelectStage.EventNewPlaneFromAd 				+= EvNewPlaneFromAd; 
			DialogQuitStage.EventBtnMainMenuPressed 			+= EvGameOver; 
			Stage.EventGameCompleted 							+= EvGameCompleted; 
			Stage.EventGameOver 								+= EvGameOver; 
			IDAdsAdapter_Vungle.EventVungleDidFinish 			+= EvNewPlaneFromAd; 
			IDAdsAdapter_Flurry.EventFlurryDidFinish 			+= EvNewPlaneFromAd; 
			BillingManager.EventHangarUpgradePurchased 			+= EvHangarUpgradePurchased; 
			CardHangarExtraSpace.EventCollected 				+= EvCollectedCardHangarExtraSpace; 
			CardHangarSpeedUpProduction.EventCollected 			+= EvCollectedCardHangarSpeedUpProduction; 
			CardsManager.EventNewCardFromCloud 					+= EvNewCardFromCloud; 

			DontDestroyOnLoad(gameObject); 
		}
	}

	//-----------------------------------------------------------
	private void Start()
	{
		if (TSingleton<Hangar>.singleton == this)
		{			
			// Init reads the CardsManager singleton and saved prefs, so it waits for Start, after
			// Awake has run on the scene's objects.
			Init(); 
		}
	}

	//-----------------------------------------------------------
	protected override void OnDestroy() 
	{
		if (TSingleton<Hangar>.singleton == this)
		{
			//un-listen to game global events ..
			DialogSelectStage.EventBtnStartStagePressed 		-= EvBtnStartStagePressed; 
			DialogSelectStage.EventNewPlaneFromAd 				-= EvNewPlaneFromAd; 
			DialogQuitStage.EventBtnMainMenuPressed 			-= EvGameOver; 
			Stage.EventGameCompleted 							-= EvGameCompleted; 
			Stage.EventGameOver 								-= EvGameOver; 
			IDAdsAdapter_Vungle.EventVungleDidFinish 			-= EvNewPlaneFromAd; 
			IDAdsAdapter_Flurry.EventFlurryDidFinish 			-= EvNewPlaneFromAd; 
			BillingManager.EventHangarUpgradePurchased 			-= EvHangarUpgradePurchased; 
			CardHangarExtraSpace.EventCollected 				-= EvCollectedCardHangarExtraSpace; 
			CardHangarSpeedUpProduction.EventCollected 			-= EvCollectedCardHangarSpeedUpProduction; 
			CardsManager.EventNewCardFromCloud 					-= EvNewCardFromCloud; 
		}

		base.OnDestroy(); 
	}

	//-----------------------------------------------------------
	private void OnApplicationPause(bool pause)
	{
		// Folds in the span spent disabled before saving, since Update was not adding time then.
		if (pause)
		{
			if (!enabled)
			{
				//do not count the time passed while the timer is off					
				m_fTimePassed = m_fTimePassed + (Time.realtimeSinceStartup - m_fLastRecordedTime); 
				m_fLastRecordedTime = Time.realtimeSinceStartup; 
			}				

			//save exit time
			Util.SaveTime("HangarExitTime", System.DateTime.Now); 

			//save time which are build up
			PlayerPrefsWrapper.SetFloatSecure("HangarTimePassed", m_fTimePassed); 

			// The current production time is saved too, so a reduced or zeroed value survives a
			// restart instead of being recomputed.
			PlayerPrefsWrapper.SetFloatSecure("HangarTotalTimeProd", m_fCurrentTimeProduction);
		}
		else if (m_bInitialized)
		{
			// Not before Init: the engine also resumes the app right after Awake, before Start.
			//load time passed while the application was paused
			m_fLastRecordedTime = Time.realtimeSinceStartup; 
			// Adds the wall-clock gap since the saved exit time. m_fLastRecordedTime is re-stamped
			// first so that the disabled-time path cannot count the same span again.
			m_fTimePassed += (float)Util.GetPassedTime(Util.LoadTime("HangarExitTime"), System.DateTime.Now).TotalSeconds; 

			// Turns the time gained while away into planes at once.
			UpdateNumPlanesInHangar(); 
		}
	}

	//-----------------------------------------------------------
	private void OnApplicationQuit()
	{
		// Quitting saves through the pause path.
		OnApplicationPause(true); 
	}

	//-----------------------------------------------------------
	private void Update()
	{
		// Runs only while the component is enabled.
		m_fTimePassed += Time.deltaTime; 

		UpdateNumPlanesInHangar(); 		
	}
	#endregion - Component Methods -

	//##########################################################
	#region - Private Methods -
	//-----------------------------------------------------------
	private void Init()
	{
		// A hangar purchase made earlier raises capacity and clamp before any count or time is
		// read.
		if (BillingManager.IAPHangarUpgrade)
		{
			_MaxNUmPlanesInhangar 					= _UpgradedHangarMaxNumPlanesInHangar; 
			_PlaneTimeProdutionClamp 				= _UpgradedHangarPlaneTimeProdutionClamp; 
		}		

		InitExtraSpaceFromCards(); 

		InitProductionSpeedUp(); 
		
		//important to set it here otherwise it will prevent the timer to be built up ..
		m_nNumPlanesInHangar = PlayerPrefsWrapper.GetIntSecure("HangarNumPlanes", MaxNumPlanesInHangar); 
		
		// The default count is the maximum, so a player with no save starts with a full hangar. A
		// full hangar restores no time, because its timer restarts when it stops being full.
		if (m_nNumPlanesInHangar < MaxNumPlanesInHangar)
		{
			m_fTimePassed = PlayerPrefsWrapper.GetFloatSecure("HangarTimePassed", 0.0f); 

			m_fTimePassed += (float)Util.GetPassedTime(Util.LoadTime("HangarExitTime"), System.DateTime.Now).TotalSeconds; 

			//load it from the save file because possibly the time needed for build up the next plane is speciaal due to a sale/ads of uppgrades ..
			m_fCurrentTimeProduction = PlayerPrefsWrapper.GetFloatSecure("HangarTotalTimeProd", -1.0f); 
			// Taking the minimum keeps the -1 sentinel as long as the clamp is not below -1, so
			// the check below still sees missing data.
			m_fCurrentTimeProduction = Math.Min(m_fCurrentTimeProduction, _PlaneTimeProdutionClamp); 

			//if no data is found then calculate it by the player upgrades ..
			if (m_fCurrentTimeProduction == -1.0f)
			{
				m_fCurrentTimeProduction = TotalTimeProduction; 
			}

			// Catches up planes earned while the app was closed.
			UpdateNumPlanesInHangar(); 
		}

		// Ends with the counter off; the stamp is refreshed only if the component was enabled.
		EnableCounter = false; 
		m_bInitialized = true; 
	}

	//-----------------------------------------------------------
	public void Reset()
	{
		// Disabling first makes the EnableCounter call in Init do nothing, so the stamp set here
		// is kept. Init reloads the count from prefs, replacing the 20 set here.
		enabled = false; 
		m_nNumPlanesInHangar = 20; 
		m_fTimePassed = 0.0f; 
		m_fLastRecordedTime = Time.realtimeSinceStartup; 
		m_fCurrentTimeProduction = 0.0f; 

		Init(); 		
	}

	//-----------------------------------------------------------
	//Time in seconds
	public float GetTimeLeft()
	{
		// Remaining seconds, never negative and never above a full production span.
		return (m_fCurrentTimeProduction - (Mathf.Clamp(m_fTimePassed, 0, m_fCurrentTimeProduction))); 
	}

	//------------------------------------------------------------
	//Production progress of the next plane (0..1)
	public float GetTimeLeft01()
	{
		float	fRetVal = 1.0f; 

		// A production time of 0 reports full progress instead of dividing by zero.
		if (m_fCurrentTimeProduction > 0.0f)
		{
			fRetVal = Mathf.Clamp(m_fTimePassed, 0, m_fCurrentTimeProduction) / m_fCurrentTimeProduction; 
		}
		
		return fRetVal; 
	}

	//-----------------------------------------------------------
	private void EvLostPlane()
	{
		Player.CleanupCollectedUpgrades(); 

		//game must be finished
		if (SaveGame.IsIntroPlayed)
		{
			// Only after the intro: leaving a full hangar restarts the timer from now before the
			// count drops.
			if (IsMaxPlanesInHangar)
			{
				m_fLastRecordedTime = Time.realtimeSinceStartup; 
				m_fTimePassed = 0.0f; 
			}

			NumPlanesInHangar--;
		}
	}

	//-----------------------------------------------------------
	public int UpdateNumPlanesInHangar()
	{
		//needed ..
		if (!enabled)
		{
			//do not count the time passed while the timer is off
			m_fTimePassed = m_fTimePassed + (Time.realtimeSinceStartup - m_fLastRecordedTime); 
			m_fLastRecordedTime = Time.realtimeSinceStartup; 
		}

		//reset to 0 .. dirty fix for bug 526
		int	nNewPlanes = 0;

		// Whole planes earned: 1500 seconds at 600 per plane gives 2 planes and leaves 300
		// seconds. A production time of 0 or less yields exactly one plane per call.
		if (m_fCurrentTimeProduction > 0.0f)
		{
			nNewPlanes = (int)(m_fTimePassed / m_fCurrentTimeProduction); 
		}
		else
		{
			nNewPlanes++; 
		}
		
		if (nNewPlanes > 0)
		{
			// Leftover time carries over to the next plane. If the hangar was already full, the
			// setter restarts the timer instead and the clamp drops the extra planes.
			m_fTimePassed -= (nNewPlanes * m_fCurrentTimeProduction); 

			NumPlanesInHangar += nNewPlanes; 
			
			//corner case for stat.
			GameStatistics.ActionAfterShipsLost(GameStatistics.eShipLostAction.Wait); 

			//recalulcate new production time		
			m_fCurrentTimeProduction = TotalTimeProduction; 

			//update the number of planes in hangar ..						
			if (EventNewPlanesInHangar != null)
			{
				EventNewPlanesInHangar(m_nNumPlanesInHangar); 
			}
		}

		return m_nNumPlanesInHangar; 		
	}

	//-----------------------------------------------------------
	public int GetTotalProductionTime()
	{
		int		nTotalTime = 0; 

		// A full hangar reports 0.
		if (m_nNumPlanesInHangar < MaxNumPlanesInHangar)
		{
			nTotalTime += Mathf.RoundToInt(GetTimeLeft()); 

			// Time left on the plane in production plus one full span per further missing plane.
			// Three missing, 200 seconds left and 600 per plane give 200 + 2 × 600 = 1400.
			int		nHmm = MaxNumPlanesInHangar - m_nNumPlanesInHangar; 
			if (nHmm > 1)
			{
				nHmm--; 
				nTotalTime += Mathf.RoundToInt(nHmm * TotalTimeProduction); 
			}
		}

		return nTotalTime; 
	}

	//-----------------------------------------------------------
	public void SpeedUp()
	{
		if (!IsMaxPlanesInHangar)
		{
			// Passed time now equals production time, so the update builds exactly one plane.
			m_fTimePassed = m_fCurrentTimeProduction; 
			UpdateNumPlanesInHangar(); 
		}
	}
	#endregion - Private Methods -

	//##########################################################
	#region - Events -
	//-----------------------------------------------------------
	private void EvGameOver()
	{
		Player.CleanupCollectedUpgrades(); 

		// Only after the intro, a game over with a full hangar restarts the timer from now; the
		// count is untouched.
		if (SaveGame.IsIntroPlayed && IsMaxPlanesInHangar)
		{
			m_fLastRecordedTime = Time.realtimeSinceStartup; 
			m_fTimePassed = 0.0f; 
		}
	}

	//-----------------------------------------------------------
	private void EvGameCompleted()
	{
		// Completing a game adds a plane; the setter clamps it at capacity.
		++NumPlanesInHangar; 
	}

	//-----------------------------------------------------------
	private void EvBtnStartStagePressed()
	{		
		// Tells statistics whether the stage is started with an empty hangar.
		GameStatistics.AllShipsLost(m_nNumPlanesInHangar == 0); 
	}

	//-----------------------------------------------------------
	private void EvNewPlaneFromAd()
	{
		// Unlike UpdateNumPlanesInHangar this leaves m_fTimePassed alone, so the plane in
		// production keeps its progress.
		++NumPlanesInHangar; 

		//update the number of planes in hangar		...
		if (EventNewPlanesInHangar != null)
		{
			EventNewPlanesInHangar(m_nNumPlanesInHangar); 
		}
	}

	//-----------------------------------------------------------
	//called when the IAP hangar power up is bought ..	
	private void EvHangarUpgradePurchased(bool bNewlyPurchased)
	{
		// Raises capacity and clamp for this session; Init applies the same values on later
		// launches.
		_MaxNUmPlanesInhangar 					= _UpgradedHangarMaxNumPlanesInHangar; 
		_PlaneTimeProdutionClamp 				= _UpgradedHangarPlaneTimeProdutionClamp; 

		//if the hangar power up is newly purchased ..
		if (bNewlyPurchased)
		{
			// A new purchase sets the count to the upgraded base capacity, without card extra
			// space. It also zeroes production time, so the next UpdateNumPlanesInHangar builds
			// one plane at once and recomputes the time.
			NumPlanesInHangar 						= _UpgradedHangarMaxNumPlanesInHangar; 
			m_fCurrentTimeProduction 				= 0.0f; 
		}
		else
		{
			m_fCurrentTimeProduction				= Mathf.Min(m_fCurrentTimeProduction, _PlaneTimeProdutionClamp); 
		}		

		// Saved straight away so the production time outlives a restart.
		PlayerPrefsWrapper.SetFloatSecure("HangarTotalTimeProd", m_fCurrentTimeProduction);
	}

	//-----------------------------------------------------------
	private  void EvCollectedCardHangarExtraSpace()
	{
		InitExtraSpaceFromCards(); 
	}

	//-----------------------------------------------------------
	private void InitExtraSpaceFromCards()
	{
		// Only the capacity changes; the current count is not re-clamped here.
		m_nNumExraSpaceInHangar = TSingleton<CardsManager>.singleton.HangarNumExtraSpace; 
	}

	//-----------------------------------------------------------
	private void EvCollectedCardHangarSpeedUpProduction()
	{
		InitProductionSpeedUp(); 
	}

	//-----------------------------------------------------------	
	private void InitProductionSpeedUp()
	{
		m_fProductionSpeedUpValue = TSingleton<CardsManager>.singleton.HangarProductionSpeedModificator; 
	}

	//-----------------------------------------------------------
	private void EvNewCardFromCloud(CardsManager.CardData cCardData)
	{
		// The card data is not inspected; both card-derived values are refreshed.
		InitExtraSpaceFromCards(); 
		InitProductionSpeedUp(); 
	}
	#endregion - Events -
}
