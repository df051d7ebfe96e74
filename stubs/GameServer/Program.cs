// Stand-in for the game's server (see Server.cs): starts it on 127.0.0.1 and runs until Ctrl-C.
//   dotnet run --project stubs/GameServer [port] [dataFile]
// port: 8125 unless given; dataFile: seed.json next to the assembly unless given.
using System;
using System.IO;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 8125;
			string dataFile = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "seed.json");

			Server server = new Server(dataFile);
			server.Start(port);
			Console.WriteLine("listening on " + server.Url + "/");

			ManualResetEventSlim quit = new ManualResetEventSlim(false);
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
			quit.Wait();
			server.Stop();
			return 0;
		}
	}
}
