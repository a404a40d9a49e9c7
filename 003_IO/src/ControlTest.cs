/*
 * Drives a Rigidbody from input each frame: the horizontal axis pushes it along x and turns it
 * about z, scaled by force and torque. Space or joystick button 1 gives a fixed upward push of
 * 500.
 */
using UnityEngine;

public class ControlTest : MonoBehaviour
{
	public float force;
	public float torque;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetAxis("Horizontal") != 0)
		{
			float movX = Input.GetAxis("Horizontal") * force;
			float movT = Input.GetAxis("Horizontal") * torque;
			rigidbody.AddForce(movX,0,0);
			rigidbody.AddTorque(0,0,-movT);
		}
		
		if(Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Joystick1Button1))
		{
			rigidbody.AddForce(0,500,0);
		}
		
		
	}
}
