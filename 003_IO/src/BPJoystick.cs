using UnityEngine;

[RequireComponent(typeof(GUITexture))]
public class BPJoystick : MonoBehaviour
{
    private static BPJoystick[] joysticks; // A collection of all joysticks
    private static bool enumeratedJoysticks = false;
    private static float tapTimeDelta = 0.3f; // Time allowed between taps

    public Vector2 position = Vector2.zero;
    private int lastFingerId = -1; // Finger last used for this joystick
    public float radius = 10.0f; // Control Area radius
    private Vector2 tempPosVec;//temp variable so that y modifilcation doesn't menace x
    private int tapCount; // Current tap count
    private float tapTimeWindow;// How much time there is left for a tap to occur
    private GUITexture gui; // GUITexture used for the visual controller
    private Rect defaultRect; // Default position / extents of the joystick graphic
    public float touchRange;
    private Vector2 guiTouchOffset; // Offset to apply to touch input 
    private Vector2 guiCenter; // Center of joystick 
    public GUITexture bg;
    float btnSize;
    public GUIText status;

    void Start()  // Use this for initialization
    {
        enumeratedJoysticks = false; // Collect the joysticks again, this one included
        if (Vars.os == "flash" || Vars.os == "console") {
            Destroy(bg);
            Destroy(gameObject);
        }
        gui = (GUITexture)GetComponent(typeof(GUITexture));
        // Button size is a fraction of screen height by width band, e.g. 1136 wide and 640 high
        // gives 640 / 3 = 213 px.
        if (Screen.width > 1280) {
            btnSize = Screen.height / 6;
        } else if (Screen.width > 1136) {
            btnSize = Screen.height / 4;
        } else {
            btnSize = Screen.height / 3;
        }
        float m = btnSize / 4;
        gui.pixelInset = new Rect(m, m, btnSize, btnSize); // Set default touch zone size
        float mBg = m;
        // Example: btnSize 213 gives m 53.25 and radius round(39.9) = 40 px.
        radius = Mathf.Round(m - m / 4);
        // The background rect grows by m on every side around the touch zone.
        bg.pixelInset = new Rect(m - (mBg / 2) * 2, m - (mBg / 2) * 2, btnSize + (mBg * 2), btnSize + (mBg * 2));
        defaultRect = gui.pixelInset; // Store the default rect for the gui, so we can snap back to it
        // The object's viewport position is folded into the pixel rect and then zeroed, so later
        // moves of the transform do not shift the joystick.
        defaultRect.x += transform.position.x * Screen.width; // Add the controller's position offset
        defaultRect.y += transform.position.y * Screen.height; // Add the controller's position offset
        transform.position = Vector3.zero; // Remove any offset from the object itself, we're managing this ourselves
        // The screenspace center offset of the joystick touch area
        guiTouchOffset.x = defaultRect.width * 0.5f;
        guiTouchOffset.y = defaultRect.height * 0.5f;

        // Center of joystick
        guiCenter.x = defaultRect.x + guiTouchOffset.x;
        guiCenter.y = defaultRect.y + guiTouchOffset.y;
    }

    public Vector2 getGUICenter()
    {
        return guiCenter;
    }

    void Disable()
    {
        gameObject.SetActive(false);
    }

    void ResetJoystick()
    {
        // Releasing clears all four flip and lean flags, not only the position.
        Vars.backflip = Vars.frontflip = Vars.down = Vars.up = false;
        gui.pixelInset = defaultRect;
        position = new Vector2(0, 0);
        lastFingerId = -1;
    }

    // See if finger that last touched the joystick is touching it still
    public bool IsFingerDown()
    {
        // true if we tracked the finger last press
        return (lastFingerId != -1);
    }

    // Release finger if one is latched (called when another joystick acquires ownership)
    public void LatchedFinger(int fingerId)
    {
        if (lastFingerId == fingerId) {
            ResetJoystick();
        }
    }

    void Update()
    {
        // Enumerated again after each joystick starts, so joysticks of a new scene are told of
        // latched fingers.
        if (!enumeratedJoysticks) {
            // Collect all joysticks in the game, so we can relay finger latching messages
            joysticks = (BPJoystick[])FindObjectsOfType(typeof(BPJoystick));
            enumeratedJoysticks = true;
        }

        int touchCount = Input.touchCount;

        // Adjust the tap time window while it still available
        if (tapTimeWindow > 0) {
            tapTimeWindow -= Time.deltaTime;
        } else {
            tapCount = 0;
        }

        if (touchCount == 0) {
            ResetJoystick();
        } else {
            for (int i = 0; i < touchCount; i++) {
                Touch touch = Input.GetTouch(i);
                Vector2 curPos = touch.position;
                bool fingerDown = false;

                if (gui.HitTest(touch.position)) {// are we within the touch bounds of this GUITexture? if so, latch this finger for this joystick so we can track it
                    fingerDown = true;
                }

                if (fingerDown) {
                    // A finger is latched only when it starts inside the knob; other joysticks
                    // holding the same finger id release it.
                    if (lastFingerId == -1 || lastFingerId != touch.fingerId) {
                        lastFingerId = touch.fingerId;

                        // Accumulate taps if it is within the time window
                        if (tapTimeWindow > 0) {
                            tapCount++;
                        } else {
                            tapCount = 1;
                            tapTimeWindow = tapTimeDelta;
                        }

                        // Tell other joysticks we've latched this finger
                        foreach (BPJoystick j in joysticks) {
                            if (j != this) {
                                j.LatchedFinger(touch.fingerId);
                            }
                        }
                    }
                }

                if (lastFingerId == touch.fingerId) {
                    // Check for taps
                    if (touch.tapCount > tapCount) {
                        tapCount = touch.tapCount;
                    }

                    // Modify the position vector to cap it at the radius of the button
                    tempPosVec = (curPos - guiCenter);
                    // Clamped offset, e.g. a touch 100 px right of centre with radius 40 moves the
                    // knob 40 px and gives position.x 1.
                    tempPosVec = Vector2.ClampMagnitude(tempPosVec, radius);
                    curPos = tempPosVec + guiCenter;
                    Rect inset = gui.pixelInset;
                    inset.x = curPos.x - guiTouchOffset.x;
                    inset.y = curPos.y - guiTouchOffset.y;
                    gui.pixelInset = inset;
                    // Check for finger up
                    if (touch.phase == TouchPhase.Ended) {
                        ResetJoystick();
                    }
                } else {
                    position = new Vector2(0, 0);
                }
            }
        }

        // tempPosVec is a field, so it keeps the last offset after release; the check below zeroes
        // position when no finger is latched.
        position.x = tempPosVec.x / radius;
        position.y = tempPosVec.y / radius;
        if (lastFingerId == -1 && position != Vector2.zero) {
            position = new Vector2(0, 0);
        }
        m_Control();
        if (Vars.crash) {
            ResetJoystick();
            // A crash collapses both graphics to empty rects, hiding the joystick for the rest of
            // the run.
            gui.pixelInset = new Rect(0, 0, 0, 0);
            bg.pixelInset = new Rect(0, 0, 0, 0);
        }
    }

    void m_Control()
    {
        // touchRange is a fraction of radius, since position is normalised to -1..1 on each axis.
        Vars.frontflip = position.x > touchRange ? true : false;
        Vars.backflip = position.x < -touchRange ? true : false;

        Vars.up = position.y > touchRange ? true : false;
        Vars.down = position.y < -touchRange ? true : false;
    }
}
