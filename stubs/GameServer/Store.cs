// Stand-in for the game server's storage: accounts (e-mail and password, device and social links) and
// one JSON file per user in the state folder, so what a request changes comes back in the next answer.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace GameServer
{
	public class User
	{
		public string user_id;
		public int coin = 1000, gem = 10, ticket = 3, participation_ticket, energy, heart_point, tiara = 20, tv_ads;
		public DateTime energy_charge_time, energy_free, free_power_ball_time;
		/// <summary>Opened areas. Their stars are the sum of the normal-stage stars.</summary>
		public List<string> areas = new List<string> { "A_0003" };
		/// <summary>area → stage → best; master stages keep their play date.</summary>
		public Dictionary<string, Dictionary<string, Best>> stages = new Dictionary<string, Dictionary<string, Best>>();
		public Dictionary<string, Dictionary<string, Best>> mstages = new Dictionary<string, Dictionary<string, Best>>();
		/// <summary>area → the day's master challenge once the area's master stages are cleared.</summary>
		public Dictionary<string, MasterDay> master = new Dictionary<string, MasterDay>();
		/// <summary>area → func id ("0" operation … "5" bonus) → item → level, for upgraded items.</summary>
		public Dictionary<string, Dictionary<string, Dictionary<string, int>>> items = new Dictionary<string, Dictionary<string, Dictionary<string, int>>>();
		public Dictionary<string, int> triggers = new Dictionary<string, int>();
		public Dictionary<string, Quest> quests = new Dictionary<string, Quest>();
		public List<Post> posts = new List<Post>();
		/// <summary>CostumeParts number → owned costume ids (the four defaults from the start), and the worn id (or event key) per part.</summary>
		public Dictionary<string, List<string>> costumes = new Dictionary<string, List<string>> { ["0"] = new List<string> { "CUS_1000" }, ["1"] = new List<string> { "CUS_2000" }, ["2"] = new List<string> { "CUS_3000" }, ["3"] = new List<string> { "CUS_5000" } };
		/// <summary>CostumeParts number → event costumes owned until their expire_date.</summary>
		public Dictionary<string, List<EventWear>> event_costumes = new Dictionary<string, List<EventWear>>();
		public Dictionary<string, string> equip = new Dictionary<string, string> { ["0"] = "CUS_1000", ["1"] = "CUS_2000", ["2"] = "CUS_3000", ["3"] = "CUS_5000" };
		public Dictionary<string, DateTime> restaurant_time = new Dictionary<string, DateTime>();
		public Dictionary<string, int> restaurant_level = new Dictionary<string, int>();
		/// <summary>Rewarded ads seen on ads_date (UTC day) by ad id, and the free plays they earned; the days claimed of the login calendar and the day of the last claim.</summary>
		public DateTime ads_date, daily_date;
		public Dictionary<string, int> ads = new Dictionary<string, int>(), ad_pass = new Dictionary<string, int>();
		public int daily_days;
		/// <summary>The day of the comeback stamp card (1-7) a player back after days away is on; 0 for none.</summary>
		public int comeback_day;
		/// <summary>Chef mission code → its count, -1 once its reward is claimed.</summary>
		public Dictionary<string, int> missions = new Dictionary<string, int>();
		public Ranking ranking = new Ranking();
		/// <summary>Story → StoryStatus number (0 closed, 1 played, 2 new); a story not named is locked.</summary>
		public Dictionary<string, int> scenario = new Dictionary<string, int>();
		/// <summary>StoryOpenKinds name → how often the player did it (the stories' open conditions).</summary>
		public Dictionary<string, int> story_counts = new Dictionary<string, int>();
		/// <summary>A blocked account; an account whose deletion was asked, final at unlink_time.</summary>
		public bool blacklisted;
		public DateTime? unlink_time;
		/// <summary>The privacy policy version the player agreed to at the title.</summary>
		public string privacy_policy;
		/// <summary>Friends' gift tickets waiting, by the sender's Facebook id; the Facebook ids sent one on gift_day (UTC day).</summary>
		public Dictionary<string, int> gifts = new Dictionary<string, int>();
		public DateTime gift_day;
		public List<string> gift_sent = new List<string>();
	}

	/// <summary>A user's part in the ranking event (event_code; a new event starts it over).</summary>
	public class Ranking
	{
		public string event_code;
		public bool registered;
		public string nickname = string.Empty;
		public int photo;
		/// <summary>Ranking areas played: their stages with medals (star) and score.</summary>
		public Dictionary<string, RankingArea> areas = new Dictionary<string, RankingArea>();
		/// <summary>Medal mission steps reached (1-7).</summary>
		public List<int> steps = new List<int>();
		/// <summary>The stage started and not yet ended ("area:stage") and its signed key.</summary>
		public string playing, signed_key;
		/// <summary>Rewards collected after the event: "medal" for the medal ranking, area ids for the score rankings.</summary>
		public List<string> rewarded = new List<string>();
	}

	public class RankingArea
	{
		public Dictionary<string, Best> stages = new Dictionary<string, Best>();
		/// <summary>When the fifth stage was won: the player became the area's champion then.</summary>
		public DateTime? champion;
	}

	public class EventWear { public string id, event_code; public DateTime expire_date; }
	public class Best { public int score, star; public DateTime date; }
	/// <summary>A day of master challenges: the resets bought that day and the master stages won since the last one.</summary>
	public class MasterDay { public DateTime day; public int reset_count; public List<int> stages = new List<int>(); }
	public class Quest { public int count, status; }
	public class Post
	{
		public string post_id, title, content;
		public DateTime expire_date;
		/// <summary>MoneyTypes number → amount.</summary>
		public Dictionary<int, int> reward = new Dictionary<int, int>();
	}

	public class Store
	{
		public class Login { public string password, user_id; }
		class Accounts
		{
			public int next_id = 1001;
			public Dictionary<string, Login> emails = new Dictionary<string, Login>();
			/// <summary>"guid:…", "facebook:…", "wechat:…" → user id.</summary>
			public Dictionary<string, string> links = new Dictionary<string, string>();
		}

		static readonly JsonSerializerSettings Json = new JsonSerializerSettings { DateFormatString = "yyyy-MM-dd HH:mm:ss", Formatting = Formatting.Indented, ObjectCreationHandling = ObjectCreationHandling.Replace };
		readonly string m_Dir;
		readonly int m_MaxEnergy;
		readonly Accounts m_Accounts;

		public Store(string dir, int maxEnergy)
		{
			m_Dir = dir;
			m_MaxEnergy = maxEnergy;
			Directory.CreateDirectory(dir);
			string path = Path.Combine(dir, "accounts.json");
			m_Accounts = File.Exists(path) ? JsonConvert.DeserializeObject<Accounts>(File.ReadAllText(path), Json) : new Accounts();
		}

		void SaveAccounts()
		{
			File.WriteAllText(Path.Combine(m_Dir, "accounts.json"), JsonConvert.SerializeObject(m_Accounts, Json));
		}

		public Login FindEmail(string email)
		{
			Login login;
			return m_Accounts.emails.TryGetValue(email.ToLowerInvariant(), out login) ? login : null;
		}

		public void AddEmail(string email, string password, string userId)
		{
			m_Accounts.emails[email.ToLowerInvariant()] = new Login { password = password, user_id = userId };
			SaveAccounts();
		}

		/// <summary>The user linked to a device or social id, a new one the first time.</summary>
		public string UserFor(string link)
		{
			string id;
			if (!m_Accounts.links.TryGetValue(link, out id))
			{
				id = NewUser().user_id;
				m_Accounts.links[link] = id;
				SaveAccounts();
			}
			return id;
		}

		/// <summary>The user linked to a device or social id, or null.</summary>
		public string Linked(string link)
		{
			string id;
			return m_Accounts.links.TryGetValue(link, out id) ? id : null;
		}

		/// <summary>A new player: full energy, some coins, gems and tiaras, the first restaurant open and a welcome post.</summary>
		public User NewUser()
		{
			DateTime now = DateTime.UtcNow;
			var u = new User
			{
				user_id = (m_Accounts.next_id++).ToString(),
				energy = m_MaxEnergy,
				energy_charge_time = now,
				energy_free = new DateTime(2000, 1, 1),
				free_power_ball_time = now,
			};
			u.posts.Add(new Post
			{
				post_id = "1", title = "Welcome!", content = "A gift to start your restaurants.",
				expire_date = now.AddDays(30), reward = new Dictionary<int, int> { [0] = 10 },
			});
			SaveAccounts();
			Save(u);
			return u;
		}

		string UserPath(string id)
		{
			return Path.Combine(m_Dir, "user-" + id + ".json");
		}

		public User Load(string id)
		{
			string path = UserPath(id);
			return File.Exists(path) ? JsonConvert.DeserializeObject<User>(File.ReadAllText(path), Json) : null;
		}

		/// <summary>Every user the state folder holds.</summary>
		public IEnumerable<User> Users()
		{
			foreach (string path in Directory.GetFiles(m_Dir, "user-*.json"))
				yield return JsonConvert.DeserializeObject<User>(File.ReadAllText(path), Json);
		}

		public void Save(User u)
		{
			File.WriteAllText(UserPath(u.user_id), JsonConvert.SerializeObject(u, Json));
		}
	}
}
