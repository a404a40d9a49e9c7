/*
 * Run acts on the first set flag in the order file, delete, code, loading or deleting the stored
 * name through SaveFile.Instance. Filename stores the name, forwards it to every btn object and
 * updates the label.
 */
using UnityEngine;

public class FileOpenMgr : MonoBehaviour {
	public bool file; //this boolean decides if this is gonna be used as an open button
	public bool delete;
	public bool code;
	public GameObject[] btn;
	public TextMesh[] textObj;
	private string filename;

	void Run(){
		if(file){
			FileRun();
		}else if(delete){
			DeleteRun();
		}else if(code){
			CodeRun();
		}
	}

	void FileRun(){
		SaveFile.Instance.LoadIt(filename);
	}

	void DeleteRun(){
		SaveFile.Instance.DeleteIt(filename);
	}
	void CodeRun(){

	}
	void Filename(string name){
		filename = name;

		for(int i = 0; i < btn.Length; i++){
			btn[i].SendMessage("Filename", filename);
		}
		// Names under 20 characters are shown whole. Longer ones become their first 15 characters
		// plus "...", so a 25-character name shows as 18.
		textObj[0].GetComponent<TextMesh>().text = filename.Length < 20 ? filename : filename.Substring(0, 15) + "...";
	}
}
