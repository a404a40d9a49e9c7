// Stands in for the analytics service behind JujuBase: POST <baseURL>/<name>.json with the X_JB_*
// headers; answers the account fields JujuBase reads, or a JSON whose message holds ".error".
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace Services
{
	class Analytics
	{
		readonly string file, apiKey, titleId;
		readonly JsonArray users, records;

		public Analytics(string file, string apiKey, string titleId)
		{
			this.file = file;
			this.apiKey = apiKey;
			this.titleId = titleId;
			JsonNode state = Server.Load(file);
			users = state?["users"]?.AsArray() ?? new JsonArray();
			records = state?["records"]?.AsArray() ?? new JsonArray();
		}

		public Reply Handle(string name, NameValueCollection headers, byte[] body)
		{
			if (headers["X_JB_API_KEY"] != apiKey) return Error("apikey");
			if (!string.Equals(headers["X_JB_SIGNATURE"], Signature(body), StringComparison.OrdinalIgnoreCase)) return Error("signature");
			// JujuBaseUtils.strToBytes sends one byte per char.
			string text = Encoding.Latin1.GetString(body);
			JsonNode json;
			try { json = JsonNode.Parse(text); }
			catch (Exception) { json = null; }

			JsonNode user = null;
			if (name != "account/login")
			{
				string token = headers["X_JB_AUTH_TOKEN"];
				user = users.FirstOrDefault(u => !string.IsNullOrEmpty(token) && Server.Str(u, "auth_token") == token);
				if (user == null) return Error("auth");
			}

			Reply reply;
			switch (name)
			{
				case "account/login":
					user = Login(json);
					if (user == null) return Error("login");
					user["auth_token"] = Guid.NewGuid().ToString("N");
					reply = Account(user, "login");
					break;
				case "account/register":
					if (!Register(user, json?["user"])) return Error("register");
					reply = Account(user, "register");
					break;
				case "users/devices":
				case "analytics/events":
				case "analytics/sessions":
					reply = Reply.Json(new JsonObject { ["message"] = name + ".ok" });
					break;
				default:
					return Error("request");
			}
			records.Add(new JsonObject
			{
				["name"] = name,
				["method"] = headers["X_JB_HTTP_METHOD"],
				["userId"] = Server.Str(user, "id"),
				["body"] = text,
			});
			Server.Save(file, new JsonObject { ["users"] = users.DeepClone(), ["records"] = records.DeepClone() });
			return reply;
		}

		// JujuBaseUtils.GenerateSignature: SHA-1 of the body followed by the title id, lower-case hex.
		string Signature(byte[] body) =>
			Convert.ToHexString(SHA1.HashData(body.Concat(Encoding.Latin1.GetBytes(titleId)).ToArray()));

		// The three logins JujuBase builds: anonymous (by device), jb (by name or email and password,
		// or by user id alone when no name and email are given) and facebook (by access token).
		JsonNode Login(JsonNode json)
		{
			JsonNode d = json?["data"];
			string device = Server.Str(d, "deviceId"), id = Server.Str(d, "userId");
			switch (Server.Str(json, "type"))
			{
				case "anonymous":
					if (device == string.Empty) return null;
					return Find(u => Server.Str(u, "deviceId") == device && Server.Str(u, "username") == string.Empty
						&& Server.Str(u, "email") == string.Empty) ?? NewUser(device);
				case "jb":
					string name = Server.Str(d, "username"), email = Server.Str(d, "email");
					if (name == string.Empty && email == string.Empty)
						return id == string.Empty ? null : Find(u => Server.Str(u, "id") == id);
					return Find(u => (name != string.Empty && Server.Str(u, "username") == name || email != string.Empty && Server.Str(u, "email") == email)
						&& Server.Str(u, "password") == Server.Str(d, "password"));
				case "facebook":
					string fb = Server.Str(d, "access_token");
					if (fb == string.Empty) return null;
					JsonNode user = (id != string.Empty ? Find(u => Server.Str(u, "id") == id) : null)
						?? Find(u => Server.Str(u, "facebook") == fb) ?? NewUser(device);
					user["facebook"] = fb;
					return user;
				default:
					return null;
			}
		}

		bool Register(JsonNode user, JsonNode data)
		{
			string name = Server.Str(data, "username"), email = Server.Str(data, "email"), password = Server.Str(data, "password");
			if (name == string.Empty || password == string.Empty) return false;
			if (Find(u => u != user && (Server.Str(u, "username") == name || email != string.Empty && Server.Str(u, "email") == email)) != null) return false;
			user["username"] = name;
			user["email"] = email;
			user["password"] = password;
			user["birthDate"] = Server.Str(data, "birthDate");
			return true;
		}

		JsonNode Find(Func<JsonNode, bool> match) => users.FirstOrDefault(match);

		JsonNode NewUser(string device)
		{
			var user = new JsonObject { ["id"] = (users.Count + 1).ToString(), ["deviceId"] = device, ["email"] = "", ["username"] = "" };
			users.Add(user);
			return user;
		}

		static Reply Account(JsonNode user, string what) => Reply.Json(new JsonObject
		{
			["message"] = what + ".ok",
			["auth_token"] = Server.Str(user, "auth_token"),
			["id"] = Server.Str(user, "id"),
			["email"] = Server.Str(user, "email"),
			["username"] = Server.Str(user, "username"),
		});

		static Reply Error(string what) => Reply.Json(new JsonObject { ["message"] = what + ".error" });
	}
}
