/*
 * Shows one modal popup at a time by toggling scene GUI elements through static state, so any code
 * can call ShowPopup without holding a reference. The Style chooses which background and widgets
 * appear. A button or interactive-background close waits one frame in a coroutine, then hides the
 * popup and passes the result to the stored delegate. HidePopup hides without calling the
 * delegate.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Manages the in-game presentation of notifications and requests to the user.
/// This is a simple component that toggles the visibility of objects in the scene;
/// it is very important to NEVER DESTROY THESE OBJECTS; just manage their visibility.
/// </summary>
public class PopupMgr : MonoBehaviour
{
	public enum Style {
		help,
		oops,
		done,
		process,
		confirmation
	}
	
	public delegate void PopupDelegate( bool result );
	
	public GUITexture 			Background_Interactive;
	public GUITexture			Background_Progress;
	public GUIText 				Text;
	public GUIText				TitleText;
	public PopupMgr_Button		YesButton;
	public PopupMgr_Button		NoButton;
	public GameObject			ProgressAnimation;
	
	public static bool PopupIsShowing { get { return mPopupIsShowing; } }
	
	private static PopupMgr mInstance = null;
	private static bool mPopupIsShowing = false;
	private static bool mFirstUpdate = false;
	private static PopupDelegate mPopupDelegate;

	/// <summary>
	/// A value of -1 means no close is recorded; otherwise it holds the rendered frame count at
	/// which the popup was hidden.
	/// </summary>
	private static int mFrameNumberClosed = -1;
	private GameObject mCurProgressAnimation = null;

	// Static methods
	public static void ShowPopup( string title, string text, Style style, PopupDelegate popupDelagate )
	{
		// A second ShowPopup while one is showing only logs an error, and its delegate is never
		// called.
		if( !mPopupIsShowing )
		{
			if (mInstance != null)
			{
				// show title and text
				mInstance.TitleText.text = title;
				mInstance.Text.text = text;
				mInstance.TitleText.enabled = true;
				mInstance.Text.enabled = true;
				
				switch( style )
				{
				case PopupMgr.Style.help:
					mInstance.Background_Interactive.enabled = true;
					break;
					
				case PopupMgr.Style.oops:
					mInstance.Background_Interactive.enabled = true;
					break;
					
				case PopupMgr.Style.done:
					mInstance.Background_Interactive.enabled = true;
					break;
					
				// The process style has no buttons and no interactive background, so Update never
				// closes it; only HidePopup does.
				case PopupMgr.Style.process:
					mInstance.Background_Progress.enabled = true;
					if( mInstance.ProgressAnimation != null ) {
						mInstance.ProgressAnimation.guiTexture.enabled = true;
					}
					break;
					
				case PopupMgr.Style.confirmation:
					mInstance.Background_Progress.enabled = true;
					mInstance.YesButton.Showing = true;
					mInstance.NoButton.Showing = true;
					break;
				}
			
				mPopupDelegate = popupDelagate;
				// Makes Update skip its first frame after showing, so the background ignores input
				// in that frame.
				mFirstUpdate = true;
				mFrameNumberClosed = -1;
				mPopupIsShowing = true;
			}
			else
			{
                // With no scene instance the popup counts as dismissed at once: the delegate gets
                // false synchronously, and this frame counts as closed.
                mFrameNumberClosed = Time.renderedFrameCount;
				mPopupIsShowing = false;
				if( popupDelagate != null )
				{
					popupDelagate( false );
				}
			}
		}
		else
		{
			Debug.LogError( "Popup already showing!" );
		}
	}
	
	public static void ShowPopup( string title, string text, Style style ) {
		ShowPopup( title, text, style, null );
	}
	
	public static void HidePopup()
	{
		if( mPopupIsShowing )
		{
			if (mInstance != null)
			{
				mInstance.Hide();
			}
			else
			{
				mPopupIsShowing = false;
                mFrameNumberClosed = Time.renderedFrameCount;
			}
		}
	}
	// we could ask if the popup is showing now, but also NON OBVIOUSLY
	// if the popup was showing this frame
	public static bool PopupWasShowingThisFrame
	{
		// Stays true for the rest of the frame in which a popup closed, so input handled later in
		// that frame can be ignored.
		get { return mPopupIsShowing || mFrameNumberClosed == Time.renderedFrameCount; }
	}

	// Unity callbacks
	void Awake()
	{
		mInstance = this.gameObject.GetComponent<PopupMgr>();
		YesButton.OnPressEvent +=new PopupMgr_Button.OnPressFunction( OnYesButton );
		NoButton.OnPressEvent +=new PopupMgr_Button.OnPressFunction( OnNoButton );
	}
	
	void OnDestroy() {
		mInstance = null;
	}
	
	
	void Start()
	{
		Hide();
		
		mPopupIsShowing = false;
	}
	
	void Update()
	{
		if( mPopupIsShowing )
		{
			if( mFirstUpdate )
			{
				mFirstUpdate = false;
			}
			else if( Background_Interactive.enabled )
			{
				// A negative state, the same value PopupMgr_Button treats as a completed press,
				// closes the popup with true.
				if( Util.gui_click_state( Background_Interactive ) < 0 )
				{
					StartCoroutine( HideAndCallDelegateCoroutine( true ) );
				}
			}
		}
	}

	//state-change functions
	private void OnYesButton()
	{
		StartCoroutine( HideAndCallDelegateCoroutine( true ) );
	}

	private void OnNoButton()
	{
		StartCoroutine( HideAndCallDelegateCoroutine( false ) );
	}
	
	private void Hide()
	{
		Background_Interactive.enabled = false;
		Background_Progress.enabled = false;
		YesButton.Showing = false;
		NoButton.Showing = false;
		Text.text = string.Empty;
		Text.enabled = false;
		TitleText.text = string.Empty;
		TitleText.enabled = false;
		if ( ProgressAnimation != null ) {
			ProgressAnimation.guiTexture.enabled = false;
		}
		mPopupIsShowing = false;
        mFrameNumberClosed = Time.renderedFrameCount;
	}
	
	private void HideAndCallDelegate( bool result )
	{
		Hide();
		
		if( mPopupDelegate != null )
		{
			// The delegate is cleared before the call, and Hide has already reset mPopupIsShowing,
			// so the callback can open a new popup with its own delegate.
			PopupDelegate popupDelegate = mPopupDelegate;
			mPopupDelegate = null;
			popupDelegate( result );
		}
	}

	private IEnumerator HideCoroutine()
	{
		yield return null;
		Hide();
	}
	
	/// <summary>
	/// Defers the close to the next frame, so the popup still counts as showing during the frame of
	/// the press.
	/// </summary>
	private IEnumerator HideAndCallDelegateCoroutine( bool result )
	{
		yield return null;
		HideAndCallDelegate( result );
	}
}
