using UnityEngine;
using System.Collections.Generic;
using System;
using System.Globalization;

/// <summary>
/// Splits key/value data over NUM_SLOTS cloud slots, each mirrored in PlayerPrefs; with cloud off
/// or signed out, every call falls back to plain PlayerPrefs.
/// </summary>
public class IDCloudWrapperAndroid
{
	const int NUM_SLOTS = 4;
	/// <summary>
	/// Starting length of an empty slot, so even an empty slot counts toward the MAX_SLOT_SIZE
	/// budget.
	/// </summary>
	const int NUM_JSON_DATA = 22; // jest to liczba znakow (jesli drop line = 1 char) dla {} w JSON
	const int MAX_SLOT_SIZE = 131072; // max slot size -> 128 KB

	/// <summary>
	/// One cloud slot: a string-valued dictionary plus a running size estimate that gates every
	/// insert against MAX_SLOT_SIZE.
	/// </summary>
	public class AndroidCloudSlot
	{
		int m_nKey;
		// 1 znak = 1 bajt data w pamieci = 2 bajty data w pliku JSON
		Dictionary<string, object> m_vData; // unikalne zapytania od slota
		/// <summary>
		/// Kept as a sum of key and value lengths, not the encoded JSON length, so the real JSON
		/// can be longer than this value.
		/// </summary>
		int	m_nDataLength = NUM_JSON_DATA;  // rozmiar slota

		public static event Action<List<object>> EventKeyValueStoreDidChange; // informuje o zmianach dla kluczy wysylany po zakonczony synchronizacji
		public static event Action<string, string, int, int> EventNotEnoughSpaceForData; // gdy nie jest wymarczajaca ilosc miejsca dla danych w slocie,
																						// zwraca: key, data, data size, slot ID

		public int Key
		{
			get{ return m_nKey; }
		}

		public int DataLength
		{
			get{ return m_nDataLength; }
		}

		public AndroidCloudSlot(int nKey)
		{
			m_nKey = nKey;
			m_nDataLength = PlayerPrefs.GetInt("AndroidCloudLength" + m_nKey, NUM_JSON_DATA);

			// A stored length at the empty value means nothing was saved, so decoding is skipped
			// and the slot starts empty.
			if ( m_nDataLength > NUM_JSON_DATA )
			{
				m_vData = Prime31.Json.decode<Dictionary<string, object>>(PlayerPrefs.GetString("AndroidCloud" + m_nKey));
			}
			if (m_vData == null)
			{
				m_vData = new Dictionary<string, object>();
			}
		}

		public bool HasKey(string strKey)
		{
			if (m_vData.ContainsKey(strKey))
			{
				return true;
			}
			return false;
		}

		public void Print()
		{
			Dictionary<string, object>.Enumerator iEnum = m_vData.GetEnumerator();

			while ( iEnum.MoveNext() )
			{
			}
		}

		public void Save()
		{
			// An emptied slot is written too while a stored copy remains, so a deletion reaches
			// the stored and cloud copies.
			if ( m_vData != null && (m_vData.Count > 0 || PlayerPrefs.HasKey("AndroidCloud" + m_nKey)) )
			{
				string strData = Prime31.Json.encode(m_vData);

				// Encoded JSON can exceed the tracked length because of quotes, separators and
				// escapes, so the real size is checked again here.
				if ( strData.Length <= MAX_SLOT_SIZE )
				{
					if ( IDCloudWrapperAndroid.CloudEnabled && IDCloudWrapperAndroid.CloudAvailable )
					{
						PlayGameServices.setStateData(strData, m_nKey);
					}
					PlayerPrefs.SetString("AndroidCloud" + m_nKey, strData);
					PlayerPrefs.SetInt("AndroidCloudLength" + m_nKey, m_nDataLength);
				}
				else
				{
					// niepowinno sie to wydarzyc bo dane sprawdzane sa przed zapisem do slota a slot po zapisie danych sie tworzy
					string strData2 = Prime31.Json.encode(m_vData);
					// Resyncs the tracked length to the real JSON size; this oversized data is
					// kept only in PlayerPrefs and not sent to the cloud.
					m_nDataLength = strData2.Length;
					PlayerPrefs.SetString("AndroidCloud" + m_nKey, strData2);
					PlayerPrefs.SetInt("AndroidCloudLength" + m_nKey, m_nDataLength);
				}
			}
		}

		/// <summary>
		/// Resets memory only; the caller must call Save afterwards, which writes the emptied slot
		/// over its stored copy.
		/// </summary>
		public void DeleteAll()
		{
			// usuwanie nie wykonuje zapisu slota bo to wykonuje funkcja DeleteAll w IDWrapperAndroid
			m_nDataLength = NUM_JSON_DATA;
			m_vData = new Dictionary<string, object>();
		}

		public void SetData(string strData)
		{
			Dictionary<string, object> vNewData = Prime31.Json.decode<Dictionary<string, object>>(strData);

			if ( vNewData != null )
			{
				// With a listener, only keys that are new or whose values differ are applied and
				// reported; without one, every incoming key overwrites the local value.
				if ( EventKeyValueStoreDidChange != null ) // sprawdzenie czy ktos nasluchuje zmian - jesli nie, nastapi synchronizacja lokalnie
				{
					List<object> vList = new List<object>();
					Dictionary<string, object>.Enumerator iEnum = vNewData.GetEnumerator();
					while ( iEnum.MoveNext() )
					{
						// Values that are not strings become null here.
						string strTValue = iEnum.Current.Value as string;
						if ( !m_vData.ContainsKey(iEnum.Current.Key) )
						{
							AddString(iEnum.Current.Key, strTValue);
							vList.Add(iEnum.Current.Key);
						}
						else if ( !object.Equals(m_vData[iEnum.Current.Key], iEnum.Current.Value) )
						{
							vList.Add(iEnum.Current.Key);
							SetString(iEnum.Current.Key, strTValue);
						}
					}
					EventKeyValueStoreDidChange(vList);
					return;
				}
				else
				{
					Dictionary<string, object>.Enumerator iEnum = vNewData.GetEnumerator();
					while ( iEnum.MoveNext() )
					{
						string strTValue = iEnum.Current.Value as string;
						if ( !m_vData.ContainsKey(iEnum.Current.Key) )
						{
							AddString(iEnum.Current.Key, strTValue);
						}
						else
						{
							SetString(iEnum.Current.Key, strTValue);
						}
					}
				}
			}
		}

		public void RemoveKey(string strKey)
		{
			try
			{
				// A missing key throws before Remove, so the length stays unchanged and the error
				// is only logged.
				m_nDataLength -= GetDataSize(strKey, m_vData[strKey] as string);
				m_vData.Remove(strKey);
			}
			catch (Exception e)
			{
				Debug.LogError("RemoveKey Error " + e.Message + " dla klucza: " + strKey + " w slocie " + m_nKey);
			}
		}

		#region set get funkcje
		public void SetInt(string strKey, int nVal)
		{
			SetString(strKey, nVal.ToString());
		}

		public void AddInt(string strKey, int nVal)
		{
			AddString(strKey, nVal.ToString());
		}

		public int GetInt(string strKey)
		{
			try
			{
				// A missing key or a non-numeric value logs the error and returns 0.
				return Convert.ToInt32(m_vData[strKey] as string);
			}
			catch (Exception e)
			{
				Debug.LogError("GetInt Error " + e.Message + " dla klucza: " + strKey + " w slocie " + m_nKey);
				return 0;
			}
		}

		public void SetFloat(string strKey, float fVal)
		{
			SetString(strKey, fVal.ToString(CultureInfo.InvariantCulture));
		}

		public void AddFloat(string strKey, float fVal)
		{
			AddString(strKey, fVal.ToString(CultureInfo.InvariantCulture));
		}

		public float GetFloat(string strKey)
		{
			try
			{
				return Convert.ToSingle(m_vData[strKey] as string, CultureInfo.InvariantCulture);
			}
			catch (Exception e)
			{
				Debug.LogError("GetFloat Error " + e.Message + " dla klucza: " + strKey + " w slocie " + m_nKey);
				return 0.0f;
			}
		}

		public void SetString(string strKey, string strVal)
		{
			try
			{
				// Only the value lengths are compared, because the key is already counted when it
				// was added.
				int nDataSize = GetDataSize(strVal); // -> tak sie oblicza data size w pliku json a nie w pamieci
				// A missing key throws here, so SetString cannot create a key; callers use
				// AddString for that.
				int nOfset = nDataSize - GetDataSize(m_vData[strKey] as string); // zostawia tylko data dodaje jako offset o roznice data + key

				if (m_nDataLength + nOfset <= MAX_SLOT_SIZE)
				{
					m_nDataLength += nOfset;
					m_vData[strKey] = strVal;
				}
				else
				{
					// When the new value does not fit, the old entry is removed and the listener
					// is asked to place the value, counted with its key, in another slot.
					RemoveKey(strKey);
					if (EventNotEnoughSpaceForData != null)
					{
						EventNotEnoughSpaceForData(strKey, strVal, GetDataSize(strKey, strVal), m_nKey);
					}
				}
			}
			catch (Exception e)
			{
				Debug.LogError("SetString Error " + e.Message + " dla klucza: " + strKey + " w slocie " + m_nKey);
			}
		}

		#region ADD STRING
		/// <summary>
		/// Counts the key and value lengths. A duplicate key makes Add throw, which is caught and
		/// logged, so the entry is not added.
		/// </summary>
		public void AddString(string strKey, string strVal)
		{
			try
			{
				int nDataSize = GetDataSize(strKey, strVal);

				if (m_nDataLength + nDataSize <= MAX_SLOT_SIZE)
				{
					m_nDataLength += nDataSize;
					m_vData.Add(strKey, strVal);
				}
				else
				{
					if (EventNotEnoughSpaceForData != null)
					{
						EventNotEnoughSpaceForData(strKey, strVal, nDataSize, m_nKey);
					}
				}
			}
			catch (Exception e)
			{
				Debug.LogError("AddFloat Error " + e.Message + " dla klucza: " + strKey + " w slocie " + m_nKey);
			}
		}

		// INLINE FUNKCJA DODAJACA STRING DO SLOTA BEZ LICZENIA DATA SIZE - nDataSize
		public void AddString(string strKey, string strVal, int nDataSize)
		{
			try 
			{
				// Same as the overload above, but trusts the precomputed size given by the caller.
				if (m_nDataLength + nDataSize <= MAX_SLOT_SIZE)
				{
					m_nDataLength += nDataSize;
					m_vData.Add(strKey, strVal);
				}
				else
				{
					if (EventNotEnoughSpaceForData != null)
					{
						EventNotEnoughSpaceForData(strKey, strVal, nDataSize, m_nKey);
					}
				}
			}
			catch (Exception e)
			{
				Debug.LogError("Add String Error " + e.Message + " dla klucza: " + strKey + " w slocie " + m_nKey);
			}
		}
		#endregion ADD STRING END

		public string GetString(string strKey)
		{
			try
			{
				return m_vData[strKey] as string;
			}
			catch (Exception e)
			{
				Debug.LogError("GetString Error " + e.Message + " dla klucza: " + strKey + " w slocie " + m_nKey);
				return string.Empty;
			}
		}
		#endregion set get funkcje end
	};

	/// <summary>
	/// CloudAvailable also asks PlayGameServices, so this flag alone does not mean the user is
	/// signed in.
	/// </summary>
	static bool m_bIsLogged = false; // czy gracz jest zalogowany ?
	static bool m_biCloudEnabled = false;  // czy gracz wlaczyl chmure w opcjach SAVE / LOAD ?
	static AndroidCloudSlot[] m_vSlots;

	/// <summary>
	/// Slots are loaded from PlayerPrefs before the GPG handlers are attached.
	/// </summary>
	static IDCloudWrapperAndroid()
	{
		m_biCloudEnabled = PlayerPrefs.GetInt("iCloudEnabled", 0) == 1;
		m_vSlots = new AndroidCloudSlot[NUM_SLOTS];
		for ( int i = 0; i < m_vSlots.Length; ++i )
		{
			m_vSlots[i] = new AndroidCloudSlot(i);
		}

		// eventy - wykrywanie stanu logowania do chmury
		GPGManager.authenticationSucceededEvent += EvAuthenticationSucceeded;
		GPGManager.userSignedOutEvent += EvUserSignedOut;
		GPGManager.loadCloudDataForKeyFailedEvent += EvLoadCloudDataForKeyFailedEvent;
		GPGManager.loadCloudDataForKeySucceededEvent += EvLoadCloudDataForKeySucceededEvent;
		GPGManager.updateCloudDataForKeySucceededEvent += EvUpdateCloudDataForKeySucceeded;
		GPGManager.updateCloudDataForKeyFailedEvent += EvUpdateCloudDataForKeyFailed;

		AndroidCloudSlot.EventNotEnoughSpaceForData += EvNotEnoughSpaceForData;
	}

	public static bool CloudEnabled
	{
		get{ return m_biCloudEnabled; }
		set
		{
			m_biCloudEnabled = value;
			if ( value )
			{
				PlayerPrefs.SetInt("iCloudEnabled", 1);
				// Turning the cloud on while signed in pulls all slots, and the merge happens in
				// EvLoadCloudDataForKeySucceededEvent.
				if ( m_bIsLogged )
				{
					for ( int i = 0; i < m_vSlots.Length; ++i )
					{
						PlayGameServices.loadCloudDataForKey(i, true);
					}
				}
			}
			else
			{
				PlayerPrefs.SetInt("iCloudEnabled", 0);
			}
		}
	}

	public static bool CloudAvailable
	{
		get{ return m_bIsLogged && PlayGameServices.isSignedIn(); }
		set{ m_bIsLogged = value; }
	}

	public static void Init()
	{}

	/// <summary>
	/// Returns true in every case; the result does not report whether sync happened.
	/// </summary>
	public static bool synchronize()
	{
		if (CloudEnabled && CloudAvailable)
		{
			for ( int i = 0; i < m_vSlots.Length; i++ )
			{
				PlayGameServices.loadCloudDataForKey(i, true);
			}
			return true;
		}

		return true;
	}

	public static bool hasKey(string strKey)
	{
		if ( CloudEnabled && CloudAvailable )
		{
			for ( int i = 0; i < NUM_SLOTS; ++i )
			{
				if ( m_vSlots[i].HasKey(strKey) )
				{
					return true;
				}
			}
			// In cloud mode the PlayerPrefs copies written by the setters are ignored here.
			return false;
		}
		return PlayerPrefs.HasKey(strKey);
	}

	public static bool hasKey(string strKey, int nSlot)
	{
		if ( CloudEnabled && CloudAvailable )
		{
			if ( m_vSlots[nSlot].HasKey(strKey) )
			{
				return true;
			}
			return false;
		}
		return PlayerPrefs.HasKey(strKey);
	}

	public static void removeObjectForKey(string strKey)
	{
		if ( CloudEnabled && CloudAvailable )
		{
			for ( int i = 0; i < m_vSlots.Length; ++i )
			{
				if ( m_vSlots[i].HasKey(strKey) )
				{
					m_vSlots[i].RemoveKey(strKey);
					// AddData keeps each key in at most one slot, so the search can stop at the
					// first match.
					break;
				}
			}
		}
		else
		{
			PlayerPrefs.DeleteKey(strKey);
		}
	}

	#region setters getters & shortcut functions
	public static void SetInt(string strKey, int nVal)
	{
		if ( CloudEnabled && CloudAvailable )
		{
			AddData(strKey, nVal.ToString());
		}
		// The value is written to PlayerPrefs even in cloud mode, which keeps a local copy if the
		// cloud is later disabled.
		PlayerPrefs.SetInt(strKey, nVal);
	}

	public static int GetInt(string strKey, int nDefaultVal = 0)
	{
		if ( CloudEnabled && CloudAvailable )
		{
			for ( int i = 0; i < m_vSlots.Length; ++i )
			{
				if ( m_vSlots[i].HasKey(strKey) )
				{
					return m_vSlots[i].GetInt(strKey);
				}
			}
			return nDefaultVal;
		}
		return PlayerPrefs.GetInt(strKey, nDefaultVal);
	}

	public static void SetFloat(string strKey, float fVal)
	{
		if ( CloudEnabled && CloudAvailable )
		{
			AddData(strKey, fVal.ToString(CultureInfo.InvariantCulture));
		}
		PlayerPrefs.SetFloat(strKey, fVal);
	}

	public static float GetFloat(string strKey, float fDefaultVal = 0.0f)
	{
		if ( CloudEnabled && CloudAvailable )
		{
			for (int i = 0; i < m_vSlots.Length; ++i)
			{
				if ( m_vSlots[i].HasKey(strKey) )
				{
					return m_vSlots[i].GetFloat(strKey);
				}
			}
			return fDefaultVal;
		}
		return PlayerPrefs.GetFloat(strKey, fDefaultVal);
	}

	public static void SetString(string strKey, string strVal)
	{
		if ( CloudEnabled && CloudAvailable )
		{
			AddData(strKey, strVal);
		}
		PlayerPrefs.SetString(strKey, strVal);
	}

	public static string GetString(string strKey, string strDefaultVal)
	{
		if ( CloudEnabled && CloudAvailable )
		{
			for (int i = 0; i < m_vSlots.Length; ++i)
			{
				if ( m_vSlots[i].HasKey(strKey) )
				{
					return m_vSlots[i].GetString(strKey);
				}
			}
			return strDefaultVal;
		}
		return PlayerPrefs.GetString(strKey, strDefaultVal);
	}

	public static void PrintSlots()
	{
		for ( int i = 0; i < m_vSlots.Length; ++i )
		{
			m_vSlots[i].Print();
		}
	}
	#endregion setters getters & shortcut functions end

	#region DATA SIZE
	// nie jest juz potrzebne jako przekazywane bo tylko raz jest dodawany klucz - po aktualizacji jest wysylany do SetString lub do AddString - efektywnosc
	static int GetDataSize(string strKey, string strData)
	{
		return strData.Length + strKey.Length; // chodzi o sama dlugosc danych i o dlugosc klucza
	}

	// funkja nie jest juz uzywana ale wiem jak choc nie jest juz do niczego potrzebny - efektywniejsze przerwarzanie danych
	static int StringExtraSize(string strString)
	{
		int nOfset = 0;
		int nChar = 0;

		for (int i = 0; i < strString.Length; ++i)
		{
			nChar = strString[i];
			if (nChar <= 0x7 || nChar == 0xb || (0xe <= nChar && nChar <= 0x1f) || 0x7f <= nChar)
			{
				nOfset += 6;
			}
			else if ((0x8 <= nChar && nChar <= 0xa) || (0xc <= nChar && nChar <= 13) || nChar == 0x86)
			{
				nOfset += 2;
			}
			else if (nChar == 0x22 || nChar == 0x5c)
			{
				nOfset += 3;
			}			
		}
		return nOfset;
	}

	static int GetDataSize(string strData) // data size in slot
	{
		return strData.Length;
	}
	#endregion DATA SIZE END

	#region funkcje pomocnicze
	public static void AddData(string strKey, string strData) // dodaje dane do LOKALNEGO slota - nie wykonuje powtarzania Save
	{
		// Removing the key first allows the value to move to a slot that has room.
		removeObjectForKey(strKey);

		int nDataSize = GetDataSize(strKey, strData);

		// First fit: the first slot with enough room takes the value. If no slot fits, the value
		// is silently left out of the cloud.
		for (int i = 0; i < m_vSlots.Length; ++i)
		{
			// Nadal jest miejsce na dodanie znakow
			if ( m_vSlots[i].DataLength + nDataSize <= MAX_SLOT_SIZE )
			{
				m_vSlots[i].AddString(strKey, strData, nDataSize);
				break; // wychodzi z petli bo dane zostaly dodane
			}			
		}
	}
	#endregion funkcje pomocnicze

	#region public funkcje dodatkowe
	// save funkcja kieruje dane do przeznaczonych slotow
	public static void Save()
	{
		for (int i = 0; i < m_vSlots.Length; ++i)
		{
			m_vSlots[i].Save();
		}
	}

	public static void DeleteAll()
	{
		for (int i = 0; i < m_vSlots.Length; ++i)
		{
			m_vSlots[i].DeleteAll();
		}
	}

	public static void LogOut()
	{
		m_bIsLogged = false;
	}
	#endregion public funkcje dodatkowe

	#region GPGManager Events REACT
	static void EvLoadCloudDataForKeySucceededEvent(int nKey, string strData)
	{
		// Ignores cloud keys that fall outside the local slot range.
		if ( nKey < m_vSlots.Length )
		{
			m_vSlots[nKey].SetData(strData);
		}
	}

	static void EvLoadCloudDataForKeyFailedEvent(string strError)
	{
		Debug.Log("Nie udalo sie zalodwac Cloud : " + strError);
	}

	static void EvAuthenticationSucceeded(string strMessage)
	{
		m_bIsLogged = true;

		if (CloudEnabled)
		{
			for (int i = 0; i < m_vSlots.Length; ++i)
			{
				try
				{
					PlayGameServices.loadCloudDataForKey(i, true);
				} 
				catch(Exception) { Debug.Log("Error podczas ladowania danych dla klucza = " + i); }
			}
		}
	}

	static void EvUserSignedOut()
	{
		m_bIsLogged = false;
	}

	static void EvUpdateCloudDataForKeySucceeded(int nKey, string strData)
	{
		Debug.Log("EvUpdateCloudDataForKeySucceeded Key -> " + nKey + " data -> " + strData);
	}

	static void EvUpdateCloudDataForKeyFailed(string strError)
	{
		Debug.Log("EvUpdateCloudDataForKeyFailed -> " + strError);
	}

	/// <summary>
	/// nSlot is not used; the search always starts from slot 0. If no slot has room, the data is
	/// dropped.
	/// </summary>
	static void EvNotEnoughSpaceForData(string strKey, string strData, int nDataSize, int nSlot)
	{
		for (int i = 0; i < m_vSlots.Length; ++i)
		{
			// Nadal jest miejsce na dodanie znakow
			if ( m_vSlots[i].DataLength + nDataSize <= MAX_SLOT_SIZE )
			{
				m_vSlots[i].AddString(strKey, strData, nDataSize);
				break; // wychodzi z petli bo dane zostaly dodane
			}
		}
	}
	#endregion GPGManager Events REACT END
};
