using System.Collections.Generic;
using Legacy;
using Xunit;

namespace SettingsConverter.ExchangeRulesPro1.Tests
{
	/// <summary>
	/// Checks CHtmlHelpers' tag search, body extraction, entity handling and image path rewriting.
	/// </summary>
	public class CHtmlHelpersTests
	{
		/// <summary>
		/// Only the id decides, matched without regard to case. "C2Field" inside another attribute
		/// does not count.
		/// </summary>
		[Theory]
		[InlineData("<SPAN id=C2Field alt=\"AAEA\">", true)]
		[InlineData("<span ID=c2rtopen>", true)]
		[InlineData("<span id=C2RTClose class=x>", true)]
		[InlineData("<span id=Other alt=C2Field>", false)]
		public void IsPlaceholderTag(string strTag, bool bExpected)
		{
			Assert.Equal(bExpected, CHtmlHelpers.IsPlaceholderTag(strTag));
		}

		/// <summary>
		/// The body tag is found despite case and a space after "&lt;", and a comment inside the
		/// body is kept. When "&lt;/body&gt;" comes before "&lt;body&gt;", the whole input is
		/// returned and top and bottom are empty.
		/// </summary>
		[Theory]
		[InlineData("<html>< BODY bgcolor=red>Hi<!-- x --></body></html>", "Hi<!-- x -->", "<html>< BODY bgcolor=red>", "</body></html>")]
		[InlineData("<p>no body</p>", "<p>no body</p>", "", "")]
		[InlineData("</body>x<body>", "</body>x<body>", "", "")]
		public void ExtractHtmlBody(string strHtml, string strBody, string strTop, string strBottom)
		{
			Assert.Equal(strBody, CHtmlHelpers.ExtractHtmlBody(strHtml));
			Assert.Equal(strBody, CHtmlHelpers.ExtractHtmlBody(strHtml, out string strTopActual, out string strBottomActual));
			Assert.Equal(new[] { strTop, strBottom }, new[] { strTopActual, strBottomActual });
		}

		/// <summary>
		/// The body turns into a DIV only when the style is to be kept and the body has a style
		/// attribute. An empty body gives "" rather than an empty DIV.
		/// </summary>
		[Theory]
		[InlineData("<body id=b style=\"color:red\">x</body>", true, "<DIV style=\"color:red\">x</DIV>")]
		[InlineData("<body style = 'margin:0'>x</body>", true, "<DIV style = 'margin:0'>x</DIV>")]
		[InlineData("<body style=\"color:red\">x</body>", false, "x")]
		[InlineData("<body bgcolor=red>x</body>", true, "x")]
		[InlineData("<body style=\"color:red\"></body>", true, "")]
		public void ExtractHtmlBodyKeepsBodyStyle(string strHtml, bool bKeepStyle, string strExpected)
		{
			Assert.Equal(strExpected, CHtmlHelpers.ExtractHtmlBody(strHtml, bKeepStyle));
		}

		[Fact]
		public void FindsTagsAndEscapesAndEncodesEntities()
		{
			var tag = CHtmlHelpers.FindHtmlTag("td", "<table><TD width=2>");
			// The index is the tag's offset; 7 is the length of "<table>" before it.
			Assert.Equal(new object[] { 7, "<TD width=2>" }, new object[] { tag.Index, tag.Value });
			Assert.Null(CHtmlHelpers.FindHtmlTag("th", "<td>"));
			// A name that is not a plain tag name gives null, not an exception.
			Assert.Null(CHtmlHelpers.FindHtmlTag("(", "<(>"));
			// "<br>" is passed over for "b", so the name must match as a whole.
			Assert.Equal("<b>", CHtmlHelpers.FindHtmlTag("b", "<p>Hi<br>there <b>Sam</b></p>").Value);
			// Entities already present are escaped again, so "&amp;" becomes "&amp;amp;".
			Assert.Equal("a &lt;b&gt; &amp;amp; c", CHtmlHelpers.EscapeHtmlEntities("a <b> &amp; c"));
			Assert.Equal("~&#xE9;&#x20AC;", CHtmlHelpers.EncodeHtmlEntities("~\u00e9\u20ac", true));
			Assert.Equal("~&#233;&#8364;", CHtmlHelpers.EncodeHtmlEntities("~\u00e9\u20ac", false));
			// A character outside the BMP is encoded as one code point, 119070, not as two
			// surrogate halves.
			Assert.Equal("Music &#119070;", CHtmlHelpers.EncodeHtmlEntities("Music \U0001D11E", false));
		}

		[Fact]
		public void ExtractsAndRewritesImagePaths()
		{
			string strHtml = "<img src=\"/pics/a.png\"><IMG SRC = \"b/c.gif\"><img src='d.jpg'>";
			// Only double-quoted src values are found; the single-quoted one is skipped.
			Assert.Equal(new[] { "/pics/a.png", "b/c.gif" }, CHtmlHelpers.ExtractAllImagesPath(strHtml));
			Assert.Empty(CHtmlHelpers.ExtractAllImagesPath("<img src='d.jpg'>"));

			// Rooted paths stay as they are, and relative ones get the base folder in front.
			Assert.Equal(new Dictionary<string, string> { { "/pics/a.png", "/pics/a.png" }, { "b/c.gif", "/base/b/c.gif" } },
				CHtmlHelpers.ChangePathsToAbsolute(new[] { "/pics/a.png", "b/c.gif" }, "/base"));

			// The directory is dropped and the file name goes under "Images/", without the
			// folder's leading slash.
			Assert.Equal("<img src=\"Images/a.png\"><IMG SRC = \"Images/c.gif\"><img src='d.jpg'>",
				CHtmlHelpers.ReplaceImagesPathToRelative(strHtml, "/Images/"));
			// Relative paths resolve against the template file's folder, "/base".
			Assert.Equal("<img src=\"/pics/a.png\"><IMG SRC = \"/base/b/c.gif\"><img src='d.jpg'>",
				CHtmlHelpers.ReplaceImagesPathToAbsolute(strHtml, "/base/template.html"));
			Assert.Equal("<p>x</p>", CHtmlHelpers.ReplaceImagesPathToAbsolute("<p>x</p>", "/base/template.html"));
		}

		[Fact]
		public void RewritesAnImageUsedTwiceOnce()
		{
			// A path used twice appears once in the map, and both occurrences are rewritten.
			// "Images" without slashes gives the same prefix.
			string strHtml = "<p><img src=\"dot.gif\">Sales<img src=\"dot.gif\">Support</p>";
			Assert.Equal(new Dictionary<string, string> { { "dot.gif", "/base/dot.gif" } },
				CHtmlHelpers.ChangePathsToAbsolute(CHtmlHelpers.ExtractAllImagesPath(strHtml), "/base"));
			Assert.Equal("<p><img src=\"Images/dot.gif\">Sales<img src=\"Images/dot.gif\">Support</p>",
				CHtmlHelpers.ReplaceImagesPathToRelative(strHtml, "Images"));
			Assert.Equal("<p><img src=\"/base/dot.gif\">Sales<img src=\"/base/dot.gif\">Support</p>",
				CHtmlHelpers.ReplaceImagesPathToAbsolute(strHtml, "/base/template.html"));
		}
	}
}
