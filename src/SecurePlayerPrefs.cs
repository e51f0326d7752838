/*
 * Wraps Unity PlayerPrefs so that values are written as encrypted strings produced by Crypto. Each
 * getter and setter calls Init lazily on first use. Init either loads the key and IV saved as
 * Base64 under fixed names or generates new ones and saves them. Integers are stored as encrypted
 * decimal text, not as PlayerPrefs ints, so they must be read back through GetInt here.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;

/// <summary>
/// 내부적으로 암호화 처리를 하고 있는 PlayerPrefs 입니다.
/// </summary>
public class SecurePlayerPrefs
{
    private const string KEY_CRYPT_KEY = "KEY_CRYPT_KEY";
    private const string KEY_CRYPT_IV = "KEY_CRYPT_IV";

    private static byte[] KEY = null;
    private static byte[] IV;

    private static bool isInitialized = false;

    public static void Init()
    {
        // Only the key entry is checked; the IV is then read from its own entry without a separate
        // check.
        if (PlayerPrefs.HasKey(KEY_CRYPT_KEY))
        {
            string str = PlayerPrefs.GetString(KEY_CRYPT_KEY);
            KEY = Convert.FromBase64String(str);
            str = PlayerPrefs.GetString(KEY_CRYPT_IV);
            IV = Convert.FromBase64String(str);
        }
        else
        {
            // A new key and IV are generated once and saved right away, so later sessions can
            // decrypt what this one writes.
            using (RijndaelManaged rm = new RijndaelManaged())
            {
                rm.GenerateKey();
                rm.GenerateIV();
                KEY = rm.Key;
                IV = rm.IV;
                PlayerPrefs.SetString(KEY_CRYPT_KEY, Convert.ToBase64String(KEY));
                PlayerPrefs.SetString(KEY_CRYPT_IV, Convert.ToBase64String(IV));
                PlayerPrefs.Save();
            }
        }
        isInitialized = true;
    }

    public static void SetString(string key, string value)
    {
        if (isInitialized == false)
        {
            Init();
        }

        // Each setter saves immediately, which writes PlayerPrefs to disk on every call.
        PlayerPrefs.SetString(key, Crypto.EncryptString(value, KEY, IV));
        PlayerPrefs.Save();
    }

    public static string GetString(string key, string defaultValue = "")
    {
        if (isInitialized == false)
        {
            Init();
        }

        string saveStr = PlayerPrefs.GetString(key, defaultValue);
        // An empty string is returned as is without being decrypted.
        if (!string.IsNullOrEmpty(saveStr))
        {
            saveStr = Crypto.DecryptString(saveStr, KEY, IV);
        }
        return saveStr;
    }

    public static void SetInt(string key, int value)
    {
        if (isInitialized == false)
        {
            Init();
        }

        PlayerPrefs.SetString(key, Crypto.EncryptString(value.ToString(), KEY, IV));
        PlayerPrefs.Save();
    }

    public static int GetInt(string key, int defaultValue = 0)
    {
        if (isInitialized == false)
        {
            Init();
        }

        // A missing key yields an empty string here, so defaultValue is returned untouched.
        string saveStr = PlayerPrefs.GetString(key);
        int i = defaultValue;
        if (!string.IsNullOrEmpty(saveStr))
        {
            saveStr = Crypto.DecryptString(saveStr, KEY, IV);
            // If parsing fails, TryParse leaves i at 0, not defaultValue, and the decrypted text
            // is logged.
            if (int.TryParse(saveStr, out i) == false)
            {
                Debug.LogError("cannot parse int from string!!!!:[" + saveStr + "]");
            }
        }
        return i;
    }

    /// <summary>
    /// Key names are stored unencrypted, so this checks the raw PlayerPrefs entry directly.
    /// </summary>
    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    public static void Save()
    {
        PlayerPrefs.Save();
    }
}
