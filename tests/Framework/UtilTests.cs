/*
 * Checks the utility helpers: salted encoding, key-value state serialisation, the two JSON codecs,
 * request quoting and signing, rectangle and number conversions, streaming-asset and binary file
 * access, and config-filtered logging. Each test builds its own input and reads it back through
 * the matching decoder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Xunit;

public class UtilTests : GameTest
{
	[Fact]
	public void EncodedStringsDecodeOnlyWithTheirHash()
	{
		// Decode must be given the same salt as Encode, or its hash check fails.
		string encoded = Security.Encode("<config a=\"1\"/>\n", "salt");
		Assert.True(Security.IsEncoded(encoded));
		Assert.Equal("<config a=\"1\"/>\n", Security.Decode(encoded, "salt"));
		// Swaps the second-to-last character and keeps the trailing newline, so the hash no longer
		// matches. Decode then returns its input unchanged.
		string changed = encoded.Substring(0, encoded.Length - 2) + (encoded[encoded.Length - 2] == 'a' ? 'b' : 'a') + "\n";
		Assert.Equal(changed, Security.Decode(changed, "salt"));
		Assert.Equal(encoded, Security.Decode(encoded, "pepper"));
		// One failure log for the tampered text and one for the wrong salt.
		Assert.Equal(2, Host.Logs.Count(l => l.Contains("decode hash match failed")));
		// Text that is not encoded passes through without a log.
		Assert.Equal("plain", Security.Decode("plain", "salt"));
	}

	[Fact]
	public void SerializedStateReadsBack()
	{
		var state = new SerializeUtil();
		// The values contain ':' and '|', and one array item is empty, so the separators must
		// round-trip.
		state.SetString("name", "a:b|c");
		state.SetInt("count", -42);
		state.SetArray("items", new[] { "one", "t:wo", "" });
		state.SetArray("none", new string[0]);
		var read = new SerializeUtil(state.SerializedState);
		Assert.Equal("a:b|c", read.GetString("name"));
		Assert.Equal(-42, read.GetInt("count"));
		Assert.Equal(new[] { "one", "t:wo", "" }, read.GetArray("items"));
		Assert.Empty(read.GetArray("none"));
		// Missing keys read as an empty string, 0 and an empty array, not as errors.
		Assert.Equal(string.Empty, read.GetString("missing"));
		Assert.Equal(0, read.GetInt("missing"));
		Assert.Empty(read.GetArray("missing"));
	}

	[Fact]
	public void JsonEncodesAndDecodesNestingAndEscapes()
	{
		var data = new Dictionary<string, object> {
			{ "s", "q\"b\\s/\n" },
			{ "l", new List<object> { "x", new Dictionary<string, object> { { "k", 5 } }, new List<object> { "1" } } } };
		// Encode writes numbers as quoted strings, escapes '/' as "\/" and puts a space after ':'
		// and ','.
		Assert.Equal("{ \"s\": \"q\\\"b\\\\s\\/\\n\", \"l\": [ \"x\", { \"k\": \"5\" }, [ \"1\" ] ] }", JSONGF.Encode(data));

		IDictionary<string, object> read = JSONGF.Decode("{\"s\":\"q\\\"b\\\\s\\/\",\"n\":12,\"o\":{\"a\":{\"b\":\"c\"},\"d\":\"e\"},\"l\":[\"x\",{\"k\":\"v\"},[\"1\",\"2\"]],\"t\":\"u\"}");
		Assert.Equal("q\"b\\s/", read["s"]);
		// Decode also returns numbers as strings.
		Assert.Equal("12", read["n"]);
		var o = (IDictionary<string, object>)read["o"];
		Assert.Equal("c", ((IDictionary<string, object>)o["a"])["b"]);
		Assert.Equal("e", o["d"]);
		var l = (List<object>)read["l"];
		Assert.Equal(3, l.Count);
		Assert.Equal("v", ((IDictionary<string, object>)l[1])["k"]);
		Assert.Equal(new object[] { "1", "2" }, (List<object>)l[2]);
		Assert.Equal("u", read["t"]);

		// Encode's own output read back, with a trailing newline: escapes, an empty list, a null; a top-level list.
		data["c"] = "\u0001"; data["e"] = new List<object>(); data["z"] = null;
		// A null value is written as bare null.
		string json = JSONGF.Encode(data);
		Assert.EndsWith("\"z\": null }", json);
		// A trailing newline after the closing brace is accepted.
		IDictionary<string, object> back = JSONGF.Decode(json + "\n");
		Assert.Equal("q\"b\\s/\n", back["s"]);
		Assert.Equal("\u0001", back["c"]);
		Assert.Empty((List<object>)back["e"]);
		// A top-level list comes back under the empty-string key, with its number as a string.
		Assert.Equal(new object[] { "1", "x" }, (List<object>)JSONGF.Decode("[ 1, \"x\" ]")[""]);
	}

	[Fact]
	public void JujuBaseJsonQuotingErrorsAndSignature()
	{
		var obj = JujuBaseUtils.JsonObj.Create("{\"message\":\"login.ok\", \"id\":\"7\", \"a\":[\"x\",\"y\"], \"sub\":{\"k\":\"v\"}, \"n\":null}");
		Assert.True(obj.IsValid);
		Assert.Equal(7, obj.GetInt("id"));
		Assert.Equal(new[] { "x", "y" }, obj.GetArray("a"));
		Assert.Equal("v", obj.GetObj("sub").GetString("k"));
		// A JSON null reads as an empty string from GetString and as 0 from GetInt.
		Assert.Equal(string.Empty, obj.GetString("n"));
		Assert.Null(obj.GetObj("missing"));
		Assert.False(JujuBaseUtils.JsonObj.Create("{\"a\":").IsValid);
		// Only an object parses as valid: a truncated object and a top-level array both fail.
		Assert.False(JujuBaseUtils.JsonObj.Create("[\"a\"]").IsValid);
		Assert.Equal(0, obj.GetInt("n"));
		var nested = JujuBaseUtils.JsonObj.Create("{\"sub\":{\"n\":5}, \"d\":1.5}");
		Assert.True(nested.IsValid);
		Assert.Equal("5", nested.GetObj("sub").GetString("n"));
		// Nested numbers read as strings, and a fractional number gives 0 from GetInt.
		Assert.Equal(0, nested.GetInt("d"));

		// jsonQuotes quotes bare keys and values, leaves already quoted values alone and turns an
		// empty value into null.
		Assert.Equal("{ \"type\":\"jb\", \"data\" : { \"id\":\"A_1\", \"sku\":\"x y\", \"e\":null}}",
			JujuBaseUtils.jsonQuotes("{ type:jb, data : { id:A_1, sku:\"x y\", e:}}"));

		// IsErrorJson looks at the message: "auth.error" is an error, "login.ok" is not, and null
		// input gives false.
		Assert.True(JujuBaseUtils.IsErrorJson("{\"message\":\"auth.error\"}"));
		Assert.False(JujuBaseUtils.IsErrorJson("{\"message\":\"login.ok\"}"));
		Assert.False(JujuBaseUtils.IsErrorJson(null));

		// The signature is the lowercase hex SHA-1 of the ASCII bytes of the JSON followed
		// directly by the title.
		Assert.Equal(Convert.ToHexString(SHA1.HashData(Encoding.ASCII.GetBytes("{}title"))).ToLower(), JujuBaseUtils.GenerateSignature("{}", "title"));

		// The time stamp is Unix time, whatever the device's time zone.
		string zone = Environment.GetEnvironmentVariable("TZ");
		// Sets the zone to one far from UTC and clears the cache so it takes effect. The finally
		// block restores it even if the range check fails.
		Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
		TimeZoneInfo.ClearCachedData();
		try { Assert.InRange(JujuBaseUtils.GetTimeStamp() - DateTimeOffset.UtcNow.ToUnixTimeSeconds(), -5, 5); }
		finally { Environment.SetEnvironmentVariable("TZ", zone); TimeZoneInfo.ClearCachedData(); }
	}

	[Fact]
	public void RectEdgesNumbersAndStrings()
	{
		Vector2 up = new Vector2(0, 1);
		// With up along +y, the point near the top is Front, points far out to either side are
		// Right and Left, and one below centre is Back.
		Assert.Equal(Util.RectEdge.Front, Util.rect_edge_of_point(Vector2.zero, up, 4, 2, new Vector2(1.5f, 0.9f)));
		Assert.Equal(Util.RectEdge.Right, Util.rect_edge_of_point(Vector2.zero, up, 4, 2, new Vector2(1.9f, 0.5f)));
		Assert.Equal(Util.RectEdge.Left, Util.rect_edge_of_point(Vector2.zero, up, 4, 2, new Vector2(-1.9f, -0.5f)));
		Assert.Equal(Util.RectEdge.Back, Util.rect_edge_of_point(Vector2.zero, up, 4, 2, new Vector2(1f, -0.5f)));
		// With up along +x, a point below the centre counts as Right.
		Assert.Equal(Util.RectEdge.Right, Util.rect_edge_of_point(new Vector2(5, 5), new Vector2(1, 0), 2, 2, new Vector2(5, 4)));
		// From (1,2), offsets -1 and 3 give x 0 and width 4, and -2 and 4 give y 0 and height 6.
		Assert.Equal(new Rect(0, 0, 4, 6), Util.rect_from_point(new Vector3(1, 2, 0), -1, 3, -2, 4));

		// The hex string has 16 digits, one 64-bit pattern for the float, and -3.25 round-trips
		// exactly.
		Assert.Equal("3FF8000000000000", Util.float_to_hex(1.5f));
		Assert.Equal(-3.25f, Util.hex_to_float(Util.float_to_hex(-3.25f)));
		Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Util.Md5Sum("abc"));
		// Str2Hex gives two lowercase digits per byte, and Hex2Str returns null for non-hex input.
		Assert.Equal("417a0a", Util.Str2Hex("Az\n"));
		Assert.Equal("Az\n", Util.Hex2Str("417a0a"));
		Assert.Null(Util.Hex2Str("zz"));
		// The accented character checks that multi-byte text survives the round trip.
		Assert.Equal("aMOpbGxv", Util.Base64("héllo"));
		Assert.Equal("héllo", Util.Base64decode("aMOpbGxv"));
		// unix_timestamp accepts a local time, so one UTC day after the epoch gives 86400 in any
		// zone.
		Assert.Equal(86400u, Util.unix_timestamp(new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc).ToLocalTime()));
		Assert.InRange((long)Util.unix_timestamp(), DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 5, DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 5);
	}

	[Fact]
	public void StreamingAssetsAndBinaryFiles()
	{
		string assets = Host.StreamingAssetsPath;
		Directory.CreateDirectory(assets);
		File.WriteAllText(Path.Combine(assets, "a.txt"), "text");
		File.WriteAllBytes(Path.Combine(assets, "a.bin"), new byte[] { 7, 0, 0, 0, 9 });
		// Only the first 24 header bytes are written, and the test checks that the loaded texture
		// size is read from them.
		byte[] png = new byte[24] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0, 16, 0, 0, 0, 8 };
		File.WriteAllBytes(Path.Combine(assets, "a.png"), png);

		// The streaming-assets "uri" is a plain file path under StreamingAssetsPath.
		Assert.Equal(Path.Combine(assets, "a.txt"), Util.make_streaming_assets_uri("a.txt"));
		Assert.Equal("text", Util.load_streaming_assets_text("a.txt"));
		// Missing files give null rather than throwing.
		Assert.Null(Util.load_streaming_assets_text("none.txt"));
		Assert.Null(Util.load_streaming_assets_bytes("none.bin"));
		Texture2D texture = Util.load_streaming_assets_texture("a.png");
		Assert.Equal(16, texture.width);
		Assert.Equal(8, texture.height);
		using (BinaryReader reader = Util.streaming_assets_binary_reader("a.bin"))
			Assert.Equal(7, reader.ReadInt32());

		string file = Path.Combine(Dir, "b.bin");
		// The writer and reader share BinaryWriter's format, with a length-prefixed string after
		// the int.
		using (BinaryWriter writer = Util.binary_writer(file)) { writer.Write(5); writer.Write("s"); }
		using (BinaryReader reader = Util.binary_reader(file)) { Assert.Equal(5, reader.ReadInt32()); Assert.Equal("s", reader.ReadString()); }
		// The byte-array overload reads the same layout from memory.
		Assert.Equal(5, Util.binary_reader(File.ReadAllBytes(file)).ReadInt32());
	}

	[Fact]
	public void DebugOutputFollowsTheConfigFilters()
	{
		ConfigData.Load("config");
		Host.Logs.Clear();
		// With the shipped config, the jujubase log and the uncategorised error are printed, and
		// the goop warning is not.
		NordeniaDebug.Log("jujubase", "a");
		NordeniaDebug.LogWarning("goop", "b");
		NordeniaDebug.LogError("c");
		Assert.Equal(new[] { "Log: a", "Error: c" }, Host.Logs);

		Restart();
		var xml = new System.Xml.XmlDocument();
		// Output is disabled globally but enabled for jujubase, yet nothing prints, so the global
		// switch wins.
		xml.LoadXml("<config><debug><output enabled=\"false\"><jujubase enabled=\"true\"/></output></debug></config>");
		ConfigData.Load(xml["config"]);
		Host.Logs.Clear();
		NordeniaDebug.Log("jujubase", "a");
		NordeniaDebug.Log("b");
		Assert.Empty(Host.Logs);
	}
}
