/*
 * Handles one file entry in a list. Run records the press position and Up records the release
 * position, and the pair counts as a tap only if the two are close. After a tap the background
 * material is swapped, and a coroutine deletes or opens the file through SaveFile.Instance. The
 * file name arrives by the Filename message. When Code is set, Start shows the PlayerPrefs value
 * stored under that name.
 */
using UnityEngine;
using System.Collections;

public class FileMenu : MonoBehaviour {
	private string filename;
	public GameObject BGObj;
	public Material newMat;
	public bool OpenFile = false;
	public bool DeleteFile = false;
	public bool Code = false;
	public TextMesh codeTxt;
	private GameObject vertSlider;
	private Vector3 initPos;
	private Vector3 endPos;

	// Use this for initialization
	void Start () {
		vertSlider = GameObject.Find ("VerticalSlider");
		if(Code){
			string temp = PlayerPrefs.GetString(filename);
			if(temp != null && temp != string.Empty)
				codeTxt.GetComponent<TextMesh>().text = "code: " + temp;
			else
				codeTxt.GetComponent<TextMesh>().text = string.Empty;
		}
	}
	/// <summary>
	/// Only stores the press position. Up must follow for the tap test to use it.
	/// </summary>
	void Run(){

		initPos = Input.mousePosition;
	}

	void Up(){
		endPos = Input.mousePosition;
		float dis = Vector3.Distance(initPos, endPos);
		// Example: press at (100,200) and release at (110,212) are about 15.6 pixels apart, so the
		// pair counts as a tap.
		if(dis < 20){
			BGObj.renderer.material = newMat;
			StartCoroutine(Actions());
		} else 
			print ("Clicks are too apart from each other: "+dis);
	}

	IEnumerator Actions(){
		// WaitForSeconds uses scaled time, so the actions start 0.1 s of game time after the
		// material swap.
		yield return new WaitForSeconds(0.1f);


		if(DeleteFile){
			SaveFile.Instance.DeleteIt(filename);
			// After deleting, the list is rebuilt in this order: destroy the slider's children,
			// reset the view, then re-enable the slider.
			if(vertSlider)vertSlider.SendMessage("DestroyChildren");
			SaveFile.Instance.ResetView();
			if(vertSlider)vertSlider.SendMessage("EnableSlider");
		}
		if(OpenFile){
			SaveFile.Instance.CloseSlider();
			SaveFile.Instance.RemoveOpenDialog();
			SaveFile.Instance.LoadIt(filename);
		}
	}

	void Filename(string name){
		filename = name;
	}
}
