/*
 * Pushes a rigidbody from the Horizontal and Jump axes. Held input adds Time.deltaTime*speed to
 * the x velocity and leaves y and z untouched.
 */
using UnityEngine;

[System.Serializable]
public class Mode2D : MonoBehaviour {

	public float speed;
	public float jump;

	public virtual void Update () {
		//Movement Right
		if (Input.GetAxis ("Horizontal") > 0) {
			float speedz = rigidbody.velocity.x + Time.deltaTime * speed;	
			Vector3 newvelo = rigidbody.velocity;
			newvelo.x = speedz;
			rigidbody.velocity = newvelo;
		}
		//Movement Left
		if (Input.GetAxis ("Horizontal") < 0) {
			float speedz = rigidbody.velocity.x - Time.deltaTime * speed;	
			Vector3 newvelo = rigidbody.velocity;
			newvelo.x = speedz;
			rigidbody.velocity = newvelo;
		}
		if (Input.GetAxis ("Jump") > 0) {
			// The force is added on every frame that Jump is held, so the lift keeps building.
			rigidbody.AddForce(0,jump,0);
		}

	}
	
	public virtual void Main () {}
}
