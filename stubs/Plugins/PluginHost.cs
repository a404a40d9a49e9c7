// Stand-in for the native side of the phone plugins: their answers reach the game on a later frame, through a
// hidden manager object, as native code answers through the engine's messages. Also the host's reset of all plugins.
using System;
using System.Collections.Generic;
using UnityEngine;

public class PluginHost : MonoBehaviour
{
	static readonly Queue<Action> pending = new Queue<Action>();
	static PluginHost manager;

	// Runs the answer on the hidden manager object in a coming frame.
	internal static void Later(Action answer)
	{
		if (manager == null)
		{
			GameObject go = new GameObject("PluginManager");
			DontDestroyOnLoad(go);
			manager = go.AddComponent<PluginHost>();
		}
		pending.Enqueue(answer);
	}

	void Update()
	{
		// Answers queued while these run wait for the next frame; one that throws leaves the rest queued.
		for (int n = pending.Count; n > 0; n--)
			pending.Dequeue()();
	}

	// Host side: every plugin forgets its state, queued answers and subscribed handlers, as on a fresh start.
	public static void Reset()
	{
		pending.Clear();
		FacebookAndroid.Reset();
		TwitterAndroid.Reset();
		FacebookBinding.Reset();
		TwitterBinding.Reset();
		FacebookPC.Reset();
		IABAndroid.Reset();
		GameCenterBinding.Reset();
		OpenFeintFacade.Reset();
		FlurryAndroid.Reset();
		NativeDialogs.Reset();
		Language.SwitchLanguage(null);
	}
}
