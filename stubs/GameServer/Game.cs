// Stand-in for the game server's commands: the 66 paths of ModelManager.MakeUrl, each answering the
// output keys its client handler reads. A request changes the user's record the plainest way the
// client implies (a stage start uses energy, a clear keeps the best score and stars and adds the
// coins the client reports, an upgrade takes its price from the upgrade table it serves, a post
// claim adds what the post holds). No real-money purchase is ever answered as paid.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	/// <summary>Result codes the stand-in answers; the client's Errors enum must give these members these values.</summary>
	public static class Codes
	{
		public const int NO_ERROR = 0;
		public const int REQUIRE_FIELD = 2, NO_ACCOUNT = 3, WRONG_PASSWORD = 5, EXIST_EMAIL = 6, TRY_NEXT = 14;
		public const int BLACK_LIST = 9, REQUESTED_UNLINK = 11;
		public const int NOT_FOUND_PRODUCT = 18, ALREADY_BUY = 20, NOT_EXIST_ITEM = 21;
		public const int NOT_ENOUGHT_COIN = 22, NOT_ENOUGHT_GEM = 23, NOT_ENOUGHT_ENERGY = 24, NOT_ENOUGHT_TIARA = 25, NOT_ENOUGHT_TICKET = 26;
	}

	public partial class Game
	{
		class Fail : Exception
		{
			public readonly int Code;
			public Fail(int code, string msg = "") : base(msg) { Code = code; }
		}

		class Req
		{
			readonly Dictionary<string, string> m_Values;
			public Req(Dictionary<string, string> values) { m_Values = values; }
			public bool Has(string key) { return m_Values.ContainsKey(key); }
			public string Str(string key) { string v; return m_Values.TryGetValue(key, out v) ? v : string.Empty; }
			public int Int(string key) { int n; return int.TryParse(Str(key), out n) ? n : 0; }
			public string[] List(string key, char sep) { return Str(key).Split(new[] { sep }, StringSplitOptions.RemoveEmptyEntries); }
		}

		delegate JObject Handler(User u, Req q);

		readonly StaticFiles m_Data;
		readonly Store m_Store;
		readonly Random m_Random = new Random();
		readonly Dictionary<string, KeyValuePair<string, Handler>> m_Cmds = new Dictionary<string, KeyValuePair<string, Handler>>();
		DateTime m_Now;

		public Game(StaticFiles data, Store store)
		{
			m_Data = data;
			m_Store = store;
			Add("user/", "USER_INFO", UserInfo);
			Add("item/", "ITEM_INFO", (u, q) => new JObject { ["area"] = q.Str("area_id"), ["item"] = ItemsOut(u, q.Str("area_id")) });
			Add("item/upgrade", "ITEM_UPGRADE", (u, q) => Upgrade(u, q, false));
			Add("item/upgrade_free", "ITEM_UPGRADE_FREE", (u, q) => Upgrade(u, q, true));
			Add("stage/", "STAGE_INFO", StageInfo);
			Add("stage/area", "AREA_INFO", (u, q) => new JObject { ["areas"] = new JArray(u.areas.Select(a => new JObject { ["area"] = a, ["stars"] = Stars(u, a) })) });
			Add("stage/buy", "AREA_BUY", AreaBuy);
			Add("user/dailyv2", "DAILY", Daily);
			Add("stage/normal/start", "NORMAL_STAGE_START", (u, q) => StageStart(u, q, false));
			Add("stage/normal/clear/v3", "NORMAL_STAGE_CLEAR", (u, q) => StageClear(u, q, false));
			Add("stage/master/start", "MASTER_STAGE_START", (u, q) => StageStart(u, q, true));
			Add("stage/master/clear/v3", "MASTER_STAGE_CLEAR", (u, q) => StageClear(u, q, true));
			Add("account/merge", "FACEBOOK", (u, q) => new JObject { ["assign_userid"] = u.user_id });
			Add("stage/scorev2", "FRIEND_SCORE", FriendScore);
			Add("shopv3/info", "SHOP_INFO", (u, q) => new JObject { ["product_id"] = q.Str("product_id") });
			foreach (string market in new[] { "tester", "android", "ios", "wechat", "facebook" })
				Add("shopv3/buy/" + market, "SHOP_" + (market == "tester" ? "TESTER" : market.ToUpperInvariant()), Unpaid);
			Add("shopv2/buy/item_160704", "SHOP_ITEM", ShopItem);
			Add("user/reward_codev3", "REWARD_CODE", Plain);
			Add("user/power_ballv4", "POWERBALL_SPIN", (u, q) => PowerBall(u, q, false));
			Add("user/power_ballv3", "POWERBALL_SPIN_FREE", (u, q) => PowerBall(u, q, true));
			Add("user/watch_ads_10007", "WATCH_ADS", Plain);
			Add("user/street_cleaning", "STREET_CLEANING", Plain);
			Add("user/facebook_apprequest", "FACEBOOK_SOCIAL", Plain);
			Add("user/restaurant_income", "DAILY_INCOME", Income);
			Add("user/quest", "QUEST", (u, q) => new JObject { ["trigger"] = TriggersOut(u), ["quest"] = QuestsOut(u, u.quests.Keys) });
			Add("user/quest_trigger", "QUEST_TRIGGER", QuestTrigger);
			Add("user/quest_update", "QUEST_UPDATE", QuestUpdate);
			Add("user/quest_reward", "QUEST_REWARD", QuestReward);
			Add("user/puppyv3", "PUPPY", Puppy);
			Add("user/post", "POST_MAIL", (u, q) => new JObject { ["post_data"] = new JArray() });
			Add("shopv2/buy/custume", "COSTUME_BUY", CostumeBuy);
			Add("shopv2/buy/custume/free", "EVENT_COSTUME_BUY", EventCostumeBuy);
			Add("social/", "SOCIAL", Social);
			Add("social/invitev2", "SOCIAL_INVITE", (u, q) => new JObject { ["user"] = UserOut(u), ["invite"] = Invite() });
			Add("social/gift/sendv2", "SOCIAL_GIFT_SEND", GiftSend);
			Add("social/gift/recive", "SOCIAL_GIFT_RECIVE", GiftReceive);
			Add("shopv2/buy/energy", "VITAMIN_SHOP", EnergyShop);
			Add("stage/challenge", "STAGE_CHALLENGE", (u, q) => Challenge(u, q, false));
			Add("stage/challenge/reset", "STAGE_CHALLENGE_RESET", (u, q) => Challenge(u, q, true));
			Add("user/tv/ads", "TV_ADS", (u, q) => { u.tv_ads++; return Plain(u, q); });
			Add("social/request/timebonus", "REQUEST_TIME_BONUS", Empty);
			Add("social/post/recive", "POST_RECV", PostRecv);
			Add("social/post/recive/all", "POST_ALL_RECV", PostRecvAll);
			Add("user/costume/equip", "COSTUME_EQUIP", Equip);
			Add("user/ingame/event/reward", "CHEFMISSION_REWARD", MissionReward);
			Add("user/restaurant_levelup", "RESTAURANT_LEVELUP", LevelUp);
			Add("user/scenario/test", "SCENARIO_TEST", Empty);
			Add("user/scenario/reward", "SCENARIO_REWARD", ScenarioReward);
			AddRanking();
			Add("shopv2/buy/product", "BUY_RANKING_TICKET", RankingTicket);
			Add("shopv2/compensationads", "COMPENSATION_ADS", Plain);
			Add("user/vod", "ANNIVERSARY_VOD", Empty);
			Add("stage/play_out", "PLAY_OUT", Empty);
			Add("user/advertisement_info", "ADVERTISEMENT_INFO", (u, q) => Ads(u, null));
			Add("user/advertisement_view", "ADVERTISEMENT_VIEW", AdView);
		}

		void Add(string path, string name, Handler h)
		{
			m_Cmds.Add(path, new KeyValuePair<string, Handler>(name, h));
		}

		public int CommandCount { get { return m_Cmds.Count; } }

		public string NameOf(string path)
		{
			KeyValuePair<string, Handler> c;
			return m_Cmds.TryGetValue(path, out c) ? c.Key : "unknown " + path;
		}

		public static string Stamp(DateTime t)
		{
			return t.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		}

		/// <summary>Runs one command for a user. A path it does not know answers result 0 with an empty output.</summary>
		public JObject Run(string path, string userId, Dictionary<string, string> request, out int result, out string msg)
		{
			result = Codes.NO_ERROR;
			msg = string.Empty;
			KeyValuePair<string, Handler> cmd;
			if (!m_Cmds.TryGetValue(path, out cmd))
				return new JObject();
			m_Now = DateTime.UtcNow;
			User u = m_Store.Load(userId);
			Regen(u);
			foreach (List<EventWear> worn in u.event_costumes.Values)
				worn.RemoveAll(e => e.expire_date <= m_Now);
			u.posts.RemoveAll(p => p.expire_date <= m_Now);
			try
			{
				JObject output = cmd.Value(u, new Req(request));
				output["ingame_event_status"] = Missions(u);
				OpenStories(u);
				output["scenario"] = new JObject(u.scenario.Select(p => new JProperty(p.Key, new JObject { ["status"] = p.Value })));
				m_Store.Save(u);
				return output;
			}
			catch (Fail f)
			{
				result = f.Code;
				msg = f.Message;
				return new JObject();
			}
		}

		// ------------------------------------------------------------------ data

		JObject Doc(string name)
		{
			JObject doc;
			return m_Data.Docs.TryGetValue(name, out doc) ? doc : new JObject();
		}

		int Setting(string key)
		{
			return (int)Doc("setting")[key];
		}

		/// <summary>The setting object of a stage in the stage file the CDN serves, or null.</summary>
		JToken StageSetting(string area, int stage, bool master)
		{
			return Doc(area)[master ? "master" : "normal"]?[stage.ToString()]?["setting"];
		}

		// ------------------------------------------------------------------ user record

		/// <summary>Energy refills one unit per energy_charing_time seconds up to max_energy.</summary>
		void Regen(User u)
		{
			int max = Setting("max_energy"), charge = Setting("energy_charing_time");
			if (u.energy >= max)
			{
				u.energy_charge_time = m_Now;
				return;
			}
			int n = (int)((m_Now - u.energy_charge_time).TotalSeconds / charge);
			if (n <= 0) return;
			u.energy = Math.Min(max, u.energy + n);
			u.energy_charge_time = u.energy >= max ? m_Now : u.energy_charge_time.AddSeconds(n * charge);
		}

		/// <summary>The balances as UserData.Update reads them, plus the deltas given as name/value pairs.</summary>
		JObject UserOut(User u, params object[] adds)
		{
			var o = new JObject
			{
				["user_id"] = u.user_id, ["coin"] = u.coin, ["gem"] = u.gem, ["ticket"] = u.ticket,
				["participation_ticket"] = u.participation_ticket, ["energy"] = u.energy, ["heart_point"] = u.heart_point,
				["tiara"] = u.tiara, ["energy_charge_time"] = Stamp(u.energy_charge_time), ["energy_free"] = Stamp(u.energy_free),
				["free_power_ball_time"] = Stamp(u.free_power_ball_time), ["tv_ads"] = new JObject { ["count"] = u.tv_ads },
				["restaurant_time"] = new JArray(u.restaurant_time.Select(p => new JObject { ["area_id"] = p.Key, ["next_time"] = Stamp(p.Value) })),
			};
			for (int i = 0; i + 1 < adds.Length; i += 2)
				o[(string)adds[i]] = JToken.FromObject(adds[i + 1]);
			return o;
		}

		JObject Plain(User u, Req q)
		{
			return new JObject { ["user"] = UserOut(u) };
		}

		static JObject Empty(User u, Req q)
		{
			return new JObject();
		}

		static string Key()
		{
			return Guid.NewGuid().ToString("N");
		}

		static int Stars(User u, string area)
		{
			Dictionary<string, Best> s;
			return u.stages.TryGetValue(area, out s) ? s.Values.Sum(b => b.star) : 0;
		}

		/// <summary>Money by MoneyTypes number (Gem 0, Coin 1, Ticket 2, Energy 3, Tiara 4, Heart 6, PARTICIPATION_TICKET 7).</summary>
		static int Money(User u, int type, int add = 0)
		{
			switch (type)
			{
				case 0: return u.gem += add;
				case 1: return u.coin += add;
				case 2: return u.ticket += add;
				case 3: return u.energy += add;
				case 4: return u.tiara += add;
				case 6: return u.heart_point += add;
				case 7: return u.participation_ticket += add;
			}
			return 0;
		}

		static readonly int[] Short = { Codes.NOT_ENOUGHT_GEM, Codes.NOT_ENOUGHT_COIN, Codes.NOT_ENOUGHT_TICKET, Codes.NOT_ENOUGHT_ENERGY, Codes.NOT_ENOUGHT_TIARA };
		static readonly string[] AddKey = { "add_gem", "add_coin", "add_ticket", "add_energy", "add_tiara", "add_energy_free", "add_heart_point", "add_participation_ticket" };

		/// <summary>Takes every price (money type → amount) or, when one is short, nothing.</summary>
		static void Pay(User u, Dictionary<int, int> prices)
		{
			foreach (var p in prices)
				if (Money(u, p.Key) < p.Value)
					throw new Fail(p.Key < Short.Length ? Short[p.Key] : Codes.NOT_ENOUGHT_COIN);
			foreach (var p in prices)
				Money(u, p.Key, -p.Value);
		}

		static Dictionary<int, int> Price(int type, int amount)
		{
			var d = new Dictionary<int, int>();
			if (amount > 0) d[type] = amount;
			return d;
		}

		static Dictionary<string, Best> Bests(Dictionary<string, Dictionary<string, Best>> all, string area)
		{
			Dictionary<string, Best> s;
			if (!all.TryGetValue(area, out s))
				all[area] = s = new Dictionary<string, Best>();
			return s;
		}

		static string Sha1(object o)
		{
			return StaticFiles.Sha1(System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(o)));
		}

		// ------------------------------------------------------------------ user, areas, stages

		JObject UserInfo(User u, Req q)
		{
			JObject o = UserOut(u);
			var stars = new JObject();
			foreach (string a in u.areas)
				if (Stars(u, a) > 0) stars[a] = Stars(u, a);
			o["user_star_cnt"] = stars;
			// Hashes of the server's own records: when they differ from the client's, it asks again.
			var item = new JObject(); var stage = new JObject(); var mstage = new JObject();
			foreach (string a in u.areas)
			{
				item[a] = Sha1(ItemsOut(u, a));
				stage[a] = Sha1(Bests(u.stages, a));
				mstage[a] = Sha1(Bests(u.mstages, a));
			}
			o["hash"] = new JObject { ["area"] = Sha1(u.areas.Select(a => a + ":" + Stars(u, a))), ["quest"] = Sha1(u.quests), ["item"] = item, ["stage"] = stage, ["mstage"] = mstage };
			o["costume"] = JObject.FromObject(u.costumes);
			o["event_costume"] = new JObject(u.event_costumes.Select(p => new JProperty(p.Key, new JArray(p.Value.Select(e => new JObject { ["id"] = e.id, ["event_code"] = e.event_code, ["expire_date"] = Stamp(e.expire_date) })))));
			o["equip"] = JObject.FromObject(u.equip);
			return o;
		}

		JObject StageInfo(User u, Req q)
		{
			string area = q.Str("area_id");
			var today = m_Now.Date;
			return new JObject
			{
				["area"] = area,
				["stage"] = new JArray(Bests(u.stages, area).Select(p => new JObject { ["stage"] = int.Parse(p.Key), ["score"] = p.Value.score, ["star"] = p.Value.star })),
				["mstages"] = MasterBests(u, area),
				["master_clear"] = MasterClear(u, area) ? 1 : 0,
				["today"] = Stamp(today),
				["master_challenge"] = ChallengeOut(u, area),
			};
		}

		JArray MasterBests(User u, string area)
		{
			return new JArray(Bests(u.mstages, area).Select(p => new JObject { ["stage"] = int.Parse(p.Key), ["score"] = p.Value.score, ["star"] = p.Value.star, ["date"] = Stamp(p.Value.date) }));
		}

		/// <summary>The area's master mode is cleared when each of its master stages has a star.</summary>
		bool MasterClear(User u, string area)
		{
			int count = (Doc(area)["master"] as JObject)?.Count ?? 0;
			Dictionary<string, Best> bests = Bests(u.mstages, area);
			Best b;
			return count > 0 && Enumerable.Range(1, count).All(i => bests.TryGetValue(i.ToString(), out b) && b.star > 0);
		}

		/// <summary>
		/// The day's master area, whose cleared master stages can be won again that day (DailyData's
		/// "master"): the user's areas that have master stages take turns, one a UTC day.
		/// </summary>
		string MasterArea(User u)
		{
			List<string> areas = u.areas.Where(a => (Doc(a)["master"] as JObject)?.Count > 0).ToList();
			return areas.Count == 0 ? string.Empty : areas[(int)(m_Now.Date.Ticks / TimeSpan.TicksPerDay % areas.Count)];
		}

		/// <summary>Today's challenge of the area (its resets, the stages won since the last one); a new day starts a new one.</summary>
		MasterDay Today(User u, string area)
		{
			MasterDay d;
			if (!u.master.TryGetValue(area, out d) || d.day != m_Now.Date)
				u.master[area] = d = new MasterDay { day = m_Now.Date };
			return d;
		}

		/// <summary>The challenge as StageModel.SetMasterChallenge reads it: none ("today" empty) but in the day's master area once cleared.</summary>
		JObject ChallengeOut(User u, string area)
		{
			if (!MasterClear(u, area) || MasterArea(u) != area)
				return new JObject { ["today"] = "", ["reset_count"] = 0, ["stage"] = new JArray() };
			MasterDay d = Today(u, area);
			return new JObject { ["today"] = Stamp(d.day), ["reset_count"] = d.reset_count, ["stage"] = new JArray(d.stages) };
		}

		/// <summary>STAGE_CHALLENGE answers the day's challenge; STAGE_CHALLENGE_RESET opens its won stages again for the area's next reset price in gems (reset1 … reset5).</summary>
		JObject Challenge(User u, Req q, bool reset)
		{
			string area = q.Str("area_id");
			int gem = 0;
			if (reset)
			{
				MasterDay d = Today(u, area);
				JToken info = Doc("area")[area]?["info"];
				gem = (int?)info?["reset" + Math.Min(d.reset_count + 1, 5)] ?? 0;
				Pay(u, Price(0, gem));
				d.reset_count++;
				d.stages.Clear();
			}
			return new JObject { ["user"] = UserOut(u, "add_gem", -gem), ["area"] = area, ["today"] = Stamp(m_Now.Date), ["master_challenge"] = ChallengeOut(u, area) };
		}

		/// <summary>Opening a restaurant: open_type 0-3 picks the prices gem1/cony1 … gem4/cony4 of the area record.</summary>
		JObject AreaBuy(User u, Req q)
		{
			string area = q.Str("area_id");
			JToken open = Doc("area")[area]?["open"];
			if (open == null) throw new Fail(Codes.NOT_EXIST_ITEM);
			string n = (q.Int("open_type") + 1).ToString();
			int gem = (int?)open["gem" + n] ?? 0, coin = (int?)open["cony" + n] ?? 0;
			if (u.areas.Contains(area)) gem = coin = 0;
			var price = Price(0, gem);
			if (coin > 0) price[1] = coin;
			Pay(u, price);
			if (!u.areas.Contains(area)) u.areas.Add(area);
			return new JObject { ["user"] = UserOut(u, "add_gem", -gem, "add_coin", -coin), ["area"] = new JObject { ["area"] = area, ["stars"] = Stars(u, area) } };
		}

		/// <summary>
		/// Uses the stage's energy (none while energy_free lies ahead) and the price of each paid booster
		/// ("item_id" holds their BuyIDs, item:version, from the area's item_shop slots of that mode).
		/// </summary>
		JObject StageStart(User u, Req q, bool master)
		{
			string area = q.Str("area_id");
			int cost = (int?)StageSetting(area, q.Int("stage"), master)?["energy"] ?? 1;
			if (u.energy_free > m_Now) cost = 0;
			if (u.energy < cost) throw new Fail(Codes.NOT_ENOUGHT_ENERGY);

			var used = new JArray();
			Dictionary<int, int> prices = BuyBoosters(u, q, area, master ? "master" : "normal", used);
			if (u.energy >= Setting("max_energy")) u.energy_charge_time = m_Now;
			u.energy -= cost;
			int coins = prices.ContainsKey(1) ? prices[1] : 0, gems = prices.ContainsKey(0) ? prices[0] : 0;
			return new JObject
			{
				["user"] = UserOut(u, "add_energy", -cost, "add_coin", -coins, "add_gem", -gems),
				["use_item"] = used,
				["signed_key"] = Key(),
			};
		}

		/// <summary>
		/// Pays the boosters a round start buys ("item_id": their BuyIDs, item:version, from the area's item_shop
		/// slots <kind>0..2) and lists the bought items in used; answers the price per money type.
		/// </summary>
		Dictionary<int, int> BuyBoosters(User u, Req q, string area, string kind, JArray used)
		{
			var prices = new Dictionary<int, int>();
			JToken slots = Doc("item_shop")[area];
			foreach (string buy in q.List("item_id", '|'))
				for (int i = 0; i < 3 && slots != null; i++)
				{
					JToken s = slots[kind + i];
					if (s == null || (string)s["item_id"] + ":" + (string)s["version"] != buy) continue;
					int type = (int)s["moneytype"];
					prices[type] = (prices.ContainsKey(type) ? prices[type] : 0) + (int)s["price"];
					used.Add((string)s["item_id"]);
					break;
				}
			Pay(u, prices);
			return prices;
		}

		/// <summary>
		/// Keeps the best score and stars of the stage and adds the coins the client reports, and in
		/// normal mode a gem for each star the stage earns for the first time (the result popup shows
		/// one per new star); in master mode the stage's tara_reward for the stars won (1, 2, 3 stars:
		/// its first, second, third number), and a stage won once master mode was cleared is done for
		/// the day. The first win of a stage opens its gift box (event_type GB_0001 gems, GB_0002
		/// coins, GB_0005 tiaras: event_value). Request: area_id, stage, score, coin, and star (when
		/// absent, the stars are counted from the stage's "star" thresholds).
		/// </summary>
		JObject StageClear(User u, Req q, bool master)
		{
			string area = q.Str("area_id");
			int stage = q.Int("stage"), score = q.Int("score"), coin = Math.Max(0, q.Int("coin"));
			int star = q.Int("star");
			if (!q.Has("star"))
			{
				JToken t = StageSetting(area, stage, master)?["star"];
				star = t == null ? 0 : t.Count(x => score >= (int)x);
			}
			Dictionary<string, Best> bests = Bests(master ? u.mstages : u.stages, area);
			if (master && star > 0 && MasterClear(u, area) && MasterArea(u) == area && !Today(u, area).stages.Contains(stage))
				Today(u, area).stages.Add(stage);
			Best b;
			if (!bests.TryGetValue(stage.ToString(), out b))
				bests[stage.ToString()] = b = new Best();
			int gem = master ? 0 : Math.Max(0, star - b.star);
			JToken setting = StageSetting(area, stage, master);
			int tiara = master && star > 0 ? (int?)setting?["tara_reward"]?[Math.Min(star, 3) - 1] ?? 0 : 0;
			u.tiara += tiara;
			if (b.star == 0 && star > 0)
			{
				int value = (int?)setting?["event_value"] ?? 0;
				switch ((string)setting?["event_type"])
				{
					case "GB_0001": u.gem += value; break;
					case "GB_0002": u.coin += value; break;
					case "GB_0005": u.tiara += value; break;
				}
			}
			b.score = Math.Max(b.score, score);
			b.star = Math.Max(b.star, star);
			b.date = m_Now;
			if (star > 0) CountStory(u, "StageClear");
			u.coin += coin;
			u.gem += gem;
			JToken best = master ? (JToken)MasterBests(u, area) : new JArray(new JObject { ["stage"] = stage, ["score"] = b.score, ["star"] = b.star });
			return new JObject { ["user"] = UserOut(u, "add_coin", coin, "add_gem", gem, "add_tiara", tiara), ["best"] = best };
		}

		// ------------------------------------------------------------------ items

		/// <summary>Upgraded levels of an area's items as ItemModel.Update reads them: {"0".."5": {item: level}}.</summary>
		JObject ItemsOut(User u, string area)
		{
			var o = new JObject();
			Dictionary<string, Dictionary<string, int>> funcs;
			u.items.TryGetValue(area, out funcs);
			for (int f = 0; f <= 5; f++)
			{
				Dictionary<string, int> levels = null;
				if (funcs != null) funcs.TryGetValue(f.ToString(), out levels);
				o[f.ToString()] = levels == null ? new JObject() : JObject.FromObject(levels);
			}
			return o;
		}

		/// <summary>Raises one level of item_id/func_id (an item not upgraded yet is at level 1) for the next row's cost1 coins and cost2 gems.</summary>
		JObject Upgrade(User u, Req q, bool free)
		{
			string item = q.Str("item_id"), func = q.Int("func_id").ToString();
			string area = (string)Doc("item_index")[item]?["area"] ?? q.Str("area_id");
			JToken rows = Doc("upgrade_table")[item]?[func];
			if (!u.items.ContainsKey(area)) u.items[area] = new Dictionary<string, Dictionary<string, int>>();
			if (!u.items[area].ContainsKey(func)) u.items[area][func] = new Dictionary<string, int>();
			Dictionary<string, int> levels = u.items[area][func];
			int level = levels.ContainsKey(item) ? levels[item] : 1;
			JToken next = rows?[(level + 1).ToString()];
			if (next == null) throw new Fail(Codes.NOT_EXIST_ITEM);
			int coin = free ? 0 : (int)next["cost1"], gem = free ? 0 : (int)next["cost2"];
			var price = Price(1, coin);
			if (gem > 0) price[0] = gem;
			Pay(u, price);
			levels[item] = level + 1;
			return new JObject
			{
				["user"] = UserOut(u, "add_coin", -coin, "add_gem", -gem),
				["area"] = area,
				["item"] = ItemsOut(u, area),
				["upgrade"] = new JObject { ["item_id"] = item, ["item_lv"] = level + 1, ["func_id"] = q.Int("func_id") },
			};
		}

		/// <summary>An in-game booster bought on its own: the price of its item_shop slot.</summary>
		JObject ShopItem(User u, Req q)
		{
			string id = q.Str("item_id").Split(':')[0];
			JToken slot = Doc("item_shop").Properties().SelectMany(a => ((JObject)a.Value).Properties()).Select(p => p.Value)
				.FirstOrDefault(s => s.Type == JTokenType.Object && (string)s["item_id"] == id);
			if (slot == null) throw new Fail(Codes.NOT_FOUND_PRODUCT);
			Pay(u, Price((int)slot["moneytype"], (int)slot["price"]));
			return new JObject { ["user"] = UserOut(u), ["item"] = id };
		}

		JObject Unpaid(User u, Req q)
		{
			throw new Fail(Codes.NOT_FOUND_PRODUCT);
		}

		// ------------------------------------------------------------------ restaurant income and level

		/// <summary>
		/// The area record's reward: normal&lt;grade&gt; coins, grade by the area's stars against level1-5, then
		/// normal_cooldown seconds; right after its ad_id was watched (ADVERTISEMENT_VIEW), advertisement&lt;grade&gt;
		/// coins and advertisement_cooldown.
		/// </summary>
		JObject Income(User u, Req q)
		{
			string area = q.Str("area_id");
			DateTime next;
			if (u.restaurant_time.TryGetValue(area, out next) && next > m_Now)
				throw new Fail(Codes.TRY_NEXT, Stamp(next));
			JToken reward = Doc("area")[area]?["reward"];
			if (reward == null) throw new Fail(Codes.NOT_EXIST_ITEM);
			int grade = 1;
			for (int g = 1; g <= 5; g++)
				if (Stars(u, area) >= (int)reward["level" + g]) grade = g;
			string ad = (string)reward["ad_id"] ?? string.Empty;
			bool watched = u.ad_pass.ContainsKey(ad) && u.ad_pass[ad] > 0;
			if (watched) u.ad_pass[ad] = 0;
			string kind = watched ? "advertisement" : "normal";
			int coin = (int)reward[kind + grade];
			u.coin += coin;
			u.restaurant_time[area] = m_Now.AddSeconds((int)reward[kind + "_cooldown"]);
			return new JObject { ["user"] = UserOut(u, "add_coin", coin) };
		}

		JObject LevelUp(User u, Req q)
		{
			string area = q.Str("area_id");
			int old = u.restaurant_level.ContainsKey(area) ? u.restaurant_level[area] : 0;
			int level = Math.Max(old, q.Int("level"));
			u.restaurant_level[area] = level;
			var grades = new JArray();
			for (int g = old + 1; g <= level; g++) grades.Add(g);
			var lv = new JObject { ["old_level"] = new JArray(old), ["new_level"] = grades };
			return new JObject { ["user"] = UserOut(u, "restaurant_level", lv) };
		}

		// ------------------------------------------------------------------ quests

		JArray TriggersOut(User u)
		{
			return new JArray(u.triggers.Select(p => new JObject { ["id"] = p.Key, ["count"] = p.Value }));
		}

		static JArray QuestsOut(User u, IEnumerable<string> ids)
		{
			return new JArray(ids.Select(id => new JObject { ["id"] = id, ["count"] = u.quests[id].count, ["status"] = u.quests[id].status }));
		}

		/// <summary>Adds "guest:count|…"; a guest that reaches its quest.json trigger count starts its quests.</summary>
		JObject QuestTrigger(User u, Req q)
		{
			var started = new List<string>();
			foreach (string pair in q.List("trigger", '|'))
			{
				string[] kv = pair.Split(':');
				int n;
				if (kv.Length < 2 || !int.TryParse(kv[1], out n)) continue;
				u.triggers[kv[0]] = (u.triggers.ContainsKey(kv[0]) ? u.triggers[kv[0]] : 0) + n;
				JToken t = Doc("quest")["trigger"]?[kv[0]];
				if (t == null || u.triggers[kv[0]] < (int)t["count"]) continue;
				u.triggers[kv[0]] = 0;
				for (int i = 1; i <= 5; i++)
				{
					string id = (string)t["quest" + i];
					if (id == null || (u.quests.ContainsKey(id) && u.quests[id].status != 0)) continue;
					u.quests[id] = new Quest { count = 0, status = 1 };
					started.Add(id);
				}
			}
			return new JObject { ["trigger"] = TriggersOut(u), ["quest"] = QuestsOut(u, started) };
		}

		/// <summary>Adds "quest:count|…"; a quest that reaches its quest.json count is complete (status 2).</summary>
		JObject QuestUpdate(User u, Req q)
		{
			var changed = new List<string>();
			foreach (string pair in q.List("quest", '|'))
			{
				string[] kv = pair.Split(':');
				int n;
				JToken def = Doc("quest")["quest"]?[kv[0]];
				if (kv.Length < 2 || !int.TryParse(kv[1], out n) || def == null) continue;
				Quest qu;
				if (!u.quests.TryGetValue(kv[0], out qu)) u.quests[kv[0]] = qu = new Quest();
				qu.count += n;
				qu.status = qu.count >= (int)def["count"] ? 2 : 1;
				if (!changed.Contains(kv[0])) changed.Add(kv[0]);
			}
			return new JObject { ["trigger"] = TriggersOut(u), ["quest"] = QuestsOut(u, changed) };
		}

		/// <summary>A complete quest gives its gem, coin and ticket and starts over.</summary>
		JObject QuestReward(User u, Req q)
		{
			string id = q.Str("quest_id");
			JToken def = Doc("quest")["quest"]?[id];
			Quest qu;
			if (def == null || !u.quests.TryGetValue(id, out qu) || qu.status != 2) throw new Fail(Codes.NOT_EXIST_ITEM);
			int gem = (int)def["gem"], coin = (int)def["coin"], ticket = (int)def["ticket"];
			u.gem += gem; u.coin += coin; u.ticket += ticket;
			u.quests[id] = new Quest();
			CountStory(u, "QuestComplete");
			return new JObject
			{
				["user"] = UserOut(u, "add_gem", gem, "add_coin", coin, "add_ticket", ticket),
				["trigger"] = TriggersOut(u),
				["quest"] = QuestsOut(u, new[] { id }),
			};
		}

		// ------------------------------------------------------------------ posts and social

		/// <summary>Posts as OperaterMail reads them: {post_id, title, content, expire_date, icon, reward: [{type, value}]}; the icon is the
		/// first reward's MoneyTypes number.</summary>
		JArray PostsOut(User u)
		{
			return new JArray(u.posts.Select(p => new JObject
			{
				["post_id"] = p.post_id, ["title"] = p.title, ["content"] = p.content, ["expire_date"] = Stamp(p.expire_date),
				["icon"] = p.reward.Keys.FirstOrDefault(), ["reward"] = new JArray(p.reward.Select(r => new JObject { ["type"] = r.Key, ["value"] = r.Value })),
			}));
		}

		static JObject Invite()
		{
			return new JObject { ["today"] = 0, ["invite_total_count"] = 0, ["list"] = new JArray(), ["bonus_tiara"] = 0 };
		}

		/// <summary>The posts waiting in the mailbox come as gift.post_list.</summary>
		JObject Social(User u, Req q)
		{
			return new JObject
			{
				["gift"] = new JObject { ["post_list"] = PostsOut(u), ["today_sent"] = SentToday(u), ["received"] = new JArray(u.gifts.Select(g => new JObject { ["user_id"] = g.Key, ["count"] = g.Value })) },
				["invite"] = Invite(),
			};
		}

		/// <summary>The Facebook friends sent a gift today (UTC day); a new day starts the list over.</summary>
		JArray SentToday(User u)
		{
			if (u.gift_day != m_Now.Date)
			{
				u.gift_day = m_Now.Date;
				u.gift_sent.Clear();
			}
			return new JArray(u.gift_sent);
		}

		/// <summary>
		/// A gift ticket to each target (Facebook ids "id|id") not sent one today; a target who is a user of
		/// this server finds it among the received gifts, under the sender's social_id. The sender earns
		/// facebookgiftcoin coins a gift.
		/// </summary>
		JObject GiftSend(User u, Req q)
		{
			SentToday(u);
			string from = q.Str("social_id");
			int sent = 0;
			foreach (string id in q.List("target", '|'))
			{
				if (u.gift_sent.Contains(id)) continue;
				u.gift_sent.Add(id);
				sent++;
				string friendId = m_Store.Linked("facebook:" + id);
				if (friendId == null || friendId == u.user_id) continue;
				User f = m_Store.Load(friendId);
				int n;
				f.gifts.TryGetValue(from, out n);
				f.gifts[from] = n + 1;
				m_Store.Save(f);
			}
			int coin = sent * Setting("facebookgiftcoin");
			u.coin += coin;
			return new JObject { ["user"] = UserOut(u, "add_coin", coin), ["gift"] = new JObject { ["today_sent"] = SentToday(u) } };
		}

		/// <summary>Every waiting gift becomes a ticket.</summary>
		JObject GiftReceive(User u, Req q)
		{
			int tickets = u.gifts.Values.Sum();
			u.gifts.Clear();
			u.ticket += tickets;
			return new JObject { ["user"] = UserOut(u, "add_ticket", tickets) };
		}

		/// <summary>
		/// The normal-stage scores of the asked Facebook ids ("id|id") who are users of this server:
		/// scores{id: {area: {complete_stage, stage_N: {score}}}}, complete_stage the last stage with stars.
		/// </summary>
		JObject FriendScore(User u, Req q)
		{
			var scores = new JObject();
			foreach (string id in q.List("socialid", '|'))
			{
				string userId = m_Store.Linked("facebook:" + id);
				User f = userId == null ? null : userId == u.user_id ? u : m_Store.Load(userId);
				if (f == null) continue;
				var areas = new JObject();
				foreach (var area in f.stages)
				{
					var o = new JObject { ["complete_stage"] = area.Value.Where(s => s.Value.star > 0).Select(s => int.Parse(s.Key)).DefaultIfEmpty(0).Max() };
					foreach (var stage in area.Value)
						o["stage_" + stage.Key] = new JObject { ["score"] = stage.Value.score };
					areas[area.Key] = o;
				}
				scores[id] = areas;
			}
			return new JObject { ["scores"] = scores };
		}

		/// <summary>Claims posts (what each holds is added) and answers the totals as add_*.</summary>
		JObject Claim(User u, IEnumerable<string> ids, JArray accepted)
		{
			var sum = new int[AddKey.Length];
			foreach (string id in ids)
			{
				Post p = u.posts.FirstOrDefault(x => x.post_id == id);
				if (p == null) continue;
				u.posts.Remove(p);
				accepted.Add(id);
				foreach (var r in p.reward)
					if (r.Key >= 0 && r.Key < sum.Length) sum[r.Key] += r.Value;
			}
			var adds = new List<object>();
			for (int t = 0; t < sum.Length; t++)
			{
				Money(u, t, sum[t]);
				adds.Add(AddKey[t]);
				adds.Add(sum[t]);
			}
			return UserOut(u, adds.ToArray());
		}

		JObject PostRecv(User u, Req q)
		{
			var accepted = new JArray();
			JObject user = Claim(u, new[] { q.Str("post_id") }, accepted);
			if (accepted.Count == 0) throw new Fail(Codes.NOT_EXIST_ITEM);
			return new JObject { ["post_id"] = q.Str("post_id"), ["user"] = user };
		}

		JObject PostRecvAll(User u, Req q)
		{
			var accepted = new JArray();
			JObject user = Claim(u, q.List("post_id", '|'), accepted);
			return new JObject { ["user"] = user, ["accept_post"] = accepted };
		}

		// ------------------------------------------------------------------ shops, costumes, power ball

		/// <summary>A costume of costume_display, bought with its price in tiaras.</summary>
		JObject CostumeBuy(User u, Req q)
		{
			string id = q.Str("cus_id"), part = q.Int("part").ToString();
			JToken item = Doc("costume_display").Properties().SelectMany(s => ((JObject)s.Value).Properties()).Select(p => p.Value)
				.FirstOrDefault(d => (string)d["product"] == id);
			if (item == null) throw new Fail(Codes.NOT_FOUND_PRODUCT);
			if (!u.costumes.ContainsKey(part)) u.costumes[part] = new List<string>();
			if (u.costumes[part].Contains(id)) throw new Fail(Codes.ALREADY_BUY);
			int price = (int)item["price"];
			Pay(u, Price(4, price));
			u.costumes[part].Add(id);
			CountStory(u, "BuyCostume");
			return new JObject { ["user"] = UserOut(u, "add_tiara", -price), ["costume"] = new JObject { [part] = new JArray(id) } };
		}

		/// <summary>
		/// An event costume of the notice's event_costume (event_code its code, cus_id the key Event.code.id, part
		/// one of its contents "part:id"), bought with its price in tiaras: it joins the user's event costumes until
		/// expire_days from now.
		/// </summary>
		JObject EventCostumeBuy(User u, Req q)
		{
			string part = q.Int("part").ToString(), id = q.Str("cus_id").Split('.').Last();
			JToken sale = Server.WithNoticeFile(Server.Notice(string.Empty))["event_costume"]
				.FirstOrDefault(e => (string)e["code"] == q.Str("event_code") && e["contents"].Any(c => (string)c == part + ":" + id));
			if (sale == null) throw new Fail(Codes.NOT_FOUND_PRODUCT);
			int price = (int?)sale["price"] ?? 0;
			Pay(u, Price(4, price));
			if (!u.event_costumes.ContainsKey(part)) u.event_costumes[part] = new List<EventWear>();
			var wear = new EventWear { id = id, event_code = q.Str("event_code"), expire_date = m_Now.AddDays((int)sale["expire_days"]) };
			u.event_costumes[part].Add(wear);
			var bought = new JObject { ["id"] = wear.id, ["event_code"] = wear.event_code, ["expire_date"] = Stamp(wear.expire_date) };
			return new JObject { ["user"] = UserOut(u, "add_tiara", -price), ["event_costume"] = new JObject { [part] = new JArray(bought) } };
		}

		/// <summary>"equips" = "part:id,part:id…" (an event key stands for the id).</summary>
		JObject Equip(User u, Req q)
		{
			foreach (string pair in q.List("equips", ','))
			{
				int colon = pair.IndexOf(':');
				if (colon > 0) u.equip[pair.Substring(0, colon)] = pair.Substring(colon + 1);
			}
			return new JObject();
		}

		/// <summary>
		/// A watched story is played (1). A new one (2) whose scenario.json entry names a gift ({MoneyTypes
		/// number: amount}) sends it as a post (isPostSend 1).
		/// </summary>
		JObject ScenarioReward(User u, Req q)
		{
			string story = q.Str("story");
			int status;
			bool isNew = u.scenario.TryGetValue(story, out status) && status == 2;
			u.scenario[story] = 1;
			JObject gift = Doc("scenario")["story"]?[story]?["gift"] as JObject;
			if (!isNew || gift == null)
				return new JObject { ["isPostSend"] = 0 };
			u.posts.Add(new Post
			{
				post_id = Key(), title = "Story gift", content = "A gift for watching a story.", expire_date = m_Now.AddDays(30),
				reward = gift.Properties().ToDictionary(p => int.Parse(p.Name), p => (int)p.Value),
			});
			return new JObject { ["isPostSend"] = 1 };
		}

		/// <summary>The player did a thing of that StoryOpenKinds kind once more.</summary>
		static void CountStory(User u, string kind)
		{
			int n;
			u.story_counts.TryGetValue(kind, out n);
			u.story_counts[kind] = n + 1;
		}

		/// <summary>
		/// Opens stories as the player plays: a story whose prev_story was played (or that has none) is closed (0) until the
		/// player has done its scenario.json open_kind (a StoryOpenKinds name) open_count times, then new (2).
		/// </summary>
		void OpenStories(User u)
		{
			foreach (JProperty p in ((JObject)Doc("scenario")["story"] ?? new JObject()).Properties())
			{
				int status, prev, done;
				if (u.scenario.TryGetValue(p.Name, out status) && status != 0) continue;
				string before = (string)p.Value["prev_story"];
				if (before != "None" && !(u.scenario.TryGetValue(before, out prev) && prev == 1)) continue;
				string kind = (string)p.Value["open_kind"];
				u.story_counts.TryGetValue(kind ?? string.Empty, out done);
				u.scenario[p.Name] = kind != null && done >= (int)p.Value["open_count"] ? 2 : 0;
			}
		}

		/// <summary>An energy pack of shop_display "10": price gems for charge energy and freetime seconds of free play.</summary>
		JObject EnergyShop(User u, Req q)
		{
			JToken pack = ((JObject)Doc("shop_display")["10"] ?? new JObject()).Properties().Select(p => p.Value)
				.FirstOrDefault(p => (string)p["product_id"] == q.Str("product_id"));
			if (pack == null) throw new Fail(Codes.NOT_FOUND_PRODUCT);
			int price = (int)pack["price"], charge = (int)pack["charge"], free = (int)pack["freetime"];
			Pay(u, Price(0, price));
			u.energy += charge;
			if (free > 0) u.energy_free = (u.energy_free > m_Now ? u.energy_free : m_Now).AddSeconds(free);
			return new JObject { ["user"] = UserOut(u, "add_energy", charge, "add_gem", -price) };
		}

		/// <summary>A product of shop_display "11": its require prices for its reward of participation tickets.</summary>
		JObject RankingTicket(User u, Req q)
		{
			JToken product = ((JObject)Doc("shop_display")["11"] ?? new JObject()).Properties().Select(p => p.Value)
				.FirstOrDefault(p => (string)p["product_id"] == q.Str("product_id"));
			if (product == null) throw new Fail(Codes.NOT_FOUND_PRODUCT);
			var prices = new Dictionary<int, int>();
			string[] names = { "gem", "coin", "ticket", "", "tiara" };
			for (int t = 0; t < names.Length; t++)
				if ((int?)product["require"]?[names[t]] > 0) prices[t] = (int)product["require"][names[t]];
			Pay(u, prices);
			int add = (int?)product["reward"]?["participation_ticket"] ?? 0;
			u.participation_ticket += add;
			return new JObject { ["user"] = UserOut(u, "add_participation_ticket", add) };
		}

		/// <summary>
		/// kind 0 free (power_ballv3: once a day by free_power_ball_time), 1 coins, 2 tickets, priced by
		/// power_ball.json; four numbers of 1-25 are drawn and MATCH_n of the matches is paid out.
		/// </summary>
		JObject PowerBall(User u, Req q, bool timedFree)
		{
			int kind = timedFree ? 0 : q.Int("kind");
			JObject pb = Doc("power_ball");
			if (timedFree)
			{
				if (u.free_power_ball_time > m_Now) throw new Fail(Codes.TRY_NEXT, Stamp(u.free_power_ball_time));
				u.free_power_ball_time = m_Now.AddDays(1);
			}
			else if (kind == 0) UsePass(u, "AD_1001");
			else if (kind == 1) Pay(u, Price(1, (int)pb["SPIN_COIN"]["value"]));
			else if (kind == 2) Pay(u, Price(2, (int)pb["SPIN_TICKET"]["value"]));
			CountMission(u, q);
			CountStory(u, "LuckyBall");
			var drawn = Enumerable.Range(1, 25).OrderBy(x => m_Random.Next()).Take(4).ToList();
			int match = q.List("numbers", '|').Count(n => drawn.Contains(int.TryParse(n, out int v) ? v : -1));
			var extra = new List<object> { "add_heart_point", 0, "box_gem", 0 };
			JToken prize = match > 0 ? pb["MATCH_" + match] : null;
			if (prize != null)
			{
				string[] names = { "Gem", "Coin", "Ticket", "Energy", "Tiara", "FreeEngrgy", "Heart", "PARTICIPATION_TICKET" };
				int type = Array.IndexOf(names, (string)prize["type"]), value = (int)prize["value"];
				Money(u, type, value);
				if (type >= 0) { extra.Add(AddKey[type]); extra.Add(value); }
			}
			return new JObject
			{
				["user"] = UserOut(u, extra.ToArray()),
				["spin"] = new JObject { ["kind"] = kind, ["match"] = match, ["result"] = new JArray(drawn) },
			};
		}

		// ------------------------------------------------------------------ login calendar, pets, rewarded ads

		/// <summary>
		/// The first call of a UTC day claims the next day of the notice's calendar (new 1); later calls show it again (new 0). "master" is the day's master area.
		/// A player who claims after ComebackAway days or more away starts the seven-day comeback card (comeback_info: day 1); each later day's claim stamps the next day, and the day after the seventh ends it.
		/// </summary>
		JObject Daily(User u, Req q)
		{
			var adds = new List<object>();
			bool claim = u.daily_date < m_Now.Date;
			if (claim)
			{
				if (u.daily_days > 0 && (m_Now.Date - u.daily_date).TotalDays >= ComebackAway)
					u.comeback_day = 1;
				else if (u.comeback_day > 0)
					u.comeback_day = u.comeback_day < 7 ? u.comeback_day + 1 : 0;
				JToken bonus = Server.Notice(string.Empty)["daily_bonus"][u.daily_days % 28];
				int type = (int)bonus["money_type"], amount = (int)bonus["money_amount"];
				Money(u, type, amount);
				adds.Add(AddKey[type]);
				adds.Add(amount);
				u.daily_days++;
				u.daily_date = m_Now.Date;
			}
			var o = new JObject { ["user"] = UserOut(u, adds.ToArray()), ["bonus"] = new JObject { ["id"] = (u.daily_days - 1) % 28, ["new"] = claim ? 1 : 0, ["master"] = MasterArea(u) } };
			if (u.comeback_day > 0)
				o["comeback_info"] = new JObject { ["day"] = u.comeback_day, ["new"] = claim ? 1 : 0 };
			return o;
		}

		const int ComebackAway = 7;

		/// <summary>
		/// Playing with a pet (PetPlayTypes): 1000, 5000 or 10000 coins, or a free play an ad earned, give a
		/// tenth of the price (100 for a free play) in heart points; every 1000 points open a box of 5 gems.
		/// </summary>
		JObject Puppy(User u, Req q)
		{
			int type = q.Int("type");
			int[] prices = { 1000, 5000, 10000, 0, 0 };
			if (type < 0 || type >= prices.Length) throw new Fail(Codes.NOT_FOUND_PRODUCT);
			if (type >= 3) UsePass(u, type == 3 ? "AD_1002" : "AD_1003");
			else Pay(u, Price(1, prices[type]));
			CountMission(u, q);
			int heart = type >= 3 ? 100 : prices[type] / 10, box = 0;
			u.heart_point += heart;
			if (u.heart_point >= 1000)
			{
				u.heart_point -= 1000;
				box = 5;
				u.gem += box;
			}
			return new JObject { ["user"] = UserOut(u, "add_coin", -prices[type], "add_heart_point", heart, "box_gem", box), ["advertisement"] = Ads(u, null) };
		}

		/// <summary>Ads counted per day with a reward per view (moneytype, moneyamount): the store's energy and tiara, and the day's list.</summary>
		static readonly Dictionary<string, int[][]> DayAds = new Dictionary<string, int[][]>
		{
			["AD_2001"] = new[] { new[] { 3, 1 }, new[] { 3, 1 }, new[] { 3, 1 } },
			["AD_2002"] = new[] { new[] { 4, 1 }, new[] { 4, 1 }, new[] { 4, 1 } },
			["AD_2003"] = new[] { new[] { 1, 100 }, new[] { 0, 1 }, new[] { 1, 200 }, new[] { 3, 1 }, new[] { 1, 300 }, new[] { 4, 1 }, new[] { 0, 3 } },
		};
		/// <summary>Ads that earn a free play (pass): the power ball's spin, the dog's and Looloo's play.</summary>
		static readonly string[] FreeAds = { "AD_1001", "AD_1002", "AD_1003" };
		const int FreeAdLimit = 3;

		int Seen(User u, string id)
		{
			if (u.ads_date != m_Now.Date)
			{
				u.ads_date = m_Now.Date;
				u.ads.Clear();
				u.ad_pass.Clear();
			}
			return u.ads.ContainsKey(id) ? u.ads[id] : 0;
		}

		/// <summary>The ads' state as AdvertisementInfo reads it: "days" and "free" by ad id, each with its reset time (next UTC midnight); only is one ad id or null for all.</summary>
		JObject Ads(User u, string only)
		{
			string reset = Stamp(m_Now.Date.AddDays(1));
			var days = new JObject { ["resettime"] = reset };
			var free = new JObject { ["resettime"] = reset };
			foreach (var ad in DayAds)
			{
				if (only != null && only != ad.Key) continue;
				var next = new JObject();
				for (int i = 0; i < ad.Value.Length; i++)
					next[(i + 1).ToString()] = new JObject { ["moneytype"] = ad.Value[i][0], ["moneyamount"] = ad.Value[i][1] };
				days[ad.Key] = new JObject { ["count"] = Seen(u, ad.Key), ["limit"] = ad.Value.Length, ["next"] = next };
			}
			foreach (string id in FreeAds)
				if (only == null || only == id)
					free[id] = new JObject { ["count"] = Seen(u, id), ["limit"] = FreeAdLimit, ["pass"] = u.ad_pass.ContainsKey(id) ? u.ad_pass[id] : 0 };
			return new JObject { ["days"] = days, ["free"] = free };
		}

		/// <summary>An ad watched to the end (ad_id): a day ad pays its next reward, a free ad earns a free play, a restaurant's income ad (area.json reward.ad_id) its next income at the ad rate.</summary>
		JObject AdView(User u, Req q)
		{
			string id = q.Str("ad_id");
			int seen = Seen(u, id);
			var adds = new List<object>();
			if (DayAds.ContainsKey(id))
			{
				if (seen >= DayAds[id].Length) throw new Fail(Codes.TRY_NEXT, Stamp(m_Now.Date.AddDays(1)));
				int[] reward = DayAds[id][seen];
				Money(u, reward[0], reward[1]);
				adds.Add(AddKey[reward[0]]);
				adds.Add(reward[1]);
			}
			else if (Array.IndexOf(FreeAds, id) >= 0)
			{
				if (seen >= FreeAdLimit) throw new Fail(Codes.TRY_NEXT, Stamp(m_Now.Date.AddDays(1)));
				u.ad_pass[id] = 1;
			}
			else if (id.Length > 0 && Doc("area").Properties().Any(a => (string)a.Value["reward"]?["ad_id"] == id))
				u.ad_pass[id] = 1;
			else throw new Fail(Codes.NOT_FOUND_PRODUCT);
			u.ads[id] = seen + 1;
			return new JObject { ["user"] = UserOut(u, adds.ToArray()), ["advertisement"] = Ads(u, id) };
		}

		/// <summary>The chef mission the server runs: a weekly event counted by each pet play and power ball spin that names its code (ingame_evt_code); its reward comes as a post.</summary>
		const string Mission = "CM_0001";
		const int MissionMax = 2;

		/// <summary>The running chef missions as InGameEvent reads them (every answer carries them): status 1 running, 2 reward ready, 0 claimed.</summary>
		JObject Missions(User u)
		{
			int count;
			u.missions.TryGetValue(Mission, out count);
			int status = count < 0 ? 0 : count >= MissionMax ? 2 : 1;
			DateTime end = m_Now.Date.AddDays(7 - (int)m_Now.DayOfWeek);
			return new JObject
			{
				[Mission] = new JObject
				{
					["event_code"] = Mission, ["resource_id"] = Mission, ["title"] = "Pet and ball week",
					["explain"] = "Play with a pet or spin the power ball twice.", ["area"] = "ALL", ["status"] = status,
					["count"] = count < 0 ? MissionMax : count, ["max_count"] = MissionMax, ["end_date"] = Stamp(end),
					["reward"] = new JArray(new JObject { ["type"] = 0, ["value"] = 5 }),
				},
			};
		}

		void CountMission(User u, Req q)
		{
			int count;
			u.missions.TryGetValue(Mission, out count);
			if (q.List("ingame_evt_code", '|').Contains(Mission) && count >= 0 && count < MissionMax)
				u.missions[Mission] = count + 1;
		}

		/// <summary>A finished mission (ingame_evt_code) sends its reward to the mailbox.</summary>
		JObject MissionReward(User u, Req q)
		{
			int count;
			u.missions.TryGetValue(Mission, out count);
			if (q.Str("ingame_evt_code") != Mission || count < MissionMax) throw new Fail(Codes.NOT_EXIST_ITEM);
			u.missions[Mission] = -1;
			u.posts.Add(new Post
			{
				post_id = Mission, title = "Chef mission", content = "Pet and ball week", expire_date = m_Now.AddDays(30),
				reward = new Dictionary<int, int> { [0] = 5 },
			});
			return new JObject();
		}

		/// <summary>Uses the free play a watched ad earned.</summary>
		void UsePass(User u, string id)
		{
			Seen(u, id);
			if (!u.ad_pass.ContainsKey(id) || u.ad_pass[id] == 0) throw new Fail(Codes.TRY_NEXT, Stamp(m_Now.Date.AddDays(1)));
			u.ad_pass[id] = 0;
		}
	}
}
