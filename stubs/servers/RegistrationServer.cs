// Stand-in of the device registration service that MiteRa's AbstractNotificationsManager posts push
// tokens to. The form has "encrypted", "iv" (base64) and "original_length": a JSON {"token", "language"}
// encrypted with Rijndael (CBC, 256-bit key and block) under the ASCII bytes of the shared key. It decrypts
// it, cuts it to original_length, keeps the language by token (base64) and answers {"success": true}, or
// {"success": false} for a payload it cannot decrypt and read. It prints a line for each device it stores.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servers {
	public class RegistrationServer : FormServer {
		private readonly byte[] key;
		private readonly Dictionary<string, string> devices = new Dictionary<string, string>();

		public RegistrationServer(int port, string key) : base(port) {
			this.key = Encoding.ASCII.GetBytes(key);
		}

		protected override int Answer(Dictionary<string, string> form, JObject body) {
			string token, language;
			try {
				RijndaelManaged rm = new RijndaelManaged { Mode = CipherMode.CBC, KeySize = 256, BlockSize = 256, Padding = PaddingMode.None };
				byte[] encrypted = Convert.FromBase64String(form["encrypted"]);
				byte[] plain = rm.CreateDecryptor(key, Convert.FromBase64String(form["iv"])).TransformFinalBlock(encrypted, 0, encrypted.Length);
				JObject device = JObject.Parse(Encoding.ASCII.GetString(plain, 0, int.Parse(form["original_length"], CultureInfo.InvariantCulture)));
				token = (string) device["token"];
				language = device["language"].Value<string>();
				Convert.FromBase64String(token); // a missing or non-base64 token is refused too
			} catch (Exception) {
				body["success"] = false;
				return 400;
			}
			devices[token] = language;
			Console.WriteLine("device " + new JObject { { "token", token }, { "language", language } }.ToString(Formatting.None));
			body["success"] = true;
			return 200;
		}
	}
}
