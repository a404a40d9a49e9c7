using UnityEngine;

public class DisplayAlertDialog : MonoBehaviour {

	void RunDialog(string message){
		// Message is "title,body"; any text after a second comma is dropped.
		string[] tempWorld = message.Split(","[0]);
		NativeDialogs.Instance.ShowMessageBox(tempWorld[0], tempWorld[1], new string[1]{"Ok"}, 
		                                      (string button) => 
		                                      { 
		});
	}
}
