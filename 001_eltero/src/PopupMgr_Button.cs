/*
 * Drives a GUITexture button. While Showing, each Update polls Util.gui_click_state, shows the
 * clicked texture for state 1 and the default texture otherwise, and raises OnPressEvent on state
 * -1.
 */
using UnityEngine;

public class PopupMgr_Button : MonoBehaviour
{
	public delegate void OnPressFunction();
	
    public Texture Button_Default;
    public Texture Button_Clicked;
    
	public event OnPressFunction OnPressEvent;
	
	public bool Showing
	{
		get { return mIsEnabled; }
		set
		{
			gameObject.guiTexture.enabled = value;
			mIsEnabled = value;
		}
	}
	
	/// <summary>
	/// Starts true, so a button is live until Showing is set false; a hidden button neither swaps
	/// textures nor fires.
	/// </summary>
	private bool mIsEnabled = true;
	
	void Start()
	{
		gameObject.guiTexture.texture = Button_Default;
	}
	
	void Update()
	{
		if( mIsEnabled )
		{
			int curState = Util.gui_click_state( gameObject.guiTexture );
			
			if( curState==1 )
				gameObject.guiTexture.texture = Button_Clicked;
			else
				gameObject.guiTexture.texture = Button_Default;
				
			if( curState==-1 && OnPressEvent!=null )
				OnPressEvent();
		}
	}
}
