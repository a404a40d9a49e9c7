// The host: plays the engine's part for the game. It sets the screen and the folders, starts the
// services stand-in, creates the object holding the start, runs the frames for the seconds given
// (default 10) and prints the game's log.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

static class Program
{
	static int Main(string[] args)
	{
		float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 10f;
		string data = Path.Combine(AppContext.BaseDirectory, "data");

		Host.SetScreen(800, 480);
		Host.PersistentDataPath = data;
		Host.StreamingAssetsPath = Path.Combine(data, "StreamingAssets");
		Host.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		Host.Echo = true;
		Directory.CreateDirectory(data);

		Services.Server services = Services.Program.Start(new string[] {
			"--config", Path.Combine(Host.ResourcesPath, "config.xml"), "--data", Path.Combine(data, "services") });
		Console.WriteLine("Services on " + services.Url + ", data in " + data);

		new GameObject("Start").AddComponent<GameStart>();
		Host.Frame();
		foreach (Object running in Object.FindObjectsOfType(typeof(MonoBehaviour)))
			if (running.GetType().Assembly == typeof(GameStart).Assembly)
				Console.WriteLine("Running: " + running.GetType().Name + " on " + running.name);
		Console.WriteLine("Flurry sessions: " + string.Join(", ", FlurryAndroid.Sessions));
		Host.RunSeconds(seconds);
		Host.Quit();
		Host.Frame();

		services.Stop();
		return 0;
	}
}
