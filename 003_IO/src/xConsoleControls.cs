/*
 * Reads a gamepad into shared state each frame. Awake keeps the object across scenes when
 * Vars.control is 5 or Vars.os is "console", and destroys it otherwise. Controls maps the jbtn
 * keys to the Vars button flags and the horizontal axis to left and right. While in game or rally,
 * Interface turns those flags into ride actions and toggles pause. Paused spawns a pause prefab
 * and sets timeScale to 0. ResetPause waits for an object tagged Pause, destroys it and restores
 * time.
 */
using UnityEngine;
using System.Collections;

public class xConsoleControls : MonoBehaviour {

	/* Button List:
	 * 1 - A                ... btn1
	 * 2 - B                ... btn2
	 * 3 - X                ... btn3
	 * 4 - Y                ... btn4
	 * 5 - L                ... btnL1
	 * 6 - L2               ... Left Trigger
	 * 7 - R                ... btnR1
	 * 8 - R2               ... Right Trigger
	 * 9 - Select/Back      ... btnL2 [BG]
	 * 10 - Start           ... btnR2 [BG]
	 * 11 - Stick Down
	 * 12 - Stick Press
	 * 13 - Dpad Up
	 * 14 - Dpad Down
	 * 15 - Dpad Left
	 * 16 - Dpad Right      ... Use Horizontal Axis (Right is positive, Left is negative)
	 */

	public KeyCode[] jbtn;
	public static bool btn_home;
	public static bool right;
	public static bool left;
	public static bool up;
	public static bool down;

	void Awake(){
		if(Vars.control != 5 && Vars.os != "console"){
			Destroy (gameObject);
		}else{
			DontDestroyOnLoad (gameObject);
		}
	}

	void Update(){
		Controls();
	}

	void Controls(){
		// right and left stay set while the axis leans that way, and both clear only when it reads
		// exactly zero.
		if(Input.GetAxis ("Horizontal") > 0f) right = true;
		if(Input.GetAxis ("Horizontal") < 0f) left = true;
		if(Input.GetAxis ("Horizontal") == 0f) left = right = false;

		// While riding, btn2 follows the held key, so Vars.forward stays on. Elsewhere it is true
		// only on the press frame.
		if(Vars.inGame && !Vars.goal && !Vars.crash && !Vars.paused){
			if(Input.GetKey (jbtn [1]))
				Vars.btn2 = true;
			else
				Vars.btn2 = false;
		}else{
			if(Input.GetKeyDown (jbtn [1]))
				Vars.btn2 = true;
			else
				Vars.btn2 = false;
		}

		if(Input.GetKeyDown (jbtn [0]))
			Vars.btn1 = true;
		else
			Vars.btn1 = false;

		if(Input.GetKey (jbtn[2]))
			Vars.btn3 = true;
		else
			Vars.btn3 = false;

		if(Input.GetKey (jbtn[3]))
			Vars.btn4 = true;
		else
			Vars.btn4 = false;
		
		if(Input.GetKeyDown (jbtn[4]))
			Vars.btnL1 = true;
		else
			Vars.btnL1 = false;

		// jbtn[6] drives btnL2 and jbtn[5] drives btnR1, so the inspector array must be filled in
		// that index order.
		if(Input.GetKeyDown (jbtn[6]))
			Vars.btnL2 = true;
		else
			Vars.btnL2 = false;
		if(Input.GetKeyDown (jbtn[5]))
			Vars.btnR1 = true;
		else
			Vars.btnR1 = false;

		if(Input.GetKeyDown (jbtn[7]))
			Vars.btnR2 = true;
		else
			Vars.btnR2 = false;

		if(Vars.inGame || Vars.rally) Interface();
	}

	void Interface(){
		Vars.frontflip = right;
		Vars.backflip = left;
		Vars.jump = Vars.btn1;
		Vars.forward = Vars.btn2;
		Vars.breaks = Vars.btn3;
		// panic is not updated while paused and keeps its last value.
		if(!Vars.paused) Vars.panic = Vars.btn4;

		// btnL2 toggles pause, but only while there is no goal or crash and controls are enabled.
		if(Vars.btnL2 && !Vars.goal && !Vars.crash && Vars.controlEnabled){
			if(!Vars.paused){
				if(Application.isEditor) print ("Calling: Pause()");
				Paused();
			}else{
				StartCoroutine(ResetPause());
			}
		}

		if(!Vars.rally) return;
		Vars.up = Input.GetAxis("Vertical") > 0f ? true : false;
		Vars.down = Input.GetAxis("Vertical") < 0f ? true : false;
	}

	void Paused(){
		Vars.showMouse = true;
		GameObject pauseObj = Vars.rally ? Resources.Load("PauseMotoX") as GameObject : Resources.Load("PauseKB") as GameObject;
		Instantiate(pauseObj, new Vector3(0, 1, -50), Quaternion.identity);
		// timeScale 0 freezes scaled time. ResetPause still advances because yield return null
		// waits for frames, not time.
		Time.timeScale = 0;
		Vars.paused = true;
	}

	IEnumerator ResetPause(){
		GameObject pauseTemp = null;
		// Polls once per frame until FindWithTag returns an object tagged Pause.
		while(!pauseTemp){
			pauseTemp = GameObject.FindWithTag("Pause");
			yield return null;
		}
		Vars.showMouse = false;
		Destroy (pauseTemp);
		Time.timeScale = 1;
		Vars.paused = false;
		NordeniaSystemUtils.GarbageCollect();
	}
}
