// Stands in for Unity's Android bridge (AndroidJavaClass, AndroidJavaObject, AndroidJNI): the
// device. `com.unity3d.player.UnityPlayer` gives its `currentActivity`; any other class is the
// game's own activity and answers its static calls as a phone that has given its permissions:
//   CheckPermission true, false with GAME_PERMISSIONS=refused; CheckPermissionPrvious a JSON object
//   of the permissions, each false (nothing left to ask for); GetCountryCode = GAME_COUNTRY (default
//   US); CheckCountryChina 1 when that is CN, else 0; isHasGooglePlayServices 1; GetGoogleADID an id
//   made once per save folder (kept in PlayerPrefs); GetGoogleAccount ""; MakeHash the SHA-1 (hex)
//   of the joined arguments, or with none, of the game's own assembly file (the installed package).
//   RequestPermission is the system's permission dialog, answered as CheckPermission is: the answer
//   goes to the game object GlobalTitleManager (ResponsePermission "granted" or "refused"). GoInfo
//   and OriginalVolume only log.
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		internal readonly string className;

		internal AndroidJavaObject(string className, bool _) { this.className = className; }

		bool IsActivity { get { return className != "com.unity3d.player.UnityPlayer" && className != "currentActivity"; } }

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity" && typeof(FieldType) == typeof(AndroidJavaObject))
				return (FieldType)(object)new AndroidJavaObject("currentActivity", true);
			Engine.Log?.Invoke("android: no static field " + className + "." + fieldName);
			return default(FieldType);
		}

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			object r = IsActivity ? Answer(methodName, args) : null;
			if (r == null)
			{
				Engine.Log?.Invoke("android: no answer to " + className + "." + methodName);
				return default(ReturnType);
			}
			return (ReturnType)Convert.ChangeType(r, typeof(ReturnType));
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Engine.Log?.Invoke("android: " + methodName);
			GameObject title = methodName == "RequestPermission" ? GameObject.Find("GlobalTitleManager") : null;
			if (title != null)
				title.SendMessage("ResponsePermission", Granted ? "granted" : "refused");
		}

		static bool Granted { get { return Setting("GAME_PERMISSIONS", "granted") != "refused"; } }

		public void Dispose() { }

		static object Answer(string name, object[] args)
		{
			switch (name)
			{
				case "CheckPermission": return Granted;
				case "CheckPermissionPrvious": return "{\"android.permission.WRITE_EXTERNAL_STORAGE\":false,\"android.permission.GET_ACCOUNTS\":false}";
				case "GetCountryCode": return Setting("GAME_COUNTRY", "US");
				case "CheckCountryChina": return Setting("GAME_COUNTRY", "US") == "CN" ? 1 : 0;
				case "isHasGooglePlayServices": return 1;
				case "GetGoogleAccount": return "";
				case "GetGoogleADID": return AdId();
				case "MakeHash":
					if (args != null && args.Length > 0) return Sha1(Encoding.UTF8.GetBytes(string.Join("", args)));
					return Sha1(File.ReadAllBytes(PackageFile()));
			}
			return null;
		}

		internal static string Setting(string name, string fallback)
		{
			string v = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(v) ? fallback : v;
		}

		static string AdId()
		{
			const string key = "StandIn.GoogleADID";
			if (!PlayerPrefs.HasKey(key))
			{
				string h = Sha1(Encoding.UTF8.GetBytes(Path.GetFullPath(Application.persistentDataPath)));
				PlayerPrefs.SetString(key, h.Substring(0, 8) + "-" + h.Substring(8, 4) + "-" + h.Substring(12, 4) + "-" + h.Substring(16, 4) + "-" + h.Substring(20, 12));
				PlayerPrefs.Save();
			}
			return PlayerPrefs.GetString(key);
		}

		static string PackageFile()
		{
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
				if (asm.GetName().Name == "Game" && !string.IsNullOrEmpty(asm.Location)) return asm.Location;
			return (Assembly.GetEntryAssembly() ?? typeof(AndroidJavaObject).Assembly).Location;
		}

		static string Sha1(byte[] data)
		{
			using (var sha = SHA1.Create())
			{
				var sb = new StringBuilder();
				foreach (byte b in sha.ComputeHash(data)) sb.Append(b.ToString("x2"));
				return sb.ToString();
			}
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, true) { }
	}

	public static class AndroidJNI
	{
		public static int AttachCurrentThread() { return 0; }
	}
}
