/*
 * RunDialog splits the message at the first comma into a title and a body and shows a native box
 * with one Ok button.
 */
using UnityEngine;

public class DisplayAlertDialog : MonoBehaviour {

	void RunDialog(string message){
		string[] msg = message.Split(","[0]);
		NativeDialogs.Instance.ShowMessageBox(msg[0], msg[1], new string[1]{"Ok"}, 
		                                      (string button) => 
		                                      { 
		});
	}
}
