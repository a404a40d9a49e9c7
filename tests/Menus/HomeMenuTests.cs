/*
 * Tests the home menu. HomeButtonCalls buttons on the world and level pages set Vars.world or
 * Vars.level when tapped and switch to the on materials. ButtonEvents tabs bring one page to y = 0
 * and move the other to y = -10, and ScrollSlider tells taps from drags. MenuTweenMgr turns pages
 * on PageUp and PageDown, and OutputDisplay mirrors its static output. Home builds the scene. Tap
 * converts a button's world position to a screen point, presses, moves and releases the mouse,
 * then sends Up itself.
 */
using UnityEngine;
using Xunit;

public class HomeMenuTests : GameTest
{
	/// <summary>
	/// Two distinct materials, compared by reference in Lit and Dim.
	/// </summary>
	readonly Material on = new Material(Shader.Find("Diffuse")), off = new Material(Shader.Find("Diffuse"));
	Camera cam;
	GameObject worlds, levels, left, right;
	GameObject[] btns;
	GUIText page, output;

	GameObject Button(string name, GameObject parent, float x, bool world)
	{
		var g = new GameObject(name);
		g.transform.position = new Vector3(x, -2, 0);
		g.transform.parent = parent.transform;
		g.AddComponent<MeshRenderer>();
		var text = new GameObject(name + "Text");
		text.AddComponent<MeshRenderer>();
		var h = g.AddComponent<HomeButtonCalls>();
		h.textMesh = text.AddComponent<TextMesh>();
		h.worlds = world;
		h.levels = !world;
		// The number is x + 2, so W1 at x = -1 is world 1, W2 at x = 0 is world 2, and L1 is level
		// 1.
		h.worldNumber = h.levelNumber = (int)x + 2;
		h.BGon = h.FontOn = on;
		h.BGoff = h.FontOff = off;
		return g;
	}

	// The home scene: world and level pages with their tabs, the world strip's slider, the page keys, the output.
	void Home()
	{
		cam = new GameObject("Cam").AddComponent<Camera>();
		cam.transform.position = new Vector3(0, 0, -100);
		worlds = new GameObject("Worlds");
		levels = new GameObject("Levels");
		btns = new[] { Button("W1", worlds, -1, true), Button("W2", worlds, 0, true), Button("L1", levels, -1, false) };
		var s = new GameObject("Slider").AddComponent<ScrollSlider>();
		s.cam = cam;
		s.follower = worlds;
		// One object serves as both marker and pointer, and the moving limits are the same objects
		// as the static ones.
		s.Ymarker = s.pointer = new GameObject("Pointer").transform;
		s.maxXstart = s.maxXstart_static = new GameObject("Start");
		s.maxXend = s.maxXend_static = new GameObject("End");
		s.status = new GameObject("Status").AddComponent<GUIText>();
		// Each tab is activated only after both groups are assigned, so its start-up sees them.
		foreach (var tab in new[] { ButtonEvents.Btn.world, ButtonEvents.Btn.level })
		{
			var g = new GameObject(tab + "Tab");
			g.SetActive(false);
			var b = g.AddComponent<ButtonEvents>();
			b.dropdown = tab;
			b.world = worlds.transform;
			b.levels = levels.transform;
			g.SetActive(true);
		}
		var t = new GameObject("Tween").AddComponent<MenuTweenMgr>();
		t.cam = cam;
		page = t.status = new GameObject("Page").AddComponent<GUIText>();
		left = t.lGroup = new GameObject("Left");
		right = t.rGroup = new GameObject("Right");
		left.transform.position = new Vector3(-5, 0, 0);
		right.transform.position = new Vector3(5, 0, 0);
		output = new GameObject("Output").AddComponent<GUIText>();
		output.gameObject.AddComponent<OutputDisplay>();
		Host.Frame();
	}

	// A press and release in the slider area; the touch system sends Up to the button under the release.
	void Tap(GameObject b, float moveX = 0)
	{
		Vector3 p = cam.WorldToScreenPoint(b.transform.position);
		Host.SetMousePosition(p);
		Host.PressMouse(0);
		Host.Frame();
		Host.SetMousePosition(p + new Vector3(moveX, 0, 0));
		Host.Frame();
		Host.ReleaseMouse(0);
		Host.Frame();
		b.SendMessage("Up");
		Host.Frames(3);
	}

	static void Key(KeyCode k)
	{
		Host.PressKey(k);
		Host.Frame();
		Host.ReleaseKey(k);
	}

	/// <summary>
	/// A button is lit when both its background and its text use the on material. Dim checks only
	/// the background.
	/// </summary>
	bool Lit(int i) => btns[i].renderer.material == on && btns[i].GetComponent<HomeButtonCalls>().textMesh.renderer.material == on;
	bool Dim(int i) => btns[i].renderer.material == off;

	[Fact]
	public void ATapSelectsAWorldAndLevelAndPageKeysTurnPages()
	{
		Home();
		Assert.Equal(-10f, levels.transform.position.y); // the world page shows first
		OutputDisplay.output = "Loading";
		Host.Frame();
		Assert.Equal("Loading", output.text);
		Tap(btns[1]);
		Assert.Equal(2, Vars.world);
		Assert.True(Lit(1) && Dim(0) && Dim(2));
		// Selecting a world clears the output text that had been set to Loading.
		Assert.Equal("", output.text);
		GameObject.Find("levelTab").SendMessage("Run");
		Assert.Equal(0f, levels.transform.position.y);
		Assert.Equal(-10f, worlds.transform.position.y);
		Tap(btns[2]);
		Assert.Equal(1, Vars.level);
		Assert.True(Lit(2) && Dim(1));
		Assert.Equal("Home", page.text);
		// PageDown cycles through Home, Options, Guide and back to Home. The camera is at y = 20
		// on Options and at 0 on Home.
		Key(KeyCode.PageDown);
		Assert.Equal("Options", page.text);
		Assert.Equal(20f, cam.transform.position.y);
		Key(KeyCode.PageDown);
		Assert.Equal("Guide", page.text);
		Key(KeyCode.PageDown);
		Assert.Equal("Home", page.text);
		Assert.Equal(0f, cam.transform.position.y);
	}

	[Fact]
	public void ADragSelectsNothingAndDimsNoButton()
	{
		Home();
		Tap(btns[0]);
		// The 30-pixel move makes the second tap a scroll, so world stays 1 and W2 stays unlit.
		Tap(btns[1], 30);
		Assert.True(ScrollSlider.scrolled);
		Assert.Equal(1, Vars.world);
		Assert.True(Lit(0) && !Lit(1));
	}

	[Fact]
	public void TheHomeMenuWorksAgainAfterALevelLoad()
	{
		Home();
		// Loading Menu and rebuilding the scene checks that static state from the first scene does
		// not break the second.
		Application.LoadLevel("Menu");
		Host.Frame();
		Home();
		Assert.Equal(-10f, levels.transform.position.y);
		Tap(btns[1]);
		Assert.Equal(2, Vars.world);
		Assert.True(Lit(1) && Dim(0));
		Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Error"));
	}

	[Fact]
	public void PageKeysKeepTheGroupsPlacesAndPageBackFromHome()
	{
		Home();
		Assert.Equal(-5f, left.transform.position.x);
		Key(KeyCode.PageDown);
		// Leaving Home moves the left group out to x = -100. Returning puts both groups back at -5
		// and 5.
		Assert.Equal(-100f, left.transform.position.x);
		Key(KeyCode.PageUp);
		Assert.Equal("Home", page.text);
		Assert.Equal(new[] { -5f, 5f }, new[] { left.transform.position.x, right.transform.position.x });
		// PageUp from Home goes to Guide and then Options, the reverse of PageDown.
		Key(KeyCode.PageUp);
		Assert.Equal("Guide", page.text);
		Key(KeyCode.PageUp);
		Assert.Equal("Options", page.text);
	}
}
