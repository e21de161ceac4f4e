/*
 * Routes typed saves and loads to two backing stores: Unity PlayerPrefs and IDCloudWrapper. Each
 * store can be used plain or through the nested SecurePrefs and SecurePrefsiCloud classes. Those
 * classes keep both the key name and the value as XOR-encoded text, made by Encrypt and read back
 * by Decrypt. Both nested classes share the one static key. Ints and floats in the secure stores
 * are kept as their ToString text and parsed on read. Most cloud calls are wrapped so that an
 * exception is logged and the caller's default is returned.
 */
using System;
using P31RestKit.Util.Encryption;
using UnityEngine;

/// <summary>
/// All members are static, so the XOR key and both nested helpers are shared across the process and
/// need no setup before use.
/// </summary>
static public class PlayerPrefsWrapper
{	
    // clef de cryptage
    private static byte[] m_tByteKey = { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06 };
	
    // *******************
    // Classic PlayerPrefs
    // *******************
    public static bool HasKey(string strKey)
    {
        return PlayerPrefs.HasKey(strKey);
    }

    /// <summary>
    /// Looks only for the encrypted form of the name, so a plain PlayerPrefs entry with the same
    /// name does not count.
    /// </summary>
    public static bool HasKeySecure(string strKey)
    {
        return SecurePrefs.HasKey(strKey);
    }

    public static void DeleteKey(string strKey)
    {
        PlayerPrefs.DeleteKey(strKey);
    }

    /// <summary>
    /// Removes the encrypted entry and also any plain copy stored under the same name.
    /// </summary>
    public static void DeleteKeySecure(string strKey)
    {
        SecurePrefs.DeleteKey(strKey);
    }

    /// <summary>
    /// Removes the encrypted cloud entry and also any plain cloud copy under the same name.
    /// </summary>
    public static void DeleteKeySecureCloud(string strKey)
    {
        SecurePrefsiCloud.DeleteKey(strKey);
    }
    
    public static void LoadRepository(string repository_name)
    {
    }

    public static void SaveRepository(string repository_name)
    {
    }
	
    public static void SaveRepositoryCloud(string repository_name)
    {
    }

    /// <summary>
    /// The HasKey check makes a missing name a no-op.
    /// </summary>
    public static void DeleteRepository(string repository_name)
    {
        if (PlayerPrefs.HasKey(repository_name))
            PlayerPrefs.DeleteKey(repository_name);
    }

    public static void SetInt(string strKey, int nValue)
    {
        PlayerPrefs.SetInt(strKey, nValue);
    }

    /// <summary>
    /// Cloud write errors are logged with the key and swallowed, so the caller gets no signal that
    /// the value was not stored.
    /// </summary>
    public static void SetIntCloud(string strKey, int nValue)
    {
        try
        {
            IDCloudWrapper.SetInt(strKey, nValue);
        }
        catch (Exception e)
        {
            Debug.LogError("SetIntCloud Failed -> " + strKey + " -> " + e.Message);
        }
    }

    public static void SetIntSecure(string strKey, int nValue)
    {
        SecurePrefs.SetInt(strKey, nValue);
    }

    public static void SetIntSecureCloud(string strKey, int nValue)
    {
        try
        {
            SecurePrefsiCloud.SetInt(strKey, nValue);
        }
        catch (Exception e)
        {
            Debug.LogError("SetIntSecureCloud Failed -> " + strKey + " -> " + e.Message);
        }
    }

    public static int GetInt(string strKey, int nDefaultValue = 0)
    {
        return PlayerPrefs.GetInt(strKey, nDefaultValue);
    }

    /// <summary>
    /// On any exception the error is logged and the default returned, so a failing cloud read looks
    /// the same to the caller as a missing key.
    /// </summary>
    public static int GetIntCloud(string strKey, int nDefaultValue = 0)
    {
        try
        {
            return IDCloudWrapper.GetInt(strKey, nDefaultValue);
        }
        catch (Exception e)
        {
            Debug.LogError("GetIntCloud Failed -> " + strKey + " -> " + e.Message);
            return nDefaultValue;
        }
    }

    /// <summary>
    /// Goes through the encrypted name; if the decrypted text does not parse as an int,
    /// SecurePrefs.GetInt logs and returns the default.
    /// </summary>
    public static int GetIntSecure(string strKey, int nDefaultValue = 0)
    {
        return SecurePrefs.GetInt(strKey, nDefaultValue);
    }

    public static int GetIntSecureCloud(string strKey, int nDefaultValue = 0)
    {
        try
        {
            return SecurePrefsiCloud.GetInt(strKey, nDefaultValue);
        }
        catch (Exception e)
        {
            Debug.LogError("GetIntSecureCloud Failed -> " + strKey + " -> " + e.Message);
            return nDefaultValue;
        }
    }

    public static void SetFloat(string strKey, float fValue)
    {
        PlayerPrefs.SetFloat(strKey, fValue);
    }

    public static void SetFloatCloud(string strKey, float fValue)
    {
        try
        {
            IDCloudWrapper.SetFloat(strKey, fValue);
        }
        catch (Exception e)
        {
            Debug.LogError("SetFloatCloud Failed -> " + strKey + " -> " + e.Message);
        }
    }

    public static void SetFloatSecure(string strKey, float fValue)
    {
        SecurePrefs.SetFloat(strKey, fValue);
    }

    public static void SetFloatSecureCloud(string strKey, float fValue)
    {
        SecurePrefsiCloud.SetFloat(strKey, fValue);
    }

    public static float GetFloat(string strKey, float fDefaultValue = 0.0f)
    {
        return PlayerPrefs.GetFloat(strKey, fDefaultValue);
    }

    public static float GetFloatCloud(string strKey, float fDefaultValue = 0.0f)
    {
        try
        {
            return IDCloudWrapper.GetFloat(strKey, fDefaultValue);
        }
        catch (Exception e)
        {
            Debug.LogError("GetFloatCloud Failed -> " + strKey + " -> " + e.Message);
            return fDefaultValue;
        }
    }

    public static float GetFloatSecure(string strKey, float fDefaultValue = 0.0f)
    {
        return SecurePrefs.GetFloat(strKey, fDefaultValue);
    }

    public static float GetFloatSecureCloud(string strKey, float fDefaultValue = 0.0f)
    {
        try
        {
            return SecurePrefsiCloud.GetFloat(strKey, fDefaultValue);
        }
        catch (Exception e)
        {
            Debug.LogError("GetFloatSecureCloud Failed -> " + strKey + " -> " + e.Message);
            return fDefaultValue;
        }
    }

    public static void SetString(string strKey, string strValue)
    {
        PlayerPrefs.SetString(strKey, strValue);
    }

    public static void SetStringSecure(string strKey, string strValue)
    {
        SecurePrefs.SetString(strKey, strValue);
    }

    public static void SetStringSecureCloud(string strKey, string strValue)
    {
        SecurePrefsiCloud.SetString(strKey, strValue);
    }

    public static string GetString(string strKey, string strDefaultValue = "")
    {
        return PlayerPrefs.GetString(strKey, strDefaultValue);
    }

    public static string GetStringCloud(string strKey, string strDefaultValue = "")
    {
        return IDCloudWrapper.GetString(strKey, strDefaultValue);
    }

    public static string GetStringSecure(string strKey, string strDefaultValue = "")
    {
        return SecurePrefs.GetString(strKey, strDefaultValue);
    }

    /// <summary>
    /// Returns the decrypted text stored under the encrypted name, or the default when only a plain
    /// copy or nothing exists.
    /// </summary>
    public static string GetStringSecureCloud(string strKey, string strDefaultValue = "")
    {
        return SecurePrefsiCloud.GetString(strKey, strDefaultValue);
    }

    // **********************
    // Encrypted PlayerPrefs
    // **********************
    public static string Encrypt(string strDecrypted)
    {
        // Empty input returns empty without using the key, so Decrypt turns it back into empty.
        // Otherwise the bytes from Util.GetBytes are XORed in place and written as two hex digits
        // per byte joined by dashes; for example, bytes 4A and 0F become "4A-0F". Encrypted key
        // names can only be found again because equal input bytes give equal output text.
        if (strDecrypted != string.Empty)
        {
            // converti en bytes
            byte[] tMyByteData = Util.GetBytes(strDecrypted);

            // on chiffre
            EncryptDecrypt(tMyByteData, m_tByteKey);

            // retourne les bytes transformés en string
            return BitConverter.ToString(tMyByteData);
        }
	
        return string.Empty;
    }

    public static string Decrypt(string strEncrypted)
    {
        //do not try to decrypt an empty string
        if (strEncrypted != string.Empty)
        {
            // on passe notre string uu'on reconvertit en bytes
            int numChars = (strEncrypted.Length + 1) / 3;
            // Every byte takes three characters (two hex digits and a dash) except the last, which
            // has no trailing dash, so one is added before dividing. For example, "4A-0F" has
            // length 5, (5+1)/3 = 2 bytes, read from offsets 0 and 3.
            byte[] bytes = new byte[numChars];
		
            // Text not in Encrypt's format can make Convert.ToByte throw on a non-hex pair. XOR
            // undoes itself, so the following EncryptDecrypt call with the same key restores the
            // bytes that Encrypt started from.
            for (int i = 0; i < numChars; i++)
                bytes[i] = Convert.ToByte(strEncrypted.Substring(3 * i, 2), 16);
            
            // on passe les bytes dans la moulinette du mot clef pour déchiffrer	
            EncryptDecrypt(bytes, m_tByteKey);

            // on retourne la string decryptée
            return Util.GetString(bytes);
        }

        return string.Empty;
    }

    /// <summary>
    /// Changes data in place: each byte is XORed with the key byte at the same position modulo the
    /// key length. With a three-byte key, data positions 0 to 4 use key bytes 0, 1, 2, 0, 1.
    /// Applying it twice with the same key gives back the input. m_tByteKey is the key for every
    /// secure entry, so changing it leaves existing encrypted names and values unreadable.
    /// </summary>
    public static void EncryptDecrypt(byte[] data, byte[] key)
    {
        // Null data, a null key or an empty key all throw before any byte is changed, so a bad
        // argument leaves data untouched.
        if (data == null)
            throw new ArgumentNullException("data");
    
        if (key == null)
            throw new ArgumentNullException("key");
      
        if (key.Length == 0)
            throw new ArgumentOutOfRangeException("key cannot be empty");
      
        int keyIndex = 0;
      
        for (int i = 0; i < data.Length; ++i)
        {
            data[i] = (byte)(data[i] ^ key[keyIndex]);
            ++keyIndex;
          
            // Wraps the key index back to zero so a short key repeats over longer data.
            if (keyIndex >= key.Length)
                keyIndex = 0;
        }
    }
   
    /// <summary>
    /// The Conditional attribute removes calls to this method at compile time unless the
    /// ENABLE_LOGS symbol is defined.
    /// </summary>
    [System.Diagnostics.Conditional("ENABLE_LOGS")]
    private static void Log(string strLog)
    {
    }

    /// <summary>
    /// Stores each entry in PlayerPrefs under Encrypt(name) with the value Encrypt(text). A plain
    /// entry with the same name can exist alongside it; plain entries are touched only by the
    /// allowUncrypted overloads and the two conversion methods.
    /// </summary>
    public static class SecurePrefs
    {
        /// <summary>
        /// The numeric values index s_GetPrefs and s_SetPrefs, so member order must match the order
        /// of the delegates in both arrays.
        /// </summary>
        public enum KeyType
        {
            Float=0,
            Int,
            String,
        }

        /// <summary>
        /// Readers of plain entries by type, returning the value boxed as object. An empty default
        /// text becomes 0, and non-numeric default text makes the parse throw.
        /// </summary>
        private static GetKeyDelegate[] s_GetPrefs = new GetKeyDelegate[3]{
            delegate(string name, string defaultValue)
            {
                return PlayerPrefsWrapper.GetFloat(name, defaultValue != string.Empty
                    ? float.Parse(defaultValue) : 0.0f);
            },
            delegate(string name, string defaultValue)
            {
                return PlayerPrefsWrapper.GetInt(name, defaultValue != string.Empty
                     ? int.Parse(defaultValue) : 0);
            },
            delegate(string name, string defaultValue)
            {
                return PlayerPrefsWrapper.GetString(name, defaultValue);
            }
        };

        /// <summary>
        /// Writers of plain entries by type: each parses the text, stores it unencrypted and
        /// returns the parsed value. Text that does not parse throws before anything is stored.
        /// </summary>
        private static SetKeyDelegate[] s_SetPrefs = new SetKeyDelegate[3]{
            delegate(string name, string value)
            {
                float flt = float.Parse(value);
                PlayerPrefsWrapper.SetFloat(name,
                    float.Parse(value));
                return flt;
            },
            delegate(string name, string value)
            {
                int i = int.Parse(value);
                PlayerPrefsWrapper.SetInt(name, i);
                return i;
            },
            delegate(string name, string value)
            {
                
                PlayerPrefsWrapper.SetString(name, value);
                return value;
            }
        };

        /// <summary>
        /// Checks only the encrypted name, unlike SecurePrefsiCloud.HasKey(name), which also
        /// accepts a plain copy.
        /// </summary>
        public static bool HasKey(string name)
        {
            return PlayerPrefsWrapper.HasKey(Encrypt(name));
        }

        // returns true in case the key is encrypted
        // or when it is not encrypred and allowUncrypted was
        // true otherwise returns flase
        public static bool HasKey(string name, bool allowUncrypted)
        {
            var encryptedName = Encrypt(name);
            if (PlayerPrefsWrapper.HasKey(encryptedName))
                return true;

            return allowUncrypted && PlayerPrefsWrapper.HasKey(name);
        }

        /// <summary>
        /// By default also clears any plain copy of the entry.
        /// </summary>
        public static void DeleteKey(string name)
        {
            DeleteKey(name, true);
        }

        public static void DeleteKey(string name, bool allowUncrypted)
        {
            // get the encrypted key for unencrypted name
            var encryptedName = Encrypt(name);

            // if the encrypted key exists then remove it
            if (PlayerPrefsWrapper.HasKey(encryptedName))
                PlayerPrefsWrapper.DeleteKey(encryptedName);

            // if we allow unencrypted prefs then we
            // delete maybe existing prefs without encryption
            if (allowUncrypted)
            {
                // if the unencrypted key exists then remove it
                if (PlayerPrefsWrapper.HasKey(name))
                    PlayerPrefsWrapper.DeleteKey(name);
            }
        }

        public static void SetInt(string name, int value)
        {
            // store it
            SetString(name, value.ToString(), KeyType.Int);
        }

        /// <summary>
        /// A missing key makes GetString return defaultValue.ToString(), which parses straight
        /// back. Stored text that fails int.Parse is logged with the key name and the default is
        /// returned; for example, "2.5" saved by SetFloat under the same name fails this way.
        /// </summary>
        public static int GetInt(string name, int defaultValue)
        {
            try
            {
                return int.Parse(GetString(name,
                    defaultValue.ToString(), KeyType.Int));
            }
            catch (Exception e)
            {
                Debug.LogError("PlayerPrefsWrapper -> nie udalo sie sparsowac klucza = " + name + "\n" + e.Message);
                return defaultValue;
            }
        }

        /// <summary>
        /// The float is stored as text in the current culture, and GetFloat parses it with the
        /// current culture, so the value round-trips only if the culture is the same at write and
        /// read.
        /// </summary>
        public static void SetFloat(string name, float value)
        {
            // store it
            SetString(name, value.ToString(), KeyType.Float);
        }

        public static float GetFloat(string name, float defaultValue)
        {
            try
            {
                return float.Parse(GetString(name,
                    defaultValue.ToString(), KeyType.Float));
            }
            catch (Exception e)
            {
                Debug.LogError("PlayerPrefsWrapper -> nie udalo sie sparsowac klucza = " + name + "\n" + e.Message);
                return defaultValue;
            }
        }

        public static void SetString(string name, string value)
        {
            // store it
            SetString(name, value, KeyType.String);
        }

        public static string GetString(string name, string defaultValue)
        {
            return GetString(name, defaultValue, KeyType.String);
        }

        /// <summary>
        /// Moves an encrypted entry to a plain one. The decrypted text is written unencrypted
        /// through s_SetPrefs, then only the encrypted copy is deleted, with allowUncrypted set to
        /// false; passing true would erase the plain entry just written. Returns the parsed value,
        /// or null when no encrypted entry exists. If the text does not parse for the type, the
        /// throw comes before the delete and the encrypted entry stays.
        /// </summary>
        public static object FromEncryptedToUnencrypted(string name, KeyType type)
        {
            if (HasKey(name))
            {
                var value = GetString(name, string.Empty, type);
                var obj = s_SetPrefs[(int)type](name, value);
                DeleteKey(name, false);
                return obj;
            }
            return null;
        }

        /// <summary>
        /// Moves a plain entry to an encrypted one. The plain value is read before its key is
        /// deleted, then its ToString text is stored encrypted; for example, a plain int 7 becomes
        /// the encrypted text of "7". Returns the value read, or null when no plain entry exists.
        /// </summary>
        public static object FromUnencrypredToEncrypted(string name, KeyType type)
        {
            if (PlayerPrefsWrapper.HasKey(name))
            {
                var valueObj = s_GetPrefs[(int)type](name, string.Empty);
                PlayerPrefsWrapper.DeleteKey(name);
                SetString(name, valueObj.ToString(), type);
                return valueObj;
            }
            return null;
        }

        /// <summary>
        /// Overwrites any earlier encrypted value for the name and leaves a plain entry of the same
        /// name as it is.
        /// </summary>
        static void SetString(string name, string value, KeyType type)
        {
            // get the encrypted key for name
            var encryptedName = Encrypt(name);
            // encrypt the value
            var encryptedValue = Encrypt(value);

            // store the encrypted key and value
            PlayerPrefsWrapper.SetString(encryptedName, encryptedValue);
        }

        /// <summary>
        /// A stored empty value decrypts to empty and is returned as is; defaultValue is used only
        /// when the encrypted name is absent.
        /// </summary>
        static string GetString(string name, string defaultValue, KeyType type)
        {
            // get the encrypted key for name
            var encryptedName = Encrypt(name);

            // if the encrypted key can be found in our prefs
            // then decrypt and return it.

            if (PlayerPrefsWrapper.HasKey(encryptedName))
            {
                var encryptedValue = PlayerPrefsWrapper.GetString(encryptedName, string.Empty);
                var decryptedValue = Decrypt(encryptedValue);
                return decryptedValue;
            }

            return defaultValue;
        }

        private delegate object SetKeyDelegate(string name, string value);
        private delegate object GetKeyDelegate(string name, string defaultValue);
    }

    /// <summary>
    /// Same scheme as SecurePrefs, but stored through IDCloudWrapper. It reuses
    /// PlayerPrefsWrapper.Encrypt and Decrypt, so a name maps to the same encrypted key in both
    /// stores.
    /// </summary>
    public static class SecurePrefsiCloud
    {
        /// <summary>
        /// The numeric values index this class's s_GetPrefs and s_SetPrefs, so member order must
        /// match the order of the delegates.
        /// </summary>
        public enum KeyType
        {
            Float=0,
            Int,
            String,
        }

        /// <summary>
        /// Each cloud reader checks hasKey first and otherwise falls back to the parsed default
        /// text, with empty meaning 0, rather than passing the default to IDCloudWrapper.
        /// </summary>
        private static GetKeyDelegate[] s_GetPrefs = new GetKeyDelegate[3]
        {
        delegate(string name, string defaultValue)
        {
            if (IDCloudWrapper.hasKey(name))
                return IDCloudWrapper.GetFloat(name, 0.0f);

            return defaultValue != string.Empty ? float.Parse(defaultValue) : 0.0f;
        },
        delegate(string name, string defaultValue)
        {
            if (IDCloudWrapper.hasKey(name))
                return IDCloudWrapper.GetInt(name, 0);

            return defaultValue != string.Empty ? int.Parse(defaultValue) : 0;
        },	
        delegate(string name, string defaultValue)
        {
            if (IDCloudWrapper.hasKey(name))
                return IDCloudWrapper.GetString(name, string.Empty);

            return defaultValue;
        }
        };

        /// <summary>
        /// Same contract as the SecurePrefs writers: parse, store plain in the cloud, return the
        /// parsed value, and throw before storing if the text does not parse.
        /// </summary>
        private static SetKeyDelegate[] s_SetPrefs = new SetKeyDelegate[3]{
            delegate(string name, string value)
            {
                float flt = float.Parse(value);
                IDCloudWrapper.SetFloat(name,
                    float.Parse(value));
                return flt;
            },
            delegate(string name, string value)
            {
                int i = int.Parse(value);
                IDCloudWrapper.SetInt(name, i);
                return i;
            },
            delegate(string name, string value)
            {
                
                IDCloudWrapper.SetString(name, value);
                return value;
            }
        };

        /// <summary>
        /// Counts a plain cloud copy as present as well as the encrypted entry.
        /// </summary>
        public static bool HasKey(string name)
        {
            return HasKey(name, true);
        }

        // returns true in case the key is encrypted
        // or when it is not encrypred and allowUncrypted was
        // true otherwise returns flase
        public static bool HasKey(string name, bool allowUncrypted)
        {
            var encryptedName = PlayerPrefsWrapper.Encrypt(name);
            if (IDCloudWrapper.hasKey(encryptedName))
                return true;

            return allowUncrypted && IDCloudWrapper.hasKey(name);
        }

        public static void DeleteKey(string name)
        {
            DeleteKey(name, true);
        }

        public static void DeleteKey(string name, bool allowUncrypted)
        {
            // get the encrypted key for unencrypted name
            var encryptedName = PlayerPrefsWrapper.Encrypt(name);

            // if the encrypted key exists then remove it
            if (IDCloudWrapper.hasKey(encryptedName))
                IDCloudWrapper.removeObjectForKey(encryptedName);

            // if we allow unencrypted prefs then we
            // delete maybe existing prefs without encryption
            if (allowUncrypted)
            {
                // if the unencrypted key exists then remove it
                if (IDCloudWrapper.hasKey(name))
                    IDCloudWrapper.removeObjectForKey(name);
            }
        }

        public static void SetInt(string name, int value)
        {
            // store it
            SetString(name, value.ToString(), KeyType.Int);
        }

        /// <summary>
        /// A parse failure of the decrypted text is logged with the full exception and the key
        /// name, and the default is returned.
        /// </summary>
        public static int GetInt(string name, int defaultValue)
        {
            try
            {
                return int.Parse(GetString(name,
                    defaultValue.ToString(), KeyType.Int));
            }
            catch (System.Exception e)
            {
                Debug.LogError(e.ToString() + " -> PlayerPrefsWrapper -> nie udalo sie sparsowac klucza = " + name);
                return defaultValue;
            }
        }

        public static void SetFloat(string name, float value)
        {
            // store it
            SetString(name, value.ToString(), KeyType.Float);
        }

        public static float GetFloat(string name, float defaultValue)
        {
            try
            {
                return float.Parse(GetString(name,
                    defaultValue.ToString(), KeyType.Float));
            }
            catch (System.Exception e)
            {
                Debug.LogError(e.ToString() + " -> PlayerPrefsWrapper -> nie udalo sie sparsowac klucza = " + name);
                return defaultValue;
            }
        }

        public static void SetString(string name, string value)
        {
            // store it
            SetString(name, value, KeyType.String);
        }

        public static string GetString(string name, string defaultValue)
        {
            return GetString(name, defaultValue, KeyType.String);
        }

        /// <summary>
        /// Passes allowUncrypted as false so that a plain entry alone does not start a move. As in
        /// SecurePrefs, only the encrypted copy is deleted after the plain write.
        /// </summary>
        public static object FromEncryptedToUnencrypted(string name, KeyType type)
        {
            if (HasKey(name, false))
            {
                var value = GetString(name, string.Empty, type);
                var obj = s_SetPrefs[(int)type](name, value);
                DeleteKey(name, false);
                return obj;
            }
            return null;
        }

        /// <summary>
        /// Reads the plain cloud value before removing it, then stores its text encrypted; returns
        /// null when no plain entry exists.
        /// </summary>
        public static object FromUnencrypredToEncrypted(string name, KeyType type)
        {
            if (IDCloudWrapper.hasKey(name))
            {
                var valueObj = s_GetPrefs[(int)type](name, string.Empty);
                IDCloudWrapper.removeObjectForKey(name);
                SetString(name, valueObj.ToString(), type);
                return valueObj;
            }
            return null;
        }

        private static void SetString(string name, string value, KeyType type)
        {
            // get the encrypted key for name
            var encryptedName = PlayerPrefsWrapper.Encrypt(name);
            // encrypt the value
            var encryptedValue = PlayerPrefsWrapper.Encrypt(value);

            // store the encrypted key and value
            IDCloudWrapper.SetString(encryptedName, encryptedValue);
        }

        /// <summary>
        /// A stored empty value decrypts to empty and is returned as is; the default is used only
        /// when the encrypted name is absent.
        /// </summary>
        private static string GetString(string name, string defaultValue, KeyType type)
        {
            // get the encrypted key for name
            var encryptedName = PlayerPrefsWrapper.Encrypt(name);

            // if the encrypted key can be found in our prefs
            // then decrypt and return it.

            if (IDCloudWrapper.hasKey(encryptedName))
            {
            var encryptedValue = IDCloudWrapper.GetString(encryptedName, string.Empty);
                    var decryptedValue = PlayerPrefsWrapper.Decrypt(encryptedValue);
                return decryptedValue;
            }

            return defaultValue;
        }

        private delegate object SetKeyDelegate(string name, string value);
        private delegate object GetKeyDelegate(string name, string defaultValue);
    }
}
