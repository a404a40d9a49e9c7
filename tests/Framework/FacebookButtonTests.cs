/*
 * Checks the Facebook button, which posts the player's high score when a touch both begins and
 * ends on it. BuildScene loads the config, starts SocialMgr and places a camera and a
 * collider-backed button. It also records the button's screen point, which Touch uses to feed
 * one-finger touches a frame at a time.
 */
using UnityEngine;
using Xunit;

public class FacebookButtonTests : GameTest
{
	GameObject button;
	Vector2 onButton;

	// The scene: a main camera looking at the button, which has a renderer and a collider.
	void BuildScene()
	{
		ConfigData.Load("config");
		SocialMgr.Init();
		var eye = new GameObject("Main Camera") { tag = "MainCamera" };
		eye.transform.position = new Vector3(0, 0, -10);
		Camera cam = eye.AddComponent<Camera>();
		button = new GameObject("Facebook");
		button.transform.position = new Vector3(2, 1, 0);
		button.AddComponent<MeshRenderer>();
		button.AddComponent<BoxCollider>();
		button.AddComponent<Facebook>().cam = cam;
		// Projecting the button's world position through the camera gives the screen point where a
		// touch hits its collider.
		Vector3 p = cam.WorldToScreenPoint(button.transform.position);
		onButton = new Vector2(p.x, p.y);
		// This frame runs the button's Start, where it checks for a network.
		Host.Frame();
	}

	static void Touch(Vector2 at, TouchPhase phase)
	{
		Host.SetTouches(Host.MakeTouch(0, at, phase));
		Host.Frame();
	}

	[Fact]
	public void TapPostsTheHighScoreWithTheConfiguredImage()
	{
		BuildScene();
		Vars.highscore = 4321;
		Touch(onButton, TouchPhase.Began);
		Touch(onButton, TouchPhase.Ended);
		// Two more frames let the post finish.
		Host.Frames(2);
		SocialPost post = Assert.Single(FacebookAndroid.Account.Posts);
		// The caption ends with Vars.highscore, and the picture is the config's facebook
		// imagelink.
		Assert.Equal("Beat my High Score in FLIP RIDERS! -> 4321", post.Caption);
		Assert.Equal(ConfigData.GetRootConfig("facebook").GetString("imagelink"), post.Picture);
	}

	[Fact]
	public void OnlyATouchBeganAndEndedOnTheButtonPosts()
	{
		BuildScene();
		Vector2 away = new Vector2(10, 10);
		Touch(onButton, TouchPhase.Began);
		Touch(away, TouchPhase.Ended);
		Touch(away, TouchPhase.Began);
		Touch(onButton, TouchPhase.Ended);
		Host.Frames(2);
		// Neither pair of touches began and ended on the button, so nothing is posted.
		Assert.Empty(FacebookAndroid.Account.Posts);
	}

	[Fact]
	public void WithoutNetworkTheButtonRemovesItself()
	{
		Host.Reachability = NetworkReachability.NotReachable;
		BuildScene();
		// Unity's equality reports the destroyed button as null.
		Assert.True(button == null);
	}
}
