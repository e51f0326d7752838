// Runs the game in a test as the player does: a fresh save folder, the server stand-in in process on a
// free port, the engine reset, and the player's commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	public sealed class Play : IDisposable
	{
		public readonly GameServer.Server Server;
		public readonly string Dir;
		public readonly StringWriter Out = new StringWriter();

		// rankingEvent: the server stand-in's GAME_RANKING_EVENT ("on", "reward"; null: no event); data, when
		// given, changes a copy of the static data folder that the server stand-in then serves.
		public Play(string rankingEvent = null, Action<string> data = null)
		{
			Environment.SetEnvironmentVariable("GAME_RANKING_EVENT", rankingEvent);
			Dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
			Environment.SetEnvironmentVariable("GAME_SAVE_DIR", Path.Combine(Dir, "save"));
			int port = FreePort();
			string dataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
			if (data != null)
			{
				string copy = Path.Combine(Dir, "data");
				foreach (string file in Directory.GetFiles(dataDir, "*", SearchOption.AllDirectories))
				{
					string to = Path.Combine(copy, file.Substring(dataDir.Length + 1));
					Directory.CreateDirectory(Path.GetDirectoryName(to));
					File.Copy(file, to);
				}
				data(copy);
				dataDir = copy;
			}
			Server = GameServer.Server.Start(port, dataDir, Path.Combine(Dir, "server"));
			Environment.SetEnvironmentVariable("GAME_SERVER", Server.Url);
			Player.Program.Out = Out;
		}

		// A port on this machine that nothing listens on.
		public static int FreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		// Starts the program at the logo, as a fresh launch.
		public void Launch()
		{
			Engine.Reset();
			Player.Program.Start();
		}

		public void Do(params string[] commands)
		{
			foreach (string command in commands)
				Player.Program.Command(command);
		}

		public static bool RunUntil(Func<bool> done, float seconds = 30f)
		{
			for (float t = 0; t < seconds; t += Engine.FrameTime)
			{
				if (done())
					return true;
				Engine.Step();
			}
			return done();
		}

		public bool Shows(string text)
		{
			return Player.Program.Look().Contains(text);
		}

		// The text of the label on the live object of that name.
		public static string Text(string name)
		{
			return Player.Program.Find(name).GetComponent<UILabel>().text;
		}

		// A new guest: terms, sign-up with an e-mail and password, the session and the user sync.
		public void SignUp(string email = "cook@example.com", string password = "secret12")
		{
			Launch();
			Assert.True(RunUntil(() => GlobalTermsManager.IsCreatedInstance()), "no terms screen");
			Do("press BtnAgree", "press BtnGuestLogin",
				"type PanelSignUp/text_input_id " + email, "type PanelSignUp/text_input_password " + password,
				"press btn_sign_up", "press BtnYes", "wait 1", "press BtnOk");
			Assert.True(RunUntil(() => Shows("TouchScreenUI")), "no touch screen:\n" + Out);
		}

		// A new guest given what earlier play would have left: the grill's first stage and the area's normal
		// stages up to `won` won with three stars, every restaurant up to `area` open, in the server's record.
		// The next start goes to the restaurant's world (world 2 by the limousine, its intro skipped) and
		// enters the restaurant by its star (in world 1 the first touch collects its income); the level-ups
		// and quests that the stage map brings are closed. `given` changes the record further.
		public void EnterStageMap(int area, int won = 0, Action<GameServer.User> given = null)
		{
			string id = string.Format("A_{0:0000}", area);
			SignUp();
			Record(u =>
			{
				u.stages["A_0003"] = new Dictionary<string, GameServer.Best> { { "1", new GameServer.Best { score = 100, star = 3 } } };
				if (!u.stages.ContainsKey(id))
					u.stages[id] = new Dictionary<string, GameServer.Best>();
				for (int i = 1; i <= won; i++)
					u.stages[id][i.ToString()] = new GameServer.Best { score = 100, star = 3 };
				for (int i = 1; i <= area; i++)
				{
					if (!u.areas.Contains(string.Format("A_{0:0000}", i)))
						u.areas.Add(string.Format("A_{0:0000}", i));
				}
				given?.Invoke(u);
			});

			Launch();
			Assert.True(RunUntil(() => Shows("TouchScreenUI")), "no touch screen:\n" + Tail());
			Do("touch TouchScreenUI", "wait 3");
			Assert.Equal("FIRST_WORLD", Engine.CurrentScene);
			if (Shows("DailyRewardPopup"))
				Do("wait 4", "press DailyRewardPopup/Container/CloseBtn", "wait 2");
			string shop = "Shop_" + id + "/StarIcon";
			if (area >= 13)
			{
				Do("touch Limousine", "wait 2");
				if (Shows("BtnSkip"))
					Do("press BtnSkip");
				Do("wait 3");
				Assert.True(Engine.CurrentScene == "SECOND_WORLD", "not in world 2:\n" + Tail());
				Do("touch " + shop, "wait 2");
			}
			else
				Do("touch " + shop, "wait 1", "press Get/btn", "wait 1", "touch " + shop, "wait 2");
			Assert.True(Engine.CurrentScene == "CIRCLE_STAGE", "not on the stage map:\n" + Tail());
			ClosePopups();
		}

		// The level-ups and the quests that entering the stage map brings, each closed.
		public void ClosePopups()
		{
			for (int i = 0; i < 10 && (Shows("LevelUpPopup") || Shows("QuestPopup")); i++)
				Do(Shows("LevelUpPopup") ? "press LevelUpPopup/Bg/CloseBtn" : "press QuestPopup/Bg/OkBtn", "wait 1");
		}

		// What the player shows now and the end of what it printed, for a failed assertion.
		public string Tail()
		{
			string all = Out.ToString();
			return Player.Program.Look() + all.Substring(Math.Max(0, all.Length - 6000));
		}

		public void AssertShows(string text)
		{
			Assert.True(Shows(text), "not shown: " + text + "\n" + Tail());
		}

		// The server's record of a user (the player when id is null), changed and kept when a change is given.
		public GameServer.User Record(Action<GameServer.User> change = null, string id = null)
		{
			GameServer.User u = Server.Store.Load(id ?? GameSetting.Instance.UserID);
			if (change != null)
			{
				change(u);
				Server.Store.Save(u);
			}
			return u;
		}

		public void Dispose()
		{
			Engine.Reset();
			Server.Stop();
			try { Directory.Delete(Dir, true); } catch (IOException) { }
		}
	}
}
