// The start: runs the game server's stand-in (unless GAME_SERVER_URL already points at one), loads the
// Main scene with the persistent Manager, then reads typed commands in place of the touch screen.
using System;
using System.IO;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			GameServer.Server server = null;
			if (Environment.GetEnvironmentVariable("GAME_SERVER_URL") == null) {
				server = new GameServer.Server(Path.Combine(AppContext.BaseDirectory, "seed.json"));
				server.Start(GameServer.Server.FreePort());
				Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
			}
			Scenes.Register();
			EngineLoop.LoadScene("Main");
			EngineLoop.Run(1);
			Console.WriteLine(Commands.Help);

			string line;
			while ((line = Console.ReadLine()) != null && line.Trim() != "quit") {
				try {
					Console.Write(Commands.Execute(line));
				} catch (Exception e) {
					Console.WriteLine("error: " + e.Message);
				}
			}
			if (server != null) {
				server.Stop();
			}
			return 0;
		}
	}
}
