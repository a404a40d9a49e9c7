/*
 * On start, shows Vars.levelCode in a native dialog and saves it to PlayerPrefs under
 * Vars.savedFilename.
 */
using UnityEngine;

public class DisplayCode : MonoBehaviour {

	// Use this for initialization
	void Start () {
		string message = "Code: \"" + Vars.levelCode + "\"";
		NativeDialogs.Instance.ShowMessageBox("Level Code", message, new string[1]{"Ok"}, (string button) => {return;});
		PlayerPrefs.SetString(Vars.savedFilename, Vars.levelCode);
	}
}
