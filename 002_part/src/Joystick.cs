using UnityEngine;

/// <summary>
/// On-screen stick that turns the camera (RotCam); the touch handling is BPJoystick's, and the
/// stick's position is shared statically.
/// </summary>
public class Joystick : BPJoystick
{
	public static new Vector2 position;

	void LateUpdate()
	{
		position = base.position;
	}
}
