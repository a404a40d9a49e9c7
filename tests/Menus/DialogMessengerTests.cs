/*
 * Tests that NDialogMessenger turns SendMessage calls into NativeDialogs calls. LoaderOn and
 * Prompt take a title and message split by a pipe, and RunDialog splits them by a comma.
 * UnsavedLevel asks whether to open the editor and loads LevelEditor only when the answer is Edit.
 */
using UnityEngine;
using Xunit;

public class DialogMessengerTests : GameTest
{
	NativeDialogs Dialogs => NativeDialogs.Instance;

	[Fact]
	public void MessagesBecomeProgressAndMessageDialogs()
	{
		var messenger = new GameObject("Messenger");
		messenger.AddComponent<NDialogMessenger>();
		messenger.AddComponent<DisplayAlertDialog>();

		messenger.SendMessage("LoaderOn", "Uploading|Please wait");
		Assert.True(Dialogs.ProgressShowing);
		Assert.Equal("Uploading", Dialogs.ProgressTitle);
		Assert.Equal("Please wait", Dialogs.ProgressMessage);
		messenger.SendMessage("LoaderOff");
		Assert.False(Dialogs.ProgressShowing);

		messenger.SendMessage("Prompt", "Shared|Your level is online");
		Assert.Equal(("Shared", "Your level is online"), (Dialogs.Current.Title, Dialogs.Current.Message));
		// The prompt is answered first, so Current then holds the alert.
		Dialogs.Answer("OK");
		messenger.SendMessage("RunDialog", "Alert,Something happened");
		Assert.Equal(("Alert", "Something happened"), (Dialogs.Current.Title, Dialogs.Current.Message));
	}

	[Fact]
	public void AnUnsavedLevelOffersTheEditor()
	{
		var messenger = new GameObject("Messenger");
		messenger.AddComponent<NDialogMessenger>();
		Vars.tempWorld = "level";

		messenger.SendMessage("UnsavedLevel");
		// Cancel loads nothing, even after two frames.
		Dialogs.Answer("Cancel");
		Host.Frames(2);
		Assert.Equal(string.Empty, Application.loadedLevelName);

		messenger.SendMessage("UnsavedLevel");
		Assert.Equal("Unsaved Level", Dialogs.Current.Title);
		Dialogs.Answer("Edit");
		Host.Frames(2);
		Assert.Equal("LevelEditor", Application.loadedLevelName);
	}
}
