/*
 * Outside the web player it destroys itself; otherwise it applies any saved "lang" code. Start
 * subscribes a login callback and calls login: success marks the session valid and loads HOME,
 * failure marks it invalid and calls login again.
 */
using UnityEngine;

public class MenuFB_initialize : MonoBehaviour {

	string code;
	FacebookPC.LoginDelegate onLogin;
	void Awake(){
		if(!Application.isWebPlayer){
			Destroy (gameObject);
			// Destroy is deferred to the end of the frame. Disabling the component keeps Start
			// from running before then.
			enabled = false;
		}
		if(PlayerPrefs.HasKey ("lang")){
			code = PlayerPrefs.GetString("lang");
			Language.SwitchLanguage(code);
		}
	}

	// Use this for initialization
	void Start () {
		onLogin = (bool _success, LitJson.JsonData _response) => {
			if(_success){
				FacebookPC.isSessionValid = true;
				Application.LoadLevel("HOME");
				return;
			}
			FacebookPC.isSessionValid = false;
			// A failed login triggers another attempt right away, and this repeats until one
			// succeeds.
			login();
			return;
		};
		FacebookPC.onLogin += onLogin;
		login();
	}

	void OnDestroy(){
		FacebookPC.onLogin -= onLogin;
	}

	void login(){
		FacebookPC.login("email,publish_actions,publish_stream");
	}
}
