/*
 * Tests that the converter turns legacy disclaimer templates into the new layout: each embedded
 * legacy placeholder becomes a new placeholder object, and its spot in the content becomes a
 * "{%TypeName:index%}" token. The helpers build markup the way the legacy templates stored it: the
 * placeholder is serialized with BinaryFormatter and base64-encoded, then put in an HTML SPAN or
 * an RTF C2FIELD field. Tests send HTML, RTF and plain-text-from-RTF sets through
 * CTemplateConverter.Proceed. They check placeholder order and numbering, copied settings,
 * visibility and option flags, and image collection. They also check that unreadable or external
 * content passes through unchanged.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using Common;
using ER.Shared.Placeholders;
using ER.Shared.Settings;
using ER.Shared.Settings.Actions;
using SettingsConverter.ExchangeRulesPro1.Extensions;
using Xunit;

namespace SettingsConverter.ExchangeRulesPro1.Tests
{
	public class CTemplateConverterTests
	{
		#region Templates as the old product wrote them (shared/DESIGN.md)

		/// <summary>
		/// Produces the base64 payload that both Span and Field embed, so the HTML and RTF forms of
		/// a placeholder carry the same serialized object.
		/// </summary>
		static string Blob(IPlaceholderDesc placeholder)
		{
			using (var stream = new MemoryStream())
			{
				new BinaryFormatter().Serialize(stream, placeholder);
				return Convert.ToBase64String(stream.ToArray());
			}
		}

		/// <summary>
		/// The alt attribute holds the blob, and the inner text shows the type name in braces. When
		/// a blob can't be read, that inner text is what survives in the output (see
		/// UnreadableBlobAndExternalImagesStayAsTheyAre).
		/// </summary>
		static string Span(IPlaceholderDesc placeholder)
		{
			return "<SPAN id=C2Field alt=\"" + Blob(placeholder) + "\">{" + placeholder.GetType().Name + "}</SPAN>";
		}

		public static string Field(IPlaceholderDesc placeholder)
		{
			// Hex-encodes the ASCII bytes of the base64 text. For example, a blob "AB" gives bytes
			// 0x41 and 0x42, BitConverter writes "41-42", and removing the dashes leaves "4142".
			string strHex = BitConverter.ToString(Encoding.ASCII.GetBytes(Blob(placeholder))).Replace("-", "");
			return @"{\field{\*\fldinst C2FIELD " + strHex + @"}{\fldrslt " + placeholder.GetType().Name + "}}";
		}

		static string Html(string strBody)
		{
			return "<html><body>" + strBody + "</body></html>";
		}

		public static string Rtf(string strBody)
		{
			// A minimal RTF document with one font. The trailing \par is why plain-text
			// conversions of these bodies end in "\r\n".
			return @"{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0 Arial;}}\f0 " + strBody + @"\par}";
		}

		#endregion

		[Fact]
		public void ConvertsHtmlSet()
		{
			using (var folder = new CSettingsFolder())
			{
				// The template's directory gets an Images subfolder with a three-byte file, so the
				// relative src "Images/logo.png" in the bottom template has something to resolve
				// to.
				string strDir = Path.Combine(folder.Root, "Disclaimer-1");
				Directory.CreateDirectory(Path.Combine(strDir, "Images"));
				File.WriteAllBytes(Path.Combine(strDir, "Images", "logo.png"), new byte[] { 1, 2, 3 });
				var templates = new Legacy.CDisclaimerTemplatesHtml();
				templates.Top.TemplateText = Html("Top");
				templates.Bottom.TemplateText = Html("<p>Regards " + Span(new CPlaceholderMessageSubject()) + "</p><img src=\"Images/logo.png\">");
				// The file path gives the base directory that relative image sources are resolved
				// against. The Top section has no path and no images.
				templates.Bottom.TemplateFilePath = Path.Combine(strDir, "template_bottom.html");
				templates.Left.Visible = false;
				var options = new CDisclaimerOptionsSet();
				options.Top.RemoveExistingDisclaimer = true;
				// This insert option is expected to show up as Bottom.AfterReplyMessage on the
				// converted section.
				options.Bottom.InsertOptions = CDisclaimerOptionsBottom.EnumInsertOption.InsertAfterConversationMessage;
				options.Right.DoNotInsertIfAlreadyExists = true;

				var layout = new CTemplateConverter().Proceed(templates, options);

				// Only one placeholder exists in the whole set, so it is numbered 0 in the token.
				Assert.IsType<PlaceholderMessageSubject>(Assert.Single(layout.Placeholders));
				// The image src is rewritten to the bare file name, and the file's bytes are
				// collected into layout.Images.
				Assert.Contains("<p>Regards {%PlaceholderMessageSubject:0%}</p><img src=\"logo.png\">", layout.Bottom.Content);
				var image = Assert.Single(layout.Images);
				Assert.Equal("logo.png", image.FileName);
				Assert.Equal(new byte[] { 1, 2, 3 }, image.Data);
				Assert.Contains(">Top<", layout.Top.Content);
				Assert.True(layout.Bottom.Visible && layout.Bottom.AfterReplyMessage);
				Assert.False(layout.Left.Visible);
				Assert.True(layout.Top.Options.RemoveExistingDisclaimer && layout.Right.Options.DoNotInsertIfAlreadyExists);
				// Options set only on other sections must not leak into Bottom.
				Assert.False(layout.Bottom.Options.RemoveExistingDisclaimer || layout.Bottom.Options.DoNotInsertIfAlreadyExists);
			}
		}

		[Fact]
		public void ConvertsRtfTemplateToRtfAndText()
		{
			// The same RTF markup is converted twice, once as an RTF set and once as the
			// MarkupTemplateText of a pure-text set, to compare both outputs.
			var templates = new CDisclaimerTemplatesRTF();
			templates.Top.TemplateText = Rtf("Sent by " + Field(new CPlaceholderOriginalSender()) + " today");
			var rtf = new CTemplateConverter().Proceed(templates, new CDisclaimerOptionsSet());
			var text = new CDisclaimerTemplatesPureText();
			text.Top.MarkupTemplateText = templates.Top.TemplateText;
			var pureText = new CTemplateConverter().Proceed(text, new CDisclaimerOptionsSet());

			// In RTF output the token's braces are escaped as \{ and \}, because bare braces
			// delimit RTF groups.
			Assert.Contains(@"Sent by \{%PlaceholderOriginalSender:0%\} today\par", rtf.Top.Content);
			Assert.IsType<PlaceholderOriginalSender>(Assert.Single(rtf.Placeholders));
			// Plain-text output has no escaping, and the closing \par becomes "\r\n".
			Assert.Equal("Sent by {%PlaceholderOriginalSender:0%} today\r\n", pureText.Top.Content);
			Assert.IsType<PlaceholderOriginalSender>(Assert.Single(pureText.Placeholders));
		}

		/// <summary>
		/// Each legacy type becomes its new type with its settings; iMode picks the enum values (all of them over the cases).
		/// </summary>
		[Theory]
		[InlineData(0)]
		[InlineData(1)]
		[InlineData(2)]
		[InlineData(3)]
		public void ConvertsEachPlaceholderType(int iMode)
		{
			// Each formatted placeholder gets a distinct prefix and suffix, so a swapped or
			// dropped Formatting shows up as a mismatch.
			Func<string, CPlaceholderFormatting> format = strName => new CPlaceholderFormatting { Prefix = "<" + strName, Suffix = strName + ">" };
			// The modulo expressions keep every enum cast within range while still varying the
			// value across the four iMode cases. RotatingText uses 1 - iMode % 2 so that it
			// differs from RotatingImage in each case.
			var legacy = new IPlaceholderDesc[]
			{
				new CPlaceholderCounter { ResetMode = (CPlaceholderCounter.EnumResetMode)iMode },
				new CPlaceholderDateTime { Format = "yyyy-MM-dd" },
				new CPlaceholderMessageAttachmentFilename(),
				new CPlaceholderMessageAttachmentsFilenames { Mode = (CPlaceholderMessageAttachmentsFilenames.EnumMode)(iMode % 3), Formatting = format("files") },
				new CPlaceholderMessageAttachmentsFilenamesAsLinks { Formatting = format("links") },
				new CPlaceholderSenderPhoto(),
				new CPlaceholderMessageID { Formatting = format("id") },
				new CPlaceholderMessageSubject { Formatting = format("subject") },
				new CPlaceholderMessageTime { Format = "HH:mm" },
				new CPlaceholderOriginalRecipient(),
				new CPlaceholderOriginalSender(),
				new CPlaceholderOriginalSubject { Formatting = format("original") },
				new CPlaceholderRecipientAddress { Formatting = format("address") },
				new CPlaceholderRecipientShort { Formatting = format("short") },
				new CPlaceholderRotatingImage { FileMask = "*.png", FolderPath = @"C:\img", SearchInSubfolders = true, WorkingMode = (CPlaceholderRotatingImage.EnumWorkingMode)(iMode % 2) },
				new CPlaceholderRotatingText { FileMask = "*.txt", FolderPath = @"C:\txt", WorkingMode = (CPlaceholderRotatingText.EnumWorkingMode)(1 - iMode % 2), Formatting = format("rotating") },
				new CPlaceholderQRCode { PhisicalSize = 3, Scale = 4, Version = 5, QRCodeMarkup = Rtf("QR " + Field(new CPlaceholderUniqueNumber())) },
				new CPlaceholderRtCloseTag(),
				new CPlaceholderRtOpenTag(),
				new CPlaceholderSenderEmailAsLink { Formatting = format("mail") },
				new CPlaceholderSenderProperty { DisplayName = "Department", Formatting = format("property") },
				new CPlaceholderSenderWebPageAsLink { Formatting = format("web") },
				new CPlaceholderSendingServerName { Formatting = format("server") },
				new CPlaceholderUniqueNumber { Formatting = format("number") },
			};
			// All 24 spans go into one HTML body, so the converted list must keep their order.
			var template = new CDisclaimerTemplateDescHtml { TemplateText = Html(string.Concat(legacy.Select(Span))) };

			var converted = new CTemplateConverter().Proceed(template);

			// The expected type name removes the 12-character "CPlaceholder" prefix and adds
			// "Placeholder". For example, CPlaceholderCounter becomes "Counter" and then
			// "PlaceholderCounter".
			Assert.Equal(legacy.Select(placeholder => "Placeholder" + placeholder.GetType().Name.Substring(12)), converted.Placeholders.Select(placeholder => placeholder.GetType().Name));
			for (int i = 0; i < legacy.Length; i++)
			{
				// Doubled braces in the format string are literal braces. For i = 2 the expected
				// token is "{%PlaceholderMessageAttachmentFilename:2%}".
				Assert.Contains(string.Format("{{%{0}:{1}%}}", converted.Placeholders[i].GetType().Name, i), converted.Content);
				// Only placeholders converted to PlaceholderFormatted have their prefix and suffix
				// compared with the legacy Formatting.
				var formatted = converted.Placeholders[i] as PlaceholderFormatted;
				if (formatted != null)
					Assert.Equal(new[] { ((CPlaceholderFormatted)legacy[i]).Formatting.Prefix, ((CPlaceholderFormatted)legacy[i]).Formatting.Suffix }, new[] { formatted.Formatting.Prefix, formatted.Formatting.Suffix });
			}
			// Legacy and new enums are different types, so their values are compared by name.
			Assert.Equal(((CPlaceholderCounter)legacy[0]).ResetMode.ToString(), ((PlaceholderCounter)converted.Placeholders[0]).ResetMode.ToString());
			Assert.Equal("yyyy-MM-dd", ((PlaceholderDateTime)converted.Placeholders[1]).Format);
			Assert.Equal(((CPlaceholderMessageAttachmentsFilenames)legacy[3]).Mode.ToString(), ((PlaceholderMessageAttachmentsFilenames)converted.Placeholders[3]).Mode.ToString());
			Assert.Equal("HH:mm", ((PlaceholderMessageTime)converted.Placeholders[8]).Format);
			var image = (PlaceholderRotatingImage)converted.Placeholders[14];
			Assert.Equal(new object[] { "*.png", @"C:\img", true, ((CPlaceholderRotatingImage)legacy[14]).WorkingMode.ToString() }, new object[] { image.FileMask, image.FolderPath, image.SearchInSubfolders, image.WorkingMode.ToString() });
			var text = (PlaceholderRotatingText)converted.Placeholders[15];
			// SearchInSubfolders was never set on the legacy rotating text, so false is expected.
			Assert.Equal(new object[] { "*.txt", @"C:\txt", false, ((CPlaceholderRotatingText)legacy[15]).WorkingMode.ToString() }, new object[] { text.FileMask, text.FolderPath, text.SearchInSubfolders, text.WorkingMode.ToString() });
			var qrCode = (PlaceholderQRCode)converted.Placeholders[16];
			Assert.Equal(new[] { 3, 4, 5 }, new[] { qrCode.PhisicalSize, qrCode.Scale, qrCode.Version });
			// The QR markup is itself an RTF template. It becomes plain text with its own
			// placeholder container, so its numbering starts again at 0.
			Assert.Equal("QR {%PlaceholderUniqueNumber:0%}\r\n", qrCode.TemplateContent);
			Assert.IsType<PlaceholderUniqueNumber>(Assert.Single(qrCode.PlaceholdersContainer));
			Assert.Equal("Department", ((PlaceholderSenderProperty)converted.Placeholders[20]).DisplayName);
		}

		[Fact]
		public void LinksAndSenderPhotoTakeTheFormOfTheFormat()
		{
			// One RTF body holds the two link placeholders and the sender photo. It is fed to both
			// the RTF conversion and the ToTemplateText extension.
			string strBody = "Mail " + Field(new CPlaceholderSenderEmailAsLink()) + " web " + Field(new CPlaceholderSenderWebPageAsLink()) + " photo " + Field(new CPlaceholderSenderPhoto());
			var html = new CTemplateConverter().Proceed(new CDisclaimerTemplateDescHtml { TemplateText = Html(Span(new CPlaceholderSenderEmailAsLink()) + Span(new CPlaceholderSenderPhoto())) });
			var rtf = new CTemplateConverter().Proceed(new CDisclaimerTemplateDescRtf { TemplateText = Rtf(strBody) });
			var text = Rtf(strBody).ToTemplateText();

			// In HTML the photo token becomes an img src, while the email link token stays inline.
			Assert.Contains("{%PlaceholderSenderEmailAsLink:0%}<img src=\"{%PlaceholderSenderPhoto:1%}\">", html.Content);
			// In RTF each link becomes a HYPERLINK field with fixed underlined display text, and
			// the photo stays a bare escaped token.
			Assert.Contains(@"Mail {\field{\*\fldinst HYPERLINK ""\{%PlaceholderSenderEmailAsLink:0%\}""}{\fldrslt{\ul E-mail}}} web {\field{\*\fldinst HYPERLINK ""\{%PlaceholderSenderWebPageAsLink:1%\}""}{\fldrslt{\ul Web Page}}} photo \{%PlaceholderSenderPhoto:2%\}", rtf.Content);
			Assert.Equal("Mail {%PlaceholderSenderEmailAsLink:0%} web {%PlaceholderSenderWebPageAsLink:1%} photo {%PlaceholderSenderPhoto:2%}\r\n", text.Content);
			// The plain-text form keeps plain tokens for all three placeholders.
			Assert.Equal(3, text.Placeholders.Count);
		}

		[Fact]
		public void UnreadableBlobAndExternalImagesStayAsTheyAre()
		{
			var templates = new Legacy.CDisclaimerTemplatesHtml();
			// The SPAN's alt value is an unreadable blob. The page also has an absolute URL image
			// and a data URI image.
			templates.Top.TemplateText = Html("<SPAN id=C2Field alt=\"bm90IGEgcGxhY2Vob2xkZXI=\">{Broken}</SPAN><img src=\"http://example.com/a.png\"><img src=\"data:image/png;base64,AAAA\">");
			templates.Top.TemplateFilePath = Path.Combine(Path.GetTempPath(), "template_top.html");

			var layout = new CTemplateConverter().Proceed(templates, new CDisclaimerOptionsSet());

			// The unreadable SPAN is replaced by its inner text, and the body content is wrapped
			// in a DIV. Neither image source is rewritten or collected.
			Assert.Contains("<DIV>{Broken}<img src=\"http://example.com/a.png\"><img src=\"data:image/png;base64,AAAA\"></DIV>", layout.Top.Content);
			Assert.Empty(layout.Placeholders);
			Assert.Empty(layout.Images);
		}

		[Fact]
		public void HtmlWithoutBodyKeepsItsContentAndEachParagraphClosesBeforeItsTable()
		{
			// No html or body element, and a table nested inside a paragraph.
			var html = new CTemplateConverter().Proceed(new CDisclaimerTemplateDescHtml { TemplateText = "<p>a</p><p>b<table><tr><td>c</td></tr></table>d</p>" });

			// The content is still kept. The open paragraph is closed with an uppercase </P>
			// before the table and reopened with <P> after it, so the table is no longer inside a
			// paragraph.
			Assert.Equal("<p>a</p><p>b</P><table><tr><td>c</td></tr></table><P>d</p>", html.Content);
		}

		[Fact]
		public void ImageUnderBaseUrlIsMadeAbsoluteUnlessItIsAUrl()
		{
			// The parser is given the template path, whose directory becomes the base for relative
			// image sources.
			var parser = new Legacy.CParserHtml(Path.Combine(Path.GetTempPath(), "template.html"), null, null);
			parser.Proceed(Html("<img src=\"http://example.com/Logo.png\"><img src=\"Logo.png\">"));

			// The URL source is left alone, and "Logo.png" becomes an absolute path in the
			// template's directory. CTemplateConverter later reduces such paths to bare file
			// names, as ConvertsHtmlSet shows.
			Assert.Contains("<img src=\"http://example.com/Logo.png\"><img src=\"" + Path.Combine(Path.GetTempPath(), "Logo.png") + "\">", parser.Result);
		}

		/// <summary>
		/// A section whose template is empty, converted after one with content, gets none of it.
		/// </summary>
		[Fact]
		public void EmptySectionComesOutEmpty()
		{
			// One converter instance is reused for all three calls, so state left over from an
			// earlier conversion or section would show up here.
			var converter = new CTemplateConverter();
			var html = new Legacy.CDisclaimerTemplatesHtml();
			html.Bottom.TemplateText = Html("Bottom");
			var rtf = new CDisclaimerTemplatesRTF();
			rtf.Top.TemplateText = Rtf("Top");
			var text = new CDisclaimerTemplatesPureText();
			text.Top.MarkupTemplateText = Rtf("Top");

			// Left was never given a template, while Bottom in the same set had content. Left must
			// come out as an empty string.
			Assert.Equal("", converter.Proceed(html, new CDisclaimerOptionsSet()).Left.Content);
			// In the RTF and text sets only Top has content, so Bottom must stay empty in both.
			Assert.Equal("", converter.Proceed(rtf, new CDisclaimerOptionsSet()).Bottom.Content);
			Assert.Equal("", converter.Proceed(text, new CDisclaimerOptionsSet()).Bottom.Content);
		}
	}
}
