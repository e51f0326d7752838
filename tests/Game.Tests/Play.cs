// Runs the game in a test as the player does: a fresh save folder, the server stand-in in process on a
// free port, the engine reset, and the player's commands.
using System;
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

		// rankingEvent: the server stand-in's GAME_RANKING_EVENT ("on", "reward"; null: no event).
		public Play(string rankingEvent = null)
		{
			Environment.SetEnvironmentVariable("GAME_RANKING_EVENT", rankingEvent);
			Dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
			Environment.SetEnvironmentVariable("GAME_SAVE_DIR", Path.Combine(Dir, "save"));
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Server = GameServer.Server.Start(port, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"), Path.Combine(Dir, "server"));
			Environment.SetEnvironmentVariable("GAME_SERVER", Server.Url);
			Player.Program.Out = Out;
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

		public void Dispose()
		{
			Engine.Reset();
			Server.Stop();
			try { Directory.Delete(Dir, true); } catch (IOException) { }
		}
	}
}
