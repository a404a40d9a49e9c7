/*
 * In Awake, destroys the object assigned to FBPC. FB_listener and FB_Manager are only stored.
 */
using UnityEngine;

public class Facebook_Init_Mgr : MonoBehaviour {

	public GameObject FBPC;
	public GameObject FB_listener;
	public GameObject FB_Manager;

	// Use this for initialization
	void Awake () {
		Destroy (FBPC);
	}
	
	
}
