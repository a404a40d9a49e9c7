/*
 * Cycles three menu pages with PageDown and PageUp, wrapping at each end. Start stores the side
 * groups' starting x so Home can put them back, while Options moves them aside and raises the
 * camera to y = 20. Guide only changes the status text and leaves the last layout in place.
 */
using UnityEngine;

public class MenuTweenMgr : MonoBehaviour {

	public Camera cam;
	public GUIText status;
	public int counter;
	public GameObject homeObj, rGroup, lGroup;
	public float homeStart, rGroupStart, lGroupStart;
	
	void Start(){
		counter = 1;
		// Must run before the first Check, which may move the groups.
		GetPos ();
		Check ();
	}

	void Update(){

		// Next page
		if (Input.GetKeyDown(KeyCode.PageDown)) {
			counter++;
			Check ();
		}

		// Prev page
		if (Input.GetKeyDown(KeyCode.PageUp)) {
			counter--;
			Check ();
		}
	}

	void GetPos()
	{
		rGroupStart = rGroup.transform.position.x;
		lGroupStart = lGroup.transform.position.x;
	}

	void Check()
	{
		// At the very end, loop back to the beginning.
		if (counter > 3) { counter = 1; }
		// Stepping back from page 1 gives 0, which wraps to 3.
		if (counter < 1) { counter = 3; }

		if (counter == 1){
			status.text = "Home";
			HomeReturn ();
		}
		if (counter == 2){
			status.text = "Options";
			HomeExit ();
		}
		if (counter == 3){
			status.text = "Guide";
		}


	}

	void HomeReturn()
	{
		Vector3 tempR = rGroup.transform.position;
		Vector3 tempL = lGroup.transform.position;

		tempR.x = rGroupStart;
		tempL.x = lGroupStart;

		rGroup.transform.position = tempR;
		lGroup.transform.position = tempL;

		cam.transform.position = new Vector3(0, 0, -100);
	}

	void HomeExit()
	{
		Vector3 tempR = rGroup.transform.position;
		Vector3 tempL = lGroup.transform.position;
		
		// Fixed x values, unlike Home, which restores the stored starting x.
		tempR.x = 10;
		tempL.x = -100;
		
		rGroup.transform.position = tempR;
		lGroup.transform.position = tempL;
		
		cam.transform.position = new Vector3(0, 20, -100);
	}
}
