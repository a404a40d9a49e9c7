/*
 * Checks PopupMgr's styles, taps and result callbacks with a popup built from GUI parts.
 * BuildPopup creates the parts under an inactive root, assigns them and then activates it. Tap
 * sends a touch that begins in one frame and ends in the next, and Show opens a popup whose answer
 * goes into results. Confirmation popups answer Yes or No, interactive ones close on any tap with
 * true, and process popups ignore taps until HidePopup. With no PopupMgr instance the delegate
 * gets false at once.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PopupTests : GameTest
{
	readonly List<bool> results = new List<bool>();
	PopupMgr popup;

	// The popup's scene objects: two backgrounds, title and text, Yes and No buttons, a progress animation.
	void BuildPopup()
	{
		GameObject root = new GameObject("Popup");
		// The root stays inactive so PopupMgr wakes only after every part is assigned.
		root.SetActive(false);
		T Part<T>(string name, Rect inset) where T : Component
		{
			GameObject go = new GameObject(name);
			go.transform.parent = root.transform;
			// With a zero scale, a GUITexture's pixelInset is a plain screen rectangle: Yes covers
			// x 150 to 250 and No covers x 550 to 650, both at y 120 to 170.
			go.transform.localScale = Vector3.zero;
			T part = go.AddComponent<T>();
			if (part is GUITexture texture) texture.pixelInset = inset;
			return part;
		}
		popup = root.AddComponent<PopupMgr>();
		popup.Background_Interactive = Part<GUITexture>("Interactive", new Rect(100, 100, 600, 280));
		popup.Background_Progress = Part<GUITexture>("Progress", new Rect(100, 100, 600, 280));
		popup.TitleText = Part<GUIText>("Title", default);
		popup.Text = Part<GUIText>("Text", default);
		popup.YesButton = Part<GUITexture>("Yes", new Rect(150, 120, 100, 50)).gameObject.AddComponent<PopupMgr_Button>();
		popup.NoButton = Part<GUITexture>("No", new Rect(550, 120, 100, 50)).gameObject.AddComponent<PopupMgr_Button>();
		popup.ProgressAnimation = Part<GUITexture>("Spinner", new Rect(380, 200, 40, 40)).gameObject;
		root.SetActive(true);
		Host.Frame();
	}

	static void Tap(float x, float y)
	{
		Host.SetTouches(Host.MakeTouch(0, new Vector2(x, y), TouchPhase.Began));
		Host.Frame();
		Host.SetTouches(Host.MakeTouch(0, new Vector2(x, y), TouchPhase.Ended));
		Host.Frame();
	}

	void Show(PopupMgr.Style style) => PopupMgr.ShowPopup("Title", "Body", style, results.Add);

	[Fact]
	public void ConfirmationAnswersYesOrNo()
	{
		BuildPopup();
		Show(PopupMgr.Style.confirmation);
		Assert.True(PopupMgr.PopupIsShowing);
		Assert.Equal("Title", popup.TitleText.text);
		Assert.Equal("Body", popup.Text.text);
		Assert.True(popup.YesButton.Showing && popup.NoButton.Showing && popup.Background_Progress.enabled);

		// The first tap lands on the background between the buttons and is ignored; the second
		// hits No.
		Tap(400, 240);
		Tap(600, 140);
		// The answer is delivered a frame after the tap.
		Assert.Empty(results);
		Host.Frame();
		Assert.Equal(new[] { false }, results);
		Assert.False(PopupMgr.PopupIsShowing);
		Assert.False(popup.YesButton.Showing || popup.TitleText.enabled);

		Show(PopupMgr.Style.confirmation);
		Tap(200, 140);
		Host.Frame();
		Assert.Equal(new[] { false, true }, results);

		// A result that opens a follow-up popup: the follow-up's own delegate gets its answer.
		PopupMgr.ShowPopup("First", "Body", PopupMgr.Style.confirmation, yes => Show(PopupMgr.Style.confirmation));
		// The first popup's delegate opens a second one, so a popup is still showing after the
		// first answer.
		Tap(200, 140);
		Host.Frame();
		Assert.True(PopupMgr.PopupIsShowing);
		Tap(200, 140);
		Host.Frame();
		// Only the second popup's answer reaches results, because the first popup's delegate is
		// the lambda.
		Assert.Equal(new[] { false, true, true }, results);
	}

	[Fact]
	public void InteractiveTapClosesProgressWaitsForHide()
	{
		BuildPopup();
		Show(PopupMgr.Style.oops);
		Assert.True(popup.Background_Interactive.enabled);
		Assert.False(popup.YesButton.Showing);
		PopupMgr.ShowPopup("Other", "Body", PopupMgr.Style.help);
		// A second popup while one is showing is logged and ignored, so its delegate never adds to
		// results.
		Assert.Contains("Error: Popup already showing!", Host.Logs);
		Tap(400, 240);
		Host.Frame();
		Assert.Equal(new[] { true }, results);
		// The flag stays set for the frame in which the popup closed and clears on the next one.
		Assert.True(PopupMgr.PopupWasShowingThisFrame);
		Host.Frame();
		Assert.False(PopupMgr.PopupWasShowingThisFrame);

		Show(PopupMgr.Style.process);
		Assert.True(popup.Background_Progress.enabled && popup.ProgressAnimation.guiTexture.enabled);
		Tap(400, 240);
		Host.Frame();
		// A process popup ignores taps and stays open.
		Assert.True(PopupMgr.PopupIsShowing);
		PopupMgr.HidePopup();
		Assert.False(PopupMgr.PopupIsShowing || popup.ProgressAnimation.guiTexture.enabled);
		Assert.True(PopupMgr.PopupWasShowingThisFrame);
		// HidePopup closes it without calling the delegate.
		Assert.Single(results);
	}

	[Fact]
	public void WithoutInstanceTheDelegateGetsFalse()
	{
		Show(PopupMgr.Style.oops);
		Assert.Equal(new[] { false }, results);
		Assert.False(PopupMgr.PopupIsShowing);
		// Even without an instance, the flag is set for this frame.
		Assert.True(PopupMgr.PopupWasShowingThisFrame);
		Host.Frame();
		Assert.False(PopupMgr.PopupWasShowingThisFrame);
	}
}
