// Part of the plain stand-in of the Unity engine (UnityEngine) that runs the game's scripts under Mono:
// the platform. AndroidJavaObject/AndroidJavaClass stand in for a device (static fields are kept per
// class, calls do nothing and are printed), NotificationServices gives the device token the host sets
// once the app has registered, Handheld movies return at once, the platform and language
// enums are Unity 4.6's, and WWW/WWWForm make real HTTP requests on a background thread.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine {
	public class AndroidJavaObject {
		private static readonly Dictionary<string, Dictionary<string, object>> statics = new Dictionary<string, Dictionary<string, object>>();
		private readonly string className;

		internal static void Reset() { lock (statics) { statics.Clear(); } }

		public AndroidJavaObject(string className, params object[] args) {
			this.className = className;
		}

		private T Called<T>(string methodName, object[] args) {
			string[] shown = Array.ConvertAll(args ?? new object[0], a => a == null ? "null" : Convert.ToString(a, CultureInfo.InvariantCulture));
			Console.WriteLine("AndroidJavaObject " + className + "." + methodName + "(" + string.Join(", ", shown) + ")");
			// An object result is a stand-in of the same class, so that calls on it go on printing.
			return typeof(T) == typeof(AndroidJavaObject) ? (T) (object) new AndroidJavaObject(className) : default(T);
		}

		public void Call(string methodName, params object[] args) {
			Called<object>(methodName, args);
		}

		public void CallStatic(string methodName, params object[] args) {
			Called<object>(methodName, args);
		}

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) {
			return Called<ReturnType>(methodName, args);
		}

		public FieldType GetStatic<FieldType>(string fieldName) {
			lock (statics) {
				Dictionary<string, object> fields;
				object value;
				return statics.TryGetValue(className, out fields) && fields.TryGetValue(fieldName, out value) && value is FieldType ? (FieldType) value : default(FieldType);
			}
		}

		public void SetStatic<FieldType>(string fieldName, FieldType val) {
			lock (statics) {
				Dictionary<string, object> fields;
				if (!statics.TryGetValue(className, out fields)) {
					statics[className] = fields = new Dictionary<string, object>();
				}
				fields[fieldName] = val;
			}
		}
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) : base(className) {
		}
	}

	[Flags]
	public enum RemoteNotificationType { None = 0, Badge = 1, Sound = 2, Alert = 4 }

	// iOS remote notifications. The host sets deviceToken as the device would give it (null: none yet);
	// it is read back only once the app has registered, as on a device.
	public static class NotificationServices {
		private static bool registered;
		private static byte[] token;

		internal static void Reset() { registered = false; token = null; }

		public static void RegisterForRemoteNotificationTypes(RemoteNotificationType notificationTypes) {
			registered = true;
			EngineHost.Write("NotificationServices.RegisterForRemoteNotificationTypes " + notificationTypes);
		}

		public static byte[] deviceToken {
			get { return registered ? token : null; }
			set { token = value; }
		}
	}

	public enum FullScreenMovieControlMode { CancelOnInput = 2 }
	public enum FullScreenMovieScalingMode { AspectFill = 2 }

	public static class Handheld {
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) {
			EngineHost.Write("Handheld.PlayFullScreenMovie " + path);
			return true;
		}
	}

	// Unity 4.6's values. Enum.GetNames lists names by value, so PS3 (9) comes before XBOX360 (10).
	public enum RuntimePlatform {
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
		WindowsEditor = 7, IPhonePlayer = 8, XBOX360 = 10, PS3 = 9, Android = 11, NaCl = 12, LinuxPlayer = 13, FlashPlayer = 15,
		MetroPlayerX86 = 18, MetroPlayerX64 = 19, MetroPlayerARM = 20, WP8Player = 21, BB10Player = 22, TizenPlayer = 23,
		PSP2 = 24, PS4 = 25, PSMPlayer = 26, XboxOne = 27
	}

	public enum SystemLanguage {
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, Unknown
	}

	public sealed class WWWForm {
		private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) {
			fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		}

		public void AddField(string fieldName, int i) {
			AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));
		}

		// A Hashtable, as in Unity 4.6 (the callers read it as DictionaryEntry).
		public Hashtable headers {
			get {
				Hashtable result = new Hashtable();
				result["Content-Type"] = "application/x-www-form-urlencoded";
				return result;
			}
		}

		public byte[] data {
			get {
				List<string> pairs = new List<string>();
				foreach (KeyValuePair<string, string> pair in fields) {
					pairs.Add(WebUtility.UrlEncode(pair.Key) + "=" + WebUtility.UrlEncode(pair.Value));
				}
				return Encoding.UTF8.GetBytes(string.Join("&", pairs.ToArray()));
			}
		}
	}

	// GET without data, POST with it. error is null for a 2xx answer, else like "404 Not Found" or the
	// failure's message; an error answer's body is still in text. Coroutines yielding it resume when isDone.
	public sealed class WWW {
		private readonly string requestUrl;
		private volatile bool done, disposed;
		private volatile HttpWebRequest request;
		private string failure, decoded;
		private byte[] body = new byte[0];
		private Encoding encoding = Encoding.UTF8;
		private readonly Dictionary<string, string> received = new Dictionary<string, string>();

		public WWW(string url, WWWForm form) : this(url, form.data, Headers(form.headers)) {
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers) {
			requestUrl = url;
			ThreadPool.QueueUserWorkItem(state => Run(postData, headers));
		}

		private static Dictionary<string, string> Headers(Hashtable table) {
			Dictionary<string, string> result = new Dictionary<string, string>();
			foreach (DictionaryEntry entry in table) {
				result[entry.Key.ToString()] = entry.Value.ToString();
			}
			return result;
		}

		private void Run(byte[] data, Dictionary<string, string> headers) {
			HttpWebResponse response = null;
			try {
				HttpWebRequest req = (HttpWebRequest) WebRequest.Create(requestUrl);
				request = req;
				req.Method = data == null ? "GET" : "POST";
				if (data != null) {
					req.ContentType = "application/x-www-form-urlencoded";
				}
				if (headers != null) {
					foreach (KeyValuePair<string, string> header in headers) {
						SetHeader(req, header.Key, header.Value);
					}
				}
				if (data != null) {
					req.ContentLength = data.Length;
					using (Stream stream = req.GetRequestStream()) {
						stream.Write(data, 0, data.Length);
					}
				}
				try {
					response = (HttpWebResponse) req.GetResponse();
				} catch (WebException e) {
					response = e.Response as HttpWebResponse;
					if (response == null) {
						throw;
					}
				}
				int code = (int) response.StatusCode;
				received["STATUS"] = "HTTP/" + response.ProtocolVersion + " " + code + " " + response.StatusDescription;
				foreach (string key in response.Headers.AllKeys) {
					received[key.ToUpperInvariant()] = response.Headers[key];
				}
				encoding = Charset(response.ContentType);
				using (Stream stream = response.GetResponseStream()) {
					MemoryStream copy = new MemoryStream();
					stream.CopyTo(copy);
					body = copy.ToArray();
				}
				if (code < 200 || code >= 300) {
					failure = code + " " + response.StatusDescription;
				}
			} catch (Exception e) {
				failure = e.Message;
			} finally {
				if (response != null) {
					response.Close();
				}
				// A disposed request never finishes, as a coroutine waiting on it must not go on.
				done = !disposed;
			}
		}

		private static void SetHeader(HttpWebRequest req, string key, string value) {
			switch (key.ToLowerInvariant()) {
				case "content-type": req.ContentType = value; break;
				case "user-agent": req.UserAgent = value; break;
				case "accept": req.Accept = value; break;
				case "referer": req.Referer = value; break;
				case "content-length": case "host": case "connection": case "transfer-encoding": case "expect": break;
				default: req.Headers[key] = value; break;
			}
		}

		private static Encoding Charset(string contentType) {
			int at = contentType == null ? -1 : contentType.IndexOf("charset=", StringComparison.OrdinalIgnoreCase);
			if (at >= 0) {
				try {
					return Encoding.GetEncoding(contentType.Substring(at + 8).Split(';')[0].Trim().Trim('"'));
				} catch (ArgumentException) {
				}
			}
			return Encoding.UTF8;
		}

		public bool isDone {
			get { return done; }
		}

		public string error {
			get { return done ? failure : null; }
		}

		public string text {
			get {
				if (!done) {
					return "";
				}
				if (decoded == null) {
					using (StreamReader reader = new StreamReader(new MemoryStream(body), encoding, true)) {
						decoded = reader.ReadToEnd();
					}
				}
				return decoded;
			}
		}

		public Dictionary<string, string> responseHeaders {
			get { return done ? received : new Dictionary<string, string>(); }
		}

		public void Dispose() {
			disposed = true;
			HttpWebRequest req = request;
			if (req != null && !done) {
				req.Abort();
			}
		}
	}
}
