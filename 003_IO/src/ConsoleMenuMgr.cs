/*
 * Drives a gamepad menu laid out as columns 0 to 6, each with its own array of entries. Awake sets
 * console globals and makes sure a scene object named Console exists. Each frame, Controls moves
 * the static row count with the vertical axis, wraps it and clamps column. CheckLoc then places
 * the highlight and eases the camera toward it, shows or hides the highlight and the back button,
 * and on joystick button 1 sends Run to the selected entry. Other components such as
 * BackButton_Home change the static column.
 */
using UnityEngine;

public class ConsoleMenuMgr : MonoBehaviour {

	public GameObject backbtn;
	/// <summary>
	/// column selects the group: 0 main, 1 player, 2 mode, 3 and 4 world groups, 5 dart world, 6
	/// level. count is the row inside that group.
	/// </summary>
	public static int column = 0;
	public static int count = 0;
	public Transform cam;
	private GameObject console;
	private Vector3 targetCam;
	private int maxColumn;
	/// <summary>
	/// maxCount is recomputed in CheckLoc from the current group's length minus one, so Controls
	/// wraps with last frame's value.
	/// </summary>
	private int maxCount;
	private Vector3 hPos;
	/// <summary>
	/// moving latches after one vertical step until both axes read exactly zero, so holding the
	/// stick moves one row per push, not one per frame.
	/// </summary>
	private bool moving = false;
	private string someName;
	private GameObject currentObj;
	public Transform[] mainGroup;
	public Transform[] playerGroup;
	public Transform[] modeGroup;
	public Transform[] worldEzGroup;
	public Transform[] worldExGroup;
	public Transform[] worldDartGroup;
	public Transform[] levelGroup;
	public Transform highlight;
	public GameObject highlightChild;
	public float moveSpeed =10f;
	public GUIText status;
	/// <summary>
	/// Set to true exactly while column is 5. BackButton_Home reads it to jump back three columns.
	/// </summary>
	public static bool fromDartWorld = false;

	// Use this for initialization
	void Awake () {

		Vars.os = "console";
		Vars.control = 5;
		console = GameObject.Find ("Console");
		if(!console){
			if(Application.isEditor) print ("There is no Console object. Instantiating...");
			console = Resources.Load("Console") as GameObject;
			// The loaded prefab is instantiated at the origin and renamed so later
			// GameObject.Find("Console") calls find it.
			GameObject cObj = Instantiate(console, new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
			cObj.name = "Console";
		}
		
	}

	void Start(){
		maxColumn = 6;
		hPos = new Vector3 (0f, 0f, 0f);
		// Statics outlive scene loads, so column is reset here. count is not reset.
		column = 0;
	}
	
	// Update is called once per frame
	void Update () {
		Controls ();
		Display ();
	}

	void Display(){
		status.text = "Column: " + column +
		"\nCount: " + count + "\nName: " + someName + "\nDartMode: " + fromDartWorld;
	}

	void Controls(){
		if(Input.GetAxis ("Vertical") != 0f && !moving){
			if(Input.GetAxis ("Vertical") < 0f){
				// A negative vertical value, down, moves to the next row.
				count ++;
			}
			if(Input.GetAxis ("Vertical") > 0f){
				count --;
			}
			moving = true;
		}
		if( Input.GetAxis ("Horizontal") == 0f && Input.GetAxis ("Vertical") == 0f)
			moving = false;

		// Wraps the row. With four entries maxCount is 3, so count 4 becomes 0 and -1 becomes 3.
		if(count > maxCount){
			count = 0;
		}
		if(count < 0){
			count = maxCount;
		}
		if(column > maxColumn)
			column = maxColumn;
		if(column < 0)
			column = 0;
		CheckLoc();
	}

	void CheckLoc(){
		// The back button is visible on every column except the main one.
		if(column != 0){
			backbtn.SendMessage("ShowBack");
		}else{
			backbtn.SendMessage("HideAll");
		}
		if(column == 5)	fromDartWorld = true;
			else fromDartWorld = false;

		if(column == 0){
			maxCount = mainGroup.Length - 1;
			hPos.x = 0f;
			if(!highlightChild.renderer.enabled)
				ShowHighlight();
			hPos.y = mainGroup[count].position.y;
					currentObj = mainGroup[count].gameObject;
					someName = currentObj.name;
		}

		if(column == 1){
			maxCount = playerGroup.Length - 1;
			hPos.y = playerGroup[count].position.y;
			// On a group's last row the highlight is hidden, and HideHighlight shows the back
			// button's background instead. Highlight x is 20 times the column, for example 60 for
			// column 3.
			if(count != maxCount){
				hPos.x = 20f;
				if(!highlightChild.renderer.enabled)
					ShowHighlight();
			}else{
				if(highlightChild.renderer.enabled)
					HideHighlight();
			}
					currentObj = playerGroup[count].gameObject;
					someName = currentObj.name;
		}
		if(column == 2){
			maxCount = modeGroup.Length - 1;
			hPos.y = modeGroup[count].position.y;
			if(count != maxCount){
				hPos.x = 40f;
				if(!highlightChild.renderer.enabled)
					ShowHighlight();
			}else{
				if(highlightChild.renderer.enabled)
					HideHighlight();
			}
					currentObj = modeGroup[count].gameObject;
					someName = currentObj.name;
		}
		if(column == 3){
			maxCount = worldEzGroup.Length - 1;
			hPos.y = worldEzGroup[count].position.y;
			if(count != maxCount){
				hPos.x = 60f;
				if(!highlightChild.renderer.enabled)
					ShowHighlight();
			}else{
				if(highlightChild.renderer.enabled)
					HideHighlight();
			}
					currentObj = worldEzGroup[count].gameObject;
					someName = currentObj.name;
		}
		if(column == 4){
			maxCount = worldExGroup.Length - 1;
			hPos.y = worldExGroup[count].position.y;
			if(count != maxCount){
				hPos.x = 80f;
				if(!highlightChild.renderer.enabled)
					ShowHighlight();
			}else{
				if(highlightChild.renderer.enabled)
					HideHighlight();
			}
					currentObj = worldExGroup[count].gameObject;
					someName = currentObj.name;
		}
		if(column == 5){ // DART WORLD
			maxCount = worldDartGroup.Length - 1;
			hPos.y = worldDartGroup[count].position.y;
			if(count != maxCount){
				hPos.x = 100f;
				if(!highlightChild.renderer.enabled)
					ShowHighlight();
			}else{
				if(highlightChild.renderer.enabled)
					HideHighlight();
			}
					currentObj = worldDartGroup[count].gameObject;
					someName = currentObj.name;
		}
        if (column == 6)
        {
            maxCount = levelGroup.Length - 1;
            hPos.y = levelGroup[count].position.y;
			if(count != maxCount){
				hPos.x = 120f;
				if(!highlightChild.renderer.enabled)
					ShowHighlight();
			}else{
				if(highlightChild.renderer.enabled)
					HideHighlight();
			}
					currentObj = levelGroup[count].gameObject;
					someName = currentObj.name;
		}

		highlight.position = hPos;
		// Eases the camera x toward the highlight. At 60 fps and moveSpeed 10 it covers about 0.17
		// of the remaining distance each frame.
		cam.transform.position = Vector3.Lerp(cam.transform.position, new Vector3(hPos.x, 0f, cam.position.z), Time.deltaTime*moveSpeed);

		if(Input.GetKeyDown(KeyCode.Joystick1Button1)){
			Execute(currentObj);
		}
	}

	void ShowHighlight(){
		highlightChild.renderer.enabled = true;
        // hidden mirrors the background state, so HideBG is sent only when the background is
        // showing.
        if (!BackButton_Home.hidden) 
			backbtn.SendMessage ("HideBG");
		
	}

	void HideHighlight(){
		highlightChild.renderer.enabled = false;
        if (BackButton_Home.hidden) 
			backbtn.SendMessage ("ShowBG");
	}

	void Execute(GameObject obj){
		// DontRequireReceiver lets entries without a Run method be selected without an error.
		obj.SendMessage("Run", SendMessageOptions.DontRequireReceiver);
		if(Vars.debugMode) print ("We ran Execute method on ConsoleMenuMgr");
	}
	
}
