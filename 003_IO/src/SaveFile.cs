using UnityEngine;
using System.Collections;
using System.IO;
using System;
using System.Text;

public class SaveFile : MonoBehaviour {
	
	public static string filenames;
	public GameObject BGOpenDialog, BGBlack;
	public GameObject dragObjects;													// Link to the container where PlayInEditorMode is located.
	string path, fname = "Filename";
	
	bool saveWindow;
	public Transform root;
	public GameObject menuObj;
	public Camera scrollMenuCam;
	public GameObject vertSlider;
	public Texture cancelButton;
	bool openFrame;
	public Rect scrollViewRect;
	public Rect gridRect;
	public Vector2 scrollPos;
	public string[] gridStrings;
	public int selected;
	public int gridWidth;
	string selectedButton;
	float btnSize;													// Size of the buttons, being based on the screen width.
	
	private static SaveFile _instance; 										// Singleton instance. Use SaveFile.Instance if you are accessing from some other class.
	public static SaveFile Instance { 
		get { return _instance; }
	}
	
	void Awake () {
		
		// Whichever SaveFile wakes last becomes the instance; there is no check for an existing
		// one.
		_instance = this;															// Allocate the singleton instance for us.
		
		path = Application.persistentDataPath + "/CustomLevels";
		
		
		
		BGOpenDialog.renderer.enabled = BGBlack.renderer.enabled = false;
		
		// Buttons are one thirteenth of the screen width, e.g. 1040 px wide gives 80 px buttons,
		// using integer division.
		btnSize = (Screen.width/13);
		
	}
	
	void OnGUI()
	{
		if (openFrame == false){ 
			return;
		}
		
		if(GUI.Button(new Rect( btnSize/8 , btnSize/8, btnSize, btnSize) , cancelButton )){
			RemoveOpenDialog();
        }
		
	}
	
	public void SaveDialog(string data)
	{
		// The prompt is prefilled with the current savedFilename.
		NativeDialogs.Instance.ShowPromptMessageBox( "Save Level", string.Empty, Vars.savedFilename, new string[] { "Save", "Cancel" }, (prompt, button) => { 
			if (button == "Save") {
				SaveIt(prompt, data);
			}
		});

		NordeniaSystemUtils.GarbageCollect();
	}
	
	void SaveScene(string temp)
	{
		if (temp == null || temp == string.Empty) { temp = "somedata..."; }
		SaveIt(fname, temp);
	}
	
	
	
	
	public void SaveIt(string fname, string data)
	{
		// An empty or null name skips the save entirely; the later steps need a non-empty name.
		if (fname == string.Empty || fname == null) { 
			return; 
		}
		// A failure to create the directory is only logged, and the finally block still tries to
		// write the file.
		try{

			if (!Directory.Exists(path)){ Directory.CreateDirectory(path); }

		} catch (Exception e) {
			Debug.Log("The process failed: " + e.ToString());
		} finally {

			// Get the formatted filename and extension.
			String format = path + "/" + fname + ".lvl";
		
			// Create the file to save the level (and all its data).
			using (FileStream fs = File.Create(format)) {
				
				// Add the data to the file you just created.
				AddText (fs, data);
			
				// Set the name of the file so that you can overwrite it without having to 'save it again'
				Vars.savedFilename = fname;

				// Send message about the newly created world. Stops the save file from reassigning the level name.
				dragObjects.SendMessage("GetFileName");
			}
		}

	}

	void ViewIt()
	{
		if (Directory.Exists(path)){

			String path2 = path;
			var info = Directory.GetFiles(path2);
			var count = 0;

			// Get each file from the 'path' directory. 
			foreach (string s in info){
				
				string file = s;
				float yPos = 10f;
				
				// Remove the lower directory structure from the bottom of the filepath
				file = file.Substring(path2.Length + 1);
				
				// Remove the extension
				file = file.Substring(0, file.Length - 4);

				// ".DS_Store" minus its last 4 characters is ".DS_S", so this test drops that
				// file.
				if (file != ".DS_S"){


					// Shows the filename and loads that file if it is clicked.
					if (GUI.Button(new Rect(Screen.width - 350, (count * 55) + yPos, 100, 50), file)) {
						LoadIt(file);

					}

					// Opens the file AND starts the level.
					if (GUI.Button(new Rect(Screen.width - 225, (count * 55) + yPos, 50, 50), "Open")) {

						LoadIt(file);
						Debug.Log("This should open the level");
					
					}

					// DELETES the file.
					if (GUI.Button(new Rect(Screen.width - 170, (count * 55) + yPos, 50, 50), "Delete")) {
						DeleteIt(file);
					}

					// Increment the count
					count++;
				}
			}
		}
	}

	public void DeleteIt(string fname)
	{

		File.Delete(path + "/" + fname + ".lvl");
	
	}

	public void LoadIt(string fname)
	{		
		if (fname != string.Empty){
			Vars.tempWorld = File.ReadAllText(path + "/" + fname + ".lvl");
			dragObjects.SendMessage("ShowFrames", SendMessageOptions.DontRequireReceiver);
			// Set the name of the file so that you can overwrite it without having to 'save it again'
			Vars.savedFilename = fname;

	
			Application.LoadLevel("LevelEditor");
		}
		else{
			Debug.Log("Couldn't open file. Filename is empty");
		}
		
	}

	public IEnumerator LoadSharedWorld(string fname)
	{
		if (fname != string.Empty)
		{
			NativeDialogs.Instance.ShowProgressDialog( "Retrieving Data", "Please be patient while we look for your level." );

			// Formulate the parameter(s) to be sent
			WWWForm form = new WWWForm();
			form.AddField( "action", 1 );
			form.AddField( "data", fname );
			form.AddField( "stamp", Vars.codeStamp );
			
			// Post the URL to the site and create a download object to get the result.
			WWW w = new WWW(Vars.codeGen, form);
			yield return w; //wait for the download to finish.
			
			NativeDialogs.Instance.HideProgressDialog();
			
			if ( w.error != null ){
				Debug.Log( "Something went wrong: " + w.error );
				NativeDialogs.Instance.ShowMessageBox( "Error", "Oops! Something went wrong.\nPlease try again later.", new string[] { "Ok" }, (button) => {	});
			}
			else if (w.text != null && w.text != string.Empty && w.text != "NO MATCH"){
				Vars.tempWorld = w.text;
				Vars.savedFilename = null;
				Vars.fromEditor = false;
				Application.LoadLevel("CustomPlay");
			}
			else{
				Debug.Log( "Code Error. Level doesn't exist." );
				NativeDialogs.Instance.ShowMessageBox( "Error", "That level doesn't exist. Please enter another code.", new string[] { "Ok" }, (button) => { 
					OpenSharedWorld();
				});
			}
		}
	}

	static void AddText(FileStream fs, string value) 
	{
		// UTF8Encoding(true) only governs the preamble; GetBytes writes no BOM, so the file holds
		// plain UTF-8 bytes.
		byte[] info = new UTF8Encoding(true).GetBytes(value);
		fs.Write(info, 0, info.Length);
	}
	
	public static string GetFiles()
	{
		string files = string.Empty;
		string path = Application.persistentDataPath + "/CustomLevels";
		
		if (Directory.Exists(path)){
		
			String path2 = path;
			var info = Directory.GetFiles(path2);
			var count = 0;
			
			// Get each file from the 'path' directory. 
			foreach (string s in info){
				
				string file = s;
				
				// Remove the lower directory structure from the bottom of the filepath
				file = file.Substring(path2.Length + 1);
				
				// Remove the extension
				file = file.Substring(0, file.Length - 4);
				
				// Remove the .Store directory because the app store won't allow it.
				if (file != ".DS_S"){
					
					if (count > 0){
						files += ",";
					}
					files += file;

					count++;
					
				}
			}
			return files;
		}
		else{
			// On a missing directory this returns a message, not an empty list, so callers cannot
			// treat the result as names without checking.
			return "No directory found" + path;
		}
	}
	
	// Command to show the slider.
	void OpenDialog()
	{
		openFrame = true;	
	}
	
	void SaveHidden()
	{
		SaveIt(Vars.savedFilename, Vars.tempWorld);
		if (Vars.debugMode){
			print ("World is saved on: " + Vars.savedFilename);
		}
	}

	public void MenuSlider()
	{
		openFrame = true;
		BGOpenDialog.renderer.enabled = BGBlack.renderer.enabled = true;
		
		// Populate the slider with your saved files.
		
		// First do a check if the directory exists.
		if (Directory.Exists(path)){
			
			String path2 = path;
			var info = Directory.GetFiles(path2);
			var count = 0;
			
			// Get each file from the 'path' directory. 
			foreach (string s in info){
				
				string file = s;
				
				// Remove the lower directory structure from the bottom of the filepath
				file = file.Substring(path2.Length + 1);
				
				// Remove the extension
				file = file.Substring(0, file.Length - 4);
				
				// Remove the .Store directory because the app store won't allow it.
				if (file != ".DS_S"){
					
					// Every name ends with a comma and the string is appended to, not replaced.
					// VerticalSlider.Create relies on the trailing comma and resets this to empty
					// in DestroyChildren.
					filenames = filenames + file + ",";
					count++;
					
				}
			}
		}
	}
	
	public void CloseSlider()
	{
		foreach (Transform child in gameObject.transform) {
			Destroy(child.gameObject);
		}
	}
	
	public void ResetView()
	{
		MenuSlider ();
	}
	
	public void RemoveOpenDialog()
	{
		openFrame = false;
		dragObjects.SendMessage("ShowFrames", SendMessageOptions.DontRequireReceiver);
		BGOpenDialog.renderer.enabled = BGBlack.renderer.enabled = false;
	}
	
	public void DestroyChildren()
	{
		vertSlider.SendMessage("DestroyChildren");
	}
	
	
	public void OpenSharedWorld()
	{
		StopCoroutine("LoadSharedWorld");
		
		NativeDialogs.Instance.ShowPromptMessageBox( "Load Shared Level", "Enter Code", new string[] { "Load", "Cancel" }, (prompt, button) => { 
			if (button == "Load") {
				StartCoroutine(LoadSharedWorld(prompt));
			}
		});
	}
}
