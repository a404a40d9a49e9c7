using System;
using System.IO;
using System.IO.Compression;
using UnityEngine;
using Xunit;

public class AssetBundleTests : GameTest
{
	static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");

	// A bundle (a zip of asset files) served by the services, or in a folder of files without them.
	string Bundle(string name, Services.Server server = null)
	{
		// Without a server, the bundle is written under bundles in the test's own folder.
		string dir = server?.BundlesFolder ?? Path.Combine(Dir, "bundles");
		Directory.CreateDirectory(dir);
		string file = Path.Combine(dir, name);
		using (ZipArchive zip = ZipFile.Open(file, ZipArchiveMode.Create))
			foreach (string asset in new[] { "Head-red.png", "Body-blue.png" })
				using (Stream s = zip.CreateEntry(asset).Open()) s.Write(Png);
		// The path ends with a slash so that a bundle name can be appended, as the second Rider
		// call does.
		Vars.assetBundlePath = server != null ? server.Url + "/bundles/" : "file://" + dir + "/";
		return file;
	}

	static GameObject Init(string bundle)
	{
		var g = new GameObject("AssetBundles");
		// Kept inactive while the field is set, so the component's start-up sees the bundle name
		// when activated.
		g.SetActive(false);
		g.AddComponent<Init_AssetBundles>().android = bundle;
		g.SetActive(true);
		Host.Frames(2);
		return g;
	}

	[Fact]
	public void BundleIsDownloadedFromTheServicesAndCachedOnce()
	{
		using Services.Server server = StartServices(Dir);
		string file = Bundle("android.unity3d", server);
		GameObject g = Init("android.unity3d");
		Assert.True(Host.RunUntil(() => Vars.assetBundleLoaded, 5));
		Assert.False(g);

		// After a restart the bundle file is deleted, so the second load can only come from the
		// cache. It is expected within Init's two frames.
		Restart();
		File.Delete(file);
		Vars.assetBundlePath = server.Url + "/bundles/";
		Init("android.unity3d");
		Assert.True(Vars.assetBundleLoaded);
	}

	[Fact]
	public void FailedDownloadRetriesAfterAMinute()
	{
		using Services.Server server = StartServices(Dir);
		// The served file has a different name, so the first request fails. Moving the file into
		// place lets the retry succeed, which must not happen before 58 s but must by 61 s.
		string file = Bundle("ready.unity3d", server);
		GameObject g = Init("android.unity3d");
		Assert.True(Host.RunUntil(() => Host.Logs.Contains("Log: Connection to server failed."), 5));
		Assert.False(Vars.assetBundleLoaded);
		File.Move(file, Path.Combine(server.BundlesFolder, "android.unity3d"));
		Host.RunSeconds(58);
		Assert.False(Vars.assetBundleLoaded);
		Host.RunSeconds(3);
		Assert.True(Vars.assetBundleLoaded);
		Assert.False(g);
	}

	static (GameObject head, GameObject body) Rider(string url)
	{
		var g = new GameObject("Rider");
		g.SetActive(false);
		var c = g.AddComponent<CachingLoadExample>();
		c.BundleURL = url;
		c.head = "red";
		c.body = "blue";
		c.headObj = new GameObject("head");
		c.headObj.AddComponent<MeshRenderer>();
		c.bodyObj = new GameObject("body");
		c.bodyObj.AddComponent<MeshRenderer>();
		g.SetActive(true);
		Host.Frames(2);
		return (c.headObj, c.bodyObj);
	}

	[Fact]
	public void HeadAndBodyTexturesFromABundleAreApplied()
	{
		var (head, body) = Rider("file://" + Bundle("riders.unity3d"));
		Assert.Equal("Head-red", head.renderer.material.mainTexture.name);
		Assert.Equal("Body-blue", body.renderer.material.mainTexture.name);

		(head, _) = Rider(Vars.assetBundlePath + "none.unity3d");
		Assert.Equal("Default-Diffuse (Instance)", head.renderer.material.name);
		Assert.Null(head.renderer.material.mainTexture);
		Assert.Contains(Host.Logs, l => l.StartsWith("Error: ") && l.Contains("WWW download had an error"));
	}
}
