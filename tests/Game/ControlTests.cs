/*
 * Tests touch, key and axis controls by sending one simulated input per frame and checking the
 * shared Vars flags, positions and velocities. The joystick test reads the flip and lean flags
 * through Flags. The swipe test moves a bike by a fixed step per frame. The others check rigidbody
 * responses and a ground-probing faller. Numbers assume 0.02 seconds per frame.
 */
using UnityEngine;
using Xunit;

public class ControlTests : GameTest
{
	/// <summary>
	/// Each touch is followed by one frame, so every call is one input step.
	/// </summary>
	static void Touch(int finger, Vector2 at, TouchPhase phase)
	{
		Host.SetTouches(Host.MakeTouch(finger, at, phase));
		Host.Frame();
	}

	/// <summary>
	/// Flags are listed in the fixed order back, front, up, down, so an empty string means all are
	/// clear.
	/// </summary>
	static string Flags => (Vars.backflip ? "back " : "") + (Vars.frontflip ? "front " : "") + (Vars.up ? "up " : "") + (Vars.down ? "down" : "");

	[Fact]
	public void TheStickSetsFlipAndLeanFlagsAndResetsOnReleaseOrCrash()
	{
		GameObject bg = new GameObject("Background");
		bg.transform.localScale = Vector3.zero;
		GameObject knob = new GameObject("Stick");
		knob.transform.localScale = Vector3.zero;
		BPJoystick stick = knob.AddComponent<BPJoystick>();
		stick.bg = bg.AddComponent<GUITexture>();
		stick.touchRange = 0.5f;
		Host.Frame();
		Rect rest = knob.guiTexture.pixelInset;
		Vector2 c = stick.getGUICenter();

		Touch(0, c, TouchPhase.Began);
		Touch(0, c + new Vector2(-100, 100), TouchPhase.Moved);
		// Pulling up and to the left sets back and up.
		Assert.Equal("back up ", Flags);
		Assert.NotEqual(rest, knob.guiTexture.pixelInset);
		Touch(0, c + new Vector2(-100, 100), TouchPhase.Ended);
		// Release clears the flags, zeroes the position and puts the knob back where it rested.
		Assert.Equal("", Flags);
		Assert.Equal(Vector2.zero, stick.position);
		Assert.Equal(rest, knob.guiTexture.pixelInset);

		// A touch that does not start on the stick does nothing.
		Touch(0, c + new Vector2(300, 0), TouchPhase.Began);
		Touch(0, c + new Vector2(350, 0), TouchPhase.Moved);
		Assert.Equal("", Flags);

		// A second finger can drive the stick on its own.
		Touch(1, c, TouchPhase.Began);
		Touch(1, c + new Vector2(5, -100), TouchPhase.Moved);
		Assert.Equal("down", Flags);
		// Setting crash mid-touch clears the flags on the next frame and zeroes both insets.
		Vars.crash = true;
		Touch(1, c + new Vector2(5, -100), TouchPhase.Stationary);
		Assert.Equal("", Flags);
		Assert.Equal(new Rect(0, 0, 0, 0), knob.guiTexture.pixelInset);
		Assert.Equal(new Rect(0, 0, 0, 0), stick.bg.pixelInset);
	}

	[Fact]
	public void SwipesOnTheLeftSteerATouchOnTheRightLifts()
	{
		GameObject camera = new GameObject("Camera");
		camera.transform.position = new Vector3(0, 0, -10);
		GameObject bike = new GameObject("Bike");
		bike.transform.position = new Vector3(0, -2, 0);
		mTouch touch = new GameObject("Touch").AddComponent<mTouch>();
		touch.cam = camera.AddComponent<Camera>();
		touch.obj = bike;
		touch.status = new GameObject("Status").AddComponent<GUIText>();
		Host.Frame();

		Touch(0, new Vector2(100, 200), TouchPhase.Began);
		// The finger is held right of where it began, first Moved, then Stationary, for 25 frames:
		// 25 × 0.04 = 1.
		for (int i = 0; i < 25; i++) Touch(0, new Vector2(300, 200), i == 0 ? TouchPhase.Moved : TouchPhase.Stationary);
		Assert.Equal(1, bike.transform.position.x, 3);
		Assert.Contains("Facing: Right", touch.status.text);
		// The release frame still steers, then the swipe ends.
		Touch(0, new Vector2(300, 200), TouchPhase.Ended);
		// The release frame adds one more step: 1 + 0.04 = 1.04.
		Assert.Equal(1.04f, bike.transform.position.x, 3);
		Touch(0, new Vector2(300, 200), TouchPhase.Began);
		for (int i = 0; i < 10; i++) Touch(0, new Vector2(100, 200), i == 0 ? TouchPhase.Moved : TouchPhase.Stationary);
		// Ten frames of a left swipe: 1.04 - 0.4 = 0.64.
		Assert.Equal(0.64f, bike.transform.position.x, 3);
		// A short move is no swipe.
		Touch(0, new Vector2(100, 200), TouchPhase.Ended);
		Touch(0, new Vector2(100, 200), TouchPhase.Began);
		Touch(0, new Vector2(105, 200), TouchPhase.Moved);
		// 0.6 comes from the release frame of the left swipe. The 5-pixel move adds nothing.
		Assert.Equal(0.6f, bike.transform.position.x, 3);

		Touch(1, new Vector2(600, 200), TouchPhase.Began);
		// A touch on the right raises the bike 0.5 for as long as it is held.
		Assert.Equal(-1.5f, bike.transform.position.y, 3);
		Touch(1, new Vector2(600, 200), TouchPhase.Stationary);
		Assert.Equal(-1.5f, bike.transform.position.y, 3);
		Host.Frame();
		// In the first frame with no touch the bike drops back to -2.
		Assert.Equal(-2, bike.transform.position.y, 3);
	}

	[Fact]
	public void KeysAndAxesMovePushAndOrbit()
	{
		GameObject mover = new GameObject("Mover");
		mover.AddComponent<mTest>().speed = 0.1f;
		GameObject bike = new GameObject("Bike");
		Rigidbody body = bike.AddComponent<Rigidbody>();
		body.useGravity = false;
		ControlTest control = bike.AddComponent<ControlTest>();
		control.force = 10;
		control.torque = 5;
		GameObject target = new GameObject("Target");
		target.transform.position = new Vector3(1, 0, 0);
		GameObject orbit = new GameObject("Orbit");
		orbit.AddComponent<MouseOrbit>().target = target.transform;
		Host.Frame();
		// The orbit starts with an x angle of 2.
		Assert.Equal(2, orbit.transform.eulerAngles.x, 3);

		Host.SetAxis("Horizontal", 1);
		Host.SetAxis("Vertical", -1);
		Host.SetAxis("Mouse X", 1);
		Host.Frames(10);
		// 10 frames × 0.1 speed per axis unit, exactly (1, -1, 0).
		Assert.True(mover.transform.position == new Vector3(1, -1, 0));
		// Force 10 × 0.02 per frame over the 9 frames after a one-frame lag gives 1.8. Torque 5
		// gives -0.9, signed against the axis.
		Assert.Equal(1.8f, body.velocity.x, 3);
		Assert.Equal(-0.9f, body.angularVelocity.z, 3);
		// Mouse X alone, without the button, does not orbit.
		Assert.Equal(2, orbit.transform.eulerAngles.x, 3);
		Host.PressMouse(0);
		Host.Frames(10);
		Host.ReleaseMouse(0);
		Host.Frames(10);
		// Ten held frames turn the orbit 50 degrees while it keeps a distance of 10 from the
		// target.
		Assert.Equal(50, orbit.transform.eulerAngles.y, 3);
		Assert.Equal(2, orbit.transform.eulerAngles.x, 3);
		Assert.Equal(10, Vector3.Distance(orbit.transform.position, target.transform.position), 3);

		Host.SetAxis("Horizontal", 0);
		Host.PressKey(KeyCode.Space);
		Host.Frames(5);
		Assert.Equal(10, body.velocity.y, 3);
	}

	[Fact]
	public void TestFallsUntilItsGroundAnchorHitsThenSitsAboveIt()
	{
		GameObject faller = new GameObject("Faller");
		faller.transform.position = new Vector3(0, 5, 0);
		Test test = faller.AddComponent<Test>();
		GameObject anchor = new GameObject("anchorGround");
		anchor.transform.parent = faller.transform;
		anchor.transform.localPosition = new Vector3(0, -1, 0);
		test.anchor = new[] { anchor.transform };
		GameObject ground = new GameObject("Ground");
		ground.AddComponent<BoxCollider>();
		ground.transform.localScale = new Vector3(10, 1, 10);

		Host.Frames(5);
		// While not grounded the faller drops the same step every frame.
		Assert.Equal(5 - 5 * 0.216f, faller.transform.position.y, 3);
		Assert.False(test.grounded);
		Host.Frames(20);
		Assert.True(test.grounded);
		// The unit box's top is at 0.5 and the anchor hangs 1 below, so the faller rests at 1.5
		// and logs the hit point.
		Assert.Equal(1.5f, faller.transform.position.y, 3);
		Assert.Contains("Log: HitPoint: (0.0, 0.5, 0.0)", Host.Logs);

		ground.transform.position = new Vector3(0, -20, 0);
		Host.Frames(2);
		// Without ground under the anchor it is ungrounded again and falls.
		Assert.False(test.grounded);
		Assert.True(faller.transform.position.y < 1.5f);
	}
}
