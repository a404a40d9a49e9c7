/*
 * Message handlers that open native dialogs. LoaderOn and Prompt take "title|body" strings,
 * LoaderOff hides the progress dialog, and UnsavedLevel offers to open the level editor.
 */
using UnityEngine;

public class NDialogMessenger : MonoBehaviour {
	void LoaderOn(string message){
		// The message must contain a '|'. Anything after a second '|' is dropped.
		string[] msg = message.Split("|"[0]);
		NativeDialogs.Instance.ShowProgressDialog(msg[0], msg[1]);
	}
	
	void LoaderOff(){
		NativeDialogs.Instance.HideProgressDialog();
	}

	void Prompt(string message){
		string[] msg = message.Split("|"[0]);
		NativeDialogs.Instance.ShowMessageBox(msg[0], msg[1], new string[] {"OK"}, (string button) =>
        {
        });
	}

	void UnsavedLevel(){
		print ("Vars.tempWorld size: " + Vars.tempWorld.Length);
		NativeDialogs.Instance.ShowMessageBox("Unsaved Level", "Save this level on Edit mode before sharing", new string[]{"Edit", "Cancel"},
		                                      (string button) => 
		                                      { 
			// Only the Edit button loads LevelEditor. Cancel just closes the box.
			if(button == "Edit")
				Application.LoadLevel("LevelEditor");
		});
	}
}
