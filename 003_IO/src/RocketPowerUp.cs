/*
 * While Vars.crash is false, this resets the object's rotation every frame and turns on every
 * emitter in ps while C or Z is held.
 */
using UnityEngine;

public class RocketPowerUp : MonoBehaviour {
	
	private Transform trans;
	
	public ParticleEmitter[] ps;

	private bool fxOn = false;
	
	// Use this for initialization
	void Start () {
	
	
	}
	
	// Update is called once per frame
	void Update () {
	
		if(!Vars.crash){
		
		// Because this runs every frame, any rotation the object picks up is cancelled on the next
		// frame.
		transform.eulerAngles = new Vector3(0, 0, 0);
			
			if(Input.GetKey(KeyCode.C) || Input.GetKey(KeyCode.Z))
		{
			fxOn = true;
			for(int i = 0; i < ps.Length; i++)
			{
				ps[i].emit = true;
			}
		}
		
		if(Input.GetKeyUp(KeyCode.C) || Input.GetKeyUp(KeyCode.Z) && fxOn == true)
		{
			fxOn = false;
			for(int i = 0; i < ps.Length; i++)
			{
				ps[i].emit = false;
			}
			
		}
	
		}
	
		
	}
}
