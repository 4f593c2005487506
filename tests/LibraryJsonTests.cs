/*
 * Checks the JSON library both ways. A tree built with Set, Add and Nullify is turned into text by
 * Stringify and read back by JSONVariant.Parse. Parse must also accept every escape and free
 * whitespace, and reject malformed text with one fixed message. The Opt accessors must give null
 * where a value is absent or of another kind.
 */
using System;
using MiteRa.JSON;
using Xunit;

public class LibraryJsonTests : GameTest {
	[Fact]
	public void ParseReadsBackWhatStringifyWrote() {
		JSONArray scores = new JSONArray();
		scores.Add(3);
		scores.Add(-12.5);
		// Quotes, a backslash, a newline, a tab, a control character and a non-ASCII letter all
		// have to survive the round trip unchanged.
		scores.Add("a \"quoted\" \\ path\nnext\tline \u0001 é");
		JSONObject level = new JSONObject();
		level.Set("id", "M1T1");
		level.Set("scores", scores);
		JSONObject root = new JSONObject();
		root.Set("level", level);
		root.Set("done", true);
		root.Nullify("key \"with\" quotes");

		string text = root.Stringify();
		JSONObject read = JSONVariant.Parse(text);

		Assert.Equal("M1T1", read.OptObject("level").OptString("id"));
		JSONArray readScores = read.OptObject("level").OptArray("scores");
		Assert.Equal(3, readScores.OptInt(0));
		Assert.Equal(-12.5, readScores.OptDouble(1));
		Assert.Equal("a \"quoted\" \\ path\nnext\tline \u0001 é", readScores.OptString(2));
		Assert.True(read.OptBool("done"));
		Assert.Equal(JSONVariantType.Null, read["key \"with\" quotes"].Type);
		// Writing the parsed tree again must give exactly the same text, so key order and number
		// formatting survive a parse.
		Assert.Equal(text, read.Stringify());
	}

	[Fact]
	public void ParseReadsEveryEscapeAndWhitespace() {
		JSONArray read = JSONVariant.Parse(" [ \"\\\"\\\\\\/\\b\\f\\n\\r\\t\\u00e9\\u20AC\" , { } , [ ] , { \"a\" : [ null ] } ] ");

		Assert.Equal("\"\\/\b\f\n\r\t\u00e9\u20ac", read.OptString(0));
		Assert.Equal(0, read.OptObject(1).Count);
		Assert.Equal(0, read.OptArray(2).Length);
		Assert.Equal(JSONVariantType.Null, read.OptObject(3).OptArray("a")[0].Type);
	}

	[Theory]
	[InlineData("[1 2]")]
	[InlineData("[tru]")]
	[InlineData("\"bad \\x escape\"")]
	[InlineData("{\"a\":1} x")]
	public void ParseRejectsMalformedInput(string input) {
		// Two values without a comma, a cut-off keyword, an unknown escape and text after the root
		// all end in the same plain Exception.
		Exception e = Assert.Throws<Exception>(() => JSONVariant.Parse(input));
		Assert.Equal("Malformed JSON input string", e.Message);
	}

	[Fact]
	public void OptArrayAndOptObjectGiveNullForMissingOrOtherValues() {
		JSONObject obj = JSONVariant.Parse("{\"list\":[1,{\"x\":2}],\"n\":1}");
		JSONArray list = obj.OptArray("list");

		Assert.Null(obj.OptArray("missing"));
		Assert.Null(obj.OptObject("missing"));
		Assert.Null(obj.OptObject("n"));
		Assert.Null(list.OptArray(5));
		// A negative index gives null rather than throwing, and so does index 0, which holds a
		// number and not an object.
		Assert.Null(list.OptObject(-1));
		Assert.Null(list.OptObject(0));
		Assert.Equal(2, list.OptObject(1).OptInt("x"));
	}
}
