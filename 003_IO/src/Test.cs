/*
 * Moves this transform by horizontal input and a simple fall in LateUpdate, and casts rays toward
 * anchor transforms to find ground. When the ray toward an anchor named "anchorGround" hits within
 * that anchor's distance, the object is placed at the hit height plus that distance and marked
 * grounded. This stops the fall until that ray misses again.
 */
using UnityEngine;

public class Test : MonoBehaviour 
{
	public float speed = 1f;
	public Transform[] anchor;
	public bool grounded = false;
	public bool hitCheck =false;
	
	private Transform trans;
	private float gravity = 9.8f; 
	
	
	void Start () 
	{
		trans = transform;		
	}
	
	void LateUpdate ()
	{
		Controls();
		Gizmo();
		
		// The fall runs only while both grounded and hitCheck are false.
		if(!grounded && !hitCheck)
		{
			ApplyGravity();
		}
	}
	
	
	private void Controls()
	{
		if(Input.GetAxis("Horizontal") != 0f)
		{
			float move = Input.GetAxis("Horizontal") * speed;
			trans.Translate(move, 0f, 0f);	
		}
	}
	
	
	private void ApplyGravity()
	{
		// Each call moves down by deltaTime plus 9.8 times deltaTime, so at 0.02 s that is 0.02 +
		// 0.196 units, a steady speed of about 10.8 units per second.
		trans.Translate(-Vector3.up * Time.deltaTime, Space.World); 
		gravity = (9.8f * Time.deltaTime);
		trans.position = new Vector3(trans.position.x, trans.position.y - gravity,trans.position.z);
	}
	
	
	private void Gizmo()
	{	
		foreach(Transform anchorPoints in anchor)
		{	
			DrawGiz(anchorPoints);
		}
	}
	

	private void DrawGiz(Transform anchorPoints)
	{
		Debug.DrawLine(trans.position, anchorPoints.position, Color.white);
		
		RaycastHit hit;
		
		float dist = Vector3.Distance(trans.position,anchorPoints.position);
		
		if(Physics.Raycast(trans.position, anchorPoints.localPosition, out hit, dist))
		{	
			// hitCheck makes the snap happen once per contact rather than every frame the ray
			// hits.
			if(anchorPoints.gameObject.name == "anchorGround" && !hitCheck)
			{	
				hitCheck = true;
				print("HitPoint: " + hit.point);
			
				this.transform.position = new Vector3(this.transform.position.x, 
					hit.point.y + dist, this.transform.position.z);
				grounded = true;
			}
		}
		else if(anchorPoints.gameObject.name == "anchorGround")
		{
			hitCheck = false;
			
			if(!hitCheck)
				grounded = false;
		}
	}

}
