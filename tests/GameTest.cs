using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts a new world: its own data folders, an empty scene and clock, fresh plugin and
/// backend state, and the game's static fields back at their initial values.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string Dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Host.PersistentDataPath = Path.Combine(Dir, "data");
		Host.StreamingAssetsPath = Path.Combine(Dir, "streaming");
		Host.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		Directory.CreateDirectory(Host.PersistentDataPath);
		Host.SetScreen(800, 480);
		Host.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Host.Reset();
		PluginHost.Reset();
		Goop.ResetService();
		ResetStatics();
	}

	public void Dispose()
	{
		Host.Reset();
		Directory.Delete(Dir, true);
	}

	/// <summary>Starts the services stand-in on a free port with its data in this test's folder.</summary>
	protected static Services.Server StartServices(string dir) =>
		Services.Server.Start(0, Path.Combine(dir, "services"), new GFInventory().hashSecret, "local-api-key", "local-title-id");

	// Static fields of the game's classes back to their initializers, as in a new process.
	static void ResetStatics()
	{
		foreach (Type type in typeof(Vars).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
			.SelectMany(t => new[] { t, t.BaseType }).Where(t => t != null && t.Assembly == typeof(Vars).Assembly && !t.ContainsGenericParameters).Distinct())
		{
			foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
			type.TypeInitializer?.Invoke(null, null);
		}
	}
}
