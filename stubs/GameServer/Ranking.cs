// Stand-in for the game server's ranking event: the notice's "ranking_event" and the RANKING_* commands.
// GAME_RANKING_EVENT (read when the server starts) says whether an event runs: "on", it started yesterday
// and its play ends in a week, then it pays its rewards for two days; "reward", its play ended yesterday
// and it pays its rewards until tomorrow; anything else, no event ({} in the notice).
// The event opens three restaurants, each with five stages made from the static data. A player registers
// with a profile picture; a stage costs a participation ticket; a round's medals (goals reached) and score
// win the stage, the stages in turn; the player who wins an area's fifth stage becomes its champion. Medals
// reach the medal missions, which pay at once; after the play days the medal ranking and each area's
// score ranking pay by rank. Rankings and champions are made of the users this server holds.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Game
	{
		public const string RankingCode = "RK_0001";
		public static readonly string[] RankingAreas = { "A_0003", "A_0004", "A_0001" };
		const int RankingStages = 5;
		const int NOT_ENOUGHT_PARTICIPATION = 27, MISMATCH_TRY_STAGE = 28, RANKING_CLOSE = 29, RANKING_FINSHED = 30,
			RANKING_NOT_OPEN_AREA = 31, RANKING_NOT_REGIST = 32, RANKING_NOT_TRYING_MODE = 33, RANKING_REGISTERED = 34;

		/// <summary>Medal ranking and area score ranking prizes, gems or tiaras (a leaderboard row draws no other): up to a rank (0: every rank after), gem, coin, tiara.</summary>
		static readonly int[][] MedalPrizes = { new[] { 1, 30, 0, 5 }, new[] { 3, 20, 0, 0 }, new[] { 10, 10, 0, 0 }, new[] { 0, 5, 0, 0 } };
		static readonly int[][] ScorePrizes = { new[] { 1, 10, 0, 0 }, new[] { 3, 5, 0, 0 }, new[] { 0, 2, 0, 0 } };
		/// <summary>Medal missions: medals to reach, then gem, coin, tiara.</summary>
		static readonly int[][] MedalGoals = { new[] { 1, 0, 100, 0 }, new[] { 5, 2, 0, 0 }, new[] { 10, 0, 500, 0 }, new[] { 20, 5, 0, 0 },
			new[] { 30, 0, 0, 3 }, new[] { 45, 10, 0, 0 }, new[] { 60, 0, 0, 10 } };
		/// <summary>An area's fifth stage won: gem, coin, tiara.</summary>
		static readonly int[] ClearPrize = { 5, 500, 0 };

		readonly string m_RankingMode = Environment.GetEnvironmentVariable("GAME_RANKING_EVENT");

		void AddRanking()
		{
			Add("ranking/", "RANKING_INFO", RankingInfo);
			Add("ranking/rank", "RANKING_RANK", RankingRank);
			Add("ranking/pool", "RANKING_POOL", (u, q) =>
			{
				RankingOpen(false);
				return new JObject { ["winner_history"] = Champions(u), ["ranking_stage"] = RankingStage(u) };
			});
			Add("ranking/stage/start", "RANKING_STAGE_START", RankingStart);
			Add("ranking/stage/end/v3", "RANKING_STAGE_END", RankingEnd);
			Add("ranking/regist", "RANKING_REGIST", RankingRegist);
			Add("ranking/reward", "RANKING_GET_REWARD", (u, q) => RankingPay(u, "medal"));
			Add("ranking/reward/score", "RANKING_GET_REWARD_SCORE", (u, q) => RankingPay(u, q.Str("area_id")));
		}

		// ------------------------------------------------------------------ the event

		/// <summary>Start, end of play and end of the reward days, around the server's day; false when no event runs.</summary>
		bool RankingTimes(DateTime now, out DateTime start, out DateTime finish, out DateTime reward)
		{
			start = finish = reward = DateTime.MinValue;
			if (m_RankingMode == "on") { start = now.Date.AddDays(-1); finish = now.Date.AddDays(7); }
			else if (m_RankingMode == "reward") { start = now.Date.AddDays(-8); finish = now.Date.AddDays(-1); }
			else return false;
			reward = finish.AddDays(2);
			return true;
		}

		/// <summary>Fails RANKING_CLOSE outside the event; with play, RANKING_FINSHED once its play days are over.</summary>
		void RankingOpen(bool play)
		{
			DateTime start, finish, reward;
			if (!RankingTimes(m_Now, out start, out finish, out reward) || m_Now < start || m_Now >= reward) throw new Fail(RANKING_CLOSE);
			if (play && m_Now >= finish) throw new Fail(RANKING_FINSHED);
		}

		bool RankingPaying()
		{
			DateTime start, finish, reward;
			return RankingTimes(m_Now, out start, out finish, out reward) && m_Now >= finish && m_Now < reward;
		}

		static JObject Prize(int gem, int coin, int tiara, int rank = 0)
		{
			return new JObject { ["rank"] = rank, ["gem"] = gem, ["coin"] = coin, ["ticket"] = 0, ["tiara"] = tiara, ["energy"] = 0, ["energy_free"] = 0 };
		}

		static JObject PrizeTable(int[][] prizes)
		{
			var bonus = new JObject();
			for (int i = 0; i + 1 < prizes.Length; i++)
				bonus[(i + 1).ToString()] = Prize(prizes[i][1], prizes[i][2], prizes[i][3], prizes[i][0]);
			int[] other = prizes[prizes.Length - 1];
			return new JObject { ["bonus_reward"] = bonus, ["other_reward"] = Prize(other[1], other[2], other[3]) };
		}

		/// <summary>The notice's "ranking_event" (RankingEvent.Init): {} when no event runs.</summary>
		public JObject RankingNotice()
		{
			DateTime start, finish, reward;
			if (!RankingTimes(DateTime.UtcNow, out start, out finish, out reward))
				return new JObject();
			var medals = new JObject();
			for (int i = 0; i < MedalGoals.Length; i++)
			{
				medals["goal" + (i + 1)] = MedalGoals[i][0];
				medals["reward" + (i + 1)] = Prize(MedalGoals[i][1], MedalGoals[i][2], MedalGoals[i][3]);
			}
			var e = new JObject
			{
				["event_code"] = RankingCode, ["start_time"] = Stamp(start), ["finsh_time"] = Stamp(finish), ["reward_time"] = Stamp(reward),
				["theme"] = new JArray(RankingAreas), ["rank_reward_result"] = PrizeTable(MedalPrizes), ["medal_reward_result"] = medals,
			};
			foreach (string area in RankingAreas)
			{
				var a = new JObject { ["reward"] = Prize(ClearPrize[0], ClearPrize[1], ClearPrize[2]), ["score-reward"] = PrizeTable(ScorePrizes) };
				for (int stage = 1; stage <= RankingStages; stage++)
					a[stage.ToString()] = RankingStageData(area);
				e[area] = a;
			}
			return e;
		}

		/// <summary>
		/// A ranking stage (RankingStageInfo): a 40 s round whose five goals are 15 points apart, no miss
		/// allowed to count; one phase where guests come every 3 s and order one of the goods the area's
		/// first normal stage orders, the guests of that stage and the first ones of guest.json taking turns (two
		/// at least: the client never draws the same guest twice in a row).
		/// </summary>
		JObject RankingStageData(string area)
		{
			var goods = new JObject();
			var guests = new List<string>();
			foreach (JProperty stage in ((JObject)Doc(area)["normal"] ?? new JObject()).Properties().Take(1))
				foreach (JProperty order in ((JObject)stage.Value["orders"] ?? new JObject()).Properties())
				{
					if (!guests.Contains((string)order.Value["guest"])) guests.Add((string)order.Value["guest"]);
					foreach (JToken g in order.Value["order"]) goods[(string)g] = 1;
				}
			foreach (JProperty g in Doc("guest").Properties())
				if (guests.Count < 2 && !guests.Contains(g.Name)) guests.Add(g.Name);
			var phase = new JObject
			{
				["income_count"] = 10, ["income_time"] = 3, ["wait_time"] = 30, ["goods"] = goods,
				["guests"] = new JArray(guests.Select(id => new JObject { ["id"] = id, ["order1"] = 1, ["order2"] = 0, ["order3"] = 0, ["hurdle"] = 0 })),
			};
			return new JObject
			{
				["area_id"] = area, ["goal"] = new JArray(15, 30, 45, 60, 75), ["playtime"] = 40, ["miss"] = 0,
				["phases"] = new JObject { ["0"] = phase },
			};
		}

		// ------------------------------------------------------------------ a player's part

		static Ranking RankingOf(User u)
		{
			if (u.ranking.event_code != RankingCode)
				u.ranking = new Ranking { event_code = RankingCode };
			return u.ranking;
		}

		static RankingArea AreaOf(Ranking r, string area)
		{
			RankingArea a;
			if (!r.areas.TryGetValue(area, out a))
				r.areas[area] = a = new RankingArea();
			return a;
		}

		static int Medals(Ranking r)
		{
			return r.areas.Values.Sum(a => a.stages.Values.Sum(b => b.star));
		}

		static int Score(Ranking r, string area)
		{
			RankingArea a;
			return r.areas.TryGetValue(area, out a) ? a.stages.Values.Sum(b => b.score) : 0;
		}

		/// <summary>Normal stages of an area the player has cleared (a star or more).</summary>
		static int Cleared(User u, string area)
		{
			Dictionary<string, Best> s;
			return u.stages.TryGetValue(area, out s) ? s.Values.Count(b => b.star > 0) : 0;
		}

		int NormalStages(string area)
		{
			return ((JObject)Doc(area)["normal"] ?? new JObject()).Count;
		}

		/// <summary>An event area is open to a player who opened the restaurant and cleared each of its normal stages (an area the data gives no stage stays closed).</summary>
		bool AreaOpen(User u, string area)
		{
			return RankingAreas.Contains(area) && u.areas.Contains(area) && NormalStages(area) > 0 && Cleared(u, area) >= NormalStages(area);
		}

		/// <summary>
		/// ranking_stage as RankingEvent.SetUserInfoRankingStage reads it: registration, the prizes done
		/// and per area its status (PLAY: stages left, FINSH: all five won, UNLOCK: not open to the player),
		/// the stages won ("finsh", also the next stage's index) and their medals and scores ("current").
		/// </summary>
		JObject RankingStage(User u)
		{
			Ranking r = RankingOf(u);
			// A prize is done once collected; a player who never registered has none to collect.
			var o = new JObject
			{
				["Registered"] = r.registered ? 1 : 0, ["nickname"] = r.nickname, ["photo"] = r.photo,
				["reward_complete"] = r.rewarded.Contains("medal") || !r.registered ? 1 : 0,
			};
			foreach (string area in RankingAreas)
			{
				RankingArea a = AreaOf(r, area);
				if (r.rewarded.Contains(area) || !r.registered)
					o["reward_" + area + "_complete"] = 1;
				string status = a.stages.Count >= RankingStages ? "FINSH" : AreaOpen(u, area) ? "PLAY" : "UNLOCK";
				o[area] = new JObject { ["bonus_status"] = status, ["finsh"] = a.stages.Count, ["current"] = Won(a) };
			}
			return o;
		}

		static JObject Won(RankingArea a)
		{
			return new JObject(a.stages.Select(p => new JProperty(p.Key, new JObject { ["star"] = p.Value.star, ["score"] = p.Value.score })));
		}

		/// <summary>Every user the server holds, this one as the request has it.</summary>
		IEnumerable<User> Players(User u)
		{
			return m_Store.Users().Select(x => x.user_id == u.user_id ? u : x).Where(x => x.ranking.event_code == RankingCode && x.ranking.registered);
		}

		static JObject Entry(User x, int rank, int score)
		{
			return new JObject { ["id"] = x.user_id, ["rank"] = rank, ["score"] = score, ["nickname"] = x.ranking.nickname, ["photo"] = x.ranking.photo };
		}

		/// <summary>winner_history: per area its champions, the newest first ([{}] when it has none).</summary>
		JObject Champions(User u)
		{
			var players = Players(u).ToList();
			var o = new JObject();
			foreach (string area in RankingAreas)
			{
				var kings = players.Where(x => x.ranking.areas.ContainsKey(area) && x.ranking.areas[area].champion != null)
					.OrderByDescending(x => x.ranking.areas[area].champion).Select(x => (JToken)Entry(x, 0, 0)).ToList();
				o[area] = kings.Count > 0 ? new JArray(kings) : new JArray(new JObject());
			}
			return o;
		}

		/// <summary>Registered players with a score, best first (ties: the older account first), rank from 1.</summary>
		List<JObject> Board(User u, Func<Ranking, int> score)
		{
			return Players(u).Where(x => score(x.ranking) > 0).OrderByDescending(x => score(x.ranking)).ThenBy(x => x.user_id.Length).ThenBy(x => x.user_id)
				.Select((x, i) => Entry(x, i + 1, score(x.ranking))).ToList();
		}

		static JObject Mine(List<JObject> board, User u)
		{
			return board.FirstOrDefault(e => (string)e["id"] == u.user_id) ?? Entry(u, 0, 0);
		}

		/// <summary>The rankings as RANKING_RANK and RANKING_STAGE_END give them: top and rank by medals, scoretop and scorerank per area by score.</summary>
		void Rankings(User u, JObject o)
		{
			List<JObject> medals = Board(u, Medals);
			o["top"] = new JArray(medals.Take(100));
			o["rank"] = Mine(medals, u);
			var top = new JObject();
			var mine = new JObject();
			foreach (string area in RankingAreas)
			{
				List<JObject> board = Board(u, r => Score(r, area));
				top[area] = new JArray(board.Take(100));
				mine[area] = Mine(board, u);
			}
			o["scoretop"] = top;
			o["scorerank"] = mine;
		}

		// ------------------------------------------------------------------ commands

		JObject RankingInfo(User u, Req q)
		{
			RankingOpen(false);
			// normal_stage: the normal stages cleared (the client opens an area when they are all), -1 for a
			// restaurant not opened (as its stars are) or one the data gives no stage to clear.
			var cleared = new JObject();
			foreach (string area in RankingAreas)
				cleared[area] = u.areas.Contains(area) && NormalStages(area) > 0 ? Cleared(u, area) : -1;
			return new JObject
			{
				["user"] = UserOut(u), ["normal_stage"] = cleared, ["ranking_stage"] = RankingStage(u),
				["winner_history"] = Champions(u), ["medal_reward_step"] = new JArray(RankingOf(u).steps),
			};
		}

		JObject RankingRank(User u, Req q)
		{
			RankingOpen(false);
			var o = new JObject();
			Rankings(u, o);
			return o;
		}

		JObject RankingRegist(User u, Req q)
		{
			RankingOpen(true);
			Ranking r = RankingOf(u);
			if (r.registered) throw new Fail(RANKING_REGISTERED);
			r.registered = true;
			r.nickname = q.Str("nickname");
			r.photo = q.Int("photo");
			return new JObject { ["user"] = UserOut(u), ["ranking_stage"] = RankingStage(u) };
		}

		/// <summary>
		/// A stage of an open area, the next one the player has to win, for a participation ticket and the
		/// price of each booster bought (item_id: BuyIDs of the area's item_shop "ranking" slots).
		/// </summary>
		JObject RankingStart(User u, Req q)
		{
			RankingOpen(true);
			Ranking r = RankingOf(u);
			string area = q.Str("area_id");
			int stage = q.Int("stage");
			if (!r.registered) throw new Fail(RANKING_NOT_REGIST);
			if (!AreaOpen(u, area)) throw new Fail(RANKING_NOT_OPEN_AREA);
			if (AreaOf(r, area).champion != null) throw new Fail(RANKING_NOT_TRYING_MODE);
			if (stage != AreaOf(r, area).stages.Count + 1) throw new Fail(MISMATCH_TRY_STAGE);
			if (u.participation_ticket < 1) throw new Fail(NOT_ENOUGHT_PARTICIPATION);

			var used = new JArray();
			Dictionary<int, int> prices = BuyBoosters(u, q, area, "ranking", used);
			u.participation_ticket--;
			r.playing = area + ":" + stage;
			r.signed_key = Key();
			int coins = prices.ContainsKey(1) ? prices[1] : 0, gems = prices.ContainsKey(0) ? prices[0] : 0;
			return new JObject
			{
				["user"] = UserOut(u, "add_participation_ticket", -1, "add_coin", -coins, "add_gem", -gems),
				["use_item"] = used,
				["signed_key"] = r.signed_key,
			};
		}

		/// <summary>
		/// The round of the stage started: its medals (star) and score win the stage when it has a medal. The
		/// fifth stage won makes the player the area's champion and pays the area's prize; medal missions
		/// reached pay theirs. The answer holds the new champions, standings, rankings and medal steps.
		/// </summary>
		JObject RankingEnd(User u, Req q)
		{
			Ranking r = RankingOf(u);
			string area = q.Str("area_id");
			int stage = q.Int("stage"), star = Math.Max(0, Math.Min(5, q.Int("star"))), score = Math.Max(0, q.Int("score"));
			if (r.playing != area + ":" + stage || r.signed_key != q.Str("signed_key")) throw new Fail(MISMATCH_TRY_STAGE);
			r.playing = r.signed_key = null;

			var add = new int[AddKey.Length];
			RankingArea a = AreaOf(r, area);
			if (star > 0)
			{
				a.stages[stage.ToString()] = new Best { star = star, score = score, date = m_Now };
				if (a.stages.Count >= RankingStages)
				{
					a.champion = m_Now;
					add[0] += ClearPrize[0]; add[1] += ClearPrize[1]; add[4] += ClearPrize[2];
				}
			}
			var reached = new JArray();
			for (int i = 0; i < MedalGoals.Length; i++)
				if (Medals(r) >= MedalGoals[i][0] && !r.steps.Contains(i + 1))
				{
					r.steps.Add(i + 1);
					reached.Add(i + 1);
					add[0] += MedalGoals[i][1]; add[1] += MedalGoals[i][2]; add[4] += MedalGoals[i][3];
				}
			var adds = new List<object>();
			for (int t = 0; t < add.Length; t++)
			{
				Money(u, t, add[t]);
				adds.Add(AddKey[t]);
				adds.Add(add[t]);
			}
			var best = new JObject();
			foreach (string x in RankingAreas)
				best[x] = Won(AreaOf(r, x));
			var o = new JObject
			{
				["user"] = UserOut(u, adds.ToArray()), ["winner_history"] = Champions(u), ["ranking_stage"] = RankingStage(u),
				["best_score"] = best, ["medal_reward_step"] = new JArray(r.steps), ["medal_step"] = reached,
			};
			Rankings(u, o);
			return o;
		}

		/// <summary>After the play days: the medal ranking's prize ("medal") or an area's score ranking prize, by the player's rank, once each (nothing for no rank).</summary>
		JObject RankingPay(User u, string which)
		{
			RankingOpen(false);
			Ranking r = RankingOf(u);
			if (!RankingPaying()) throw new Fail(Codes.NOT_EXIST_ITEM);
			if (!r.registered) throw new Fail(RANKING_NOT_REGIST);
			if (which != "medal" && !RankingAreas.Contains(which)) throw new Fail(RANKING_NOT_OPEN_AREA);
			if (r.rewarded.Contains(which)) throw new Fail(Codes.ALREADY_BUY);
			int rank = (int)Mine(which == "medal" ? Board(u, Medals) : Board(u, x => Score(x, which)), u)["rank"];
			int[] prize = null;
			if (rank > 0)
				foreach (int[] p in which == "medal" ? MedalPrizes : ScorePrizes)
					if (p[0] == 0 || rank <= p[0]) { prize = p; break; }
			r.rewarded.Add(which);
			int gem = prize == null ? 0 : prize[1], coin = prize == null ? 0 : prize[2], tiara = prize == null ? 0 : prize[3];
			u.gem += gem; u.coin += coin; u.tiara += tiara;
			return new JObject { ["user"] = UserOut(u, "add_gem", gem, "add_coin", coin, "add_tiara", tiara), ["ranking_stage"] = RankingStage(u) };
		}
	}
}
