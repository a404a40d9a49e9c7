/*
 * A mouse drag-to-scroll test. While the button is held and the content's end markers stay inside
 * their static limits, the pointer follows mouse x and the follower is parented to it, so the
 * follower moves with the drag. On release, the drag distance decides between a click and a
 * scroll; a scroll starts an easing slide in the drag direction. Whenever the follower is not
 * parented, Boundary eases it back inside the limits. Display writes all this state to a GUIText
 * each frame.
 */
using UnityEngine;

public class ScrollTest : MonoBehaviour 
{
	public Camera cam;
	public GameObject obj;
	public GameObject follower;
	public GUIText status;
	public float snapSpeed = 5;
	public Transform pointer;
	public GameObject maxXstart;
	public GameObject maxXend;
	public GameObject maxXstart_static;
	public GameObject maxXend_static;
	
	private Vector2 mousePos;
	private Vector3 mouseWorldPos;
	private Vector3 targetSlidePos;
	private Vector3 startPos;
	private Vector3 endPos;
	private float timer;
	private float totalTime;
	private float difference;
	private bool parented;
	private bool sliding;
	private bool canDrag;
	private string message;
	
	void Start ()
	{
		
	}
	
	void Update()
	{	
		mousePos.x = Input.mousePosition.x;
		mousePos.y = Input.mousePosition.y;
		
		Mouse();
		Display();
		
		// Boundary is skipped during a drag, because the follower then moves only with the
		// pointer.
		if(!parented)
			Boundary();
		
		if(sliding && canDrag)
			ReleaseSlide();
	}
	
	private void Mouse()
	{
		
		if (Input.GetMouseButtonDown(0))
		{
			startPos = cam.ScreenToWorldPoint(Input.mousePosition);
			totalTime = 0;
			sliding = false;
			canDrag = true;
		}
		
		
		if(Input.GetMouseButton(0))
		{
			timer += Time.deltaTime;
		
			// Dragging goes on only while maxXstart is right of its static marker and maxXend is
			// left of its own; once either crosses, canDrag stays false until the next press.
			if(maxXstart.transform.position.x > maxXstart_static.transform.position.x 
				&& maxXend.transform.position.x < maxXend_static.transform.position.x && canDrag)
			{
				mouseWorldPos = cam.ScreenToWorldPoint(Input.mousePosition);
				pointer.position = new Vector3(mouseWorldPos.x,0,0);
				
				if(!parented)
				{
					parented = true;
					follower.transform.parent = pointer;
				}
		
			}
			else
			{
				canDrag = false;
				parented = false;
				follower.transform.parent = null;
			}
		}
		
		if (Input.GetMouseButtonUp(0))
		{
			totalTime = timer;
			timer = 0;
			endPos = cam.ScreenToWorldPoint(Input.mousePosition);
			difference = Vector3.Distance(startPos, endPos);
			// The threshold is 0.25 world units; a distance of exactly 0.25 shows the scroll
			// message but does not start a slide.
			message = difference < 0.25f ? "That was a click": "You just scrolled";
			
			if(difference > 0.25f)
				sliding = true;
			follower.transform.parent = null;
			parented = false;
		}
	}
	
	private void ReleaseSlide()
	{
		
		targetSlidePos = follower.transform.position;
		// The target lies half the remaining difference ahead in the drag direction, for example
		// 0.5 units ahead for a difference of 1.
		targetSlidePos.x = startPos.x < endPos.x ? 
			targetSlidePos.x + difference * 0.5f : targetSlidePos.x + difference * -0.5f ;
		
		if(difference > 0)
		{
			// The difference shrinks by a fraction of 5 times deltaTime each frame, so at 0.02 s a
			// difference of 2 becomes 1.8.
			difference -= Time.deltaTime * difference * 5;
		}
		else
		{
			difference = 0;
		}
		
		follower.transform.position = 
			Vector3.Lerp(follower.transform.position,targetSlidePos,Time.deltaTime * 1);
		
		// The slide ends once the difference is zero or either marker passes its limit, which
		// hands control back to Boundary.
		if(difference == 0 || 
			(maxXstart.transform.position.x < maxXstart_static.transform.position.x || 
				maxXend.transform.position.x > maxXend_static.transform.position.x))
			sliding = false;
	}
	
	private void Boundary()
	{
		if(maxXstart.transform.position.x < maxXstart_static.transform.position.x || 
			maxXend.transform.position.x > maxXend_static.transform.position.x)
		{
			if(maxXstart.transform.position.x < maxXstart_static.transform.position.x)
			{
				targetSlidePos = follower.transform.position;
				// Each frame Lerp moves the follower part of the way toward a point 0.5 units
				// inward; with snapSpeed 5 at 0.02 s, that step is 0.05 units.
				targetSlidePos.x += 0.5f;
				follower.transform.position = 
					Vector3.Lerp(follower.transform.position,targetSlidePos,Time.deltaTime * snapSpeed);
			}
			
			if(maxXend.transform.position.x > maxXend_static.transform.position.x)
			{
				targetSlidePos = follower.transform.position;
				targetSlidePos.x -= 0.5f;
				follower.transform.position = 
					Vector3.Lerp(follower.transform.position,targetSlidePos,Time.deltaTime * snapSpeed);
			}

		}
		
	}
	
	
	private void Display ()
	{
		status.text = 	"Mouse Pos: X: " + mousePos.x.ToString("f0") + " Y: " + mousePos.y.ToString("f0")
						+ "\nWorld Mouse Pos: " + mouseWorldPos
						+ "\nDiff: " + difference.ToString("f2") +	"\nMsg: " + message
						+ "\nTimer: " + timer.ToString("f2")
						+ "\nTotal Time: " + totalTime.ToString("f2")
						+ "\nSliding: " + sliding;
	}
}
