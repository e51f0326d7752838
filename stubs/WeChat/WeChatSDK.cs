// Stands in for the WeChat SDK's sign-in, a sign-in service. A plain stand-in: WeChat is installed and
// signs in the user the setting GAME_WECHAT_USER names ("openid" or "openid:nickname"); with it empty
// WeChat is not installed, so a default run has no WeChat. The user's info is the JSON the game reads:
// {"platformContent":{"openid","nickname"}}. As the SDK keeps its token in the app's storage, a sign-in
// is kept in GAME_SAVE_DIR (default "save") until LogOut. Callbacks are called synchronously.
using System;
using System.IO;

namespace WeChat
{
	public static class WeChatSDK
	{
		public static bool IsInstalled()
		{
			return User() != null;
		}

		public static bool IsLoggedIn
		{
			get { return File.Exists(TokenPath); }
		}

		public static void Login(Action<string> success, Action<string> fail)
		{
			string[] user = User();
			if (user == null)
			{
				fail("WeChat is not installed");
				return;
			}
			Directory.CreateDirectory(Path.GetDirectoryName(TokenPath));
			File.WriteAllText(TokenPath, user[0]);
			success(user[0]);
		}

		public static void GetUserInfo(Action<string> success, Action<string> fail)
		{
			string[] user = User();
			if (!IsLoggedIn || user == null || user[0] != File.ReadAllText(TokenPath))
			{
				fail("not logged in");
				return;
			}
			success("{\"platformContent\":{\"openid\":\"" + user[0] + "\",\"nickname\":\"" + user[1] + "\"}}");
		}

		public static void LogOut()
		{
			if (File.Exists(TokenPath))
				File.Delete(TokenPath);
		}

		static string TokenPath
		{
			get { return Path.Combine(Path.GetFullPath(Setting("GAME_SAVE_DIR").Length > 0 ? Setting("GAME_SAVE_DIR") : "save"), "wechat_token"); }
		}

		static string Setting(string name)
		{
			return Environment.GetEnvironmentVariable(name) ?? string.Empty;
		}

		// "openid" or "openid:nickname" -> { openid, nickname } (the nickname defaults to the openid); empty -> null.
		static string[] User()
		{
			string entry = Setting("GAME_WECHAT_USER").Trim();
			if (entry.Length == 0)
				return null;
			int colon = entry.IndexOf(':');
			return colon < 0 ? new[] { entry, entry } : new[] { entry.Substring(0, colon).Trim(), entry.Substring(colon + 1).Trim() };
		}
	}
}
