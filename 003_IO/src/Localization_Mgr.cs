/*
 * Switches the language, picks the title font for English or no language and arial otherwise, then
 * writes each upper-cased translation into its text mesh.
 */
using UnityEngine;

public class Localization_Mgr : MonoBehaviour {

	public Font arial;
	public Font title;
	Font txtFont;
	public Material arialMat;
	public Material titleMat;
	Material txtMat;
	public TextMesh[] TxtObj;
	public string[] Title;
	public string lang;

	void Awake () {

		if (Vars.lang == null && lang != null){
			Language.SwitchLanguage(lang);
		}
		else{
			Language.SwitchLanguage(Vars.lang);
		}

		if (Vars.lang == "EN" || Vars.lang == null || Vars.lang == string.Empty){
			txtMat = titleMat;
			txtFont = title;
		}
		else{
			txtMat = arialMat;
			txtFont = arial;
		}
		
		
		for(int i=0; i < TxtObj.Length; i++){
			
			// Title[i] is the key for TxtObj[i], so Title needs at least as many entries as
			// TxtObj.
			TxtObj[i].GetComponent<TextMesh>().text = Language.Get(Title[i]).ToUpper();
			TxtObj[i].GetComponent<TextMesh>().font = txtFont;
			TxtObj[i].renderer.material = txtMat;
			
		}
		// Both arrays are cleared after this one pass.
		TxtObj = new TextMesh[0];
		Title = new string[0];
	}
	
}
