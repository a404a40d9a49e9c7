/*
 * Drives camera and movement scripts through simulated touches, axes and frames, and compares
 * transforms and velocities with a small tolerance. Stick builds a joystick whose GUI centre
 * depends on x, so two sticks can be touched separately. Push holds a finger at an offset for a
 * set number of frames and then releases. The expected numbers imply 0.02 seconds per frame, so 50
 * frames make one second.
 */
using UnityEngine;
using Xunit;

public class CameraScriptTests : GameTest
{
	/// <summary>
	/// The zero scale on both objects leaves the placement to the textures' pixel insets, and x
	/// keeps two sticks' centres apart.
	/// </summary>
	static T Stick<T>(float x) where T : BPJoystick
	{
		GameObject bg = new GameObject("Background");
		bg.transform.localScale = Vector3.zero;
		GameObject go = new GameObject(typeof(T).Name);
		go.transform.localScale = Vector3.zero;
		go.transform.position = new Vector3(x, 0, 0);
		T stick = go.AddComponent<T>();
		stick.bg = bg.AddComponent<GUITexture>();
		return stick;
	}

	// The stick's position is read the frame after it is set: held for the given frames, up to the release.
	static void Push(BPJoystick stick, int finger, Vector2 by, int frames)
	{
		Host.SetTouches(Host.MakeTouch(finger, stick.getGUICenter(), TouchPhase.Began));
		Host.Frame();
		// Runs frames+1 times: frames Moved touches, then an Ended touch. Since the position is
		// read a frame late, the moves act for exactly frames frames.
		for (int i = 0; i <= frames; i++)
		{
			Host.SetTouches(Host.MakeTouch(finger, stick.getGUICenter() + by, i < frames ? TouchPhase.Moved : TouchPhase.Ended));
			Host.Frame();
		}
	}

	static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, expected + " != " + actual);

	[Fact]
	public void RotCamMovesWithOneStickAndTurnsWithTheOther()
	{
		JoystickMove move = Stick<JoystickMove>(0);
		Joystick look = Stick<Joystick>(0.7f);
		RotCam cam = new GameObject("Camera").AddComponent<RotCam>();
		// 90 degrees per second at full tilt.
		cam.rotspeed = 90;
		Host.Frame();

		// 10 frames at 5 units per second.
		Push(move, 0, new Vector2(0, 100), 10);
		Near(new Vector3(0, 0, 1), cam.transform.position);
		// Half tilt (15 of 30 px) turns 45 degrees per second: 50 frames.
		Push(look, 1, new Vector2(15, 0), 50);
		Near(new Vector3(0, 45, 0), cam.transform.eulerAngles);
		Host.Frames(5);
		// After release the shared stick position is zero, and the camera neither turns nor moves.
		Assert.Equal(Vector2.zero, Joystick.position);
		Near(new Vector3(0, 45, 0), cam.transform.eulerAngles);
		Near(new Vector3(0, 0, 1), cam.transform.position);
	}

	[Fact]
	public void Mode2DSpeedsUpAlongTheAxisAndPushesUpWhileJumpIsHeld()
	{
		GameObject bike = new GameObject("Bike");
		Rigidbody body = bike.AddComponent<Rigidbody>();
		body.useGravity = false;
		Mode2D mode = bike.AddComponent<Mode2D>();
		mode.speed = 10;
		mode.jump = 50;
		Host.SetAxis("Horizontal", 1);
		Host.RunSeconds(1);
		// An axis of 1 at speed 10 reaches 10 after one second, so the acceleration is 10 per
		// second.
		Assert.Equal(10, body.velocity.x, 3);
		Host.SetAxis("Horizontal", -1);
		Host.RunSeconds(0.5f);
		// Then -1 for half a second: 10 - 10 × 0.5 = 5.
		Assert.Equal(5, body.velocity.x, 3);
		Host.SetAxis("Horizontal", 0);
		Host.SetAxis("Jump", 1);
		Host.Frames(10);
		// Each frame's force moves the body in the next physics step.
		Assert.Equal(9, body.velocity.y, 3);
		Assert.Equal(5, body.velocity.x, 3);
	}

	[Fact]
	public void LookAtCamTurnsFindthenParentParentsActivetestDeactivates()
	{
		GameObject target = new GameObject("Target");
		target.transform.position = new Vector3(10, 0, 0);
		GameObject sign = new GameObject("Sign");
		sign.AddComponent<LookAtCam>().cam = target.transform;
		GameObject holder = new GameObject("Holder");
		holder.transform.position = new Vector3(5, 5, 5);
		GameObject part = new GameObject("Part");
		part.transform.position = new Vector3(1, 2, 3);
		part.AddComponent<FindthenParent>().objs = "Holder";
		GameObject temp = new GameObject("Temp");
		temp.AddComponent<activetest>();
		Host.Frame();
		// The sign turns so that its forward axis points at the target.
		Near(Vector3.right, sign.transform.rotation * Vector3.forward);
		Assert.Same(holder.transform, part.transform.parent);
		// Reparenting keeps the part's world position.
		Near(new Vector3(1, 2, 3), part.transform.position);

		target.transform.position = new Vector3(0, 0, -4);
		Host.Frame();
		Near(Vector3.back, sign.transform.rotation * Vector3.forward);
		// activetest deactivates its object between 2.9 and 3.1 seconds.
		Host.RunSeconds(2.9f);
		Assert.True(temp.activeSelf);
		Host.RunSeconds(0.2f);
		Assert.False(temp.activeSelf);
	}
}
