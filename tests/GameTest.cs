using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;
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
	protected static Services.Server StartServices(string dir) => Services.Program.Start(new string[] {
		"--port", "0", "--config", Path.Combine(Host.ResourcesPath, "config.xml"), "--data", Path.Combine(dir, "services") });

	// Static fields of the game's classes back to their first values, as in a new process:
	// collections and arrays as copies of what they first held, and the game's own singletons
	// (e.g. GoopManager.instance) made anew before the rest is restored.
	// Types whose static initializer may make such a singleton are read last, so that their
	// constructors' side effects (e.g. a first log line, or eltero.Config's lazily loaded root)
	// do not show in the others' first values.
	static readonly Dictionary<FieldInfo, object> firstValues = typeof(Vars).Assembly.GetTypes()
		.SelectMany(t => new[] { t, t.BaseType })
		.Where(t => t != null && t.Assembly == typeof(Vars).Assembly && !t.ContainsGenericParameters).Distinct()
		.Select(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
			.Where(f => !f.IsLiteral && !f.IsInitOnly).ToArray())
		.OrderBy(fields => fields.Any(f => f.FieldType.Assembly == typeof(Vars).Assembly && f.FieldType.IsClass
			&& !typeof(Object).IsAssignableFrom(f.FieldType) && !typeof(Delegate).IsAssignableFrom(f.FieldType)) && fields[0].DeclaringType.TypeInitializer != null)
		.SelectMany(fields => fields).ToList()
		.ToDictionary(f => f, f => f.GetValue(null));

	static bool IsSingleton(object value) => value != null && value.GetType().Assembly == typeof(Vars).Assembly && !(value is Object);

	static void ResetStatics()
	{
		foreach (var first in firstValues.Where(f => IsSingleton(f.Value)))
			first.Key.SetValue(null, Activator.CreateInstance(first.Value.GetType(), true));
		foreach (var first in firstValues.Where(f => !IsSingleton(f.Value)))
		{
			object value = first.Value;
			if (value is Array array) value = array.Clone();
			else if (value is ICollection) value = Activator.CreateInstance(value.GetType(), value);
			first.Key.SetValue(null, value);
		}
	}

	/// <summary>The next start of the game: a new process over the same data folder.</summary>
	protected static void Restart()
	{
		Host.Reset();
		PluginHost.Reset();
		ResetStatics();
	}
}
