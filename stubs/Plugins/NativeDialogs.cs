// Stand-in for the native dialogs plugin: message boxes, text prompts and the progress dialog. What is showing is
// visible to the host, which answers the top dialog with a button (and, for a prompt, the typed text); the
// callback then runs on a later frame, as the plugin's answer from the native side does.
using System;
using System.Collections.Generic;

public class NativeDialogs
{
	public class Dialog
	{
		public string Title, Message, DefaultText;
		public string[] Buttons;
		public bool IsPrompt;
		internal Action<string, string> Answered;
	}

	static NativeDialogs instance;
	public static NativeDialogs Instance
	{
		get { return instance ??= new NativeDialogs(); }
	}

	public readonly List<Dialog> Showing = new List<Dialog>();
	public Dialog Current
	{
		get { return Showing.Count > 0 ? Showing[Showing.Count - 1] : null; }
	}
	public bool ProgressShowing { get; private set; }
	public string ProgressTitle { get; private set; }
	public string ProgressMessage { get; private set; }

	public void ShowMessageBox(string title, string message, string[] buttons, Action<string> onButton)
	{
		Showing.Add(new Dialog { Title = title, Message = message, Buttons = buttons, Answered = (text, button) => onButton(button) });
	}

	public void ShowPromptMessageBox(string title, string message, string[] buttons, Action<string, string> onButton)
	{
		ShowPromptMessageBox(title, message, string.Empty, buttons, onButton);
	}

	public void ShowPromptMessageBox(string title, string message, string defaultText, string[] buttons, Action<string, string> onButton)
	{
		Showing.Add(new Dialog { Title = title, Message = message, DefaultText = defaultText, Buttons = buttons, IsPrompt = true, Answered = onButton });
	}

	public void ShowProgressDialog(string title, string message)
	{
		ProgressShowing = true;
		ProgressTitle = title;
		ProgressMessage = message;
	}

	public void HideProgressDialog()
	{
		ProgressShowing = false;
	}

	// Host side: the user presses button on the top dialog, after typing text into a prompt (null leaves the
	// default text as it is).
	public void Answer(string button, string typed = null)
	{
		Dialog dialog = Current;
		if (dialog == null || Array.IndexOf(dialog.Buttons, button) < 0)
			throw new InvalidOperationException("No dialog showing with the button " + button);
		Showing.Remove(dialog);
		string text = typed ?? dialog.DefaultText ?? string.Empty;
		PluginHost.Later(() => dialog.Answered(text, button));
	}

	internal static void Reset()
	{
		instance = null;
	}
}
