/*
 * Returns to the Menu scene through a renderer that stays hidden until pressed. A press on it
 * shows the renderer as a highlight. A release over it starts Run, which spawns the Loading prefab
 * from Resources, plays click and loads Menu asynchronously. Update also copies
 * SocialMgr.FacebookIsLoggedIn into loggedin every frame.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Options_Click_Return2Menu : MonoBehaviour {

private Vars vars;
	public AudioClip click;
	public bool cango;
	//==============================//

	//Info//
	public bool loggedin;

	//Tap//
	public bool tap;

	public virtual void Start () {
		renderer.enabled = false;
	}

	public virtual void Update () {
		if (SocialMgr.FacebookIsLoggedIn) {
		loggedin = true;
		} else {
		loggedin = false;
		}

	    if(Input.touchCount > 0){
			Touch touch = Input.GetTouch(0);
			tap = true;

			Camera cam = Camera.main;
			Ray ray = Camera.main.ScreenPointToRay (touch.position);
			RaycastHit hit = new RaycastHit ();
			if (touch.phase == TouchPhase.Began) {
				// cango is set on any touch start and cleared by any movement, so only a still tap
				// that also ends on the collider fires.
				cango = true;
				if (Physics.Raycast(ray, out hit, 100) && hit.collider.gameObject == gameObject) {
					renderer.enabled = true;
				}
			}
			if (touch.phase == TouchPhase.Moved) {
				cango = false;
			}	
			if (touch.phase == TouchPhase.Ended) {
				renderer.enabled = false;
				if (Physics.Raycast(ray, out hit, 100) && hit.collider.gameObject == gameObject) {	
					Debug.Log("We touched!");
					if (cango) {
						StartCoroutine(Run());
					}
				}
			}
		}

	}

	//==============================//
	//====== ACTUAL MENU LOGIC ====//
	//============================//
	public virtual IEnumerator Run () {

		GameObject load = Resources.Load("Loading") as GameObject;
		Instantiate(load,Vector3.zero, Quaternion.identity);
		audio.PlayOneShot(click);
		AsyncOperation async = Application.LoadLevelAsync("Menu");
		yield return async;
	}
}
