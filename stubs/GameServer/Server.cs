// Stand-in for the game's server and CDN: one HttpListener on 127.0.0.1 that answers by path.
//   notice.txt                      the notice/config JSON (server URLs for Network.SetIP, notices, ranking);
//                                   the setting GAME_NOTICE names a JSON file whose keys replace its own
//   notice/<file>                   the files beside that JSON file (a game notice's image)
//   accountv2/..., support/..., account/unlink/cancel   account and session calls (plain JSON)
//   game/<command path>             the 66 commands (Rijndael-256, see Crypto and Game)
//   cdn/<build>/<folder>/<file>     game.txt, MySource_StaticFiles.zip and the loose data files
//   bundle/...                      asset bundles: an empty body
// The game's own URLs stay as written; the engine stand-in's WWW sends their hosts here, path kept.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class Server
	{
		HttpListener m_Listener;
		Thread m_Thread;
		readonly object m_Gate = new object();
		readonly Dictionary<string, Session> m_Sessions = new Dictionary<string, Session>();

		public int Port { get; private set; }
		public string Url { get { return "http://127.0.0.1:" + Port + "/"; } }
		public StaticFiles Data { get; private set; }
		public Store Store { get; private set; }
		public Game Game { get; private set; }

		class Session
		{
			public string UserId;
			public string EncryptKey;
		}

		/// <summary>Builds the static files from dataDir, keeps user state in stateDir and starts listening.</summary>
		public static Server Start(int port, string dataDir, string stateDir)
		{
			var s = new Server { Port = port };
			s.Data = new StaticFiles(dataDir);
			s.Store = new Store(stateDir, (int)s.Data.Docs["setting"]["max_energy"]);
			s.Game = new Game(s.Data, s.Store);
			s.m_Listener = new HttpListener();
			s.m_Listener.Prefixes.Add(s.Url);
			s.m_Listener.Start();
			s.m_Thread = new Thread(s.Loop) { IsBackground = true, Name = "GameServer" };
			s.m_Thread.Start();
			return s;
		}

		public void Stop()
		{
			try { m_Listener.Stop(); m_Listener.Close(); } catch (Exception) { }
			m_Thread.Join(2000);
		}

		void Loop()
		{
			while (m_Listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = m_Listener.GetContext(); }
				catch (Exception) { return; }
				try { Handle(ctx); }
				catch (Exception e)
				{
					Log(ctx.Request.HttpMethod + " " + ctx.Request.Url.AbsolutePath + " -> 500 " + e.Message);
					try { Reply(ctx, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message)); } catch (Exception) { }
				}
			}
		}

		static void Log(string line)
		{
			Console.WriteLine("[server] " + line);
		}

		void Handle(HttpListenerContext ctx)
		{
			string path = ctx.Request.Url.AbsolutePath;
			while (path.Contains("//"))
				path = path.Replace("//", "/");
			path = path.TrimStart('/');
			string body;
			using (var r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
				body = r.ReadToEnd();
			Dictionary<string, string> form = ParseForm(body);
			string baseUrl = ctx.Request.Url.GetLeftPart(UriPartial.Authority) + "/";
			string note = string.Empty;
			int status = 200;
			byte[] answer;
			string type = "application/json";

			lock (m_Gate)
			{
				if (path.StartsWith("game/"))
				{
					type = "text/plain";
					answer = Command(path.Substring(5), form, out status, out note);
				}
				else if (path.StartsWith("cdn/"))
				{
					string name = path.Substring(path.LastIndexOf('/') + 1);
					byte[] file;
					if (Data.Files.TryGetValue(name, out file)) answer = file;
					else { status = 404; answer = new byte[0]; }
					type = name.EndsWith(".zip") ? "application/zip" : "text/plain";
				}
				else if (path.StartsWith("bundle/"))
				{
					answer = new byte[0];
					type = "application/octet-stream";
				}
				else
				{
					form["Authorization"] = ctx.Request.Headers["Authorization"] ?? string.Empty;
					JObject reply = Account(path, form, baseUrl, ref status, ref type, out answer);
					if (reply != null)
					{
						if (reply["result"] != null) note = "result " + reply["result"];
						answer = Encoding.UTF8.GetBytes(reply.ToString(Newtonsoft.Json.Formatting.None));
					}
				}
			}
			Log(ctx.Request.HttpMethod + " /" + path + " -> " + status + (note.Length > 0 ? " " + note : ""));
			Reply(ctx, status, type, answer);
		}

		static void Reply(HttpListenerContext ctx, int status, string type, byte[] data)
		{
			ctx.Response.StatusCode = status;
			ctx.Response.ContentType = type;
			ctx.Response.ContentLength64 = data.Length;
			ctx.Response.OutputStream.Write(data, 0, data.Length);
			ctx.Response.OutputStream.Close();
		}

		/// <summary>Form fields of an application/x-www-form-urlencoded body ('+' or %20 for a space).</summary>
		static Dictionary<string, string> ParseForm(string body)
		{
			var form = new Dictionary<string, string>();
			foreach (string pair in body.Split('&'))
			{
				if (pair.Length == 0) continue;
				int eq = pair.IndexOf('=');
				string key = eq < 0 ? pair : pair.Substring(0, eq);
				string value = eq < 0 ? string.Empty : pair.Substring(eq + 1);
				form[Uri.UnescapeDataString(key.Replace('+', ' '))] = Uri.UnescapeDataString(value.Replace('+', ' '));
			}
			return form;
		}

		static string Field(Dictionary<string, string> form, string key)
		{
			string v;
			return form.TryGetValue(key, out v) ? v : string.Empty;
		}

		// ------------------------------------------------------------------ account and notice calls

		JObject Account(string path, Dictionary<string, string> form, string baseUrl, ref int status, ref string type, out byte[] raw)
		{
			raw = null;
			switch (path)
			{
				case "notice.txt":
				{
					JObject notice = Notice(baseUrl);
					notice["ranking_event"] = Game.RankingNotice();
					return WithNoticeFile(notice);
				}
				case "accountv2/times":
					type = "text/plain";
					raw = Encoding.ASCII.GetBytes(Game.Stamp(DateTime.UtcNow));
					return null;
				case "accountv2/signup/regist":
				{
					string email = Field(form, "email"), password = Field(form, "password");
					if (email.Length == 0 || password.Length == 0) return Result(Codes.REQUIRE_FIELD);
					if (Store.FindEmail(email) != null) return Result(Codes.EXIST_EMAIL);
					Store.AddEmail(email, password, Store.NewUser().user_id);
					return Result(Codes.NO_ERROR);
				}
				case "accountv2/signup/link":
				{
					Store.Login login = Store.FindEmail(Field(form, "email"));
					if (login == null) return Result(Codes.NO_ACCOUNT);
					if (login.password != Field(form, "password")) return Result(Codes.WRONG_PASSWORD);
					return Result(Codes.NO_ERROR);
				}
				case "accountv2/sign/guestv2":
				case "accountv2/sign/facebook":
				case "accountv2/sign/wechat":
					return SignIn(path.Substring(path.LastIndexOf('/') + 1), form);
				case "account/unlink/cancel":
				{
					// Authorization: "Bearer {<app>-<user id>}".
					string auth = Field(form, "Authorization");
					User u = Store.Load(auth.Substring(auth.LastIndexOf('-') + 1).TrimEnd('}'));
					if (u == null) return Result(Codes.NO_ACCOUNT);
					u.unlink_time = null;
					Store.Save(u);
					return Result(Codes.NO_ERROR);
				}
				case "accountv2/privacy_policy/agree":
				{
					User u = Store.Load(Field(form, "user_id"));
					if (u == null) return Result(Codes.NO_ACCOUNT);
					u.privacy_policy = Field(form, "policyversion");
					Store.Save(u);
					return Result(Codes.NO_ERROR);
				}
				case "support/push/regist2":
					return Result(Codes.NO_ERROR);
			}
			string noticeFile = Environment.GetEnvironmentVariable("GAME_NOTICE");
			if (path.StartsWith("notice/") && !string.IsNullOrEmpty(noticeFile) && File.Exists(Path.Combine(Path.GetDirectoryName(noticeFile), path.Substring(7))))
			{
				raw = File.ReadAllBytes(Path.Combine(Path.GetDirectoryName(noticeFile), path.Substring(7)));
				type = "image/png";
				return null;
			}
			status = 404;
			raw = new byte[0];
			type = "text/plain";
			return null;
		}

		static JObject Result(int code)
		{
			return new JObject { ["result"] = code };
		}

		/// <summary>
		/// A guest with an e-mail signs in with the account that e-mail signed up; a guest without one by
		/// its device guid (a new account the first time); Facebook and WeChat by their social id.
		/// </summary>
		JObject SignIn(string kind, Dictionary<string, string> form)
		{
			string userId;
			if (kind == "guestv2")
			{
				string email = Field(form, "email");
				if (email.Length > 0)
				{
					Store.Login login = Store.FindEmail(email);
					if (login == null) return Result(Codes.NO_ACCOUNT);
					userId = login.user_id;
				}
				else
					userId = Store.UserFor("guid:" + Field(form, "guid"));
			}
			else
				userId = Store.UserFor(kind + ":" + Field(form, "socialid"));

			User user = Store.Load(userId);
			if (user.blacklisted) return Result(Codes.BLACK_LIST);
			if (user.unlink_time != null)
			{
				JObject unlink = Result(Codes.REQUESTED_UNLINK);
				unlink["unlink_time"] = Game.Stamp(user.unlink_time.Value);
				return unlink;
			}
			var session = new Session { UserId = userId, EncryptKey = Random32() };
			string key = Random32();
			m_Sessions[key] = session;
			var reply = Result(Codes.NO_ERROR);
			reply["gameserver"] = new JObject
			{
				["user_id"] = userId,
				["session_key"] = key,
				["encrypt_key"] = session.EncryptKey,
				["current_datetime"] = Game.Stamp(DateTime.UtcNow),
			};
			return reply;
		}

		static string Random32()
		{
			var bytes = new byte[16];
			using (var rng = RandomNumberGenerator.Create())
				rng.GetBytes(bytes);
			return BitConverter.ToString(bytes).Replace("-", string.Empty).ToLowerInvariant();
		}

		/// <summary>
		/// The notice/config document (notice.txt), all of it for Network.SetIP: server URLs (Http, Https,
		/// CdnURL, AssetURL and their CN twins are format strings: {0} build, {1} static folder or
		/// platform, {2} asset folder) and the folders under AssetVersion.Android."40500"; neutral
		/// notice parts: system_notice (SystemNotice), game_notice (GameNotice), ranking_event
		/// (RankingEvent; {} here, notice.txt puts Game.RankingNotice there); and the GameSetting notice
		/// keys: no update asked, no review or test server, ads on, no event or season shop, a welcome
		/// and a comeback package (CheerUpShopPopup), an event costume on sale (E1: the party dress worn
		/// for 3 days, 5 tiaras; the price is read by the server alone), a daily bonus of coins.
		/// </summary>
		public static JObject Notice(string baseUrl)
		{
			string cdn = baseUrl + "cdn/{0}/{1}/", asset = baseUrl + "bundle/{0}/{1}/{2}/";
			var daily = new JArray();
			for (int day = 1; day <= 28; day++)
				daily.Add(new JObject { ["money_type"] = 1, ["money_amount"] = 100 * day });
			return new JObject
			{
				["Http"] = baseUrl + "game/",
				["Https"] = baseUrl + "game/",
				["CdnURL"] = cdn,
				["CNCdnURL"] = cdn,
				["AssetURL"] = asset,
				["CNAssetURL"] = asset,
				["AssetVersion"] = new JObject { ["Android"] = new JObject { ["40500"] = new JObject { ["assetversion"] = "1", ["staticversion"] = "1" } } },
				["system_notice"] = new JObject { ["enable"] = 0, ["content"] = "" },
				["game_notice"] = new JArray(),
				["ranking_event"] = new JObject(),
				["latest_version"] = 0,
				["required_version"] = 0,
				["store_url"] = "",
				["review"] = false,
				["test_server"] = false,
				["ads_module"] = true,
				["event_shop"] = new JArray(),
				["welcome_shop"] = ConditionShop("WELCOME_0001"),
				["comeback_shop"] = ConditionShop("COMEBACK_0001"),
				["event_costume"] = new JArray(new JObject { ["code"] = "E1", ["start_date"] = Game.Stamp(DateTime.UtcNow.Date.AddDays(-1)), ["end_date"] = Game.Stamp(DateTime.UtcNow.Date.AddDays(30)), ["expire_days"] = 3, ["price"] = 5, ["contents"] = new JArray("0:CUS_1001") }),
				["daily_bonus"] = daily,
			};
		}

		/// <summary>The notice with the keys of the GAME_NOTICE file in place of its own.</summary>
		public static JObject WithNoticeFile(JObject notice)
		{
			string extra = Environment.GetEnvironmentVariable("GAME_NOTICE");
			if (!string.IsNullOrEmpty(extra))
				notice.Merge(JObject.Parse(File.ReadAllText(extra)), new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
			return notice;
		}

		/// <summary>A conditional shop of the notice (ConditionInappShopV3): its one product in slot1, open from yesterday for 30 days.</summary>
		public static JObject ConditionShop(string product)
		{
			var android = new JObject { ["product_id"] = product.ToLowerInvariant(), ["gemcount"] = 100, ["conycount"] = 10000, ["tiaracount"] = 20, ["energytime"] = 60, ["display_price"] = "4.99", ["usd_price"] = "4.99", ["paymentcode"] = "" };
			return new JObject
			{
				["key"] = new JArray("slot1"),
				["slot1"] = new JObject { ["product_id"] = product, ["area"] = "", ["icon"] = product, ["l_badge"] = 0, ["r_badge"] = 0, ["background"] = 0, ["Android"] = android },
				["start_date"] = Game.Stamp(DateTime.UtcNow.Date.AddDays(-1)),
				["end_date"] = Game.Stamp(DateTime.UtcNow.Date.AddDays(30)),
			};
		}

		// ------------------------------------------------------------------ commands

		/// <summary>
		/// szData = session key (32 characters) + Base64(Rijndael-256 of the request JSON). The answer is
		/// Base64 of the same cipher over {"result","msg","output"}. An unknown session answers 401.
		/// </summary>
		byte[] Command(string cmdPath, Dictionary<string, string> form, out int status, out string note)
		{
			status = 200;
			note = cmdPath;
			string data = Field(form, "szData").Replace(' ', '+');
			Session session;
			if (data.Length < 32 || !m_Sessions.TryGetValue(data.Substring(0, 32), out session))
			{
				status = 401;
				note += " unknown session";
				return new byte[0];
			}
			string json = Crypto.Decrypt(data.Substring(32), session.EncryptKey);
			var request = new Dictionary<string, string>();
			foreach (var p in JObject.Parse(json).Properties())
				request[p.Name] = (string)p.Value;

			string msg;
			int result;
			JObject output = Game.Run(cmdPath, session.UserId, request, out result, out msg);
			note = Game.NameOf(cmdPath) + " user " + session.UserId + " result " + result;
			var reply = new JObject { ["result"] = result, ["msg"] = msg, ["output"] = output };
			return Encoding.ASCII.GetBytes(Crypto.Encrypt(reply.ToString(Newtonsoft.Json.Formatting.None), session.EncryptKey));
		}
	}

	/// <summary>The client's cipher (Crypt.cs): Rijndael with a 256-bit block, CBC, ANSI X9.23, IV of 32 '0'.</summary>
	public static class Crypto
	{
		public const string IV = "00000000000000000000000000000000";

		static RijndaelManaged Cipher()
		{
			return new RijndaelManaged { Padding = PaddingMode.ANSIX923, Mode = CipherMode.CBC, KeySize = 256, BlockSize = 256 };
		}

		public static string Encrypt(string text, string key)
		{
			using (var r = Cipher())
			using (var t = r.CreateEncryptor(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(IV)))
			{
				byte[] plain = Encoding.UTF8.GetBytes(text);
				return Convert.ToBase64String(t.TransformFinalBlock(plain, 0, plain.Length));
			}
		}

		public static string Decrypt(string base64, string key)
		{
			using (var r = Cipher())
			using (var t = r.CreateDecryptor(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(IV)))
			{
				byte[] data = Convert.FromBase64String(base64);
				return Encoding.UTF8.GetString(t.TransformFinalBlock(data, 0, data.Length)).Replace("\0", string.Empty);
			}
		}
	}
}
