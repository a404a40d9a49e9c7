using System.IO;
using UnityEngine;
using Xunit;

// The level editor's object that SaveFile tells of a newly saved file (its script is not in this project).
public class LevelEditorObjects : MonoBehaviour
{
	public int named;
	void GetFileName() { named++; }
}

public class SaveLevelTests : GameTest
{
	// A SaveFile as the editor scene holds it: its dialog backgrounds and the editor's objects.
	internal static SaveFile MakeSaveFile(GameObject slider = null)
	{
		var go = new GameObject("SaveFile");
		go.SetActive(false);
		var save = go.AddComponent<SaveFile>();
		save.BGOpenDialog = new GameObject("BGOpenDialog");
		save.BGOpenDialog.AddComponent<MeshRenderer>();
		save.BGBlack = new GameObject("BGBlack");
		save.BGBlack.AddComponent<MeshRenderer>();
		save.dragObjects = new GameObject("DragObjects");
		save.dragObjects.AddComponent<LevelEditorObjects>();
		save.vertSlider = slider;
		save.cancelButton = new Texture2D(2, 2);
		go.SetActive(true);
		return save;
	}

	string Level(string name) => Path.Combine(Host.PersistentDataPath, "CustomLevels", name + ".lvl");

	[Fact]
	public void SavingAsksForANameAndWritesTheLevelUnderIt()
	{
		SaveFile save = MakeSaveFile();
		Vars.savedFilename = "first";
		save.SaveDialog("level data");
		var prompt = NativeDialogs.Instance.Current;
		Assert.Equal("Save Level", prompt.Title);
		Assert.Equal("first", prompt.DefaultText);

		NativeDialogs.Instance.Answer("Save", "jumps");
		Host.Frame();
		Assert.Equal("level data", File.ReadAllText(Level("jumps")));
		Assert.Equal("jumps", Vars.savedFilename);
		Assert.Equal(1, save.dragObjects.GetComponent<LevelEditorObjects>().named);

		// A later save without the dialog goes to the same file.
		Vars.tempWorld = "changed level";
		save.gameObject.SendMessage("SaveHidden");
		Assert.Equal("changed level", File.ReadAllText(Level("jumps")));
	}

	[Fact]
	public void CancelOrAnEmptyNameSavesNothing()
	{
		SaveFile save = MakeSaveFile();
		Vars.savedFilename = "first";
		save.SaveDialog("level data");
		NativeDialogs.Instance.Answer("Cancel", "typed");
		Host.Frame();
		save.SaveDialog("level data");
		NativeDialogs.Instance.Answer("Save", "");
		Host.Frame();

		Assert.False(File.Exists(Level("typed")));
		Assert.False(File.Exists(Level("")));
		Assert.Equal("first", Vars.savedFilename);
		Assert.Equal(0, save.dragObjects.GetComponent<LevelEditorObjects>().named);
	}
}
