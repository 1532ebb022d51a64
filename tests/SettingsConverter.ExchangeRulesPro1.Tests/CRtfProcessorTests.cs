/*
 * Tests CRtfProcessor on RTF text. Each document is loaded with PutRTF, edited or inserted into,
 * and then read back with GetText. AssertText also writes the result out with GetRTF and parses it
 * again, so each edit must survive a round trip.
 */
using C2TextProcessingEx;
using Legacy;
using Xunit;

namespace SettingsConverter.ExchangeRulesPro1.Tests
{
	public class CRtfProcessorTests
	{
		/// <summary>
		/// An RTF body whose plain text is "Hello big world", a line break, then "Second line". The
		/// edit indexes in the tests below count into that text.
		/// </summary>
		const string Text = @"Hello {\b big} world\par Second line";

		static CRtfProcessor Processor(string strRtf)
		{
			var processor = new CRtfProcessor(null);
			processor.PutRTF(strRtf);
			return processor;
		}

		/// <summary>
		/// The edit shows in the text, and the RTF written out reads back to the same text.
		/// </summary>
		static void AssertText(string strExpected, CRtfProcessor processor)
		{
			Assert.Equal(strExpected, processor.GetText());
			Assert.Equal(strExpected, Processor(processor.GetRTF()).GetText());
		}

		/// <summary>
		/// Indexes count plain-text characters, with "big" at 6 and "world" at 10. Remove(6, 4)
		/// drops "big ". Trim removes "world" and also the space before it. Replace puts in its
		/// text with the braces kept as literal characters. Masking 9 characters covers "big
		/// world".
		/// </summary>
		[Theory]
		[InlineData("remove", 6, 4, "Hello world\r\nSecond line\r\n")]
		[InlineData("trim", 10, 5, "Hello big\r\nSecond line\r\n")]
		[InlineData("replace", 6, 3, "Hello small {x} world\r\nSecond line\r\n")]
		[InlineData("mask", 6, 9, "Hello *********\r\nSecond line\r\n")]
		public void EditsARange(string strEdit, int iIndex, int iLength, string strExpected)
		{
			var processor = Processor(CTemplateConverterTests.Rtf(Text));
			if (strEdit == "replace")
				processor.Replace(iIndex, iLength, "small {x}");
			else if (strEdit == "mask")
				processor.ReplaceWithAsteriks(iIndex, iLength);
			else
				processor.Remove(iIndex, iLength, strEdit == "trim");
			AssertText(strExpected, processor);
		}

		[Theory]
		[InlineData(EnumInsertPosition.Prepend, "Added\r\nHello big world\r\nSecond line\r\n")]
		[InlineData(EnumInsertPosition.Append, "Hello big world\r\nSecond line\r\nAdded\r\n")]
		public void InsertsRtf(EnumInsertPosition position, string strExpected)
		{
			var processor = Processor(CTemplateConverterTests.Rtf(Text));
			// The inserted document has its own font table. Only its text, "Added" and a line
			// break, is expected at the front or the end.
			processor.InsertRTF(position, @"{\rtf1\ansi{\fonttbl{\f0 Courier;}}\f0 Added\par}");
			AssertText(strExpected, processor);
		}

		[Fact]
		public void InsertedRtfKeepsItsOwnCodePage()
		{
			// The base document and the inserted one each declare their own code page. The
			// expected text holds only if each document's hex escapes are read with the code page
			// in its own header.
			var processor = Processor(@"{\rtf1\ansi\ansicpg1251\deff0{\fonttbl{\f0 Arial;}}\f0 \'cf\par}");
			processor.InsertRTF(EnumInsertPosition.Append, @"{\rtf1\ansi\ansicpg1250{\fonttbl{\f0 Arial;}}\f0 D\'eckujeme\par}");
			AssertText("\u041F\r\nDěkujeme\r\n", processor);
		}

		/// <summary>
		/// An empty string counts as empty, and so does a document with only font and colour tables
		/// and formatting words. One hex-escaped character is enough to make it non-empty.
		/// </summary>
		[Theory]
		[InlineData("", true)]
		[InlineData(@"{\rtf1\ansi{\fonttbl{\f0 Arial;}}{\colortbl;\red255\green0\blue0;}\f0\cf1}", true)]
		[InlineData(@"{\rtf1\ansi\ansicpg1251\deff0{\fonttbl{\f0 Arial;}}\f0 \'cf}", false)]
		public void TellsEmptyText(string strRtf, bool bEmpty)
		{
			Assert.Equal(bEmpty, new CRtfProcessor(null).IsRtfTextEmpty(strRtf));
		}

		[Theory]
		[InlineData(@"\ansicpg1251\deff0 \'cf\'f0\'e8\'e2\'e5\'f2", "Привет")]
		[InlineData(@"\deff0 caf\'e9 \u8364?", "café €")]
		[InlineData(@"\ansicpg1250{\fonttbl{\f0 Arial;}}P\'f8\'edli\'9a", "Příliš")]
		public void ReadsTextInTheCodePage(string strHeader, string strExpected)
		{
			AssertText(strExpected, Processor(@"{\rtf1\ansi" + strHeader + "}"));
		}
	}
}
