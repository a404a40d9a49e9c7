using UnityEngine;

/// <summary>
/// One recorded sample: player position, rotation and animation state.
/// </summary>
[System.Serializable]
public class moveData
{
	public Vector3 pos;
	public Quaternion rot;
	public int ani;
	public moveData(Vector3 p, Quaternion r, int a)
	{
		pos = p;
		rot = r;
		ani = a;
	}
}



[System.Serializable]
public class Ghostnew : MonoBehaviour {
	
	//Unity Variables
	public GameObject obj;
	public float dlength; //distance between ghost and character
	public float smooth;
	public float timer; //Used as a recorded offset
	private float rectime = 10; //How Long should the recording time be
	public int count; //counter is public so you can see in inspector
	public bool can; //Ignore and just keep false
	public bool canplay; //Used to check whether the new ghost is satisfied and rdy to hit play
	/// <summary>
	/// Shared by all ghosts. Reaching 2 lets playback start and drops it to 1, and removing a ghost
	/// sets it to -1.
	/// </summary>
	public static int counter = 0;
	public int anim; //determines the animation before recording, and then mimics when the character is played.
	public string actual = "";
	public float recordtime;
	public UnityScript.Lang.Array recordedRotations;
	public bool cantime;
	public Vars vars;


	public virtual void Start () {
		canplay = false;
		// Survives scene loads so the recording outlives the run that made it.
		DontDestroyOnLoad (gameObject);
		obj = GameObject.FindWithTag ("Player");
		recordedRotations = new UnityScript.Lang.Array ();
		// Recording and the readiness poll start together, and the ghost stays hidden until
		// canplay is set.
		RecordPosition ();
		Checker();
	}

	public virtual void Update () {
		if (Vars.goal) {
			canplay = false;
			counter = -1;
			Destroy(gameObject);
		}

		if (Vars.reset) {
			can = true;
			canplay = false;
			counter = -1;
			Destroy(gameObject);
			Vars.reset = false;
		}

		count = counter;
		if (cantime == false) {
			timer = timer + Time.deltaTime;
		}
		if (count == 2) {
			canplay = true;
			counter = 1;
		}

		if (Vars.crash) {
			can = true;
		}

		if (obj == null) {
			can = true;
			obj = null;
		}



	}

	/// <summary>
	/// Polls every 0.1 s while hidden. Once canplay is set, it shows the ghost and starts replay.
	/// </summary>
	public virtual void Checker(){ //Used to determine whther the new ghost is rdy or not
		if (canplay == false) {
			Hide();
			Invoke("Checker", 0.1f);
		} else {
			Show();
			PlayBack();
		}
	}

	public virtual void RecordPosition () { //Recoreds and plays back
		if (obj != null) {
						recordedRotations.Add (new moveData (obj.transform.position, obj.transform.rotation, Vars.anim)); //Saves out 
				}

		// timer counts seconds until this fires, then cantime freezes it.
		if (timer >= 100) { //Sets a recording time for how long the ghost will be in the map for.
			can = true;
			cantime = true;
		}
		// Samples every smooth seconds until crash, reset, timeout or a missing player sets can.
		if (can == false) {
			Invoke("RecordPosition", smooth);

		}
	}

	public virtual void PlayBack() { //Rebuilds the ghost using the animation states as frames
		Vars.playback = true;
		
		// At least one sample must exist. Each call consumes one.
		moveData data = (moveData)recordedRotations [0];
		recordedRotations.RemoveAt(0);
		
		transform.rotation = data.rot;
		transform.position = data.pos;
		Vars.animrec = data.ani;
		
		if (recordedRotations.length > 0) { //Loops the rconstructing
			// Replays at the same smooth interval used for recording, so the pace matches.
			Invoke ("PlayBack", smooth);
		} else {
			Destroy(gameObject); //deletes our duplicated new ghost so we can spawn another
		}

	}
	
	public virtual void Hide () {
		foreach(Renderer r in this.GetComponentsInChildren(typeof(Renderer))) {
			r.enabled = false;
		}
	}

	public virtual void Show () {
		foreach(Renderer r in this.GetComponentsInChildren(typeof(Renderer))) {
			r.enabled = true;
		}
	}
}
