/*
 * Checks the achievement banner's timed drop, hold and rise, both on its own and when shown by the
 * achievements manager. Build makes an inactive banner whose fields are all set before anything
 * runs. Each test then advances the host clock and checks position or visible text at chosen
 * times. The second test adds a banner element to the loaded config and registers a built banner
 * as the prefab. It then checks that two completed achievements appear one at a time.
 */
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;

public class BannerTests : GameTest
{
	// A banner as a scene or prefab holds it: three text meshes and a material for the icon.
	static AchievementBanner Build(string icon)
	{
		GameObject go = new GameObject("Banner");
		// The object stays inactive while components are added, so the banner's Awake and Start
		// wait until every field below is set.
		go.SetActive(false);
		AchievementBanner b = go.AddComponent<AchievementBanner>();
		TextMesh Text(string name) { GameObject t = new GameObject(name); t.transform.parent = go.transform; return t.AddComponent<TextMesh>(); }
		b.TitleText = Text("Title"); b.DescText = Text("Desc"); b.PtsText = Text("Pts");
		b.IconTexture = icon; b.IconMaterial = new Material(Shader.Find("Diffuse")); b.IconPosition = new Vector3(1, 2, 0);
		// With these timings the cycle is 0.5 s delay, 1 s drop, 2 s hold and 1 s rise, so it ends
		// at 4.5 s; halfway through the drop (t = 1.0) y is about 5.
		b.StartY = 10; b.EndY = 0; b.ZOffset = 5; b.DropDelay = 0.5f; b.DropTime = 1; b.DownTime = 2; b.RiseTime = 1;
		return b;
	}

	[Fact]
	public void DropsHoldsRisesAndDestroysItself()
	{
		AchievementBanner b = Build("Achievements/first_ride");
		int finished = 0;
		b.OnFinished = () => finished++;
		b.gameObject.SetActive(true);
		Host.RunSeconds(0.4f);
		// Before the drop delay ends, the banner sits at StartY, with ZOffset as its z.
		Assert.Equal(new Vector3(0, 10, 5), b.transform.position);
		// The only MeshRenderer under the banner is the icon it creates from IconMaterial,
		// textured by IconTexture and placed at IconPosition.
		MeshRenderer icon = b.GetComponentsInChildren<MeshRenderer>().Single();
		Assert.Equal("Achievements/first_ride", icon.material.mainTexture.name);
		Assert.Equal(new Vector3(1, 2, 0), icon.transform.localPosition);

		Host.RunSeconds(0.6f);
		// At t = 1.0 the drop is half done, so y is near the midpoint of 10 and 0.
		Assert.InRange(b.transform.position.y, 4f, 6f);
		Host.RunSeconds(1);
		Assert.Equal(0, b.transform.position.y);
		Host.RunSeconds(2);
		// At t = 4.0 the 1 s rise that began at 3.5 is half done.
		Assert.InRange(b.transform.position.y, 4f, 6f);
		Assert.Equal(0, finished);
		Host.RunSeconds(0.6f);
		Assert.Equal(1, finished);
		// Unity's overloaded equality reports a destroyed object as null, which shows the banner
		// destroyed itself after calling OnFinished once.
		Assert.True(b == null);
	}

	[Fact]
	public void ManagerShowsQueuedBannersOneAfterAnother()
	{
		XmlDocument doc = new XmlDocument();
		doc.Load(System.IO.Path.Combine(Host.ResourcesPath, "config.xml"));
		XmlElement mgr = (XmlElement)doc.SelectSingleNode("/config/achievementsMgr");
		mgr.SetAttribute("forcenull", "true");
		XmlElement banner = doc.CreateElement("banner");
		banner.SetAttribute("prefab", "AchievementBanner");
		mgr.AppendChild(banner);
		ConfigData.Load(doc["config"]);
		// The prefab has an empty icon; the manager fills in the title, description, points and
		// icon from the config for each achievement.
		Host.RegisterPrefab("AchievementBanner", Build("").gameObject);
		AchievementsMgr.Init();
		Host.Frame();

		AchievementsMgr.SetAchievementCompleted("first_ride");
		AchievementsMgr.SetAchievementCompleted("level_maker");
		// Joins the texts of every live banner, so an empty string means no banner is left.
		string Shown() => string.Join(",", Object.FindObjectsOfType(typeof(AchievementBanner)).Cast<AchievementBanner>()
			.Select(x => x.TitleText.text + "/" + x.DescText.text + "/" + x.PtsText.text + "/" + x.IconTexture));
		Host.RunSeconds(1);
		Assert.Equal("First Ride/Finish a level./" + "/Achievements/first_ride", Shown());
		Host.RunSeconds(5);
		// By t = 6 the first banner's 4.5 s cycle has ended and the queued second banner is
		// showing.
		Assert.Equal("Level Maker/Save a level in the editor./" + "/Achievements/level_maker", Shown());
		Host.RunSeconds(5);
		Assert.Equal("", Shown());
	}
}
