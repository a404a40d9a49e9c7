/*
 * Checks that the two config readers, ConfigData and eltero.Config, give the same answers from the
 * shipped config.xml. The tests cover lookups by name and by key, defaults for missing attributes
 * and the empty objects returned for missing sections. They also check decimal parsing under a
 * comma-decimal culture. Finally they cover XML merging with OverwriteXmlNode and loading a config
 * resource written with Security.Encode.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;

public class ConfigTests : GameTest
{
	[Fact]
	public void LoadsTheShippedConfigWhichElteroConfigReadsByItself()
	{
		ConfigData.Load("config");
		ConfigData[] achievements = ConfigData.GetRootConfig("achievementsMgr").GetSubConfig("achievements").GetSubConfigs("achievement");
		// Sub-configs come back in document order, and Name is each element's name attribute.
		Assert.Equal(new[] { "first_ride", "level_maker", "ghost_buster" }, achievements.Select(a => a.Name));
		Assert.Equal(1002, achievements[1].GetSubConfig("openfeint").GetInt("id"));
		// GetPlatform moves into the current platform's child section, where the SKU is kept.
		Assert.Equal("local-sku", ConfigData.GetRootConfig("jujubase").GetPlatform().GetString("titleSKU"));
		Assert.True(ConfigData.GetRootConfig("debug").IsEnabled("output"));

		eltero.Config goop = eltero.Config.GetRootConfig("goop");
		Assert.Equal(new[] { "normal", "normal", "normal", "normal", "spam" },
			goop.GetSubConfig("events").GetSubConfigs("event").Select(e => e.GetString("queue")));
		Assert.Equal("local-sku", goop.GetSubConfig("init").GetPlatform().GetString("skuID"));
	}

	[Fact]
	public void SectionsByNameDefaultsAndMissingSections()
	{
		ConfigData.Load("config");
		ConfigData boards = ConfigData.GetRootConfig("achievementsMgr").GetSubConfig("leaderboards");
		Assert.Equal("Best Time", boards.GetSubConfig("leaderboard", "best_time").GetString("displayName"));
		// The keyed GetSubConfig returns null when no element has that name, unlike the lookups on
		// a missing root, which return empty objects.
		Assert.Null(boards.GetSubConfig("leaderboard", "nope"));
		ConfigData rating = ConfigData.GetRootConfig("apprating").GetPlatform();
		Assert.Equal(10f, rating.GetFloat("minutesToInitialDisplay"));
		// Each getter returns its given default when the attribute is absent.
		Assert.Equal(3, rating.GetInt("nope", 3));
		Assert.Equal("x", rating.GetString("nope", "x"));
		Assert.True(rating.GetBoolean("nope", true));

		ConfigData missing = ConfigData.GetRootConfig("nosuch");
		// A missing root gives an empty config whose lookups can be chained without null checks.
		Assert.True(missing.IsEmpty && missing.GetSubConfig("a").IsEmpty && missing.GetSubConfigs("a").Length == 0);
		Assert.False(missing.IsEnabled("a"));
		Assert.True(eltero.Config.GetRootConfig("nosuch").Empty);
		Assert.Equal("High Score", eltero.Config.GetRootConfig("achievementsMgr").GetSubConfig("leaderboards")
			.GetSubConfig("leaderboard", "high_score").GetString("displayName"));

		// Dotted decimals read the same where the device writes a decimal comma.
		var culture = CultureInfo.CurrentCulture;
		// German formatting uses a decimal comma, so 1.5 must parse the same regardless of
		// culture; the finally block restores the culture for later tests.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try { Assert.Equal(1.5f, eltero.Config.CreateFromString("<a b=\"1.5\"/>").GetFloat("b")); }
		finally { CultureInfo.CurrentCulture = culture; }
	}

	[Fact]
	public void MergingXmlOverwritesAttributesAndText()
	{
		var dst = new XmlDocument();
		dst.LoadXml("<config><title>old</title><a x='1'/></config>");
		var src = new XmlDocument();
		src.LoadXml("<config><title>new</title><a x='2' y='3'/><b/></config>");
		ConfigData.OverwriteXmlNode(dst, dst.DocumentElement, src.DocumentElement);
		// Text and attributes in the source replace or join those on the matching destination
		// element, and elements only in the source are appended.
		Assert.Equal("<config><title>new</title><a x=\"2\" y=\"3\" /><b /></config>", dst.OuterXml);
	}

	[Fact]
	public void AnEncodedConfigResourceLoadsTheSame()
	{
		string res = Path.Combine(Dir, "res");
		Directory.CreateDirectory(res);
		string xml = File.ReadAllText(Path.Combine(Host.ResourcesPath, "config.xml"));
		// The copy is encoded with the config salt, so both readers must decode it before parsing.
		File.WriteAllText(Path.Combine(res, "config.xml"), Security.Encode(xml, Security.ConfigSalt));
		Host.ResourcesPath = res;
		// Restart drops the state left by earlier loads, so the next load reads the encoded copy
		// from the new resources path.
		Restart();

		ConfigData.Load("config");
		Assert.Equal("local-title-id", ConfigData.GetRootConfig("jujubase").GetString("titleId"));
		Assert.Equal("local-title-id", eltero.Config.GetRootConfig("jujubase").GetString("titleId"));
	}
}
