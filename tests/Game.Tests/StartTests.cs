// The start: logo, title, notices, static data, terms, guest sign-up or sign-in, session, user sync, the
// touch screen, then the intro for a new player and the world, all through the player against the server
// stand-in.
using System;
using System.IO;
using System.Net;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Each test builds its own Play on a fresh instance of this class and disposes it afterwards,
	/// so no test sees another's launched game.
	/// </summary>
	public class StartTests : IDisposable
	{
		readonly Play play = new Play();

		public void Dispose()
		{
			play.Dispose();
		}

		[Fact]
		public void LogoAsksForTheTitle()
		{
			// Launch alone starts at the logo, and two waited seconds move it on to the title by
			// themselves.
			play.Launch();
			Assert.Equal("LOGO", Engine.CurrentScene);
			play.Do("wait 2");
			Assert.Equal("TITLE", Engine.CurrentScene);
		}

		[Fact]
		public void NewGuestSignsUpThenPlaysTheIntroIntoTheWorld()
		{
			play.SignUp("new@example.com");
			// The signed-up e-mail must end up in the settings along with a user ID, a session key
			// and a live connection. The intro data must also be loaded before the touch screen is
			// touched.
			Assert.Equal("new@example.com", GameSetting.Instance.Email);
			Assert.False(string.IsNullOrEmpty(GameSetting.Instance.UserID));
			Assert.False(string.IsNullOrEmpty(ModelManager.Instance.GetSessionKey()));
			Assert.True(VirtualServer.Instance.GetConnectStatus());
			Assert.NotNull(JsonParse.Instance.GetIntroScene("scene1"));
			Assert.True(GameExtern.Instance.NewUser);

			play.Do("touch TouchScreenUI", "wait 1");
			Assert.Equal("FIRST_INTRO", Engine.CurrentScene);
			play.Do("press BtnSkip", "wait 1");
			Assert.Equal("FIRST_WORLD", Engine.CurrentScene);
		}

		[Fact]
		public void SecondStartSignsInWithTheStoredAccountAndGoesToTheWorld()
		{
			play.SignUp();
			string user = GameSetting.Instance.UserID;
			// The player has cleared a stage since (a star makes a returning player).
			GameServer.User record = play.Server.Store.Load(user);
			record.stages["A_0003"] = new System.Collections.Generic.Dictionary<string, GameServer.Best> { { "1", new GameServer.Best { score = 100, star = 1 } } };
			play.Server.Store.Save(record);

			play.Launch();
			// The second launch must reach the touch screen without the sign-up popup and must
			// keep the stored user ID.
			Assert.True(Play.RunUntil(() => play.Shows("TouchScreenUI")), "no touch screen:\n" + play.Out);
			Assert.False(play.Shows("GuestSignUpPopup"));
			Assert.Equal(user, GameSetting.Instance.UserID);
			Assert.False(GameExtern.Instance.NewUser);
			play.Do("touch TouchScreenUI", "wait 1");
			Assert.Equal("FIRST_WORLD", Engine.CurrentScene);
		}

		[Fact]
		public void SignUpRefusesAnEmptyEmail()
		{
			play.Launch();
			// The terms buttons exist only once the terms manager has been created, so the presses
			// wait for it.
			Assert.True(Play.RunUntil(() => GlobalTermsManager.IsCreatedInstance()));
			// Only the password is typed and the e-mail field stays empty. The guest message must
			// then show, and no signup/regist request may appear in the output.
			play.Do("press BtnAgree", "press BtnGuestLogin", "type PanelSignUp/text_input_password secret12", "press btn_sign_up", "wait 1");
			Assert.True(play.Shows(Extern.GetMsg("GUEST_MSG1")));
			Assert.DoesNotContain("signup/regist", play.Out.ToString());
		}

		[Fact]
		public void TakenEmailShowsTheServersAnswer()
		{
			play.SignUp("taken@example.com");

			// Another phone (a new save folder) signs up with the same e-mail.
			Environment.SetEnvironmentVariable("GAME_SAVE_DIR", Path.Combine(play.Dir, "other"));
			play.Launch();
			Assert.True(Play.RunUntil(() => GlobalTermsManager.IsCreatedInstance()));
			play.Do("press BtnAgree", "press BtnGuestLogin",
				"type PanelSignUp/text_input_id taken@example.com", "type PanelSignUp/text_input_password secret12",
				"press btn_sign_up", "press BtnYes", "wait 1");
			// The server refuses the taken e-mail. Its answer (GUEST_MSG3) shows, and the start
			// stops short of the touch screen.
			Assert.True(play.Shows(Extern.GetMsg("GUEST_MSG3")));
			Assert.False(play.Shows("TouchScreenUI"));
		}

		[Fact]
		public void FailedIndexDownloadGoesOnWithTheStoredFiles()
		{
			play.SignUp();

			// The next start reaches the server through a proxy that fails every fetch of the index.
			using (Proxy proxy = new Proxy(play.Server.Url))
			{
				// Pointing GAME_SERVER at the proxy routes this launch through it, so each fetch
				// of game.txt is counted.
				Environment.SetEnvironmentVariable("GAME_SERVER", proxy.Url);
				play.Launch();
				Assert.True(Play.RunUntil(() => play.Shows("TouchScreenUI")), "no touch screen:\n" + play.Out);
				// Exactly three failed fetches of the index are expected before the start goes on.
				Assert.Equal(3, proxy.IndexFetches);
				// The intro data still loads, from the files the first sign-up stored.
				Assert.NotNull(JsonParse.Instance.GetIntroScene("scene1"));
			}
		}

		// A stored data file that no longer decodes (cut short on the phone) is downloaded again.
		[Fact]
		public void ADamagedStoredFileIsDownloadedAgain()
		{
			play.SignUp();
			string file = Path.Combine(Application.persistentDataPath, "MySource_A_0003.txt");
			// A few characters of text replace the stored file, so it no longer decodes.
			File.WriteAllText(file, "cut sho");

			play.Launch();
			Assert.True(Play.RunUntil(() => play.Shows("TouchScreenUI")), "no touch screen:\n" + play.Out);
			// After the start, the file must equal the server's copy, read as ASCII.
			Assert.Equal(System.Text.Encoding.ASCII.GetString(play.Server.Data.Files["MySource_A_0003.txt"]), File.ReadAllText(file));
		}

		// Forwards to the server, with the notice pointing the game at the proxy, and answers 500 to game.txt.
		sealed class Proxy : IDisposable
		{
			readonly HttpListener listener = new HttpListener();
			readonly string target;
			public readonly string Url;
			public int IndexFetches;

			public Proxy(string target)
			{
				this.target = target;
				// Binding to port 0 lets the system pick a free port. The probe is stopped at once
				// so that the HttpListener can take that port for its prefix.
				System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
				probe.Stop();
				listener.Prefixes.Add(Url);
				listener.Start();
				// The thread runs in the background, so a proxy left running does not keep the
				// test process alive.
				new Thread(Serve) { IsBackground = true }.Start();
			}

			void Serve()
			{
				while (listener.IsListening)
				{
					HttpListenerContext ctx;
					// After Stop, GetContext throws HttpListenerException, and the return ends the
					// thread.
					try { ctx = listener.GetContext(); } catch (HttpListenerException) { return; }
					// The leading slash is trimmed so that the path appends straight onto the
					// target URL.
					string path = ctx.Request.Url.PathAndQuery.TrimStart('/');
					if (path.EndsWith("game.txt"))
					{
						// Interlocked is used because the test thread reads the count while this
						// thread raises it. The 500 is sent with no body.
						Interlocked.Increment(ref IndexFetches);
						ctx.Response.StatusCode = 500;
						ctx.Response.Close();
						continue;
					}
					using (WebClient client = new WebClient())
					{
						byte[] body = new byte[0];
						// POST bodies are forwarded with their content type, and every other
						// method is fetched with GET.
						if (ctx.Request.HttpMethod == "POST")
						{
							MemoryStream posted = new MemoryStream();
							ctx.Request.InputStream.CopyTo(posted);
							client.Headers[HttpRequestHeader.ContentType] = ctx.Request.ContentType;
							body = client.UploadData(target + path, posted.ToArray());
						}
						else
						{
							body = client.DownloadData(target + path);
						}
						// The notice names the server's address. Rewriting it to the proxy's keeps
						// the requests the notice leads to passing through the proxy.
						if (path.EndsWith("notice.txt"))
							body = System.Text.Encoding.UTF8.GetBytes(System.Text.Encoding.UTF8.GetString(body).Replace(target, Url));
						ctx.Response.OutputStream.Write(body, 0, body.Length);
						ctx.Response.Close();
					}
				}
			}

			public void Dispose()
			{
				// Stopping the listener makes the waiting GetContext throw, which ends Serve's
				// loop.
				listener.Stop();
			}
		}
	}
}
