using UnityEngine;
using System.Collections;

public class HomeButtonCalls : MonoBehaviour {

	public bool worlds, levels;
	public int worldNumber;
	public int levelNumber;
	public Material BGon;
	public Material BGoff;
	public TextMesh textMesh;
	public Material FontOn;
	public Material FontOff;
	public Font FontTypeOn;
	public Font FontTypeOff;
	string objNameSelected;
	bool sameObject;
	string thisObjName;
	float diff;
	float diffAmount = .1f;

	void Awake () {
		MenuBtnMgr.onPress += onPress;
	}

	void OnDestroy () {
		MenuBtnMgr.onPress -= onPress;
	}
	
	void onPress(string objName)
	{
		// Wait 1 frame so it can collect all the name of the objects whose name was just sent.
		StartCoroutine(CheckButton(objName));
	}
	
	IEnumerator CheckButton(string objName)
	{		
		// Since this is broadcasting, we should wait a few frames for the trick to happen
		yield return null;
		yield return null;
		
		// If the object is equal to this button...
		if (gameObject.name == objName){
			
			// Do a final check to see if the distance between the scroll and this button is not that big.
			if (sameObject){
				renderer.material = BGon;
				textMesh.gameObject.renderer.material = FontOn;
				textMesh.font = FontTypeOn;
			}
		}
		// Otherwise, set it to OFF.
		// Check if it's scrolling, since we don't want to turn everything off just simply scrolling in the editor. (Editor only scrolls horizontally.)
		else if (ScrollSlider.scrolled == false){
			renderer.material = BGoff;
			textMesh.gameObject.renderer.material = FontOff;
			textMesh.font = FontTypeOff;
		}
	
	}
	
	void Up()
	{
		StartCoroutine(Execute());
	}
	
	IEnumerator Execute()
	{		
		objNameSelected = gameObject.name;
		MenuBtnMgr.SetName(objNameSelected);
		// Wait a frame so the broadcast can get so that the 'else if' doesn't get hit.
		yield return null;
		
		// this will only ever be TRUE if the button is new, so we can set the values on every new button.
		diff = Vector3.Distance(ScrollSlider.startPos, ScrollSlider.endPos);
		
		if (Application.isEditor) { print("Hit Area was: " + diff); }
		
		if (diff < diffAmount){
			
			OutputDisplay.output = string.Empty;
			
			// This will be TRUE every time it is the same, and FALSE only when we change the VALUE
			sameObject = true;
			
			// Only a tap selects a world or level, never a drag.
			if (worlds){ Vars.world = worldNumber; }
			if (levels){ Vars.level = levelNumber; }
			
			if (Application.isEditor){
				string tempString = "Loading: " + Vars.world + "-" + Vars.level;
				print(tempString);
				OutputDisplay.output = tempString;
			}
		}
		else{
			sameObject = false;
			OutputDisplay.output = string.Empty;
		}
	}
}
