using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

// One of the web service stand-ins of stubs/servers, run as a child process on a free port of 127.0.0.1:
// Url is where it listens, Records the lines it printed for what it stored.
public sealed class StandIn : IDisposable {
	private readonly Process process;
	private readonly List<string> records = new List<string>();
	public readonly string Url;

	public StandIn(string arguments) {
		string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Servers.exe");
		process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments) {
			UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true
		});
		string first = process.StandardOutput.ReadLine();
		Url = first.Substring(first.LastIndexOf(' ') + 1);
		new Thread(() => {
			for (string line; (line = process.StandardOutput.ReadLine()) != null; ) {
				lock (records) {
					records.Add(line);
				}
			}
		}) { IsBackground = true }.Start();
	}

	public string[] Records {
		get { lock (records) { return records.ToArray(); } }
	}

	// Ends its standard input, which stops it.
	public void Dispose() {
		process.StandardInput.Close();
		if (!process.WaitForExit(5000)) {
			process.Kill();
		}
	}
}
