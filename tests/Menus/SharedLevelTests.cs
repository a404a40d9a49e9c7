/*
 * Tests loading, rejecting and deleting shared levels against a local service that each test
 * starts and disposes. Serve points the game's code requests at that service and places one level
 * file under code QX7. EnterCode opens the code prompt through an OpenCode object and answers it.
 * Each test then steps frames with a bounded wait of 5 until the expected scene, dialog or file
 * change appears.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class SharedLevelTests : GameTest
{
	NativeDialogs Dialogs => NativeDialogs.Instance;

	// The level-code service holding one shared level.
	Services.Server Serve()
	{
		Services.Server server = StartServices(Dir);
		// The game's code requests go to this address, so each test reaches only the service it
		// started.
		Vars.codeGen = server.Url + "/code";
		File.WriteAllText(Path.Combine(server.LevelsFolder, "QX7.lvl"), "shared level");
		return server;
	}

	// The player types a code into the prompt that the share button brings up.
	GameObject EnterCode(string code)
	{
		var button = new GameObject("OpenCode");
		button.AddComponent<OpenCode>();
		// SendMessage calls Run at once, so the prompt must already be up when the next line
		// checks its title.
		button.SendMessage("Run");
		Assert.Equal("Load Shared Level", Dialogs.Current.Title);
		Dialogs.Answer("Load", code);
		// One frame lets the answer be handled before the caller looks at the dialogs.
		Host.Frame();
		return button;
	}

	[Fact]
	public void ACodeFetchesItsLevelAndPlaysIt()
	{
		using Services.Server server = Serve();
		// This is set beforehand so the test can show that loading a shared level clears it.
		Vars.savedFilename = "mine";
		EnterCode("QX7");
		Assert.True(Dialogs.ProgressShowing);
		// The fetch and the scene load take several frames, so the test steps until the scene
		// changes or the limit of 5 runs out.
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "CustomPlay", 5));
		Assert.Equal("shared level", Vars.tempWorld);
		Assert.Null(Vars.savedFilename);
		Assert.False(Vars.fromEditor);
		Assert.False(Dialogs.ProgressShowing);
	}

	[Fact]
	public void AnUnknownCodeShowsAnErrorAndAsksAgain()
	{
		using Services.Server server = Serve();
		EnterCode("NONE1");
		Assert.True(Host.RunUntil(() => Dialogs.Current != null, 5));
		Assert.Equal("That level doesn't exist. Please enter another code.", Dialogs.Current.Message);
		Assert.False(Dialogs.ProgressShowing);
		Dialogs.Answer("Ok");
		Host.Frame();
		Assert.Equal("Load Shared Level", Dialogs.Current.Title);

		// An empty code asks nothing of the service and leaves no progress dialog up, in both copies.
		Dialogs.Answer("Load", "");
		Host.Frames(2);
		// MakeSaveFile comes from SaveLevelTests.
		SaveFile save = SaveLevelTests.MakeSaveFile();
		save.OpenSharedWorld();
		Dialogs.Answer("Load", "");
		Host.Frames(2);
		Assert.False(Dialogs.ProgressShowing);
		Assert.Null(Dialogs.Current);
		// An empty level name shows that neither empty answer loaded a scene.
		Assert.Equal(string.Empty, Application.loadedLevelName);
	}

	[Fact]
	public void AFailedRequestShowsAnError()
	{
		using Services.Server server = Serve();
		// The service is stopped before any request, so the request fails and leaves
		// Vars.tempWorld unset.
		server.Stop();
		EnterCode("QX7");
		Assert.True(Host.RunUntil(() => Dialogs.Current != null, 5));
		Assert.Equal("Error", Dialogs.Current.Title);
		Assert.StartsWith("Oops!", Dialogs.Current.Message);
		Assert.False(Dialogs.ProgressShowing);
		Assert.Null(Vars.tempWorld);
	}

	[Fact]
	public void ACodeIsDeletedOnTheServiceAndShownAndKeptForItsLevel()
	{
		using Services.Server server = Serve();
		var deleter = new GameObject("DeleteWorld");
		deleter.AddComponent<DeleteWorld>();
		deleter.SendMessage("Delete", "QX7");
		// The deletion is not finished when SendMessage returns, so the test waits for the level
		// file to go.
		Assert.True(Host.RunUntil(() => !File.Exists(Path.Combine(server.LevelsFolder, "QX7.lvl")), 5));

		Vars.savedFilename = "canyon";
		Vars.levelCode = "QX8";
		new GameObject("Code").AddComponent<DisplayCode>();
		Host.Frame();
		Assert.Equal("Level Code", Dialogs.Current.Title);
		Assert.Equal("Code: \"QX8\"", Dialogs.Current.Message);
		// The code is kept in PlayerPrefs under the saved filename as its key, here "canyon"
		// holding "QX8".
		Assert.Equal("QX8", PlayerPrefs.GetString("canyon"));
	}
}
