using UnityEngine;

public class ConsolePauseMgr : MonoBehaviour {

	//These variables need to have references given in the inspector and be sure to used arrays
	public GameObject[] button;
	private bool pressed;
	
	// Update is called once per frame
	void Update () {
		// Checked in this order; once one sends, pressed blocks the rest and is not cleared here,
		// so each instance sends at most once. button needs five slots.
		if(Vars.btn2 && button[0] != null && !pressed){ 
			Send(button[0]);
		}
		if(Vars.btn1 && button[1] != null && !pressed){
			Send(button[1]);
		}
		if(Vars.btn3 && button[2] != null && !pressed){
			Send(button[2]);
		}
		if(Vars.btnR1 && button[3] != null && !pressed){
			Send(button[3]);
		}
		if(Vars.btn4 && button[4] != null && !pressed){
			Send(button[4]);
		}
	}

	void Send(GameObject obj){
		obj.SendMessage("Run", SendMessageOptions.DontRequireReceiver); //we'll be using the "Run" function to execute the game's menu's buttons.
		pressed = true;
	}
}
