/*
 * Keeps every value in PlayerPrefs in place of a cloud store. Each accessor checks CloudEnabled
 * and CloudAvailable, but both branches make the same PlayerPrefs call, so the flags never change
 * where data goes. Only the enabled flag is persisted; availability lives only in memory.
 */
using UnityEngine;

public class IDCloudWrapperEditor
{
	/// <summary>
	/// Read from the iCloudEnabled preference when the class loads, and written back by the
	/// CloudEnabled setter.
	/// </summary>
	private static bool m_bCloudEnabled = false; // stan Cloud opcja w grze dla ustawienia na slot
	/// <summary>
	/// Not persisted; it stays false until a caller sets CloudAvailable.
	/// </summary>
	private static bool m_bCloudAvailable = false; // true jesli chmura dostepna w urzadzeniu mobilnym

	static IDCloudWrapperEditor()
	{
		// Only a stored 1 enables the cloud; an absent key reads as 0, so it counts as disabled.
		m_bCloudEnabled = PlayerPrefs.GetInt("iCloudEnabled", 0) == 1;
	}

	public static bool CloudEnabled
	{
		get{ return m_bCloudEnabled; }
		set
		{
			m_bCloudEnabled = value;
			if ( value )
			{
				PlayerPrefs.SetInt("iCloudEnabled", 1);
			}
			else
			{
				PlayerPrefs.SetInt("iCloudEnabled", 0);
			}
		}
	}

	public static bool CloudAvailable
	{
		get{ return m_bCloudAvailable; }
		set{ m_bCloudAvailable = value; }
	}

	public static void Init()
	{
	}

	/// <summary>
	/// Returns true whether or not the flags are set, and loads nothing.
	/// </summary>
	public static bool synchronize()
	{
		if (CloudEnabled && CloudAvailable)
		{
			return true;
		}

		return true;
	}

	public static bool hasKey(string strKey)
	{
		if ( CloudEnabled && CloudAvailable )
		{
			return PlayerPrefs.HasKey(strKey);
		}
		return PlayerPrefs.HasKey(strKey);
	}

	public static void SetInt(string strKey, int nVal)
	{
		if (CloudEnabled && CloudAvailable)
		{
			PlayerPrefs.SetInt(strKey, nVal);
		}
		else
		{
			PlayerPrefs.SetInt(strKey, nVal);
		}
	}

	/// <summary>
	/// nDefaultVal is returned when the key is absent, so GetInt("x") gives 0 for a key never
	/// stored.
	/// </summary>
	public static int GetInt(string strKey, int nDefaultVal = 0)
	{
		if (CloudEnabled && CloudAvailable)
		{
			return PlayerPrefs.GetInt(strKey, nDefaultVal);
		}
		return PlayerPrefs.GetInt(strKey, nDefaultVal);
	}

	public static void SetFloat(string strKey, float fVal)
	{
		if (CloudEnabled && CloudAvailable)
		{
			PlayerPrefs.SetFloat(strKey, fVal);
		}
		else
		{
			PlayerPrefs.SetFloat(strKey, fVal);
		}
	}
	
	public static float GetFloat(string strKey, float fDefaultVal = 0.0f)
	{
		if (CloudEnabled && CloudAvailable)
		{
			return PlayerPrefs.GetFloat(strKey, fDefaultVal);
		}
		return PlayerPrefs.GetFloat(strKey, fDefaultVal);
	}
	
	public static void SetString(string strKey, string strVal)
	{
		if (CloudEnabled && CloudAvailable)
		{
			PlayerPrefs.SetString(strKey, strVal);
		}
		else
		{
			PlayerPrefs.SetString(strKey, strVal);
		}
	}
	
	public static string GetString(string strKey, string strDefaultVal)
	{
		if (CloudEnabled && CloudAvailable)
		{
			return PlayerPrefs.GetString(strKey, strDefaultVal);
		}

		return PlayerPrefs.GetString(strKey, strDefaultVal);
	}
	
	public static void removeObjectForKey(string strKey)
	{
		if (CloudEnabled && CloudAvailable)
		{
			PlayerPrefs.DeleteKey(strKey);
		}
		else
		{
			PlayerPrefs.DeleteKey(strKey);
		}
	}
}
