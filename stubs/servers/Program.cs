// Starts one of the stand-ins on 127.0.0.1 until standard input ends (Ctrl-D) or it is stopped (Ctrl-C):
//   Servers.exe newsletter PORT          (NewsletterServer)
//   Servers.exe registration PORT KEY    (RegistrationServer; KEY is the 32-character shared key)
// Port 0 takes a free one. The first line printed ends with the URL; then comes a line for each record stored.
using System;

namespace Servers {
	public static class Program {
		public static int Main(string[] args) {
			if (args.Length < 2 || (args[0] != "newsletter" && (args[0] != "registration" || args.Length < 3))) {
				Console.Error.WriteLine("usage: Servers.exe newsletter PORT | Servers.exe registration PORT KEY");
				return 2;
			}
			int port = int.Parse(args[1]);
			using (FormServer server = args[0] == "newsletter" ? (FormServer) new NewsletterServer(port) : new RegistrationServer(port, args[2])) {
				Console.WriteLine(args[0] + " stand-in listening on " + server.Url);
				Console.In.ReadToEnd();
			}
			return 0;
		}
	}
}
