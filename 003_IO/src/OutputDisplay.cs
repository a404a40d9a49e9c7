using UnityEngine;

public class OutputDisplay : MonoBehaviour {

	public static string output;
	
	// Each frame, output the data being displayed in the game.
	void Update () {
		// Copies the shared text every frame, so any script can set OutputDisplay.output to show
		// text.
		guiText.text = output;
	}
}
