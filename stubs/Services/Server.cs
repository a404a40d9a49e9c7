// Stands in for the game's HTTP services on 127.0.0.1: the level-code service (Vars.codeGen),
// the shop (GFInventory, <path>index.php?q=<cmd>), the analytics service (JujuBase, <baseURL>/<name>.json)
// and the asset bundles (Vars.assetBundlePath, /bundles/<file name>).
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Web;

namespace Services
{
	record Reply(int Status, string Type, string Text, byte[] Data = null)
	{
		static readonly JsonSerializerOptions Relaxed = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		public static Reply Json(JsonNode node) => new Reply(200, "application/json", node.ToJsonString(Relaxed));
		public static Reply Plain(string text) => new Reply(200, "text/plain", text);
	}

	public class Server : IDisposable
	{
		HttpListener listener;
		Codes codes;
		Shop shop;
		Analytics analytics;

		public int Port { get; private set; }
		public string Url => "http://127.0.0.1:" + Port;
		public string DataFolder { get; private set; }
		public string LevelsFolder => Path.Combine(DataFolder, "levels");
		public string BundlesFolder => Path.Combine(DataFolder, "bundles");

		// port 0 picks a free port. shopSecret is GFInventory.hashSecret; apiKey and titleId are the
		// config's jujubase apiKey and titleId.
		public static Server Start(int port, string dataFolder, string shopSecret, string apiKey, string titleId)
		{
			var s = new Server { DataFolder = Path.GetFullPath(dataFolder) };
			Directory.CreateDirectory(s.LevelsFolder);
			Directory.CreateDirectory(s.BundlesFolder);
			s.codes = new Codes(s.LevelsFolder);
			string products = Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), "products.json");
			s.shop = new Shop(Path.Combine(s.DataFolder, "shop.json"), products, shopSecret);
			s.analytics = new Analytics(Path.Combine(s.DataFolder, "analytics.json"), apiKey, titleId);
			if (port == 0)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			s.Port = port;
			s.listener = new HttpListener();
			s.listener.Prefixes.Add(s.Url + "/");
			s.listener.Start();
			_ = s.Loop();
			return s;
		}

		public void Stop()
		{
			if (listener.IsListening) listener.Close();
		}

		public void Dispose() => Stop();

		async Task Loop()
		{
			while (true)
			{
				HttpListenerContext ctx;
				try { ctx = await listener.GetContextAsync(); }
				catch { return; }
				Handle(ctx);
			}
		}

		void Handle(HttpListenerContext ctx)
		{
			var req = ctx.Request;
			var mem = new MemoryStream();
			req.InputStream.CopyTo(mem);
			byte[] body = mem.ToArray();
			string path = req.Url.AbsolutePath;
			Reply r;
			try
			{
				if (path.StartsWith("/bundles/"))
				{
					string file = Path.Combine(BundlesFolder, Path.GetFileName(Uri.UnescapeDataString(path)));
					r = File.Exists(file) ? new Reply(200, "application/octet-stream", null, File.ReadAllBytes(file)) : new Reply(404, "text/plain", "no such bundle");
				}
				else if (path.EndsWith(".json"))
				{
					string name = string.Join("/", path[..^5].Split('/').TakeLast(2));
					r = analytics.Handle(name, req.Headers, body);
				}
				else
				{
					NameValueCollection fields = HttpUtility.ParseQueryString(req.Url.Query);
					fields.Add(HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body)));
					r = path.EndsWith("index.php") ? shop.Handle(fields["q"], fields) : codes.Handle(fields);
				}
			}
			catch (Exception e)
			{
				r = new Reply(500, "text/plain", e.Message);
			}
			byte[] bytes = r.Data ?? Encoding.UTF8.GetBytes(r.Text);
			ctx.Response.StatusCode = r.Status;
			ctx.Response.ContentType = r.Data != null ? r.Type : r.Type + "; charset=utf-8";
			ctx.Response.ContentLength64 = bytes.Length;
			try { ctx.Response.OutputStream.Write(bytes, 0, bytes.Length); ctx.Response.Close(); }
			catch (Exception) { }
		}

		// Reads a JSON file that may start with // comment lines; null if it does not exist.
		internal static JsonNode Load(string file) =>
			File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file), null, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip }) : null;

		internal static void Save(string file, JsonNode node) =>
			File.WriteAllText(file, node.ToJsonString(new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));

		// A field of a JSON object as text: "" when missing, null or not an object.
		internal static string Str(JsonNode node, string key) =>
			(node as JsonObject)?[key] is JsonValue v ? v.ToString() : string.Empty;
	}

	// Level codes: action 1 answers the level stored under the code (data) or NO MATCH;
	// action 2 (SaveAMap.Action.DELETE) removes it. Each level is the file <code>.lvl in the folder.
	class Codes
	{
		public const int Load = 1, Delete = 2;
		readonly string folder;

		public Codes(string folder) { this.folder = folder; }

		public Reply Handle(NameValueCollection f)
		{
			string code = f["data"] ?? string.Empty;
			string file = code != string.Empty && code.All(c => char.IsLetterOrDigit(c) || c == '-' || c == '_')
				? Path.Combine(folder, code + ".lvl") : null;
			bool found = file != null && File.Exists(file);
			switch (int.TryParse(f["action"], out int action) ? action : 0)
			{
				case Load:
					return Reply.Plain(found ? File.ReadAllText(file) : "NO MATCH");
				case Delete:
					if (!found) return Reply.Plain("NO MATCH");
					File.Delete(file);
					return Reply.Plain("DELETED " + code);
				default:
					return new Reply(400, "text/plain", "unknown action");
			}
		}
	}
}
