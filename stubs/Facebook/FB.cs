// Stands in for the Facebook SDK for Unity (Facebook.Unity), a sign-in service. A plain stand-in: FB.Init
// succeeds at once; login, the signed-in user and the friend list come from the settings GAME_FB_USER
// ("id" or "id:name"; empty = nobody can log in, so a default run is a guest) and GAME_FB_FRIENDS
// ("id,id:name,..."). Graph calls, app requests and shares answer from them; Canvas.Pay is never paid.
// As the SDK keeps its access token in the app's storage, a login is kept in GAME_SAVE_DIR (default
// "save") until LogOut, and FB.Init restores it. Callbacks are called synchronously.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET, DELETE }

	public interface IResult
	{
		string Error { get; }
		string RawResult { get; }
		bool Cancelled { get; }
	}
	public interface ILoginResult : IResult { }
	public interface IGraphResult : IResult { }
	public interface IAppRequestResult : IResult { }
	public interface IShareResult : IResult { }
	public interface IPayResult : IResult { }

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }
		public string UserId { get; internal set; }
	}

	public static class FB
	{
		static int s_NextId = 1;

		public static string GraphApiVersion { get; set; }
		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			IsInitialized = true;
			if (File.Exists(TokenPath))
				AccessToken.CurrentAccessToken = new AccessToken { UserId = File.ReadAllText(TokenPath) };
			if (onInitComplete != null)
				onInitComplete();
		}

		public static void ActivateApp() { }

		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null) { }

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			string[] user = Split(Setting("GAME_FB_USER"));
			if (user != null)
			{
				AccessToken.CurrentAccessToken = new AccessToken { UserId = user[0] };
				Directory.CreateDirectory(Path.GetDirectoryName(TokenPath));
				File.WriteAllText(TokenPath, user[0]);
			}
			Answer(callback, user == null ? Cancel() : new Result(null, "{\"user_id\":" + Quote(user[0]) + "}", false));
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
			if (File.Exists(TokenPath))
				File.Delete(TokenPath);
		}

		static string TokenPath
		{
			get { return Path.Combine(Path.GetFullPath(Setting("GAME_SAVE_DIR").Length > 0 ? Setting("GAME_SAVE_DIR") : "save"), "facebook_token"); }
		}

		// Graph API: "me", "me/friends" and "me/apprequests" are read from the settings; DELETE is accepted.
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			Answer(callback, Graph(query.Split('?')[0].Trim('/'), method));
		}

		static Result Graph(string path, HttpMethod method)
		{
			if (!IsLoggedIn)
				return Fail("No user is logged in");
			if (method == HttpMethod.DELETE)
				return new Result(null, "{\"success\":true}", false);
			if (path == "me")
			{
				string[] user = Split(Setting("GAME_FB_USER"));
				string name = user != null && user[0] == AccessToken.CurrentAccessToken.UserId ? user[1] : AccessToken.CurrentAccessToken.UserId;
				return new Result(null, Person(AccessToken.CurrentAccessToken.UserId, name), false);
			}
			if (path == "me/friends")
			{
				StringBuilder sb = new StringBuilder("{\"data\":[");
				foreach (string entry in Setting("GAME_FB_FRIENDS").Split(','))
				{
					string[] friend = Split(entry);
					if (friend == null)
						continue;
					if (sb[sb.Length - 1] != '[')
						sb.Append(',');
					sb.Append(Person(friend[0], friend[1]));
				}
				return new Result(null, sb.Append("],\"paging\":{}}").ToString(), false);
			}
			if (path == "me/apprequests")
				return new Result(null, "{\"data\":[]}", false);
			return Fail("Unsupported path: " + path);
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			if (!IsLoggedIn)
			{
				Answer(callback, Cancel());
				return;
			}
			StringBuilder sb = new StringBuilder("{\"request\":\"" + (s_NextId++) + "\",\"to\":[");
			if (to != null)
				foreach (string id in to)
					sb.Append(sb[sb.Length - 1] == '[' ? "" : ",").Append(Quote(id));
			Answer(callback, new Result(null, sb.Append("]}").ToString(), false));
		}

		public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
		{
			if (!IsLoggedIn)
				Answer(callback, Cancel());
			else
				Answer(callback, new Result(null, "{\"postId\":" + Quote(AccessToken.CurrentAccessToken.UserId + "_" + (s_NextId++)) + "}", false));
		}

		public static class Canvas
		{
			// Billing: a payment is never made; the dialog always ends cancelled (unpaid).
			public static void Pay(string product, string action = "purchaseitem", int quantity = 1, int? quantityMin = null, int? quantityMax = null, string requestId = null, string pricepointId = null, string testCurrency = null, FacebookDelegate<IPayResult> callback = null)
			{
				Answer(callback, Cancel());
			}
		}

		static string Setting(string name)
		{
			return Environment.GetEnvironmentVariable(name) ?? string.Empty;
		}

		// "id" or "id:name" -> { id, name } (name defaults to the id); empty -> null.
		static string[] Split(string entry)
		{
			entry = entry.Trim();
			if (entry.Length == 0)
				return null;
			int colon = entry.IndexOf(':');
			return colon < 0 ? new[] { entry, entry } : new[] { entry.Substring(0, colon).Trim(), entry.Substring(colon + 1).Trim() };
		}

		// A user as the Graph API answers it; the stand-in has no pictures, so the url is empty.
		static string Person(string id, string name)
		{
			return "{\"id\":" + Quote(id) + ",\"name\":" + Quote(name) + ",\"picture\":{\"data\":{\"url\":\"\"}}}";
		}

		static string Quote(string s)
		{
			StringBuilder sb = new StringBuilder("\"");
			foreach (char c in s)
			{
				if (c == '"' || c == '\\')
					sb.Append('\\').Append(c);
				else if (c < ' ')
					sb.Append("\\u").Append(((int)c).ToString("x4"));
				else
					sb.Append(c);
			}
			return sb.Append('"').ToString();
		}

		static Result Cancel()
		{
			return new Result(null, "{\"cancelled\":true}", true);
		}

		static Result Fail(string error)
		{
			return new Result(error, "{\"error\":{\"message\":" + Quote(error) + "}}", false);
		}

		static void Answer<T>(FacebookDelegate<T> callback, Result result) where T : class, IResult
		{
			if (callback != null)
				callback(result as T);
		}

		sealed class Result : ILoginResult, IGraphResult, IAppRequestResult, IShareResult, IPayResult
		{
			public Result(string error, string raw, bool cancelled)
			{
				Error = error;
				RawResult = raw;
				Cancelled = cancelled;
			}
			public string Error { get; private set; }
			public string RawResult { get; private set; }
			public bool Cancelled { get; private set; }
		}
	}
}

// Facebook.MiniJSON is imported by the game but none of its types are used; a namespace exists in a
// referenced assembly only through a type, so an internal one keeps it.
namespace Facebook.MiniJSON
{
	internal static class NamespaceAnchor { }
}
