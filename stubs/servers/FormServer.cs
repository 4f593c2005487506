// Shared part of the stand-ins of the two web services the MiteRa library posts to (NewsletterServer,
// RegistrationServer): a local HTTP server on 127.0.0.1 that reads a url-encoded form and answers JSON,
// one request at a time.
// Started by Program (Servers.exe newsletter PORT, Servers.exe registration PORT KEY).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Servers {
	public abstract class FormServer : IDisposable {
		private readonly HttpListener listener = new HttpListener();
		public readonly string Url;

		// Port 0 takes a free port.
		protected FormServer(int port) {
			if (port == 0) {
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint) probe.LocalEndpoint).Port;
				probe.Stop();
			}
			Url = "http://127.0.0.1:" + port + "/";
			listener.Prefixes.Add(Url);
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		// Gives the HTTP status and fills the JSON body of the answer to a posted form.
		protected abstract int Answer(Dictionary<string, string> form, JObject body);

		private void Serve() {
			while (listener.IsListening) {
				try {
					Reply(listener.GetContext());
				} catch (Exception) {
					// A closed listener ends the loop; a client gone mid-request is let go.
				}
			}
		}

		private void Reply(HttpListenerContext context) {
			Dictionary<string, string> form = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) {
				foreach (string pair in reader.ReadToEnd().Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries)) {
					string[] parts = pair.Split(new char[] { '=' }, 2);
					form[WebUtility.UrlDecode(parts[0])] = parts.Length > 1 ? WebUtility.UrlDecode(parts[1]) : "";
				}
			}
			JObject body = new JObject();
			context.Response.StatusCode = Answer(form, body);
			context.Response.ContentType = "application/json; charset=utf-8";
			byte[] bytes = Encoding.UTF8.GetBytes(body.ToString());
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		public void Dispose() {
			listener.Close();
		}
	}
}
