// Stand-in of the newsletter endpoint that MiteRa's MailChimp RegisterForm posts to (a MailChimp list's
// members): it keeps the members in memory by address (the form's "email" field) with their other fields,
// and answers an error as MailChimp does, a JSON body with a title ("Member Exists" for an address already
// there) and a detail. It prints a line for each member it stores.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servers {
	public class NewsletterServer : FormServer {
		private readonly Dictionary<string, Dictionary<string, string>> members = new Dictionary<string, Dictionary<string, string>>();

		public NewsletterServer(int port) : base(port) {
		}

		protected override int Answer(Dictionary<string, string> form, JObject body) {
			string email = form["email"];
			if (members.ContainsKey(email.ToLowerInvariant())) {
				return Error(body, "Member Exists", email + " is already a list member.");
			}
			members[email.ToLowerInvariant()] = form;
			Console.WriteLine("member " + JObject.FromObject(form).ToString(Formatting.None));
			body["email_address"] = email;
			body["status"] = "subscribed";
			return 200;
		}

		private static int Error(JObject body, string title, string detail) {
			body["title"] = title;
			body["status"] = 400;
			body["detail"] = detail;
			return 400;
		}
	}
}
