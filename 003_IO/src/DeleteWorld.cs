/*
 * Keeps its object across scene loads. The Delete coroutine posts a code with the DELETE action
 * and Vars.codeStamp to Vars.codeGen and logs the outcome in debug mode. An empty code sends
 * nothing.
 */
using UnityEngine;
using System.Collections;

public class DeleteWorld : MonoBehaviour {

	// Use this for initialization
	void Start () {
		DontDestroyOnLoad(gameObject);
	}

	IEnumerator Delete(string code){
		if(code != string.Empty){
			WWWForm form = new WWWForm();
			form.AddField("action",(int)SaveAMap.Action.DELETE);
			form.AddField("data", code);
			form.AddField("stamp", Vars.codeStamp);
			WWW w = new WWW(Vars.codeGen, form);
			yield return w;
			
			if(w.error != null){
				if(Vars.debugMode)Debug.Log ("Something went wrong: " + w.error);
			}else{
				if(Vars.debugMode) Debug.Log ("Deletion success: " + w.text);
			}
		}
	}
}
