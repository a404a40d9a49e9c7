/*
 * Tests drag scrolling in ScrollSlider, VerticalSlider and ScrollTest by driving the mouse through
 * Host one frame at a time and reading the follower strip's position. Scene must run first: it
 * makes the camera at z -10 and the strip at the origin. Bound markers are parented to the strip
 * so they move with it, while the window markers stay fixed. At 48 pixels a world unit, a 48-pixel
 * drag should move the strip one unit. The static scrolled flags tell a drag from a click.
 */
using UnityEngine;
using Xunit;

public class SliderTests : GameTest
{
	/// <summary>
	/// Both fields are set by Scene and read by the setups and by X and Y.
	/// </summary>
	Camera cam;
	GameObject strip;

	static GameObject At(string name, float x, float y, GameObject parent = null)
	{
		var g = new GameObject(name);
		g.transform.position = new Vector3(x, y, 0);
		// Transform.parent keeps the world position here, so every marker starts at the given
		// world coordinates.
		if (parent != null) g.transform.parent = parent.transform;
		return g;
	}

	void Scene()
	{
		cam = new GameObject("Cam").AddComponent<Camera>();
		cam.transform.position = new Vector3(0, 0, -10);
		strip = At("Strip", 0, 0);
	}

	// Mouse screen pixels (800 x 480; 48 pixels a world unit).
	static void Drag(float x, float y, float dx, float dy, int frames = 4)
	{
		Host.SetMousePosition(new Vector3(x, y, 0));
		Host.PressMouse(0);
		Host.Frame();
		// The mouse moves in equal steps to the end point, with one frame each. For example, dx 48
		// over 4 frames gives 12, 24, 36 and 48 pixels.
		for (int i = 1; i <= frames; i++)
		{
			Host.SetMousePosition(new Vector3(x + dx * i / frames, y + dy * i / frames, 0));
			Host.Frame();
		}
		Host.ReleaseMouse(0);
		Host.Frame();
	}

	float X => strip.transform.position.x;
	float Y => strip.transform.position.y;

	// The world strip runs from -8 to 8 behind a window from -6 to 6; drags count below the screen's middle.
	ScrollSlider Strip()
	{
		Scene();
		var s = new GameObject("Slider").AddComponent<ScrollSlider>();
		s.cam = cam;
		s.follower = strip;
		s.sType = ScrollSlider.scrollType.worlds;
		s.Ymarker = s.pointer = At("Pointer", 0, 0).transform;
		s.maxXstart = At("Start", -8, 0, strip);
		s.maxXend = At("End", 8, 0, strip);
		s.maxXstart_static = At("StartStatic", -6, 0);
		s.maxXend_static = At("EndStatic", 6, 0);
		s.status = new GameObject("Status").AddComponent<GUIText>();
		Host.Frame();
		// The "World" page makes this slider live. The second test shows that under "Level" it
		// ignores drags.
		MenuEventManager.setEvent("World");
		return s;
	}

	[Fact]
	public void ADragMovesTheStripWhichSlidesOnSlowsAndSnapsBack()
	{
		Strip();
		Drag(400, 100, 48, 0);
		// 48 pixels is one unit. The small range allows for the drift already begun in the release
		// frame.
		Assert.InRange(X, 1f, 1.02f);
		Assert.True(ScrollSlider.scrolled);
		Host.Frames(5);
		float moved = X - 1;
		Host.Frames(5);
		// The strip moves more than 0.04 in the first five frames and less in the next five.
		Assert.True(moved > 0.04f && X - 1 - moved < moved); // on, and slower
		Drag(400, 100, -192, 0);
		Host.Frames(150);
		// The -192-pixel drag (-4 units) pushes the end marker past the window. It can rest only
		// at 8 + x = 6, so x = -2.
		Assert.Equal(-2f, X, 2); // the end marker back at the window's end
		Drag(400, 100, 4, 0);
		// A 4-pixel drag counts as a click, not a scroll.
		Assert.False(ScrollSlider.scrolled); // a click
	}

	[Fact]
	public void OnlyADragInTheSliderAreaOfTheShownPageMovesTheStrip()
	{
		Strip();
		// y 300 is above the screen's middle (240), outside the slider area.
		Drag(400, 300, 48, 0);
		Assert.Equal(0f, X);
		Host.Frames(20);
		Assert.Equal(0f, X);
		MenuEventManager.setEvent("Level");
		Drag(400, 100, 48, 0);
		Assert.Equal(0f, X);
	}

	[Fact]
	public void TheFileListSlidesOnAfterADragAndSnapsBackToItsEnds()
	{
		Scene();
		var file = new GameObject("File");
		file.SetActive(false);
		var open = file.AddComponent<FileOpenMgr>();
		open.btn = new GameObject[0];
		open.textObj = new[] { At("Name", 0, 0, file).AddComponent<TextMesh>() };
		Host.RegisterPrefab("File", file);
		var v = new GameObject("VerticalSlider").AddComponent<VerticalSlider>();
		v.cam = cam;
		v.follower = strip;
		v.pointer = At("Pointer", 0, 0).transform;
		v.maxXstart = At("MarkerStart", 0, 0, strip);
		v.maxXend = At("MarkerEnd", 0, 0, strip);
		v.maxXstart_static = At("Top", 0, 0);
		v.maxXend_static = At("Bottom", 0, -4);
		v.FileObj = file;
		v.OpenDialogTitles = new GameObject("Titles");
		// Eight names with a trailing comma.
		SaveFile.filenames = "a,b,c,d,e,f,g,h,";
		v.EnableSlider();
		Host.Frame();
		Drag(400, 100, 0, 96);
		// 96 pixels up is two units.
		Assert.InRange(Y, 2f, 2.03f);
		Assert.True(VerticalSlider.scrolled);
		Host.Frames(5);
		Assert.True(Y > 2.04f); // slides on
		Drag(400, 300, 0, -192);
		Host.Frames(150);
		Assert.Equal(0f, Y, 2); // the first file back at the top
		Drag(400, 100, 0, 240);
		Host.Frames(150);
		Assert.InRange(Y, 3f, 3.16f); // the last file back at the bottom
		Drag(400, 100, 0, 4);
		Assert.False(VerticalSlider.scrolled);
	}

	[Fact]
	public void TheTestStripStopsAtItsBoundsAndIsPushedBack()
	{
		Scene();
		var t = new GameObject("ScrollTest").AddComponent<ScrollTest>();
		t.cam = cam;
		t.follower = strip;
		t.pointer = At("Pointer", 0, 0).transform;
		t.maxXstart = At("Start", -3, 0, strip);
		t.maxXend = At("End", 3, 0, strip);
		t.maxXstart_static = At("StartStatic", -6, 0);
		t.maxXend_static = At("EndStatic", 6, 0);
		t.status = new GameObject("Status").AddComponent<GUIText>();
		Host.Frame();
		Drag(400, 240, 48, 0);
		Assert.InRange(X, 1f, 1.02f);
		Host.Frames(5);
		Assert.True(X > 1.04f);
		Drag(400, 240, 240, 0, 10);
		// 240 pixels would be five units, but the strip stops near x = 3, where the end marker (3
		// + x) reaches the window end at 6.
		Assert.InRange(X, 2.9f, 3f); // the drag stops at the bound
		Drag(400, 240, 2, 0);
		// A 2-pixel drag is reported as a click in the status text.
		Assert.Contains("That was a click", t.status.text);
	}
}
