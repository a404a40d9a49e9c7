/*
 * Start is a coroutine that waits three seconds and then deactivates this game object.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class activetest : MonoBehaviour {

	public virtual IEnumerator Start () {
		yield return new WaitForSeconds (3);
		gameObject.active = false;
	}
	
	public virtual void Main () {}
}
