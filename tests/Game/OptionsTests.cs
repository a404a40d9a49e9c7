/*
 * Tests the options screen's return buttons by feeding single simulated touches through Host. The
 * button's renderer lights only while a touch is held on it. A release on the button spawns a
 * Loading prefab, and the target level loads one frame later. The constructor loads config,
 * initialises SocialMgr and places a main camera at z = -10 so that screen points can hit the
 * button's BoxCollider. On is a screen point over the button and Off is one beside it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class OptionsTests : GameTest
{
	static readonly Vector2 On = new Vector2(400, 240), Off = new Vector2(100, 100);
	GameObject button;

	public OptionsTests()
	{
		ConfigData.Load("config");
		SocialMgr.Init();
		GameObject cam = new GameObject("Camera") { tag = "MainCamera" };
		cam.AddComponent<Camera>();
		cam.transform.position = new Vector3(0, 0, -10);
		Host.RegisterPrefab("Loading", new GameObject("Loading"));
	}

	T MakeButton<T>() where T : MonoBehaviour
	{
		button = new GameObject("Button");
		button.AddComponent<BoxCollider>();
		button.AddComponent<MeshRenderer>();
		button.AddComponent<AudioSource>();
		return button.AddComponent<T>();
	}

	/// <summary>
	/// Sets one touch with finger id 0 and steps a frame, so the button sees each phase on its own.
	/// </summary>
	static void Touch(Vector2 at, TouchPhase phase)
	{
		Host.SetTouches(Host.MakeTouch(0, at, phase));
		Host.Frame();
	}

	/// <summary>
	/// Finds the spawned loading screen by the name Unity gives to a prefab clone.
	/// </summary>
	static bool Loading => Object.FindObjectsOfType(typeof(Transform)).Any(t => t.name == "Loading(Clone)");

	[Fact]
	public void ATapShowsTheButtonWhileHeldThenLoadsTheMenu()
	{
		MakeButton<Options_Click_Return2Menu>().click = new AudioClip();
		Host.Frame();
		Assert.False(button.renderer.enabled);
		Touch(On, TouchPhase.Began);
		Touch(On, TouchPhase.Stationary);
		Assert.True(button.renderer.enabled);
		Touch(On, TouchPhase.Ended);
		Assert.False(button.renderer.enabled);
		Assert.True(Loading);
		// The level change waits one frame after the release, so the name is still empty here.
		Assert.Equal("", Application.loadedLevelName);
		Host.Frame();
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.Contains("Log: We touched!", Host.Logs);
		Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Error"));
	}

	[Fact]
	public void ADragOrATouchOffTheButtonDoesNothing()
	{
		MakeButton<Options_Click_Return2OTHERS>().click = new AudioClip();
		Host.Frame();
		Touch(On, TouchPhase.Began);
		// A Moved phase makes the touch a drag, so the release that follows on the button must not
		// load anything.
		Touch(On + new Vector2(30, 0), TouchPhase.Moved);
		Touch(On, TouchPhase.Ended);
		Touch(Off, TouchPhase.Began);
		Assert.False(button.renderer.enabled);
		Touch(Off, TouchPhase.Ended);
		Host.Frame();
		Assert.False(Loading);
		Assert.Equal("", Application.loadedLevelName);

		// A clean begin and end on the button still works after the failed touches, so they left
		// no stuck state.
		Touch(On, TouchPhase.Began);
		Touch(On, TouchPhase.Ended);
		Host.Frame();
		Assert.Equal("Others", Application.loadedLevelName);
	}
}
