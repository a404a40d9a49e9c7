/*
 * Tests the console menu driven by gamepad input. ConsoleMenuMgr moves a highlight through columns
 * of RunEvents rows with the vertical stick and runs the current row on a pad button.
 * BackButton_Home handles the back row, xConsoleControls maps pad buttons to riding flags and
 * pause, and DeleteConsoleButtons removes console-only objects on other platforms. Menu builds
 * each column with Rows plus a Console prefab, and progress is read from the static column and
 * count through At.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class ConsoleMenuTests : GameTest
{
	GameObject back, bg, hl, cam;

	static KeyCode Pad(int i) => (KeyCode)(351 + i); // the pad buttons set on the Console prefab: A, B, X, Y...

	/// <summary>
	/// Filled while inactive, then registered as a prefab under its name.
	/// </summary>
	static GameObject Prefab(string name, Action<GameObject> fill)
	{
		var g = new GameObject(name);
		g.SetActive(false);
		fill(g);
		Host.RegisterPrefab(name, g);
		return g;
	}

	/// <summary>
	/// Each row sits one unit below the last, at y = -i. The back button, at y = -9, is appended as
	/// the last row of every column.
	/// </summary>
	Transform[] Rows(params Action<RunEvents>[] rows) => rows.Select((set, i) =>
	{
		var g = new GameObject("Row" + i);
		g.transform.position = new Vector3(0, -i, 0);
		set(g.AddComponent<RunEvents>());
		return g.transform;
	}).Append(back.transform).ToArray();

	// The console menu scene: rows of RunEvents per column, the back row last, with the Console prefab.
	void Menu()
	{
		Prefab("Console", g => g.AddComponent<xConsoleControls>().jbtn = Enumerable.Range(0, 8).Select(Pad).ToArray());
		cam = new GameObject("Cam");
		hl = new GameObject("Highlight");
		hl.AddComponent<MeshRenderer>();
		bg = new GameObject("BackBG");
		bg.AddComponent<MeshRenderer>();
		back = new GameObject("Back");
		back.transform.position = new Vector3(0, -9, 0);
		back.AddComponent<MeshRenderer>();
		var bb = back.AddComponent<BackButton_Home>();
		var mgr = new GameObject("ConsoleMgr");
		mgr.SetActive(false);
		bb.backBG = bg;
		bb.consoleMgr = mgr;
		var m = mgr.AddComponent<ConsoleMenuMgr>();
		m.backbtn = back; m.cam = cam.transform; m.highlight = hl.transform; m.highlightChild = hl;
		m.status = new GameObject("Status").AddComponent<GUIText>();
		// The main column takes only its first two rows, so it has no back row.
		m.mainGroup = Rows(r => r.playObj = true, r => r.enduroObj = true).Take(2).ToArray();
		m.playerGroup = Rows(r => r.riderNum = 1, r => r.riderNum = 2);
		m.modeGroup = Rows(r => r.modeNum = 1, r => r.modeNum = 2, r => r.modeNum = 3);
		m.worldEzGroup = Rows(r => r.world = 1, r => r.world = 2);
		m.worldExGroup = Rows(r => r.world = 3);
		m.worldDartGroup = Rows(r => r.world = -1);
		m.levelGroup = Rows(r => r.level = 1, r => r.level = 2);
		mgr.SetActive(true);
		Host.Frame();
	}

	/// <summary>
	/// Each push holds the axis for three frames and then centres it for one, so n pushes move the
	/// highlight n rows.
	/// </summary>
	static void Stick(float v, int pushes = 1)
	{
		for (int i = 0; i < pushes; i++)
		{
			Host.SetAxis("Vertical", v);
			Host.Frames(3);
			Host.SetAxis("Vertical", 0);
			Host.Frame();
		}
	}

	/// <summary>
	/// Press and release each take one frame, so a single press runs at most one row.
	/// </summary>
	static void Press(int pad)
	{
		Host.PressKey(Pad(pad));
		Host.Frame();
		Host.ReleaseKey(Pad(pad));
		Host.Frame();
	}

	static void A() => Press(0); // the menu runs a row on Joystick1Button1

	static string At => ConsoleMenuMgr.column + ":" + ConsoleMenuMgr.count;

	[Fact]
	public void TheStickAndButtonWalkFromPlayToTheGame()
	{
		Menu();
		Assert.NotNull(GameObject.Find("Console"));
		// The first push moves to row 1, whose highlight y is -1 as placed by Rows.
		Stick(-1);
		Assert.Equal(-1f, hl.transform.position.y);
		Stick(-1);
		Assert.Equal("0:0", At); // past the last row wraps to the first
		Stick(1);
		Assert.Equal("0:1", At); // and above the first to the last
		// Back up to play, row 0, where A opens the rider column, 1.
		Stick(1);
		A();
		Assert.Equal("1:0", At);
		Stick(-1);
		A();
		Assert.Equal(2, Vars.rider);
		// Mode 1 leads to the easy worlds, and row 1 there is world 2, which opens the level
		// column, 6.
		A();
		Stick(-1);
		A();
		Assert.Equal(2, Vars.world);
		Assert.Equal("6:0", At);
		// After 60 frames the highlight and camera have slid to x = 120 for the level column.
		Host.Frames(60);
		Assert.Equal(120f, hl.transform.position.x);
		Assert.Equal(120f, cam.transform.position.x, 1);
		// Level row 0 sets level 1 and loads Game. The Console clone survives the load, but the
		// menu manager does not.
		A();
		Assert.Equal("Game", Application.loadedLevelName);
		Assert.Equal(1, Vars.level);
		Assert.NotNull(GameObject.Find("Console"));
		Assert.Null(GameObject.Find("ConsoleMgr"));
		Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Error"));
	}

	[Fact]
	public void BackRowsGoBackAndTheOtherRowsLoadTheirLevels()
	{
		Menu();
		Vars.rider = 1;
		A();
		Assert.Equal("2:0", At); // a chosen rider skips the rider column
		// Three pushes from row 0 of the three-row mode column land on its back row.
		Stick(-1, 3);
		Assert.False(hl.renderer.enabled); // the back row lights the back button instead
		Assert.True(bg.renderer.enabled && back.renderer.enabled);
		A();
		Assert.Equal("1:0", At);
		A();
		Stick(-1);
		A();
		Stick(-1);
		A();
		Assert.Equal("2:0", At); // extreme worlds go back to the modes
		// Row 2 of the modes is mode 3, which opens the dart worlds, column 5.
		Stick(-1, 2);
		A();
		Assert.Equal("5:0", At);
		A();
		Assert.Equal(-1, Vars.world);
		// Picking world -1 opened the levels, and two pushes reach their back row, which returns
		// to the dart column.
		Stick(-1, 2);
		A();
		Assert.Equal("5:0", At);
		Stick(-1);
		A();
		Assert.Equal("2:0", At); // the dart worlds too
		// Back from the modes reaches the rider column, and its back row returns to the main
		// column.
		Stick(-1, 3);
		A();
		Stick(-1, 2);
		A();
		Assert.Equal("0:0", At);
		Assert.True(hl.renderer.enabled && !back.renderer.enabled);
		// Row 1 of the main column is enduro, which loads MotoX.
		Stick(-1);
		A();
		Assert.Equal("MotoX", Application.loadedLevelName);

		Restart();
		Menu();
		Vars.rider = 1;
		A();
		// With a rider preset, mode 3 leads to the dart worlds. A on world -1 and then on level 1
		// loads DartBikers.
		Stick(-1, 2);
		A();
		A();
		A();
		Assert.Equal("DartBikers", Application.loadedLevelName);

		Restart();
		Menu();
		back.GetComponent<BackButton_Home>().consoleMgr = null; // a back button not linked to the menu
		A();
		Stick(-1, 2);
		A();
		Assert.Equal("0:0", At);
		Assert.True(hl.renderer.enabled); // the main column shows its highlight itself
	}

	[Fact]
	public void PadButtonsDriveTheRiderAndPauseTheGame()
	{
		Prefab("PauseKB", g =>
		{
			g.tag = "Pause";
			var enduro = new GameObject("Enduro");
			enduro.AddComponent<RunEvents>().enduroObj = true;
			enduro.transform.parent = g.transform;
			// Only slot 1 holds a row, an enduro RunEvents, and running it loads MotoX at the end
			// of this test.
			g.AddComponent<ConsolePauseMgr>().button = new GameObject[] { null, enduro, null, null, null };
		});
		Prefab("PauseMotoX", g => g.tag = "Pause");
		Menu();
		Application.LoadLevel("Game");
		Host.Frame();
		// The pad drives the rider only in a test state where both flags are set.
		Vars.inGame = Vars.controlEnabled = true;
		Host.PressKey(Pad(1));
		Host.Frames(2);
		Assert.True(Vars.forward); // B held throttles in play
		Host.ReleaseKey(Pad(1));
		// A, X and a left push in one frame set jump, breaks and backflip together. Forward drops
		// because B was released.
		Host.PressKey(Pad(0));
		Host.PressKey(Pad(2));
		Host.SetAxis("Horizontal", -1);
		Host.Frame();
		Assert.True(Vars.jump && Vars.breaks && Vars.backflip && !Vars.forward);
		Host.Frame();
		Assert.False(Vars.jump); // A counts on its press only
		Host.ReleaseKey(Pad(2));
		Host.SetAxis("Horizontal", 0);

		// Pad button 6 toggles pause: the pause prefab appears and time stops, and a second press
		// undoes both.
		Press(6);
		Assert.True(Vars.paused);
		Assert.Equal(0f, Time.timeScale);
		Assert.NotNull(GameObject.FindWithTag("Pause"));
		Press(6);
		Assert.False(Vars.paused);
		Assert.Equal(1f, Time.timeScale);
		Assert.Null(GameObject.FindWithTag("Pause"));

		Vars.crash = true;
		Press(6);
		Assert.False(Vars.paused); // no pause after a crash
		Vars.crash = false;
		// In rally mode the MotoX pause prefab is used instead, and a held vertical axis sets up.
		Vars.rally = true;
		Host.SetAxis("Vertical", 1);
		Press(6);
		Assert.True(Vars.up);
		Assert.Equal("PauseMotoX(Clone)", GameObject.FindWithTag("Pause").name);
		Press(6);
		Vars.rally = false;
		Press(6);
		Press(0);
		Assert.Equal("MotoX", Application.loadedLevelName); // the pause menu runs its A button
	}

	[Fact]
	public void ConsoleOnlyObjectsLeaveOtherPlatforms()
	{
		// On android, both the listed objects and any xConsoleControls are gone within a frame. On
		// console, the listed object stays.
		Vars.os = "android";
		var pad = new GameObject("PadHint");
		var del = new GameObject("Deleter");
		del.SetActive(false);
		del.AddComponent<DeleteConsoleButtons>().obj = new[] { pad };
		del.SetActive(true);
		var x = new GameObject("Controls").AddComponent<xConsoleControls>();
		Host.Frame();
		Assert.True(pad == null && x == null);

		Vars.os = "console";
		pad = new GameObject("PadHint");
		del = new GameObject("Deleter");
		del.SetActive(false);
		del.AddComponent<DeleteConsoleButtons>().obj = new[] { pad };
		del.SetActive(true);
		Host.Frame();
		Assert.NotNull(pad);
	}
}
