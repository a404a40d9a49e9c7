/*
 * Asks for a share code in a native prompt and posts it to Vars.codeGen with action 1 and
 * Vars.codeStamp. A non-empty reply other than "NO MATCH" becomes Vars.tempWorld and the
 * CustomPlay scene loads. A network error shows a message and stops there. An empty or "NO MATCH"
 * reply shows an error whose OK button reopens the prompt, so the user can retry until they
 * cancel.
 */
using UnityEngine;
using System.Collections;

public class OpenCode : MonoBehaviour {

	void Run () {
		OpenSharedWorld();
	}

	public void OpenSharedWorld()
	{
		StopCoroutine("LoadSharedWorld");
		
		NativeDialogs.Instance.ShowPromptMessageBox( "Load Shared Level", "Enter Code", new string[] { "Load", "Cancel" }, (prompt, button) => { 
			if (button == "Load") {
				StartCoroutine(LoadSharedWorld(prompt));
			}
		});
	}

	public IEnumerator LoadSharedWorld(string fname)
	{
		// An empty code returns at once, with no dialog or request.
		if (fname != string.Empty)
		{
			NativeDialogs.Instance.ShowProgressDialog( "Retrieving Data", "Please be patient while we look for your level." );

			// Formulate the parameter(s) to be sent
			WWWForm form = new WWWForm();
			form.AddField( "action", 1 );
			form.AddField( "data", fname );
			form.AddField( "stamp", Vars.codeStamp );
		
			// Post the URL to the site and create a download object to get the result.
			WWW w = new WWW(Vars.codeGen, form);
			yield return w; //wait for the download to finish.
		
			// Hidden before the branches, so every outcome closes the progress dialog.
			NativeDialogs.Instance.HideProgressDialog();
		
			if ( w.error != null ){
				Debug.Log( "Something went wrong: " + w.error );
				NativeDialogs.Instance.ShowMessageBox( "Error", "Oops! Something went wrong.\nPlease try again later.", new string[] { "Ok" }, (button) => {	});
			}
			else if (w.text != null && w.text != string.Empty && w.text != "NO MATCH"){
				Vars.tempWorld = w.text;
				Vars.savedFilename = null;
				Vars.fromEditor = false;
				Application.LoadLevel("CustomPlay");
			}
			else{
				Debug.Log( "Code Error. Level doesn't exist." );
				NativeDialogs.Instance.ShowMessageBox( "Error", "That level doesn't exist. Please enter another code.", new string[] { "Ok" }, (button) => { 
					OpenSharedWorld();
				});
			}
		}
	}
}
