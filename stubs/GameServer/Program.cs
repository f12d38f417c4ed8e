// The game server's stand-in as a program: dotnet run --project stubs/GameServer -- [--port N] [--installs N]
// Point the game at it with GRAVITYBENDER_PROXY=http://127.0.0.1:N
using System;
using System.Threading;

namespace GameServerStandIn
{
	static class Program
	{
		static int Main(string[] args)
		{
			int port = 8085;
			int installs = 0;
			for (int i = 0; i < args.Length; i++) {
				if (args[i] == "--port" && i + 1 < args.Length && int.TryParse(args[i + 1], out port))
					i++;
				else if (args[i] == "--installs" && i + 1 < args.Length && int.TryParse(args[i + 1], out installs))
					i++;
				else {
					Console.Error.WriteLine("usage: GameServer [--port N] [--installs N]");
					return 2;
				}
			}
			GameServer server = new GameServer(port, installs);
			server.RequestServed = line => {
				Console.WriteLine(line);
				Console.Out.Flush();
			};
			try {
				server.Start();
			} catch (System.Net.Sockets.SocketException e) {
				Console.Error.WriteLine("GameServer: cannot listen on 127.0.0.1:" + port + ": " + e.Message);
				return 1;
			}
			Console.WriteLine("GameServer listening on " + server.Url);
			Console.Out.Flush();

			ManualResetEvent stop = new ManualResetEvent(false);
			Console.CancelKeyPress += (s, e) => {
				e.Cancel = true;
				stop.Set();
			};
			AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
			stop.WaitOne();
			server.Stop();
			return 0;
		}
	}
}
