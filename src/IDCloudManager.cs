/*
 * Keeps game progress in step between local PlayerPrefs and a cloud key-value store by merging one
 * key at a time, with the larger value winning. Each key is tied to a merge rule through m_vKeys,
 * which the constructor and Awake fill. A key reaches HandleDecryptedKeyDidChange in one of two
 * ways: from a store change notification, handled by EvKeyValueStoreDidChange, or from a full pass
 * in FlushPlayerPrefsToiCloud. The chosen handler then writes the winning value to whichever side
 * was lower. Static events tell listeners that the cloud was enabled, that keys changed, or that a
 * card arrived.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class IDCloudManager : TSingleton<IDCloudManager>
{
	/// <summary>
	/// Maps every synchronised key to its merge rule. High score, upgrade and card keys are stored
	/// encrypted, so a change notification must carry that same encrypted form to be found.
	/// </summary>
	protected Dictionary<string,EKeyType> m_vKeys;
	
	public static event System.Action	EventCloudEnabled;
	public static event System.Action	EventCloudKeysChanged;
	/// <summary>
	/// Receives the decrypted card key after a cloud card has been written locally.
	/// </summary>
	public static event Action<string> 	EventCardFromCloud;
	

	/// <summary>
	/// Chooses which Handle method HandleDecryptedKeyDidChange runs for a key.
	/// </summary>
	protected enum EKeyType
	{
		INT=0,
		FLOAT,
		UPGRADE,
		STAGE,
		MISSION,
		HI_SCORE,
		CARD
	}
	
	
	public			IDCloudManager()
	{
		// The constructor runs on every instance, so each one holds at least this key; Awake adds
		// the rest for the singleton only.
		m_vKeys	=	new Dictionary<string, EKeyType>();
		
		m_vKeys.Add( "StarsSpentInShop", EKeyType.INT );
	}
	
	
	
	protected override void		Awake()
	{
		base.Awake();
		
		// Only the singleton fills the table and subscribes. Dictionary.Add throws on a duplicate
		// key, so generated names must all differ.
		if( this == singleton )
		{
			int	i, j;
			// Covers normal stages 1 to 8. Each stage adds 3 progress ints, 16 missions (4
			// missions times 4 difficulties) and 1 high score, which is 20 keys per stage and 160
			// in all.
			for( i = 1; i < 9; ++i )
			{
				m_vKeys.Add( "Stage" + i + "Status", EKeyType.STAGE );
				m_vKeys.Add( "Stage" + i + "HardCompleted", EKeyType.INT );
				m_vKeys.Add( "Stage" + i + "InsaneCompleted", EKeyType.INT );
				
				for( j = 0; j < 4; ++j )
				{
					m_vKeys.Add( MissionsManager.GetNameForMission( i, j, EGameDifficulty.Default, GameSettings.EStageType.NORMAL), EKeyType.MISSION );
					m_vKeys.Add( MissionsManager.GetNameForMission( i, j, EGameDifficulty.Hard, GameSettings.EStageType.NORMAL), EKeyType.MISSION );
					m_vKeys.Add( MissionsManager.GetNameForMission( i, j, EGameDifficulty.Insane, GameSettings.EStageType.NORMAL), EKeyType.MISSION );
					m_vKeys.Add( MissionsManager.GetNameForMission( i, j, EGameDifficulty.Nightmare, GameSettings.EStageType.NORMAL), EKeyType.MISSION );
				}
				
				m_vKeys.Add( PlayerPrefsWrapper.Encrypt(GameSettings.GetShortStageNamePrefix( GameSettings.EStageType.NORMAL) + i + "_HiS"), EKeyType.HI_SCORE );
			}
			
			// This loop runs once, with i = 1, and adds the 20 keys for bonus stage StageB1.
			for( i = 1; i < 2; ++i )
			{
				m_vKeys.Add( "StageB" + i + "Status", EKeyType.STAGE );
				m_vKeys.Add( "StageB" + i + "HardCompleted", EKeyType.INT );
				m_vKeys.Add( "StageB" + i + "InsaneCompleted", EKeyType.INT );
				
				for( j = 0; j < 4; ++j )
				{
					m_vKeys.Add( MissionsManager.GetNameForMission( i, j, EGameDifficulty.Default, GameSettings.EStageType.BONUS ), EKeyType.MISSION );
					m_vKeys.Add( MissionsManager.GetNameForMission( i, j, EGameDifficulty.Hard, GameSettings.EStageType.BONUS), EKeyType.MISSION );
					m_vKeys.Add( MissionsManager.GetNameForMission( i, j, EGameDifficulty.Insane, GameSettings.EStageType.BONUS), EKeyType.MISSION );
					m_vKeys.Add( MissionsManager.GetNameForMission( i, j, EGameDifficulty.Nightmare, GameSettings.EStageType.BONUS), EKeyType.MISSION );
				}
				
				m_vKeys.Add( PlayerPrefsWrapper.Encrypt(GameSettings.GetShortStageNamePrefix(GameSettings.EStageType.BONUS) + i + "_HiS"), EKeyType.HI_SCORE );
			}
			
			// Each of the eight upgrade names must match a case in HandleUpgrade once decrypted,
			// or a higher cloud level is never applied.
			m_vKeys.Add( PlayerPrefsWrapper.Encrypt("UShield"), EKeyType.UPGRADE );
			m_vKeys.Add( PlayerPrefsWrapper.Encrypt("USingle"), EKeyType.UPGRADE );
			m_vKeys.Add( PlayerPrefsWrapper.Encrypt("UDouble"), EKeyType.UPGRADE );
			m_vKeys.Add( PlayerPrefsWrapper.Encrypt("UMissile"), EKeyType.UPGRADE );
			m_vKeys.Add( PlayerPrefsWrapper.Encrypt("ULaser"), EKeyType.UPGRADE );	
			m_vKeys.Add( PlayerPrefsWrapper.Encrypt("UEShield"), EKeyType.UPGRADE );
			m_vKeys.Add( PlayerPrefsWrapper.Encrypt("UMagnet"), EKeyType.UPGRADE );
			m_vKeys.Add( PlayerPrefsWrapper.Encrypt("UMBomb"), EKeyType.UPGRADE );
		

			
			// Card numbers run from 1 to 24, hence i+1.
			for( i = 0; i < 24; ++i )
			{
				m_vKeys.Add( PlayerPrefsWrapper.Encrypt("CCard"+(i+1)), EKeyType.CARD );
			}
			
			// Changed cloud keys are merged from here on, the startup pull below included.
			IDCloudWrapperAndroid.AndroidCloudSlot.EventKeyValueStoreDidChange += EvKeyValueStoreDidChange;
			
			// The startup pull runs only if the cloud is already enabled.
			if( IDCloudWrapper.CloudEnabled )
			{
				IDCloudWrapper.synchronize();
			}
			
		}
	}
	
	
	protected override void		OnDestroy()
	{
		if( this == singleton )
		{
			// Uses the same singleton guard as Awake, so only the instance that subscribed
			// unsubscribes.
			IDCloudWrapperAndroid.AndroidCloudSlot.EventKeyValueStoreDidChange -= EvKeyValueStoreDidChange;
		}
		
		base.OnDestroy();
	}
	
	
	
	
	public virtual void EnableCloud()
	{
		// The flag is set first because FlushPlayerPrefsToiCloud does nothing while CloudEnabled
		// is false.
		IDCloudWrapper.CloudEnabled = true;
		
		FlushPlayerPrefsToiCloud();
		
		FireEventCloudEnabled();
	}
	
	public virtual void DisableCloud()
	{
		IDCloudWrapper.CloudEnabled = false;
	}
	
	
	
	/// <summary>
	/// The larger value wins. With cloud 5 and local 3, local becomes 5 and the method returns
	/// true. With cloud 2 and local 3, the cloud becomes 3 and it returns false. Equal values cause
	/// no write. A missing local key reads as 0.
	/// </summary>
	protected virtual bool	HandleInt( string strKey )
	{
		int cloudValue = IDCloudWrapper.GetInt( strKey );
		int localValue = PlayerPrefs.GetInt( strKey, 0 );
		if( cloudValue > localValue )
		{
			PlayerPrefs.SetInt(strKey,cloudValue);
			return true;
		}
		else if( cloudValue < localValue )
		{
			IDCloudWrapper.SetInt(strKey,localValue);
		}
		
		return false;
	}
	
	
	/// <summary>
	/// Uses the same larger-wins rule as HandleInt, applied to stage status values.
	/// </summary>
	protected virtual bool	HandleStage( string strKey )
	{
		int cloudValue = IDCloudWrapper.GetInt( strKey );
		int localValue = PlayerPrefs.GetInt( strKey, 0 );
		if( cloudValue > localValue )
		{
			PlayerPrefs.SetInt(strKey,cloudValue);
			return true;
		}
		else if( cloudValue < localValue )
		{
			IDCloudWrapper.SetInt(strKey,localValue);
		}
		
		return false;
	}
	
	
	/// <summary>
	/// Decrypts the table key and reads both sides through the secure accessors, with 0 as the
	/// default. Unlike the int handlers, it reports nothing back.
	/// </summary>
	protected virtual void	HandleHisScore( string strKey )
	{
		string strLocalKey = PlayerPrefsWrapper.Decrypt(strKey);
		
		int cloudValue = PlayerPrefsWrapper.GetIntSecureCloud(strLocalKey, 0);
		int localValue = PlayerPrefsWrapper.GetIntSecure(strLocalKey,0);
		
		if( cloudValue > localValue )
		{
			PlayerPrefsWrapper.SetIntSecure( strLocalKey, cloudValue );
		}
		else if( cloudValue < localValue )
		{
			PlayerPrefsWrapper.SetIntSecureCloud( strLocalKey, localValue );
		}
	}
	
	
	/// <summary>
	/// Uses the same larger-wins rule as HandleInt, applied to mission keys.
	/// </summary>
	protected virtual bool	HandleMission( string strKey )
	{
		int cloudValue = IDCloudWrapper.GetInt( strKey );
		int localValue = PlayerPrefs.GetInt( strKey, 0 );
		if( cloudValue > localValue )
		{
			PlayerPrefs.SetInt(strKey,cloudValue);
			return true;
		}
		else if( cloudValue < localValue )
		{
			IDCloudWrapper.SetInt(strKey,localValue);
		}
		
		return false;
	}
	
	
	protected virtual bool	HandleUpgrade( string strKey )
	{
		string strLocalKey = PlayerPrefsWrapper.Decrypt(strKey);
		
		// The default is -1 rather than 0, so a saved level 0 on one side still beats a missing
		// key on the other. For example, cloud 0 against missing local -1 applies level 0 locally.
		int cloudValue = PlayerPrefsWrapper.GetIntSecureCloud(strLocalKey, -1);
		int localValue = PlayerPrefsWrapper.GetIntSecure(strLocalKey,-1);
		
		
		if( cloudValue > localValue )
		{
			// Any running production of that upgrade is stopped before the cloud level is stored
			// through SaveGame.
			switch (strLocalKey) {
	                case "UShield":
	                    StopProduction("Shield");
	                    SaveGame.UpgradeLevelShield = cloudValue;
	                    break;
	                case "USingle":
	                    StopProduction("SingleShot");
	                    SaveGame.UpgradeLevelSingleShotFrequency = cloudValue;
	                    break;
	                case "UDouble":
	                    StopProduction("DoubleShot");
	                    SaveGame.UpgradeLevelDoubleShotFrequency = cloudValue;
	                    break;
	                case "UMissile":
	                    StopProduction("Missile");
	                    SaveGame.UpgradeLevelMissileShotFrequency = cloudValue;
	                    break;
	                case "ULaser":
	                    StopProduction("Laser");
	                    SaveGame.UpgradeLevelLaserEnergy = cloudValue;
	                    break;
	                case "UEShield":
	                    StopProduction("EnergyShield");
	                    SaveGame.UpgradeLevelEnergyShield = cloudValue;
	                    break;
	                case "UMagnet":
	                    StopProduction("Magnet");
	                    SaveGame.UpgradeLevelMagnet = cloudValue;
	                    break;
	                case "UMBomb":
	                    StopProduction("MegaBomb");
	                    SaveGame.UpgradeLevelMegaBomb = cloudValue;
	                    break;
			}
			
			return true;
		}
		else if( cloudValue < localValue )
		{
			// A higher local level is pushed to the cloud through the secure cloud setter, using
			// the decrypted key.
			PlayerPrefsWrapper.SetIntSecureCloud( strLocalKey, localValue );
		}
		
		return false;
	}
	
	
	/// <summary>
	/// When an UpgradeManager exists it stops the upgrade. Otherwise this resets the two secure
	/// counters named from the upgrade, for example ShieldCounterEnabled and ShieldCounterCompleted
	/// for "Shield".
	/// </summary>
	void StopProduction(string strUpgradeName)
	{
        if (TSingleton<UpgradeManager>.IsSingletonCreated)
            TSingleton<UpgradeManager>.singleton.StopUpgrade(strUpgradeName);
        else
	    {
   			PlayerPrefsWrapper.SetIntSecure(strUpgradeName + "CounterEnabled", 0);
			PlayerPrefsWrapper.SetIntSecure(strUpgradeName + "CounterCompleted", 0);
        }
        
        
	}
	
	protected virtual bool	HandleFloat( string strKey )
	{
		float cloudValue = IDCloudWrapper.GetFloat( strKey );
		// Unity's PlayerPrefs.GetFloat returns 0 for a missing key, which matches the cloud
		// default of 0.
		float localValue = PlayerPrefs.GetFloat( strKey );
		if( cloudValue > localValue )
		{
			PlayerPrefs.SetFloat(strKey,cloudValue);
			return true;
		}
		else if( cloudValue < localValue )
		{
			IDCloudWrapper.SetFloat(strKey,localValue);
		}
		
		return false;
	}
	
	
	/// <summary>
	/// Listeners are told about a card only after it has been written locally. A push from local to
	/// cloud raises no event.
	/// </summary>
	protected void	HandleCard( string strKey )
	{
		string strLocalKey = PlayerPrefsWrapper.Decrypt(strKey);
		
		int cloudValue = PlayerPrefsWrapper.GetIntSecureCloud(strLocalKey, 0);
		int localValue = PlayerPrefsWrapper.GetIntSecure(strLocalKey,0);
		
		if( cloudValue > localValue )
		{
			PlayerPrefsWrapper.SetIntSecure( strLocalKey, cloudValue );
			if( EventCardFromCloud != null )
			{
				EventCardFromCloud( PlayerPrefsWrapper.Decrypt(strKey) );
			}
		}
		else if( cloudValue < localValue )
		{
			PlayerPrefsWrapper.SetIntSecureCloud( strLocalKey, localValue );
		}
	}
	
	
	
	/// <summary>
	/// The handlers' return values are ignored here. A key that is not in the table is only logged,
	/// and nothing is written.
	/// </summary>
	protected virtual void 		HandleDecryptedKeyDidChange( string strKey )
	{
		if( m_vKeys.ContainsKey(strKey) )
		{
			switch( m_vKeys[strKey] )
			{
				case EKeyType.INT:
					HandleInt( strKey );
					break;
					
				case EKeyType.FLOAT:
					HandleFloat( strKey );
					break;
					
				case EKeyType.STAGE:
					HandleStage( strKey );
					break;
					
				case EKeyType.MISSION:
					HandleMission( strKey );
					break;
					
				case EKeyType.UPGRADE:
					HandleUpgrade( strKey );
					break;
					
				case EKeyType.HI_SCORE:
					HandleHisScore( strKey );
					break;
					
				case EKeyType.CARD:
					HandleCard( strKey );
					break;
			}
		}
		else
		{
			Debug.LogWarning( "iCloud -> NIEZNANY KLUCZ: "+ strKey + " -> TRZEBA SPRAWDZIC !! " );
		}
	}
	
	
	protected void	FireEventCloudKeysChanged()
	{
		if( EventCloudKeysChanged != null )
		{
			EventCloudKeysChanged();
		}
	}
	
	
		[ContextMenu("FlushPlayerPrefsToiCloud")]
	public virtual void FlushPlayerPrefsToiCloud()
	{
		// Both flags must be true. The pass runs the same merge that a change notification would
		// for every key in the table, so afterwards both sides hold the larger value of each key.
		if( IDCloudWrapper.CloudEnabled == true && IDCloudWrapper.CloudAvailable == true )
		{
			var iter = m_vKeys.GetEnumerator();
			while( iter.MoveNext() )
			{
				HandleDecryptedKeyDidChange( iter.Current.Key );
			}
			
			// Once any shield level exists, the tutorial is switched off.
			if( SaveGame.UpgradeLevelShield > 0 )
			{
				SaveGame.ShowTutorial = 0;
			}
		}
	}
	


		/// <summary>
		/// Removes only the table's keys that the cloud holds. Local PlayerPrefs are left
		/// untouched.
		/// </summary>
		[ContextMenu("ClearAllCloudData")]
	protected virtual void ClearAllCloudData()
	{
		var iter = m_vKeys.GetEnumerator();
		while( iter.MoveNext() )
		{
			if( IDCloudWrapper.hasKey( iter.Current.Key ) )
			{
				IDCloudWrapper.removeObjectForKey( iter.Current.Key );
			}
		}
	}
	
	
	
	
	/// <summary>
	/// Each entry is turned into a key with ToString. The keys-changed event fires after all
	/// merges, even when the list is empty.
	/// </summary>
	protected virtual void 	EvKeyValueStoreDidChange( List<System.Object> keys )
	{
		for( int i = 0; i < keys.Count; ++i )
		{
			HandleDecryptedKeyDidChange( keys[i].ToString() );
		}
		
		if( SaveGame.UpgradeLevelShield > 0 )
		{
			SaveGame.ShowTutorial = 0;
		}
		
		FireEventCloudKeysChanged();
	}
	
	
	protected void	FireEventCloudEnabled()
	{
		if( EventCloudEnabled != null )
		{
			EventCloudEnabled();
		}
	}
}
