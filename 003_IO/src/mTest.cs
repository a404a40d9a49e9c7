/*
 * While either input axis is nonzero, moves this transform by both axes times speed each frame and
 * forces z to 0.
 */
using UnityEngine;

public class mTest : MonoBehaviour 
{
	public float speed;

	
	void Update()
	{
		if(Input.GetAxis("Horizontal") != 0 || Input.GetAxis("Vertical") != 0)
		{
			transform.position = new Vector3(transform.position.x + Input.GetAxis("Horizontal") * speed,
							     			transform.position.y + Input.GetAxis("Vertical") * speed,0);
		}
	}
}
