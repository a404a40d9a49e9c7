/*
 * Spins the blade 150 degrees a frame about its own Y axis.
 */
using UnityEngine;

public class HelicopterPowerUp : MonoBehaviour {
    public Transform blade;
    public GameObject player;
	void Awake () {
	}

	void Update () {
        blade.Rotate(0, 150, 0);
	}
}
