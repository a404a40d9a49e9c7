using UnityEngine;
using System.Collections;

public class VerticalSlider : MonoBehaviour {

	public bool test;
	public static bool scrolled;					// This is true each time off an 'up' event? Then false every time it lands.
	public Camera cam;
	public Transform origParent;
	public GameObject follower;
	public GUIText status;
	public Transform pointer;
	public GameObject maxXstart, maxXend, maxXstart_static, maxXend_static;
	public float snapSpeed = 5f;
	Vector2 mousePos;
	Vector3 mouseWorldPos;
	Vector3 targetSlidePos;
	public static Vector3 startPos;
	public static Vector3 endPos;
	float timer, totalTime;
	float difference;
	bool parented, sliding, canDrag;
	string message, scrollDirection, newPosTarget;
	Vector3 currentPos;
	float currentTime;
	float startDist, endDist;
	Vector3 newPos;
	public static Vector3 sliderPos;

	bool match;
	public GameObject FileObj, NoSavedFiles, OpenDialogTitles;
	public int num;
	float currY;
	string[] filenames;
	bool validFile;

	void Awake () {
		if (test){
			StartCoroutine(CreateTest());
		}
	}

	// Create the filenames for test purposes.
	IEnumerator CreateTest()
	{
		yield return new WaitForSeconds(1f);
		
		for (int i = 0; i < num; i++){
			
			// Target position of each instance.
			Vector3 tempPos = follower.transform.position;
			// Each box sits one world unit below the last, since currY drops by 1 per item.
			tempPos.y += currY;
			
			// Instantiate each object and parent them to the slider.
			GameObject tempObj = Instantiate(FileObj, tempPos, Quaternion.identity) as GameObject;
			tempObj.transform.parent = follower.transform;
			tempObj.name = "Box";

			// Assign a highscore file to each fileslider button.
			tempObj.SendMessage("Filename", "Box" + i);

			// The markers record the first and last item, and Boundary clamps scrolling to them.
			if (i == 0){ maxXstart.transform.position = tempObj.transform.position; }
			if (i == num-1){ maxXend.transform.position = tempObj.transform.position; }
			
			currY--;
		}
		
		startDist = Vector3.Distance(follower.transform.position, maxXstart.transform.position);
		endDist = Vector3.Distance(follower.transform.position, maxXend.transform.position);
	}

	void Start()
	{
		// If the pointer has a parent, then assign it to the 'origParent'
		if (follower.transform.parent != null) { origParent = follower.transform.parent; }
	}
	
	void Update(){
		
		mousePos = Input.mousePosition;
		Mouse();
		
		if (status) { Display(); }						// Display the data on screen. Good for QA.
		if (parented == false && validFile){ Boundary(); }										// Limits have been set to the start and end position of the slider.
		if (sliding && canDrag){ ReleaseSlide(); }
		
	}
	
	public void Create()
	{
		string tempString = SaveFile.filenames;
		// A list with at least one name always contains a comma, because SaveFile adds one after
		// each name.
		validFile = tempString != null && tempString.Contains(",");

		if (validFile){
			// Split it into individual strings.
			filenames = tempString.Split("," [0]);
			
			// Split yields an empty last element after the trailing comma, so Length-1 items are
			// real, e.g. "a,b," gives 3 parts and 2 boxes.
			for (int i = 0; i < filenames.Length-1; i++){
				
				// Target position of each instance.
				Vector3 tempPos = follower.transform.position;
				tempPos.y += currY;
				
				// Instantiate each object and parent them to the slider.
				GameObject tempObj = Instantiate(FileObj, tempPos, Quaternion.identity) as GameObject;
				tempObj.transform.parent = follower.transform;
				tempObj.name = "Box";
				
				// Assign a highscore file to each fileslider button.
				tempObj.SendMessage("Filename", filenames[i]);
				
				
				if (i == 0){ maxXstart.transform.position = tempObj.transform.position; }
				// The last real item is at index Length-2; the title block is placed once, here.
				if (i == filenames.Length-2){ 
					maxXend.transform.position = tempObj.transform.position;

					// Instantaite the OpenDialogTitles and parent it.
					GameObject tempObj2 = Instantiate(OpenDialogTitles, Vector3.zero, Quaternion.identity) as GameObject;
					tempObj2.transform.parent = follower.transform;
					
					// Override the Y to position it just above the start buffer.
					tempObj2.transform.position = new Vector3(0, maxXstart.transform.position.y + .9f, tempPos.z);
					
				}
				
				currY--;
			}
		}
		// If there are no saved files, simply create a textmesh prompting the user.
		else{
			
			// Target position of each instance.
			Vector3 tempPos = follower.transform.position;
			tempPos.y += currY;
			
			// Instantiate each object and parent them to the slider.
			GameObject tempObj = Instantiate(NoSavedFiles, tempPos, Quaternion.identity) as GameObject;
			tempObj.transform.parent = follower.transform;
		}
	
		// These distances are the offsets Boundary uses to snap the follower back within the ends.
		startDist = Vector3.Distance(follower.transform.position, maxXstart.transform.position);
		endDist = Vector3.Distance(follower.transform.position, maxXend.transform.position);
	}
	
	void Mouse()
	{
		// Mouse down. Only happens for 1 frame.
		if (Input.GetMouseButtonDown(0)) {
			
			Vector3 tempPos = Input.mousePosition;
			startPos = cam.ScreenToWorldPoint(tempPos);
			totalTime = 0;
			sliding = false;
			canDrag = true;
			scrollDirection = string.Empty;
			sliding = false;
		}
		
		// Continually fires while the mouse is down.
		if (Input.GetMouseButton(0)) {
			
			timer += Time.deltaTime;
			Vector3 tempPos = Input.mousePosition;

			// currentPos samples the mouse only every 0.25 s, so scrollDirection compares against
			// a value about a quarter second old.
			if (currentTime < .25f){
				currentTime += Time.deltaTime;
			}
			else{
				currentPos = cam.ScreenToWorldPoint(tempPos);
				currentTime = 0;
			}
			
			if (canDrag){
				mouseWorldPos = cam.ScreenToWorldPoint(tempPos);
				pointer.position = new Vector3(0, mouseWorldPos.y, 0);
				// Parent the follower to the pointer. 
				if (parented == false){
					parented = true;
					follower.transform.parent = pointer;
				}
			}
			else{
				canDrag = false;
				parented = false;
				// Parent the target back to its original position.
				follower.transform.parent = origParent ? origParent : null;
			}
			
			scrollDirection = currentPos.y > mouseWorldPos.y ? "Down" : "Up";
			
			if (currentPos.y == mouseWorldPos.y) { scrollDirection = string.Empty; }
			
		}
		
		// Mouse up. Only happens for 1 frame.
		if (Input.GetMouseButtonUp(0)) {
			
			totalTime = timer;
			timer = 0;
			
			Vector3 tempPos = Input.mousePosition;
			endPos = cam.ScreenToWorldPoint(tempPos);
			difference = Vector3.Distance(startPos, endPos);
			// A press that moves less than 0.25 world units counts as a click, not a scroll.
			message = difference < .25f ? "That was a click" : "You just scrolled";
			scrolled = difference < .25f ? false : true;
			// Exactly 0.25 is neither a scroll nor a slide, since this test uses ">" while the
			// line above uses "<".
			if (difference > .25f) { sliding = true; }
			
			// Parent the target back to its original position.
			follower.transform.parent = origParent ? origParent : null;
			parented = false;
			
			currentPos = Vector3.zero;

			scrollDirection = string.Empty;

		}
		
	}
	
	void ReleaseSlide()
	{
		// The targetpos will be in the same direction, not a determinate ABOVE the screen (2+) or BELOW the screen.
		targetSlidePos = follower.transform.position;

		// Gets the release direction.
		targetSlidePos.y = startPos.y < endPos.y 
			? targetSlidePos.y + (difference * 0.5f) 
				: targetSlidePos.y + (difference * -0.5f);
						
		if (difference > 0) {
			// Decays the distance by 5*dt of itself each frame. It only shrinks toward zero, so it
			// never reaches exactly 0 and the stop check below rarely fires.
			difference -= Time.deltaTime * difference * 5;
		}
		else{
			difference = 0;
		}
		
		follower.transform.position 
			= Vector3.Lerp(follower.transform.position, targetSlidePos, Time.deltaTime * 1);

		// Stops sliding once the difference has run out.
		if (difference == 0) { sliding = false; }
		
	}
	
	void Boundary()
	{
		// The target start position of the end of the sider plus its start position. (distance)
		if (maxXstart.transform.position.y - .15f < maxXstart_static.transform.position.y){
			newPos = follower.transform.position;
			newPos.y = maxXstart_static.transform.position.y - startDist;

			newPosTarget = string.Empty + newPos;
			follower.transform.position 
				= Vector3.Lerp (follower.transform.position, newPos, Time.deltaTime * snapSpeed);
		}
		
		// The target end position of the end of the sider plus its start position. (distance)
		if (maxXend.transform.position.y - .15f > maxXend_static.transform.position.y){

			// The bottom snap applies only when the top is also past its limit, so a list shorter
			// than the view snaps to the top instead.
			if (maxXstart.transform.position.y - .15f > maxXstart_static.transform.position.y){
				newPos = follower.transform.position;
				newPos.y = maxXend_static.transform.position.y + endDist;
				
				newPosTarget = string.Empty + newPos;
				follower.transform.position 
					= Vector3.Lerp (follower.transform.position, newPos, Time.deltaTime * snapSpeed);
			}
		}
	}
	
	void Display()
	{
		status.text = "Mouse Pos: X: " + mousePos.x.ToString("f0") + " Y: " + mousePos.y.ToString("f0")
			+ "\nWorld Mouse Pos: " + mouseWorldPos
				+ "\nDiff: " + difference.ToString("f2")
				+ "\nMsg: " + message
				+ "\nTimer: " + timer.ToString("f2")
				+ "\nTotal Time: " + totalTime.ToString("f2")
				+ "\nSliding: " + sliding
				+ "\nScroll Direction: " + scrollDirection
				+ "\nStartDist: " + startDist.ToString("f2")
				+ "\nEndDist: " + endDist.ToString("f2")
				+ "\nEndPos: " + maxXend.transform.position.y.ToString("f2")
				+ "\nNewPos: " + newPosTarget
				+ "\nCurrPos: " + follower.transform.position.y.ToString("f2");
	}
	
	// Toggles the slider
	public void EnableSlider(){
		enabled = true;
		
		// If SaveFile.filenames contains no values, then don't create them. Could end the game checking for null.
		if (SaveFile.filenames != string.Empty || SaveFile.filenames != null){
			Create ();
		}
		else{
			Debug.Log("No files to open.");
		}
	}
	
	public void DisableSlider(){
		DestroyChildren ();
	}
	
	public void DestroyChildren()
	{
		
		foreach (Transform child in follower.transform) {
			// The markers are children of the follower and must survive, because Create moves them
			// rather than recreating them.
			if (child.gameObject.name != "MarkerEnd" && child.gameObject.name != "MarkerStart"){
				Destroy(child.gameObject);
			}
		}

		follower.transform.parent = null;
		Vector3 tempPos = follower.transform.position;
		tempPos.y = 0;
		follower.transform.position = tempPos;
		currY = 0;
		// Clearing the shared list stops the next open from duplicating names, since SaveFile
		// appends to it.
		SaveFile.filenames = string.Empty;
		enabled = false;
	}

}
