/*
 * On Start, loads the low-res head, body and dead-head textures for the rider picked by Vars.rider
 * into Vars statics, then destroys its own object. The textures outlive it only through those
 * statics.
 */
using UnityEngine;

public class SetTextures : MonoBehaviour {

	string rHead, rBody, dHead, dBody;
	
	void Start () {
		DontDestroyOnLoad(gameObject);
		LowRes();
	}

	void LowRes(){
		// Each branch tests one value of Vars.rider, so at most one matches. For example, 3 loads
		// the Shadow_ textures. Any value outside 1 to 6 leaves the previous Vars textures in
		// place.
		if(Vars.rider == 1){
			Vars.riderHead = (Resources.Load("Textures/LowRes/Riders/Maverick_Head", typeof(Texture2D))) as Texture2D;
			// The chained assignment makes riderBody and deadBody refer to the same loaded
			// texture. No separate dead body image is loaded.
			Vars.riderBody = Vars.deadBody = (Resources.Load("Textures/LowRes/Riders/Maverick_Body", typeof(Texture2D))) as Texture2D;
			Vars.deadHead = (Resources.Load("Textures/LowRes/Riders/Maverick_dead", typeof(Texture2D))) as Texture2D;
		}
		if(Vars.rider == 2){
			Vars.riderHead = (Resources.Load("Textures/LowRes/Riders/Mimi_Head", typeof(Texture2D))) as Texture2D;
			Vars.riderBody = Vars.deadBody = (Resources.Load("Textures/LowRes/Riders/Mimi_Body", typeof(Texture2D))) as Texture2D;
			Vars.deadHead = (Resources.Load("Textures/LowRes/Riders/Mimi_dead", typeof(Texture2D))) as Texture2D;
		}
		if(Vars.rider == 3){
			Vars.riderHead = (Resources.Load("Textures/LowRes/Riders/Shadow_Head", typeof(Texture2D))) as Texture2D;
			Vars.riderBody = Vars.deadBody = (Resources.Load("Textures/LowRes/Riders/Shadow_Body", typeof(Texture2D))) as Texture2D;
			Vars.deadHead = (Resources.Load("Textures/LowRes/Riders/Shadow_dead", typeof(Texture2D))) as Texture2D;
		}
		if(Vars.rider == 4){
			Vars.riderHead = (Resources.Load("Textures/LowRes/Riders/Dixie_Head", typeof(Texture2D))) as Texture2D;
			Vars.riderBody = Vars.deadBody = (Resources.Load("Textures/LowRes/Riders/Dixie_Body", typeof(Texture2D))) as Texture2D;
			Vars.deadHead = (Resources.Load("Textures/LowRes/Riders/Dixie_dead", typeof(Texture2D))) as Texture2D;
		}
		if(Vars.rider == 5){
			Vars.riderHead = (Resources.Load("Textures/LowRes/Riders/Rocket_Head", typeof(Texture2D))) as Texture2D;
			Vars.riderBody = Vars.deadBody = (Resources.Load("Textures/LowRes/Riders/Rocket_Body", typeof(Texture2D))) as Texture2D;
			Vars.deadHead = (Resources.Load("Textures/LowRes/Riders/Rocket_dead", typeof(Texture2D))) as Texture2D;
		}
		if(Vars.rider == 6){
			Vars.riderHead = (Resources.Load("Textures/LowRes/Riders/Lightrider_Head", typeof(Texture2D))) as Texture2D;
			Vars.riderBody = Vars.deadBody = (Resources.Load("Textures/LowRes/Riders/Lightrider_Body", typeof(Texture2D))) as Texture2D;
			Vars.deadHead = (Resources.Load("Textures/LowRes/Riders/Lightrider_dead", typeof(Texture2D))) as Texture2D;
		}
		if(Application.isEditor) print ("Head: " + Vars.riderHead + " Body: " + Vars.riderBody);
		// Destroy follows DontDestroyOnLoad in the same frame, so the object never carries over to
		// another scene.
		Destroy (gameObject);
	}
}
