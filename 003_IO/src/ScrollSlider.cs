/*
 * Drags a horizontal menu strip (follower) with the mouse, then lets it coast and snap back within
 * bounds. MenuEventManager events set match, so only the slider whose scrollType fits the active
 * menu responds. While the button is held below Ymarker's screen height, follower is parented to
 * pointer, which tracks the mouse's world x; on release it returns to origParent, and a drag
 * longer than 0.25 world units starts a decaying slide. Boundary eases follower back whenever it
 * is not parented, and Display writes the state to status each frame.
 */
using UnityEngine;

public class ScrollSlider : MonoBehaviour
{
    public scrollType sType;
    public enum scrollType
    {
        worlds,
        levels,
        modes
    }
    public Transform Ymarker;
    /// <summary>
    /// Static, so all instances share it; each mouse release sets it true when the press moved at
    /// least 0.25 world units.
    /// </summary>
    public static bool scrolled;
    public Camera cam;
    public Transform origParent;
    public GameObject follower;
    public GUIText status;
    Vector2 mousePos;
    Vector3 mouseWorldPos;
    public Transform pointer;
    public GameObject maxXstart, maxXend;
    public float snapSpeed = 5;
    public GameObject maxXstart_static, maxXend_static;
    Vector3 targetSlidePos;
    /// <summary>
    /// Shared across instances: the world points of the last press and the last release, compared
    /// in ReleaseSlide to choose the slide direction.
    /// </summary>
    public static Vector3 startPos, endPos;
    float timer = 0;
    float totalTime = 0;
    float difference = 0;
    bool parented = false;
    bool sliding = false;
    bool canDrag = false;
    string message;
    string scrollDirection;
    string newPosTarget;
    Vector3 currentPos;
    float currentTime = 0;
    float startDist;
    float endDist;
    Vector3 newPos;
    public static Vector3 sliderPos; //Vector on Screen where user can Scroll
    /// <summary>
    /// Gates dragging and sliding; false until a menu event names this slider's type.
    /// </summary>
    bool match;

    void Awake()
    {
        MenuEventManager.onEvent += onEvent;
    }
    void OnDestroy()
    {
        MenuEventManager.onEvent -= onEvent;
    }
    void onEvent(string eName)
    {
        match = (eName == "World" && sType == scrollType.worlds) || (eName == "Level" && sType == scrollType.levels) || (eName == "Mode" && sType == scrollType.modes);
    }
    void Start()
    {
        origParent = follower.transform.parent;
        startDist = Vector3.Distance(follower.transform.position, maxXstart.transform.position);
        endDist = Vector3.Distance(follower.transform.position, maxXend.transform.position);
        // Presses below this screen y can drag; higher presses cancel dragging for the rest of the
        // press.
        sliderPos = cam.WorldToScreenPoint(Ymarker.position);
    }
    /// <summary>
    /// Mouse runs first so parented reflects this frame's press before Boundary decides whether to
    /// pull follower back.
    /// </summary>
    void Update()
    {
        mousePos = Input.mousePosition;
        Mouse();
        Display();
        if (!parented)
        {
            Boundary();
        }
        // canDrag is still true only if the press never left the drag area, so a cancelled drag
        // never coasts.
        if (sliding && canDrag)
        {
            ReleaseSlide();
        }
    }
    void Mouse()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Vector3 pos = Input.mousePosition;
            startPos = cam.ScreenToWorldPoint(pos);
            totalTime = 0;
            sliding = false;
            canDrag = true;
            scrollDirection = string.Empty;
            sliding = false;
        }
        if (Input.GetMouseButton(0))
        {
            timer += Time.deltaTime;
            Vector3 pos = Input.mousePosition;
            // currentPos is resampled every 0.25 s, giving a lagging reference point for judging
            // scroll direction.
            if (currentTime < 0.25f)
            {
                currentTime += Time.deltaTime;
            }
            else
            {

                currentPos = cam.ScreenToWorldPoint(pos);
                currentTime = 0;
            }
            if (canDrag == true && mousePos.y < sliderPos.y && match == true)
            {
                mouseWorldPos = cam.ScreenToWorldPoint(pos);
                // Pointer follows the mouse on x with y and z set to zero; as its child, follower
                // moves by the same x delta while keeping its own offset.
                pointer.position = new Vector3(mouseWorldPos.x, 0, 0);
                if (!parented)
                {
                    parented = true;
                    follower.transform.parent = pointer;
                }
            }
            else
            {
                // Once cancelled, canDrag stays false until the next button press.
                canDrag = false;
                parented = false;
                follower.transform.parent = origParent;
            }

            // If the older sample lies right of the pointer, the mouse moved left, e.g. sample x 2
            // and pointer x 1 gives Left.
            scrollDirection = (currentPos.x > mouseWorldPos.x) ? "Left" : "Right";
            if (currentPos.x == mouseWorldPos.x)
            {
                scrollDirection = string.Empty;
            }
        }
        if (Input.GetMouseButtonUp(0))
        {
            totalTime = timer;
            timer = 0;
            Vector3 pos = Input.mousePosition;
            endPos = cam.ScreenToWorldPoint(pos);

            difference = Vector3.Distance(startPos, endPos);

            // At exactly 0.25, scrolled is true but sliding is not started, since that needs more
            // than 0.25.
            message = (difference < 0.25f) ? "That was a click" : "You just scrolled";
            scrolled = (difference < 0.25f) ? false : true;
            if (difference > 0.25f)
            {
                sliding = true;
            }
            follower.transform.parent = origParent;
            parented = false;
            currentPos = Vector3.zero;
            scrollDirection = string.Empty;
        }
    }
    void ReleaseSlide()
    {
        if (match == true)
        {
            targetSlidePos = follower.transform.position;
            // The target is half the remaining drag distance in the drag direction; e.g. start x 1
            // and end x 3 give difference 2, so the target is current x + 1. Each frame difference
            // shrinks by a factor of 5·deltaTime, so at 0.02 s it goes from 2 to 1.8. Because the
            // target is rebuilt from the current position, follower keeps drifting with a
            // shrinking push.
            targetSlidePos.x = (startPos.x < endPos.x) ? targetSlidePos.x + (difference * 0.5f) : targetSlidePos.x + (difference * -0.5f);
            if (difference > 0)
            {
                difference -= (Time.deltaTime * difference) * 5;
            }
            else
            {
                difference = 0;
            }

            follower.transform.position = Vector3.Lerp(follower.transform.position, targetSlidePos, Time.deltaTime * 1);
            if (difference == 0)
            {
                sliding = false;
            }
        }
    }

    void Boundary()
    {
        // startDist and endDist, measured in Start, give follower's x when each marker sits on its
        // static twin. If the start marker has moved more than 0.15 right of its twin, follower
        // eases toward static start + startDist. Otherwise it checks whether the end marker is
        // less than 0.15 right of its twin and eases toward static end − endDist. The ease covers
        // deltaTime·snapSpeed of the gap, about 10% at 0.02 s and speed 5.
        if ((maxXstart.transform.position.x - 0.15f) > maxXstart_static.transform.position.x)
        {
            newPos = follower.transform.position;
            newPos.x = maxXstart_static.transform.position.x + startDist;
            newPosTarget = string.Empty + newPos;
            follower.transform.position = Vector3.Lerp(follower.transform.position, newPos, Time.deltaTime * snapSpeed);

        }
        else if ((maxXend.transform.position.x - 0.15f) < (maxXend_static.transform.position.x))
        {
            newPos = follower.transform.position;
            newPos.x = maxXend_static.transform.position.x - endDist;
            newPosTarget = string.Empty + newPos;
            follower.transform.position = Vector3.Lerp(follower.transform.position, newPos, Time.deltaTime * snapSpeed);
        }
    }

    void Display()
    {
        // Rebuilt each frame; it formats distances to 2 decimals and mouse pixels to whole
        // numbers.
        status.text =
            "Mouse Pos: X: " + mousePos.x.ToString("f0") + " Y: " + mousePos.y.ToString("f0") +
            "\nWorld Mouse Pos: " + mouseWorldPos +
            "\nDiff: " + difference.ToString("f2") + "\nMsg: " + message +
            "\nTimer: " + timer.ToString("f2") + "\nTotal Time: " + totalTime.ToString("f2") +
            "\nSliding: " + sliding + "\nScroll Direction: " + scrollDirection +
            "\nStartDist: " + startDist.ToString("f2") +
            "\nEndDist: " + endDist.ToString("f2") +
            "\nEndPos: " + maxXend.transform.position.x.ToString("f2") +
            "\nNewPos: " + newPosTarget +
            "\nCurrPos: " + follower.transform.position.x.ToString("f2");
    }
}
