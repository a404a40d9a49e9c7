// Starts the game's HTTP services stand-in from the command line and runs until killed:
// --port (default: the port of the config's jujubase baseURL, else 8421), --data (default ServicesData),
// --config (default Resources/config.xml: jujubase apiKey and titleId), --apikey, --titleid, --secret.
using System;
using System.IO;
using System.Threading;
using System.Xml.Linq;

namespace Services
{
	public static class Program
	{
		// GFInventory.hashSecret as the game's code sets it.
		const string ShopSecret = "this should be any phrase but the same phrase on both the server config and the unity config";

		static void Main(string[] args)
		{
			Server server = Start(args);
			Console.WriteLine("Services on " + server.Url + ", data in " + server.DataFolder);
			Thread.Sleep(Timeout.Infinite);
		}

		// Starts the services from the same options; the host program uses it too.
		public static Server Start(string[] args)
		{
			string Opt(string name, string fallback)
			{
				int i = Array.IndexOf(args, "--" + name);
				return i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback;
			}
			string config = Opt("config", Path.Combine("Resources", "config.xml"));
			XElement jb = File.Exists(config) ? XDocument.Load(config).Root?.Element("jujubase") : null;
			string baseUrl = (string)jb?.Attribute("baseURL");
			int port = int.Parse(Opt("port", baseUrl != null ? new Uri(baseUrl).Port.ToString() : "8421"));
			string apiKey = Opt("apikey", (string)jb?.Attribute("apiKey"));
			string titleId = Opt("titleid", (string)jb?.Attribute("titleId"));
			if (apiKey == null || titleId == null)
			{
				Console.Error.WriteLine("No api key or title id: give --config <config.xml> or --apikey and --titleid.");
				Environment.Exit(2);
			}
			return Server.Start(port, Opt("data", "ServicesData"), Opt("secret", ShopSecret), apiKey, titleId);
		}
	}
}
