/*
 * Works as a touch button that shares the high score. A touch that begins and ends on its collider
 * builds a message from Vars.highscore and sends it through SocialMgr, with an image link from the
 * "facebook" config. Start removes the button when the device has no network reachability.
 */
using UnityEngine;

[System.Serializable]
public class Facebook : MonoBehaviour {

	public bool isLoggedIn;
		
	public Camera cam;
	
	public Texture texture_unclicked;
	public Texture texture_clicked;
	public AudioClip click;

	public Boo.Lang.ICallable onPress;
	private bool cango;
	private bool can;
		
	public virtual void Start () {
		renderer.material.mainTexture = texture_unclicked;
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			Destroy(gameObject);
		}
	}
	//==================================//
	public virtual void Update () {
		if(Input.touchCount > 0){
			// Only the first touch is read; the hit must be within 100 units of the camera.
			Touch touch = Input.GetTouch(0);
			Ray ray = cam.ScreenPointToRay (touch.position);
			RaycastHit hit = new RaycastHit ();
			if (touch.phase == TouchPhase.Began) {
				if (Physics.Raycast (ray, out hit, 100) && hit.collider.gameObject == gameObject) {
					// cango records that this touch began on the button, and every touch end
					// clears it.
					cango = true;
					renderer.material.mainTexture = texture_clicked; 
				}
			}	
			
			if (touch.phase == TouchPhase.Ended) {
				renderer.material.mainTexture = texture_unclicked; 
				// The release must also land on the button.
				if (Physics.Raycast (ray, out hit, 100) && hit.collider.gameObject == gameObject && cango) {
					Run ();
				}
				cango = false;
		
			}	
		}
	}

	//==============================//
	//====== ACTUAL MENU LOGIC ====//
	//============================//
	public virtual void  Run () {
		string myscore = "Beat my High Score in FLIP RIDERS! -> " + Vars.highscore;

		ConfigData config = ConfigData.GetRootConfig("facebook");
		SocialMgr.SendFacebookMessage(string.Empty, config.GetString("imagelink"), myscore, true);

	}

}
