using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using GameServer;
using PelbeLor.Library;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The game started as example/Player starts it, against the stand-in server running in this process.
	public static class GameSession
	{
		static ServerSettings s_server;

		// The running server's settings; a test may change them (state, versions) and must put them back.
		public static ServerSettings Server
		{
			get
			{
				if (s_server == null)
				{
					s_server = ServerSettings.Parse(new[] { FreePort().ToString() });
					if (GameServer.Program.Start(s_server) == null)
						throw new InvalidOperationException("the server stand-in did not start");
				}
				return s_server;
			}
		}

		// A port on this machine that nothing listens on now.
		public static int FreePort()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		public static string ServerUrl
		{
			get { return "http://127.0.0.1:" + Server.Port + "/"; }
		}

		// A fresh device (its own persistent data folder), or the same one again when given.
		public static string Start(string folder = null)
		{
			folder = folder ?? Directory.CreateTempSubdirectory("game-tests-").FullName;
			EngineLoop.SceneBuilder = null;
			EngineLoop.AssetProvider = null;
			EngineLoop.Reset(folder);
			global::Program.Start(ServerUrl, "LogoScene");
			return folder;
		}

		public static bool RunUntil(Func<bool> condition, float seconds = 30f)
		{
			return EngineLoop.RunUntil(condition, (int)(seconds / EngineLoop.FrameTime));
		}

		public static bool InScene(SceneType scene)
		{
			SceneManager manager = TMonoSingleton<SceneManager>.Instance;
			return manager != null && manager.CurrentScene == scene && manager.IsSceneLoadedCompletly;
		}

		// The login screen waited out, then its login button.
		public static void Login()
		{
			Assert.True(RunUntil(() => InScene(SceneType.kLogin)));
			EngineLoop.RunSeconds(10f);
			global::Program.Tap("UILogin.OnClickLogin", new string[0]);
		}

		// A brand-new guest (who goes straight into stage 1), then the same device started again, on the world map.
		public static string ToMap(string device = null)
		{
			if (device == null)
			{
				device = Start();
				Login();
				Assert.True(RunUntil(() => InScene(SceneType.kGame)));
			}
			Start(device);
			Login();
			Assert.True(RunUntil(() => InScene(SceneType.kMain) && Screen<UIMainState>() != null));
			return device;
		}

		// Stage 1 played through from a fresh device (its tutorial waited out), back on the world map with stage 2 open.
		public static string ClearStageOne()
		{
			string device = Start();
			Login();
			Assert.True(RunUntil(() => InScene(SceneType.kGame)));
			Assert.True(RunUntil(() => GameManager.Instance.GameState == GameState.Playing, 15f));
			global::Program.Board(5, 0);
			EngineLoop.RunSeconds(3f);
			global::Program.Board(5, 5);
			Assert.True(RunUntil(() => Screen<UIResultPopUp>() != null, 20f));
			EngineLoop.RunSeconds(3f);
			global::Program.Tap("UIResultPopUp.OnClickNext", new string[0]);
			EngineLoop.RunSeconds(1f);
			global::Program.Tap("UIRankingUp.Close", new string[0]);
			EngineLoop.RunSeconds(1f);
			Assert.True(RunUntil(() => InScene(SceneType.kMain) && Screen<UIStagePopUp>() != null));
			return device;
		}

		// A tap on a stage's icon on the world map, then on its popup's play button.
		public static void PlayStage(int number)
		{
			global::Program.Stage(number);
			Assert.True(RunUntil(() => Screen<UIStagePopUp>() != null, 5f));
			global::Program.Tap("UIStagePopUp.OnClickPlay", new string[0]);
		}

		public static T Screen<T>() where T : Component
		{
			T screen = UnityEngine.Object.FindObjectOfType<T>();
			return screen != null && screen.gameObject.activeInHierarchy ? screen : null;
		}
	}
}
