/*
 * Orbits the transform around target at a fixed distance. Start sets yaw 0 and a pitch clamped
 * into the y limits, then places the transform. LateUpdate changes only the yaw, and only while
 * the left mouse button is held, then recomputes rotation and position.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Mouse Orbit")]
public class MouseOrbit : MonoBehaviour {

	public Transform target;
	public float distance = 10.0f;
	
	public float xSpeed = 250.0f;
	public float ySpeed = 120.0f;
	
	public float yMinLimit = 2f;
	public float yMaxLimit = 80f;

	public float xMinLimit;
	public float xMaxLimit =360f;
	public bool clamXAxis;
	
	private float x = 0.0f;
	private float y = 0.0f;

	private Vector3 angles = Vector3.zero;
	
	private Quaternion rotation = Quaternion.identity;
	
	private Vector3 position = Vector3.zero;
	private Vector3 offsetPos = Vector3.zero;
	
	// Use this for initialization
	void Start () 
	{
		angles = transform.eulerAngles;
		x = angles.x;
		y = angles.y;
		
		// Make the rigid body not change rotation
		if (rigidbody)
		{
			rigidbody.freezeRotation = true;
		}

		offsetPos.z = 10f;
		// The angles read above are overwritten. With default limits the start pitch is 0 clamped
		// to 2.
		x = 0f;
		y = 0f;
		y = ClampAngle(y, yMinLimit, yMaxLimit);
		if(clamXAxis)
			x = ClampAngle(x, xMinLimit, xMaxLimit);

		rotation = Quaternion.Euler(y, x, 0);
		// Rotating (0,0,-distance) places the transform behind the target along its view. With
		// identity rotation and distance 10 it sits at target minus 10 on z.
		position = rotation * new Vector3(0.0f, 0.0f, -distance) + target.position;

		transform.rotation = rotation;
		transform.position = position;
	}
	
	/// <summary>
	/// LateUpdate runs after every Update, so the camera uses the target's position for this frame.
	/// </summary>
	void LateUpdate () 
	{
		if(Input.GetMouseButton(0))
		{
			x += Input.GetAxis("Mouse X") * xSpeed * Time.deltaTime;
			if(clamXAxis)
				x = ClampAngle(x, xMinLimit, xMaxLimit);
			
			rotation = Quaternion.Euler(y, x, 0);
			position = rotation * new Vector3(0.0f, 0.0f, -distance) + target.position;
			
			transform.rotation = rotation;
			transform.position = position;
		}
	}
	
	/// <summary>
	/// Wraps the angle by 360 at most once, then clamps it. For example, -370 becomes -10, which is
	/// then clamped to the minimum.
	/// </summary>
	float ClampAngle(float angle, float min, float max) 
	{
		if (angle < -360F)
			angle += 360F;
		if (angle > 360F)
			angle -= 360F;
		return Mathf.Clamp(angle, min, max);
	}
}
