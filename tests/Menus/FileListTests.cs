/*
 * Tests the level editor's open dialog. SaveFile.MenuSlider gathers the .lvl files in CustomLevels
 * under persistent data. VerticalSlider then spawns one FileOpenMgr box per file under its
 * follower, or a NoSavedFiles text when there are none. Each box has open, delete and code buttons
 * built from FileMenu. A press and release with little pointer movement acts, while a larger move
 * is ignored. The constructor builds the slider, registers inactive templates as prefabs, and gets
 * its SaveFile from SaveLevelTests.MakeSaveFile.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class FileListTests : GameTest
{
	VerticalSlider slider;
	SaveFile save;

	// The open dialog's scene: the scroll camera, the slider with its markers, and the prefabs of a
	// level's box (name, open and delete buttons, code), the empty-list text and the titles.
	public FileListTests()
	{
		var cam = new GameObject("ScrollCam").AddComponent<Camera>();
		cam.orthographicSize = 5;
		slider = new GameObject("VerticalSlider").AddComponent<VerticalSlider>();
		slider.cam = cam;
		slider.follower = new GameObject("Follower");
		slider.pointer = new GameObject("Pointer").transform;
		slider.maxXstart = new GameObject("MarkerStart");
		slider.maxXend = new GameObject("MarkerEnd");
		// The moving markers are children of the follower, so they scroll with the list. The
		// static limits do not.
		slider.maxXstart.transform.parent = slider.follower.transform;
		slider.maxXend.transform.parent = slider.follower.transform;
		slider.maxXstart_static = new GameObject("StartLimit");
		slider.maxXend_static = new GameObject("EndLimit");

		var box = new GameObject("Box");
		box.SetActive(false);
		var mgr = box.AddComponent<FileOpenMgr>();
		// Each button is its own background, and a flag chooses whether it opens, deletes or shows
		// the code.
		FileMenu open = Button(box, "Open"), delete = Button(box, "Delete"), code = Button(box, "Code");
		open.OpenFile = true;
		delete.DeleteFile = true;
		code.Code = true;
		// Only the code button has a TextMesh, and Text reads it by index 2.
		code.codeTxt = code.gameObject.AddComponent<TextMesh>();
		mgr.btn = new[] { open.gameObject, delete.gameObject, code.gameObject };
		var label = new GameObject("Name");
		label.transform.parent = box.transform;
		mgr.textObj = new[] { label.AddComponent<TextMesh>() };
		slider.FileObj = Prefab(box);
		slider.NoSavedFiles = Prefab(new GameObject("NoSavedFiles"));
		slider.OpenDialogTitles = Prefab(new GameObject("Titles"));
		save = SaveLevelTests.MakeSaveFile(slider.gameObject);
		Host.Frame();
	}

	static FileMenu Button(GameObject box, string name)
	{
		var b = new GameObject(name);
		b.transform.parent = box.transform;
		b.AddComponent<MeshRenderer>();
		var menu = b.AddComponent<FileMenu>();
		menu.BGObj = b;
		menu.newMat = new Material(Shader.Find("Diffuse"));
		return menu;
	}

	/// <summary>
	/// Deactivated before registration so the template itself never runs. Its copies appear as
	/// Name(Clone).
	/// </summary>
	static GameObject Prefab(GameObject go)
	{
		go.SetActive(false);
		Host.RegisterPrefab(go.name, go);
		return go;
	}

	/// <summary>
	/// Writes name.lvl into CustomLevels, the folder that GetFiles lists.
	/// </summary>
	void Level(string name, string data)
	{
		Directory.CreateDirectory(Path.Combine(Host.PersistentDataPath, "CustomLevels"));
		File.WriteAllText(Path.Combine(Host.PersistentDataPath, "CustomLevels", name + ".lvl"), data);
	}

	// The editor's Open button: the saved files into the list, then the slider builds it.
	List<FileOpenMgr> OpenList()
	{
		save.MenuSlider();
		slider.gameObject.SendMessage("EnableSlider");
		Host.Frame();
		return Boxes();
	}

	List<FileOpenMgr> Boxes()
	{
		var boxes = new List<FileOpenMgr>();
		// Only children with a FileOpenMgr count, so the empty-list text and the titles are never
		// taken for boxes.
		foreach (Transform child in slider.follower.transform)
			if (child.GetComponent<FileOpenMgr>()) boxes.Add(child.GetComponent<FileOpenMgr>());
		return boxes;
	}

	// A press on a button and its release after the pointer moved by the given pixels.
	static void Press(GameObject button, float moved)
	{
		Host.SetMousePosition(new Vector3(300, 200, 0));
		Host.PressMouse(0);
		button.SendMessage("Run");
		Host.Frame();
		Host.SetMousePosition(new Vector3(300, 200 + moved, 0));
		Host.ReleaseMouse(0);
		button.SendMessage("Up");
		Host.RunSeconds(0.2f);
	}

	/// <summary>
	/// Index -1 reads the name label; any other index reads the TextMesh on that button.
	/// </summary>
	static string Text(FileOpenMgr box, int i) => i < 0 ? box.textObj[0].text : box.btn[i].GetComponent<TextMesh>().text;

	[Fact]
	public void TheListShowsEachLevelAndAClickOpensIt()
	{
		Level("canyon", "canyon data");
		Level("a_very_long_level_name", "long data");
		// A code stored in PlayerPrefs under the level name appears on its box as code: XK42. A
		// level without a code shows an empty string.
		PlayerPrefs.SetString("canyon", "XK42");
		List<FileOpenMgr> boxes = OpenList();
		// Boxes come back in scene order, so they are sorted by label before the asserts.
		boxes.Sort((a, b) => Text(a, -1).CompareTo(Text(b, -1)));

		Assert.Equal(2, boxes.Count);
		// Long names are cut to their first 15 characters plus three dots. For example,
		// a_very_long_level_name becomes a_very_long_lev..., while canyon is shown whole.
		Assert.Equal("a_very_long_lev...", Text(boxes[0], -1));
		Assert.Equal(string.Empty, Text(boxes[0], 2));
		Assert.Equal("canyon", Text(boxes[1], -1));
		Assert.Equal("code: XK42", Text(boxes[1], 2));

		// Opening reads the file into tempWorld, records its name, loads the editor and hides the
		// dialog background.
		Press(boxes[1].btn[0], 0);
		Assert.Equal("canyon data", Vars.tempWorld);
		Assert.Equal("canyon", Vars.savedFilename);
		Assert.Equal("LevelEditor", Application.loadedLevelName);
		Assert.False(save.BGOpenDialog.renderer.enabled);
	}

	[Fact]
	public void ADragDoesNothingAndAClickDeletesAndRebuildsTheList()
	{
		Level("canyon", "c");
		Level("dunes", "d");
		FileOpenMgr first = OpenList()[0];
		string name = Text(first, -1);

		// A 100-pixel move between press and release is refused with a log, and both boxes remain.
		Press(first.btn[1], 100);
		Assert.Equal(2, Boxes().Count);
		Assert.Contains(Host.Logs, l => l.Contains("Clicks are too apart"));

		// A 5-pixel move counts as a click. The file is deleted and, after a frame, only the other
		// level is listed.
		Press(first.btn[1], 5);
		Host.Frame();
		Assert.False(File.Exists(Path.Combine(Host.PersistentDataPath, "CustomLevels", name + ".lvl")));
		List<FileOpenMgr> boxes = Boxes();
		Assert.Single(boxes);
		Assert.NotEqual(name, Text(boxes[0], -1));
	}

	[Fact]
	public void NoFilesShowsTheEmptyListAndCancelClosesTheDialog()
	{
		OpenList();
		Assert.Empty(Boxes());
		// The empty-list text is parented to the follower, where boxes would go.
		Assert.Equal(slider.follower.transform, GameObject.Find("NoSavedFiles(Clone)").transform.parent);
		Assert.True(save.BGOpenDialog.renderer.enabled);

		// The first on-screen control is the cancel button. Two frames after clicking it, both
		// backgrounds are hidden and no controls remain.
		Rect cancel = Host.Controls[0].Rect;
		Host.Click(cancel.center);
		Host.Frame();
		Host.Frame();
		Assert.False(save.BGOpenDialog.renderer.enabled);
		Assert.False(save.BGBlack.renderer.enabled);
		Assert.Empty(Host.Controls);
	}

	[Fact]
	public void GetFilesListsNamesApartWithoutTheStoreFile()
	{
		Level("a", "1");
		Level("b", "2");
		Level("c", "3");
		Assert.Equal(new[] { "a", "b", "c" }, Sorted(SaveFile.GetFiles()));
		// A .DS_Store file in the folder is left out of the list.
		File.WriteAllText(Path.Combine(Host.PersistentDataPath, "CustomLevels", ".DS_Store"), "");
		Assert.Equal(new[] { "a", "b", "c" }, Sorted(SaveFile.GetFiles()));
	}

	/// <summary>
	/// GetFiles returns one comma-joined string, so it is split and sorted before comparing.
	/// </summary>
	static string[] Sorted(string list)
	{
		string[] names = list.Split(',');
		System.Array.Sort(names);
		return names;
	}
}
