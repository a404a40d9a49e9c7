using System;
using System.IO;
using System.IO.Compression;
using UnityEngine;
using Xunit;

public class AssetBundleTests : GameTest
{
	static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");

	string Bundle(string name)
	{
		string dir = Path.Combine(Dir, "bundles");
		Directory.CreateDirectory(dir);
		string file = Path.Combine(dir, name);
		using (ZipArchive zip = ZipFile.Open(file, ZipArchiveMode.Create))
			foreach (string asset in new[] { "Head-red.png", "Body-blue.png" })
				using (Stream s = zip.CreateEntry(asset).Open()) s.Write(Png);
		Vars.assetBundlePath = "file://" + dir + "/";
		return file;
	}

	static GameObject Init(string bundle)
	{
		var g = new GameObject("AssetBundles");
		g.SetActive(false);
		g.AddComponent<Init_AssetBundles>().android = bundle;
		g.SetActive(true);
		Host.Frames(2);
		return g;
	}

	[Fact]
	public void BundleIsDownloadedAndCachedOnce()
	{
		string file = Bundle("android.unity3d");
		GameObject g = Init("android.unity3d");
		Assert.True(Vars.assetBundleLoaded);
		Assert.False(g);

		Restart();
		File.Delete(file);
		Vars.assetBundlePath = "file://" + Path.GetDirectoryName(file) + "/";
		Init("android.unity3d");
		Assert.True(Vars.assetBundleLoaded);
	}

	[Fact]
	public void FailedDownloadRetriesAfterAMinute()
	{
		string file = Bundle("ready.unity3d");
		GameObject g = Init("android.unity3d");
		Assert.False(Vars.assetBundleLoaded);
		Assert.Contains("Log: Connection to server failed.", Host.Logs);
		File.Move(file, Path.Combine(Dir, "bundles", "android.unity3d"));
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
