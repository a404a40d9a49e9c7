/*
 * Tests the components that pick textures from Vars. BGunhide_cs chooses the background for the
 * world and level, and shows or hides it using the boost and crash flags. SetTextures copies rider
 * textures into Vars and removes its own object. WorldTest cycles worlds on the arrow keys, and
 * Localization_Mgr translates labels from a Languages.txt resource. Each builder adds its
 * component and steps frames so start-up runs. Where fields must be set first, the object is
 * created inactive and activated afterwards.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class BackgroundTests : GameTest
{
	static GameObject Background()
	{
		var g = new GameObject("BG");
		g.AddComponent<MeshRenderer>();
		g.AddComponent<BGunhide_cs>();
		// Two frames let the component load its texture and check the flags before the asserts.
		Host.Frames(2);
		return g;
	}

	[Fact]
	public void BackgroundOfWorldAndLevelIsLoadedAndHiddenWhileBoosting()
	{
		Vars.world = 2; Vars.level = 1;
		Renderer r = Background().renderer;
		Assert.Equal("Textures/WorldBG/NoStreamingAssets/Beach", r.material.mainTexture.name);
		Assert.True(r.enabled);
		// Boost hides the background, and a crash shows it again even though boost is still set.
		Vars.boost = true;
		Host.Frame();
		Assert.False(r.enabled);
		Vars.crash = true;
		Host.Frame();
		Assert.True(r.enabled);
	}

	[Fact]
	public void StreamingJpegsForBackgroundsForegroundsFromResourcesNegativeWorldsAlwaysShown()
	{
		// The background for world -4, level 2 must come from this file in streaming assets rather
		// than from Resources. The asserted width checks this.
		string dir = Path.Combine(Host.StreamingAssetsPath, "Textures", "WorldBG");
		Directory.CreateDirectory(dir);
		var jpeg = new byte[32];
		new byte[] { 0xFF, 0xD8, 0xFF, 0xC0, 0, 17, 8, 0, 3, 0, 5 }.CopyTo(jpeg, 0);
		File.WriteAllBytes(Path.Combine(dir, "Farm2.jpg"), jpeg);
		// A negative world keeps the background visible even while boosting.
		Vars.world = -4; Vars.level = 2; Vars.boost = true;
		Renderer r = Background().renderer;
		Assert.Equal(5, r.material.mainTexture.width);
		Assert.True(r.enabled);

		// World 5, level 3 has no streaming file, so its foreground texture comes from Resources.
		Vars.world = 5; Vars.level = 3;
		Assert.Equal("Textures/WorldBG/volcano3_foreground", Background().renderer.material.mainTexture.name);
	}

	[Fact]
	public void RiderTexturesGoIntoVars()
	{
		Vars.rider = 3;
		var g = new GameObject("Textures");
		g.AddComponent<SetTextures>();
		Host.Frame();
		Assert.Equal("Textures/LowRes/Riders/Shadow_Head", Vars.riderHead.name);
		Assert.Equal("Textures/LowRes/Riders/Shadow_Body", Vars.riderBody.name);
		Assert.Equal("Textures/LowRes/Riders/Shadow_dead", Vars.deadHead.name);
		// The dead body reuses the living body's texture rather than a separate one.
		Assert.Same(Vars.riderBody, Vars.deadBody);
		Assert.False(g);

		// Rider 0 gives the same Shadow textures as rider 3.
		Vars.rider = 0;
		new GameObject("Textures").AddComponent<SetTextures>();
		Host.Frame();
		Assert.Equal("Textures/LowRes/Riders/Shadow_Head", Vars.riderHead.name);
	}

	/// <summary>
	/// Builds n items by index, so their names end in 0 through n - 1.
	/// </summary>
	static T[] Make<T>(int n, System.Func<int, T> make) => Enumerable.Range(0, n).Select(make).ToArray();
	static Texture2D[] Textures(string name, int n) => Make(n, i => new Texture2D(1, 1) { name = name + i });

	[Fact]
	public void ArrowKeysCycleWorldTitlesAndTextures()
	{
		var g = new GameObject("WorldTest");
		// Inactive until every field is filled, so start-up sees a complete setup.
		g.SetActive(false);
		var w = g.AddComponent<WorldTest>();
		w.root = new GameObject("root").transform;
		w.offset = 100;
		w.tm = new GameObject("tm").AddComponent<TextMesh>();
		w.ex = Make(6, i => new GameObject("ex" + i));
		w.ez = Make(4, i => new GameObject("ez" + i));
		// Every marker starts at x = 1 except ez0, which starts at 7. After start-up all are moved
		// to the offset of 100, and the set for the chosen world returns to its own x.
		foreach (GameObject t in w.ex.Concat(w.ez)) t.transform.position = new Vector3(t.name == "ez0" ? 7 : 1, 0, 0);
		w.bg = new GameObject("bg");
		w.bg.AddComponent<MeshRenderer>();
		w.Road = new[] { new GameObject("road") };
		w.Road[0].AddComponent<MeshRenderer>();
		w.TexEx = Textures("TexEx", 6); w.RoadEx = Textures("RoadEx", 6);
		w.TexEz = Textures("TexEz", 4); w.RoadEz = Textures("RoadEz", 4);
		w.riderName = Make(3, i => new GameObject("rider" + i));
		Vars.rider = 2; Vars.world = 6; Vars.level = 7;
		g.SetActive(true);
		Host.Frames(2);
		// Only riderName[1] is active for rider 2, so the active index is the rider number minus
		// one.
		Assert.Equal(new[] { false, true, false }, w.riderName.Select(n => n.activeSelf));
		Assert.All(w.ex.Concat(w.ez), t => Assert.Equal(100, t.transform.position.x));

		// From world 6, the down arrow moves to world 1001, level 1, titled W1 - 1. It applies the
		// first ez background and road textures and brings ez0 back to 7.
		Host.PressKey(KeyCode.DownArrow);
		Host.Frame();
		Assert.Equal(1001, Vars.world);
		Assert.Equal(1, Vars.level);
		Assert.Equal("W1 - 1", w.tm.text);
		Assert.Equal(7, w.ez[0].transform.position.x);
		Assert.Equal("TexEz0", w.bg.renderer.material.mainTexture.name);
		Assert.Equal("RoadEz0", w.Road[0].renderer.material.mainTexture.name);

		Vars.world = 1004;
		// From world 1004, down wraps to world 1 and the ex set. The ez markers return to the
		// offset and ex0 returns to 1.
		Host.PressKey(KeyCode.DownArrow);
		Host.Frame();
		Assert.Equal(1, Vars.world);
		Assert.Equal(100, w.ez[0].transform.position.x);
		Assert.Equal(1, w.ex[0].transform.position.x);
		Assert.Equal("TexEx0", w.bg.renderer.material.mainTexture.name);
		Assert.Equal("RoadEx0", w.Road[0].renderer.material.mainTexture.name);

		Vars.world = 3;
		// Up from world 3 gives world 2, titled W2 - 1 and using texture index 1.
		Host.PressKey(KeyCode.UpArrow);
		Host.Frame();
		Assert.Equal("W2 - 1", w.tm.text);
		Assert.Equal("TexEx1", w.bg.renderer.material.mainTexture.name);
	}

	[Fact]
	public void LabelsTranslatedAndUpperCasedWithTheLanguagesFont()
	{
		File.WriteAllText(Path.Combine(Dir, "Languages.txt"), "EN|home|Home\nDE|home|Startseite\n");
		Host.ResourcesPath = Dir;
		// Each case gives the global language, the manager's own language, the expected
		// upper-cased text and the expected font. The global language wins, and the manager's own
		// language is used when the global one is null. DE uses arial, while EN and a null global
		// language use title.
		foreach (var (lang, own, text, font) in new[] { ("DE", null, "STARTSEITE", "arial"), ("EN", "DE", "HOME", "title"), (null, "DE", "STARTSEITE", "title") })
		{
			Vars.lang = lang;
			var g = new GameObject("Localization");
			g.SetActive(false);
			var m = g.AddComponent<Localization_Mgr>();
			m.lang = own;
			m.arial = new Font { name = "arial" };
			m.title = new Font { name = "title" };
			m.arialMat = new Material((Shader)null) { name = "arial" };
			m.titleMat = new Material((Shader)null) { name = "title" };
			var label = new GameObject("label").AddComponent<TextMesh>();
			label.gameObject.AddComponent<MeshRenderer>();
			m.TxtObj = new[] { label };
			m.Title = new[] { "home" };
			// Activation alone must translate the label, because no frame is stepped before the
			// asserts.
			g.SetActive(true);
			Assert.Equal(text, label.text);
			Assert.Equal(font, label.font.name);
			Assert.Equal(font, label.renderer.material.name);
		}
	}
}
