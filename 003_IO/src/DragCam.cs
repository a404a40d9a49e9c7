/*
 * Holds a camera reference, drag and move speeds, start and end limit transforms, a min/max pair
 * and private drag state. No methods are defined.
 */
using UnityEngine;

public class DragCam : MonoBehaviour {

	private DragObjects dragObjects;
	private Vector3 mouseDownPos;
	private Vector3 mousePos;
	private float yLimit;
	private float timer;
	private bool regPos;
	private float margin;
	private float targetZ;
	public Camera cam;

	public float dragSpeed = 0.5f;
	public float speed = 20f;
	public Transform startLimit;
	public Transform endLimit;
	public float minVal = -2f;
	public float maxVal = -30f;
}
