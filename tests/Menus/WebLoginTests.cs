/*
 * Tests how Ghost_PreLogin reacts to network reachability, and what the web initialisers do
 * outside the web player. Login sets Host.Reachability and builds both objects inactive, so
 * ghostLogin is assigned before the component's start-up runs. It then activates PreLogin and runs
 * two frames. Texture builds zero-scale popup parts whose screen area comes from pixelInset alone.
 */
using UnityEngine;
using Xunit;

public class WebLoginTests : GameTest
{
	static GameObject Login(NetworkReachability reach)
	{
		Host.Reachability = reach;
		var login = new GameObject("ghostLogin");
		login.SetActive(false);
		var g = new GameObject("PreLogin");
		// Inactive, so Unity delays the component's Awake until the field below is set.
		g.SetActive(false);
		g.AddComponent<Ghost_PreLogin>().ghostLogin = login;
		g.SetActive(true);
		Host.Frames(2);
		return login;
	}

	static GUITexture Texture(string name, GameObject parent)
	{
		var g = new GameObject(name);
		g.transform.parent = parent.transform;
		g.transform.localScale = Vector3.zero;
		return g.AddComponent<GUITexture>();
	}

	[Fact]
	public void OfflineShowsThePopupAndReturnsHomeOnceItCloses()
	{
		var p = new GameObject("Popup");
		p.SetActive(false);
		var popup = p.AddComponent<PopupMgr>();
		popup.Background_Interactive = Texture("Interactive", p);
		// A full-screen inset, so the touch at the centre (400, 240) lands on the popup
		// background.
		popup.Background_Interactive.pixelInset = new Rect(0, 0, 800, 480);
		popup.Background_Progress = Texture("Progress", p);
		popup.YesButton = Texture("Yes", p).gameObject.AddComponent<PopupMgr_Button>();
		popup.NoButton = Texture("No", p).gameObject.AddComponent<PopupMgr_Button>();
		popup.Text = new GameObject("Text").AddComponent<GUIText>();
		popup.TitleText = new GameObject("Title").AddComponent<GUIText>();
		p.SetActive(true);
		// Kept across level loads, so the popup survives the move to Buffer2Home.
		Object.DontDestroyOnLoad(p);
		Host.Frame();

		GameObject login = Login(NetworkReachability.NotReachable);
		Assert.True(PopupMgr.PopupIsShowing);
		Assert.Equal("Oops!", popup.TitleText.text);
		Assert.False(login.activeSelf);
		Host.Frames(5);
		// No scene is loaded while the popup is up.
		Assert.Equal("", Application.loadedLevelName);
		Host.SetTouches(Host.MakeTouch(0, new Vector2(400, 240), TouchPhase.Ended));
		Host.Frames(3);
		Assert.False(PopupMgr.PopupIsShowing);
		Assert.Equal("Buffer2Home", Application.loadedLevelName);
		Assert.Equal("GameMode", Vars.HomePage);
	}

	[Fact]
	public void OutsideTheWebPlayerLoginObjectIsActivatedAndWebInitialisersGo()
	{
		GameObject login = Login(NetworkReachability.ReachableViaLocalAreaNetwork);
		Assert.True(login.activeSelf);
		Assert.Null(FacebookPC.Account.Token);

		PlayerPrefs.SetString("lang", "EN");
		var menu = new GameObject("MenuFB");
		menu.AddComponent<MenuFB_initialize>();
		var fbpc = new GameObject("FBPC");
		var init = new GameObject("FacebookInit");
		init.SetActive(false);
		init.AddComponent<Facebook_Init_Mgr>().FBPC = fbpc;
		init.SetActive(true);
		Host.Frames(2);
		// Unity objects test false once destroyed, so both objects are gone and init remains.
		Assert.False(menu);
		Assert.False(fbpc);
		Assert.True(init);
		Assert.Equal("Home", Language.Get("home"));
		Assert.Null(FacebookPC.Account.Token);
		Assert.Equal("", Application.loadedLevelName);

		// Once the scene is left, a later login elsewhere no longer reaches its handler.
		Application.LoadLevel("Home");
		Host.Frame();
		// The login below fails. Because the scene stays Home, no handler from the left scene
		// acted on it.
		FacebookPC.Account.FailSignIn = true;
		FacebookPC.login("email");
		Host.Frames(2);
		Assert.Equal("Home", Application.loadedLevelName);
	}
}
