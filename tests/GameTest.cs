using System;
using System.Collections.Generic;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// Each test starts a fresh server stand-in on 127.0.0.1 and the host's scenes, and logs in
	/// through the real Manager, as the program does at its start.
	/// </summary>
	public abstract class GameTest : IDisposable
	{
		protected readonly GameServer.Server server;
		protected readonly List<string> log = new List<string>();
		protected Manager mgr;

		protected GameTest()
		{
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "maze-tests", Guid.NewGuid().ToString("N"));
			EngineLoop.Reset();
			server = new GameServer.Server(Path.Combine(AppContext.BaseDirectory, "seed.json"));
			server.Start(GameServer.Server.FreePort());
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
			Debug.Logged += log.Add;
		}

		public void Dispose()
		{
			Debug.Logged -= log.Add;
			EngineLoop.Reset();
			server.Stop();
		}

		/// <summary>Loads Main and waits for the login; a null device is a new player.</summary>
		protected Manager Login(string device = null)
		{
			Environment.SetEnvironmentVariable("DEVICE_ID", device);
			EngineLoop.Reset();
			GameData.SingleData.Clear();
			Scenes.Register();
			EngineLoop.LoadScene("Main");
			Assert.True(EngineLoop.RunUntil(() => GameData.SingleData.Count > 0, 5), "login");
			mgr = UnityEngine.Object.FindObjectOfType<Manager>();
			return mgr;
		}

		protected static string Cmd(string line)
		{
			return Commands.Execute(line);
		}

		protected static GameObject Find(string path)
		{
			return GameObject.Find(path);
		}

		protected static bool Until(Func<bool> condition, float seconds = 10)
		{
			return EngineLoop.RunUntil(condition, seconds);
		}

		/// <summary>Plays a map string in a mode, as the scenes hand it to Play, and waits for the countdown.</summary>
		protected GameManager Play(string map, Manager.GameMode mode = Manager.GameMode.SINGLE, string control = "touch")
		{
			PlayerPrefs.SetString("controlMode", control);
			mgr.gameMode = mode;
			mgr.stageNum = "1";
			mgr.mapName = "test";
			mgr.mapSizeLevel = 1;
			mgr.mapWidth = 19;
			mgr.mapHeight = 19;
			mgr.mapStr = map;
			Cmd("load Play");
			GameManager gm = UnityEngine.Object.FindObjectOfType<GameManager>();
			Assert.True(Until(() => gm.playerScript != null), "countdown");
			return gm;
		}

		/// <summary>The screen point of a cell of the play grid, through the camera that draws it.</summary>
		protected static Vector3 ScreenOf(GameManager gm, int x, int y)
		{
			return Camera.main.WorldToScreenPoint(gm.tileObjs[x, y].transform.position);
		}

		/// <summary>The cell the cat stands nearest to.</summary>
		protected static Vector2 Cell(GameManager gm)
		{
			Vector3 p = gm.player.transform.localPosition / 32;
			return new Vector2(Mathf.RoundToInt(p.x), Mathf.RoundToInt(p.y));
		}
	}

	/// <summary>A 19 x 19 map string (column-major, as LoadMap reads it), metal walls unless set.</summary>
	public class MapText
	{
		readonly string[,] cells = new string[19, 19];

		public MapText(string fill = "b")
		{
			for (int x = 0; x < 19; x++) {
				for (int y = 0; y < 19; y++) {
					cells[x, y] = fill;
				}
			}
		}

		public MapText Set(int x, int y, string cell)
		{
			cells[x, y] = cell;
			return this;
		}

		/// <summary>Road along row y from x0 to x1.</summary>
		public MapText Row(int y, int x0, int x1)
		{
			for (int x = x0; x <= x1; x++) {
				cells[x, y] = "0";
			}
			return this;
		}

		public override string ToString()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			for (int x = 0; x < 19; x++) {
				for (int y = 0; y < 19; y++) {
					sb.Append(cells[x, y]);
				}
			}
			return sb.ToString();
		}
	}
}
