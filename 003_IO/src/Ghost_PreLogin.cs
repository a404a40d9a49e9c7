/*
 * Gates entry to the ghostLogin object. With no internet it shows a popup, and Update waits for
 * the popup to close, then sets HomePage and loads Buffer2Home. Otherwise it subscribes a login
 * callback to FacebookPC.onLogin, removed again in OnDestroy. In the web player a valid session
 * activates ghostLogin at once; otherwise it starts a login whose callback activates ghostLogin on
 * success or loads ConnectionFailed. Outside the web player ghostLogin is activated directly.
 */
using UnityEngine;

public class Ghost_PreLogin : MonoBehaviour {

	public GameObject ghostLogin;
	bool exit = false;
	FacebookPC.LoginDelegate onLogin;
	// Use this for initialization
	void Start () {
		if(Application.internetReachability == NetworkReachability.NotReachable){
			PopupMgr.ShowPopup("Oops!", "We cannot reach the internet.\nplease connect and try again...", PopupMgr.Style.oops);
			exit = true;
			// Returning here leaves onLogin null. Removing a null delegate in OnDestroy does
			// nothing.
			return;
		}
		onLogin = (bool _success, LitJson.JsonData _response) => {
			if(_success){
				_response.ToString();
				FacebookPC.isSessionValid = true;
				ghostLogin.SetActive(true);
				if(Vars.debugMode) Debug.Log ("Activated ghostLogin object.");
			}else{
				FacebookPC.isSessionValid = false;
				if(Vars.debugMode) Debug.Log ("Login Failed!");
                Application.LoadLevel("ConnectionFailed");
			}
			return;
		};
		FacebookPC.onLogin += onLogin;
        if(Vars.debugMode) Debug.Log("Starting Ghost_PreLogin...");
        if(Application.isWebPlayer){
		    if(FacebookPC.isSessionValid){
			    ghostLogin.SetActive(true);
                if(Vars.debugMode) Debug.Log("We logged in before and we got a valid session. Continue login sequence...");
		    }else{
			    FacebookPC.login("email,publish_actions,publish_stream");
                if(Vars.debugMode) Debug.Log("Logged in to FB with FacebookPC");
		    }
        }else{
            ghostLogin.SetActive(true);
        }
	}

	void OnDestroy(){
		FacebookPC.onLogin -= onLogin;
	}

	void Update(){
		// exit is set only on the no-internet path, so Update does nothing otherwise.
		if(!exit) return; 
		if(!PopupMgr.PopupIsShowing){
			Vars.HomePage = "GameMode";
			Application.LoadLevel("Buffer2Home");
		}
	}
}
