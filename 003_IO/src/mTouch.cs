/*
 * A touch control test. Touches on the left half of the screen swipe obj left or right, and a
 * touch beginning on the right half lifts it by 0.5. With no touches the state resets and obj
 * drops to y = -2. A swipe direction is read only within bufferTime of the start point and when
 * the finger is more than 0.5 world units away. m_Display shows the state on a GUIText.
 */
using UnityEngine;

public class mTouch : MonoBehaviour 
{
	public Vector2 position = Vector2.zero;
	Vector2 tempPosVec;

	private int lastFingerId = -1;

	private int tapCount = 0;
	private float tapTimeWindow = 0;
	public GUIText status;
	public Camera cam;
	public GameObject obj;
	private Vector2 screenPos;
	private Vector3 touchPos;
	private Vector3 start;
	private float diff;
	private float counter;
	private string face;
	float screenHalf;
	private float bufferTime = 0.1f;
	
	void Start()
	{
		// This is integer division before the assignment, so a width of 1081 gives 540.
		screenHalf = Screen.width / 2;
	}
	
	/// <summary>
	/// This clears the finger, facing and timers and puts obj at y = -2; it runs every frame
	/// without touches and when a left-half touch ends.
	/// </summary>
	void ResetTouch()
	{
		lastFingerId = -1;
		face = string.Empty;

		counter = 0;
		diff = 0;
		
		touchPos = start = new Vector3(0, 0, 0);
		
		obj.transform.position = new Vector3(obj.transform.position.x,-2,obj.transform.position.z);
	}

	public bool IsFingerDown()
	{
		return (lastFingerId != -1);
	}

	/// <summary>
	/// Resets only when the given id is the finger last seen.
	/// </summary>
	public void LatchedFinger(int fingerId)
	{
		if (lastFingerId == fingerId)
		{
			ResetTouch();
		}
	}

	void Update()
	{
		int _numTouches = Input.touchCount;

		if(tapTimeWindow > 0)
		{
			tapTimeWindow -= Time.deltaTime;
		}
		else
		{
			tapCount = 0;
		}

		if(_numTouches == 0)
		{
			ResetTouch();

		}
		else
		{
			for(int i = 0; i < _numTouches; ++i)
			{
				Touch _touch = Input.GetTouch(i);
				screenPos = _touch.position;
				
				if(_numTouches == 1)
				{
					// The ray hits the world at the camera's distance from z = 0, and only for a
					// single touch; with more touches, touchPos keeps its last value.
					touchPos = cam.ScreenToWorldPoint(new Vector3(_touch.position.x,_touch.position.y,Mathf.Abs(cam.transform.position.z)));
				}
				
				lastFingerId = _touch.fingerId;
				
				if(lastFingerId == _touch.fingerId)
				{
					tapCount += 1;
					if(_touch.tapCount > tapCount)
					{
						tapCount = _touch.tapCount;
					}
					if (_touch.phase == TouchPhase.Began)
					{
						if(screenPos.x < screenHalf)
						{
							start = touchPos;
						}
						else
						{
							MoveUp();
						}
					}
		
					if(tapCount > 0 && screenPos.x < screenHalf)
					{
						
						counter += Time.deltaTime;
						diff = Vector3.Distance(start,touchPos);
						
						// For example, a 0.6-unit move within 0.1 s of the start sets the facing,
						// while a slower move leaves the old facing.
						if(counter < bufferTime && diff > 0.5)
						{
							if(touchPos.x > start.x)
								face = "Right";
							else if(touchPos.x < start.x)
								face = "Left";
							else
								face = string.Empty;
						}
						
						Move();
						
					}
		

					if (_touch.phase == TouchPhase.Moved)
					{
					
					}
		
					// Only a left-half release resets the state; a right-half release leaves it
					// until no touches remain.
					if (_touch.phase == TouchPhase.Ended || _touch.phase == TouchPhase.Canceled)
					{
						if(screenPos.x < screenHalf)
						{
							ResetTouch();
						}
					}
				}
				
				
			}
		}
		
		// Once bufferTime passes, the start point moves to the current touch, so a long drag can
		// read a new direction.
		if(counter > bufferTime)
		{
			start = touchPos;
			counter = 0;	
		}
			
		
		m_Control();
		m_Display();
	}
	
	private void m_Control()
	{
	}
	
	private void Move()
	{
		Vector3 move = obj.transform.position;
		
		if(face == "Right")
		{
			// Moves at 2 units per second in the facing direction.
			move.x += Time.deltaTime * 2f;
			obj.transform.position = move;
		}
		
		if(face == "Left")
		{
			move.x -= Time.deltaTime * 2f;
			obj.transform.position = move;
		}
		
	}
	
	private void MoveUp()
	{
		Vector3 move = obj.transform.position;
		move.y += 0.5f;
				
		obj.transform.position = move;
	}
	
	private void m_Display()
	{
		string str;
		if(screenPos.x < screenHalf)
			str = "Good!";
		else
			str = "Bad!";
		status.text = 	"Touch: " + touchPos + "\nLast Finger: " + lastFingerId + "\nTap count: " + tapCount + 
						"\nStart: " + start + "\nDistance: " + diff.ToString("f2") +
						"\nCounter: " + counter.ToString("f2") +
						"\nFacing: " + face + "\nHalf Screen: " + screenHalf +
						"\nScreen Pos: " + screenPos + "\nControl: " + str;
	}
}
