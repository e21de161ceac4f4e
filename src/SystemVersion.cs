using UnityEngine;

/// <summary>
/// Saves the game Version
/// - this class is used to flag the build version for different save data structure you might want to use over time after patches and updates
/// in your code you can do
/// float SaveDataVersion = PlayerPrefs.GetFloat("SaveDataVersion", 0);
/// int Coins = 0;
/// 
/// *** save code in save method ***
/// PlayerPrefs.SetFloat("SaveDataVersion", 1.1f);
/// PlayerPrefs.SetInt("Coins", Coins);
/// 
/// *** load code in load method ***
/// if(SaveDataVersion > 1)
/// {
///		Coins = PlayerPrefs.GetInt(Coins);
/// }
/// </summary>
public class SystemVersion : MonoBehaviour 
{
// PUBLIC MEMBERS
	
	public float _SystemVersion = 1.1f;

// PRIVATE MEMBERS

// PUBLIC METHODS
	#region Methods
	/// <summary>
	/// Check data compatibility and update
	/// </summary>
	void Awake()
	{
		// A missing key reads as 0, so a fresh install also runs the migration and simply finds no
		// old keys.
		float fSaveDataVersion	= PlayerPrefsWrapper.GetFloat("SystemVers", 0);
				
		if (fSaveDataVersion < 1.1f)
		{
			// Player Prefs Stage best Scores
			string	strStageName;
			
			// Stops at the first stage without an old key. With keys for stages 1, 2 and 4, only 1
			// and 2 are moved.
			for (int i = 1; i <= 8; i++)
			{
				strStageName	= GameSettings.GetStageNamePrefix(GameSettings.EStageType.NORMAL) + i + "_HiScore";
				
				if (PlayerPrefsWrapper.HasKeySecure(strStageName) == true)
				{
					PlayerPrefsWrapper.SetIntSecureCloud(GameSettings.GetShortStageNamePrefix(GameSettings.EStageType.NORMAL) + i + "_HiS", 
					    	                             PlayerPrefsWrapper.GetIntSecure(strStageName, 0));
					// The old key is deleted only after its value has been copied to the new key.
					PlayerPrefsWrapper.DeleteKeySecure(strStageName);
				}
				else
				{
					break;
				}
			}
			
			// Only one bonus stage is migrated.
			for (int i = 1; i <= 1; i++)
			{
				strStageName	= GameSettings.GetStageNamePrefix(GameSettings.EStageType.BONUS) + i + "_HiScore";
				
				if (PlayerPrefsWrapper.HasKeySecure(strStageName) == true)
				{
					PlayerPrefsWrapper.SetIntSecureCloud(GameSettings.GetShortStageNamePrefix(GameSettings.EStageType.BONUS) + i + "_HiS", 
					    	                   				PlayerPrefsWrapper.GetIntSecure(strStageName, 0));
					PlayerPrefsWrapper.DeleteKeySecure(strStageName);
				} else {
					break;
				}
			}
		}

		// Stored on every launch, so once the version is at least 1.1 the migration does not run
		// again.
		PlayerPrefsWrapper.SetFloat("SystemVers", _SystemVersion);
	}
	#endregion
}
