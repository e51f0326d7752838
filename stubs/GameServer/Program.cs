// Stand-in for the game's server and CDN: the console entry point. Settings (environment variables):
// GAME_SERVER_PORT (default 8650), GAME_DATA (default: the data folder beside the program),
// GAME_SERVER_STATE (default: server-state under the current directory), GAME_RANKING_EVENT (Ranking.cs).
using System;
using System.IO;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			Server server = StartFromSettings();
			var quit = new ManualResetEvent(false);
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
			quit.WaitOne();
			server.Stop();
			return 0;
		}

		// Starts the server as the settings say (the player's --server option does the same).
		public static Server StartFromSettings()
		{
			int port;
			if (!int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out port))
				port = 8650;
			string data = Setting("GAME_DATA", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"));
			string state = Setting("GAME_SERVER_STATE", Path.Combine(Directory.GetCurrentDirectory(), "server-state"));
			Server server = Server.Start(port, data, state);
			Console.WriteLine("Game server stand-in on " + server.Url + " (data " + data + ", state " + state + ")");
			return server;
		}

		static string Setting(string name, string fallback)
		{
			string value = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(value) ? fallback : value;
		}
	}
}
