/*
 * Moves and turns this transform from two sticks read through static position fields. JoystickMove
 * slides it along local x and z at a fixed 5 units per second. Joystick turns yaw and pitch at
 * rotspeed degrees per second, scaled by how far the stick is pushed. Accelerometer and stick
 * values are copied into public fields each frame.
 */
using UnityEngine;

[System.Serializable]
public class RotCam : MonoBehaviour {

	public float rotspeed;
	//Accelerometer Vars
	public float accX;
	public float accY;
	//Joystick Vars
	public Joystick js;
	public JoystickMove jm;
	public float jx;
	public float jy; 

	public virtual void Update () {
		accX = -Input.acceleration.y;
		accY = Input.acceleration.x;
		jx = Joystick.position.x;
		jy = Joystick.position.y;


		// Only the sign counts here, so a stick at 0.1 moves as far as one at 1.0.
		if (JoystickMove.position.x > 0) {
			transform.Translate (new Vector3 (1, 0, 0) * Time.deltaTime * 5f);
		} 
		if (JoystickMove.position.x < 0) {
			transform.Translate (new Vector3 (-1, 0, 0) * Time.deltaTime * 5f);
		} 
		if (JoystickMove.position.y < 0) {
			transform.Translate (new Vector3 (0, 0, -1) * Time.deltaTime * 5f);
		} 
		if (JoystickMove.position.y > 0) {
			transform.Translate (Vector3.forward * Time.deltaTime * 5f);
		} 





		if (Joystick.position.x > 0) {
			float rotz = transform.eulerAngles.y + Time.deltaTime * rotspeed * Mathf.Abs(Joystick.position.x);
			Vector3 rotate= transform.eulerAngles;
			rotate.y = rotz;
			transform.eulerAngles = rotate;
		} 
		if (Joystick.position.x < 0) {
			float rotz = transform.eulerAngles.y - Time.deltaTime * rotspeed * Mathf.Abs(Joystick.position.x);
			Vector3 rotate= transform.eulerAngles;
			rotate.y = rotz;
			transform.eulerAngles = rotate;
		} 
		if (Joystick.position.y > 0) {
			// Pushing up lowers the x angle, which pitches the view upward. For example, rotspeed
			// 90 at full tilt for 0.5 s turns 45 degrees.
			float rotz = transform.eulerAngles.x - Time.deltaTime * rotspeed * Mathf.Abs(Joystick.position.y);
			Vector3 rotate= transform.eulerAngles;
			rotate.x = rotz;
			transform.eulerAngles = rotate;
		} 
		if (Joystick.position.y < 0) {
			float rotz = transform.eulerAngles.x + Time.deltaTime * rotspeed * Mathf.Abs(Joystick.position.y);
			Vector3 rotate= transform.eulerAngles;
			rotate.x = rotz;
			transform.eulerAngles = rotate;
		} 
	}
	
	public virtual void Main () {}
}
