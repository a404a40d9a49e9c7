/*
 * Destroys every object in obj during Awake unless Vars.os is "console".
 */
using UnityEngine;

public class DeleteConsoleButtons : MonoBehaviour {

	public GameObject[] obj;
	// Use this for initialization
	void Awake () {
		if(Vars.os != "console"){
			for(int i = 0 ; i < obj.Length; i++){
				Destroy(obj[i]);
			}
		}
	}
}
