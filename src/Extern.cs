using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Scenes, files under the persistent data folder, messages and the server-corrected clock.
/// </summary>
public static class Extern
{
	/// <summary>
	/// Key and IV for Crypt.En/DecryptRJ256FromKey on the local save files: 32 bytes each, the
	/// 256-bit key and the 256-bit block.
	/// </summary>
	public const string SAVE_KEY = "k7Qm2Vx9Lp4Rt8Wz1Nc6Hb3Jf5Gd0SaY";
	public const string SAVE_IV  = "e4Ty7Ui1Op9As3Df6Gh2Jk8Lz5Xc0VbM";

	public static SCENE m_CurScene = SCENE.NONE;
	public static SCENE m_OldScene = SCENE.NONE;
	public static string m_CountryCode = string.Empty;
	public static List<string> m_DownLoadFileName = new List<string>();

	//	Server time minus the device time.
	private static TimeSpan m_ServerTimeOffset = TimeSpan.Zero;

	//	Text for the start, before the message table is loaded.
	private static readonly Dictionary<string, string> m_LocalMsg = new Dictionary<string, string>
	{
		{ "REQUIRE_INTERNET", "An internet connection is required.\nPlease check your connection and try again." },
		{ "UNSTABLE_NETWORK", "Your internet connection is unstable.\nPlease check your internet connection." },
	};

	//*-------------------------------------------------------------
	// Scenes

	/// <summary>
	/// Loads the scene named after next; old is what m_OldScene tells the new scene.
	/// </summary>
	public static void GoScene(SCENE next, SCENE old)
	{
		m_OldScene = old;
		m_CurScene = next;
		SceneManager.LoadScene(next.ToString());
	}

	/// <summary>
	/// Back to the title, which signs in and loads the data again: the loaded data, the models and
	/// the session are dropped first.
	/// </summary>
	public static void GoTitleScene()
	{
		DestroyObject(typeof(ModelManager));
		DestroyObject(typeof(JsonParse));
		DestroyObject(typeof(LocalData));
		DestroyObject(typeof(VirtualServer));
		GoScene(SCENE.TITLE, m_CurScene);
	}

	/// <summary>
	/// The server knows no such account: the local user data files go, then the title.
	/// </summary>
	public static void GoTitleSceneWithDeleteFile()
	{
		if (Directory.Exists(Application.persistentDataPath))
		{
			foreach (string path in Directory.GetFiles(Application.persistentDataPath, "data-*.dat"))
			{
				File.Delete(path);
			}
		}
		GoTitleScene();
	}

	/// <summary>
	/// The server's user is not the saved one: the title asks the player to sign in again.
	/// </summary>
	public static void GoTitleSceneWithMissmatchUserID()
	{
		GameSetting.Instance.MissMatchEmail = true;
		GameSetting.Instance.SaveSetting();
		GoTitleScene();
	}

	static void DestroyObject(Type type)
	{
		UnityEngine.Object obj = UnityEngine.Object.FindObjectOfType(type);
		if (obj != null)
		{
			UnityEngine.Object.Destroy(((Component)obj).gameObject);
		}
	}

	/// <summary>
	/// Only the WebGL build resizes the UI Root; everywhere else this does nothing.
	/// </summary>
	public static void UIRootChange_WebGl()
	{
	}

	/// <summary>
	/// Resets what this class keeps between titles.
	/// </summary>
	public static void InitVariable()
	{
		m_DownLoadFileName.Clear();
	}

	public static void InitPushNotification()
	{
		FirebaseManager.Instance.Init("all");
	}

	public static MARKET GetMarket()
	{
		if (GameSetting.Instance.m_LoginPlatforms == LOGIN_PLATFORMS.WECHAT)
			return MARKET.WECHAT;

		switch ((Platforms)Config.Instance.PLATFORM)
		{
			case Platforms.IOS:
			case Platforms.OSX:      return MARKET.IOS;
			case Platforms.WEBGL:
			case Platforms.GAMEROOM: return MARKET.FACEBOOK;
			default:                 return MARKET.ANDROID;
		}
	}

	//*-------------------------------------------------------------
	// Files

	public static string GetFilePath(string fileName)
	{
		return Path.Combine(Application.persistentDataPath, fileName);
	}

	/// <summary>
	/// Where a downloaded data file is kept: the same place its download is saved.
	/// </summary>
	public static string GetBsonDataFilePath(string id)
	{
		return GetFilePath(id);
	}

	public static bool GetFileExists(string path)
	{
		return File.Exists(path);
	}

	/// <summary>
	/// A missing file reads as "".
	/// </summary>
	public static string LoadFile(string path)
	{
		if (!File.Exists(path))
			return string.Empty;
		return File.ReadAllText(path, Encoding.UTF8);
	}

	public static void SaveFile(string path, string data)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, data, Encoding.UTF8);
	}

	public static byte[] LoadBinFile(string path)
	{
		if (!File.Exists(path))
			return new byte[0];
		return File.ReadAllBytes(path);
	}

	public static void SaveBinFile(string path, byte[] data)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllBytes(path, data);
	}

	public static void DeleteFile(string path)
	{
		if (File.Exists(path))
			File.Delete(path);
	}

	//*-------------------------------------------------------------
	// Messages

	public static string GetMsg(string key)
	{
		return JsonParse.Instance.GetMessage(key);
	}

	public static string GetMsgFromLocal(string key)
	{
		string msg;
		if (m_LocalMsg.TryGetValue(key, out msg))
			return msg;
		return key;
	}

	/// <summary>
	/// 1234567 gives "1,234,567".
	/// </summary>
	public static string GetByTheThousands(long value)
	{
		return value.ToString("#,0", System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Names that come with "\uXXXX" escapes in them read as the characters.
	/// </summary>
	public static string EscapeUnicode(string text)
	{
		return System.Text.RegularExpressions.Regex.Replace(text, @"\\u([0-9a-fA-F]{4})",
			m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
	}

	public static void ShuffleList<T>(List<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T tmp = list[i];
			list[i] = list[j];
			list[j] = tmp;
		}
	}

	//*-------------------------------------------------------------
	// Time

	/// <summary>
	/// Keeps the difference between the server's "yyyy-MM-dd HH:mm:ss" and this device.
	/// </summary>
	public static void SetServerTime(string datetime)
	{
		DateTime server;
		if (DateTime.TryParse(datetime.Trim(), out server))
			m_ServerTimeOffset = server - DateTime.Now;
	}

	public static DateTime GetCurTime()
	{
		return DateTime.Now + m_ServerTimeOffset;
	}

	/// <summary>
	/// Whole seconds from now until the time; 0 or less once it has passed.
	/// </summary>
	public static int GetRemainderTimeFromSecond(DateTime time)
	{
		return (int)Math.Ceiling((time - GetCurTime()).TotalSeconds);
	}

	public static string GetRemainderTimeFromString(DateTime time, bool hour = true)
	{
		return GetStringTime(GetRemainderTimeFromSecond(time), hour);
	}

	/// <summary>
	/// "01:02:03", or "62:03" without the hour; a negative time reads as 0.
	/// </summary>
	public static string GetStringTime(int seconds, bool hour)
	{
		if (seconds < 0)
			seconds = 0;
		if (hour)
			return string.Format("{0:00}:{1:00}:{2:00}", seconds / 3600, seconds / 60 % 60, seconds % 60);
		return string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
	}
}
