/*
 * Turns this object each frame so its forward axis faces cam.
 */
using UnityEngine;

[System.Serializable]
public class LookAtCam : MonoBehaviour {

	public Transform cam;

	public virtual void Update () {
		transform.LookAt (cam);
	}
	
	public virtual void Main () {}
}
