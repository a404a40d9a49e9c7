using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ConfigTests : GameTest
{
	[Fact]
	public void LoadsTheShippedConfigWhichElteroConfigReadsByItself()
	{
		ConfigData.Load("config");
		ConfigData[] achievements = ConfigData.GetRootConfig("achievementsMgr").GetSubConfig("achievements").GetSubConfigs("achievement");
		Assert.Equal(new[] { "first_ride", "level_maker", "ghost_buster" }, achievements.Select(a => a.Name));
		Assert.Equal(1002, achievements[1].GetSubConfig("openfeint").GetInt("id"));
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
		Assert.Null(boards.GetSubConfig("leaderboard", "nope"));
		ConfigData rating = ConfigData.GetRootConfig("apprating").GetPlatform();
		Assert.Equal(10f, rating.GetFloat("minutesToInitialDisplay"));
		Assert.Equal(3, rating.GetInt("nope", 3));
		Assert.Equal("x", rating.GetString("nope", "x"));
		Assert.True(rating.GetBoolean("nope", true));

		ConfigData missing = ConfigData.GetRootConfig("nosuch");
		Assert.True(missing.IsEmpty && missing.GetSubConfig("a").IsEmpty && missing.GetSubConfigs("a").Length == 0);
		Assert.False(missing.IsEnabled("a"));
		Assert.True(eltero.Config.GetRootConfig("nosuch").Empty);
		Assert.Equal("High Score", eltero.Config.GetRootConfig("achievementsMgr").GetSubConfig("leaderboards")
			.GetSubConfig("leaderboard", "high_score").GetString("displayName"));
	}

	[Fact]
	public void AnEncodedConfigResourceLoadsTheSame()
	{
		string res = Path.Combine(Dir, "res");
		Directory.CreateDirectory(res);
		string xml = File.ReadAllText(Path.Combine(Host.ResourcesPath, "config.xml"));
		File.WriteAllText(Path.Combine(res, "config.xml"), Security.Encode(xml, Security.ConfigSalt));
		Host.ResourcesPath = res;
		Restart();

		ConfigData.Load("config");
		Assert.Equal("local-title-id", ConfigData.GetRootConfig("jujubase").GetString("titleId"));
		Assert.Equal("local-title-id", eltero.Config.GetRootConfig("jujubase").GetString("titleId"));
	}
}
