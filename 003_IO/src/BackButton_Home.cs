/*
 * Shows or hides a back control and its background when ConsoleMenuMgr asks by message, and keeps
 * the background state in the static hidden flag. Run moves the menu column back and resets the
 * row.
 */
using UnityEngine;

public class BackButton_Home : MonoBehaviour {
	public GameObject backBG;
	public GameObject consoleMgr;
	public static bool hidden = false;
	// Use this for initialization
	void Start () {
		HideAll ();
	}
	

	void ShowBack () {
		gameObject.renderer.enabled = true;
	}

	void HideAll(){
		gameObject.renderer.enabled = false;
		HideBG ();
	}

	void ShowBG(){
		hidden = false;
		backBG.renderer.enabled = true;
	}

	void HideBG(){
		hidden = true;
		backBG.renderer.enabled = false;
	}

	void Run(){
		if(ConsoleMenuMgr.column > 0){
			if(ConsoleMenuMgr.fromDartWorld){
				// ConsoleMenuMgr sets fromDartWorld only while column is 5, so this returns to
				// column 2. Column 4 also returns to 2, and any other column steps back by one.
				ConsoleMenuMgr.column -= 3;
			}else if(ConsoleMenuMgr.column == 4){
				ConsoleMenuMgr.column -= 2;
			}else{
                ConsoleMenuMgr.column--;
			}
			ConsoleMenuMgr.count = 0;

			if(consoleMgr)
				consoleMgr.SendMessage("ShowHighlight");
		}
	}
}
