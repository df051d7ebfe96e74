// Stand-in for the game's server (see Server.cs): starts it on 127.0.0.1 and runs until killed,
// or until stdin closes when stdin is a pipe.
//   dotnet run --project stubs/GameServer [port] [dataFile]
// port: argument, else env GAME_SERVER_PORT, else 8125. dataFile: argument, else env
// GAME_SERVER_DATA, else seed.json next to the assembly.
using System;
using System.IO;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = 8125;
			string portStr = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
			if (!string.IsNullOrEmpty(portStr) && !int.TryParse(portStr, out port)) {
				Console.Error.WriteLine("bad port: " + portStr);
				return 2;
			}
			string dataFile = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("GAME_SERVER_DATA");
			if (string.IsNullOrEmpty(dataFile)) {
				dataFile = Path.Combine(AppContext.BaseDirectory, "seed.json");
			}

			Server server = new Server(dataFile);
			server.Start(port);
			Console.WriteLine("listening on " + server.Url + "/");
			Console.Out.Flush();

			ManualResetEventSlim quit = new ManualResetEventSlim(false);
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
			AppDomain.CurrentDomain.ProcessExit += (s, e) => quit.Set();
			if (StdinIsPipe()) {
				new Thread(() => {
					try {
						while (Console.In.ReadLine() != null) {
						}
					} catch (Exception) {
					}
					quit.Set();
				}) { IsBackground = true }.Start();
			}
			quit.Wait();
			server.Stop();
			return 0;
		}

		// A pipe on stdin means a parent process owns us: stop when it closes it. A terminal or
		// /dev/null (background start) does not end the server.
		static bool StdinIsPipe()
		{
			try {
				string target = new FileInfo("/proc/self/fd/0").LinkTarget;
				return target != null && target.StartsWith("pipe:");
			} catch (Exception) {
				return false;
			}
		}
	}
}
