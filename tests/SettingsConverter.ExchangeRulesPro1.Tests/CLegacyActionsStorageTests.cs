/*
 * Tests that a rule's disclaimer and auto-reply actions survive binary saving and loading through
 * CRuleDescContainerTests.SaveAndLoad. A save to disk carries the target path in the streaming
 * context. That save is expected to move each action's templates and images into per-rule and
 * per-action folders under Rules, and to rewrite image sources to relative Images paths. A save to
 * a plain stream carries no path, and the loaded result must come back unchanged. Every test works
 * inside a CSettingsFolder, which deletes its temporary root on Dispose.
 */
using System.IO;
using System.Linq;
using EnumMailFormat = Common.EnumMailFormat;
using CDisclaimerOptionsBottom = ER.Shared.Settings.Actions.CDisclaimerOptionsBottom;
using Legacy;
using CRuleActionInsertDisclaimer = Legacy.CRuleActionInsertDisclaimer;
using Xunit;

namespace SettingsConverter.ExchangeRulesPro1.Tests
{
	public class CLegacyActionsStorageTests
	{
		/// <summary>
		/// Builds a disclaimer with every template part filled in. The top HTML image points at the
		/// absolute path it is given, which the disk save is expected to copy and rewrite. Only the
		/// bottom HTML, bottom RTF and top text parts are hidden, so a loader that reset Visible to
		/// one value would fail the comparison.
		/// </summary>
		static CRuleActionInsertDisclaimer Disclaimer(string strImagePath)
		{
			var disclaimer = new CRuleActionInsertDisclaimer();
			disclaimer.HtmlTemplates.Top.TemplateText = "<p>Top <img src=\"" + strImagePath + "\"></p>";
			disclaimer.HtmlTemplates.Bottom.TemplateText = "<p>Bottom</p>";
			disclaimer.HtmlTemplates.Bottom.Visible = false;
			disclaimer.HtmlTemplates.Left.TemplateText = "<p>Left</p>";
			disclaimer.HtmlTemplates.Right.TemplateText = "<p>Right</p>";
			disclaimer.RtfTemplates.Top.TemplateText = @"{\rtf1 top}";
			disclaimer.RtfTemplates.Bottom.TemplateText = @"{\rtf1 bottom}";
			disclaimer.RtfTemplates.Bottom.Visible = false;
			disclaimer.TextTemplates.Top.MarkupTemplateText = "top text";
			disclaimer.TextTemplates.Top.ParserReadyTemplateText = "top ready";
			disclaimer.TextTemplates.Bottom.MarkupTemplateText = "bottom text";
			disclaimer.TextTemplates.Bottom.ParserReadyTemplateText = "bottom ready";
			disclaimer.TextTemplates.Top.Visible = false;
			disclaimer.Options.Top.DoNotInsertIfAlreadyExists = true;
			disclaimer.Options.Bottom.InsertOptions = CDisclaimerOptionsBottom.EnumInsertOption.InsertAfterConversationMessage;
			return disclaimer;
		}

		static CRuleActionAutoRespond AutoRespond(string strTemplatePath)
		{
			// The subject, format and original-message fields are set away from their defaults, so
			// the comparison shows they were stored rather than re-created.
			var reply = new CRuleActionAutoRespond { SubjectTemplate = "Re: {Subject}", SubjectMarkup = "Re: <field>", Format = EnumMailFormat.RTF };
			// The image source is relative; test one places reply.gif in the settings root, the
			// folder of the template path it passes in.
			reply.TemplateHtml.TemplateText = "<p>Away <img src=\"reply.gif\"></p>";
			reply.TemplateHtml.TemplateFilePath = strTemplatePath;
			reply.TemplateRtf.TemplateText = @"{\rtf1 away}";
			reply.TemplatePureText.MarkupTemplateText = "away";
			reply.TemplatePureText.ParserReadyTemplateText = "away ready";
			reply.Options.MaxFrequency = 3;
			reply.Options.TimeUnit = CRuleActionAutoRespond.EnumTimeUnitType.Day;
			reply.Attachments.HotFolderPath = "/hot";
			reply.Attachments.FilesSource = CRuleActionAutoRespond.CAttachmentsSettings.EnumAttachmentsFilesSource.attachSourceHotFolder;
			reply.OriginalMessageAction = EnumOriginalMessageAction.InsertAsAttachment;
			return reply;
		}

		/// <summary>
		/// Compares two disclaimers part by part: Zip pairs the expected and actual parts by
		/// position, top, bottom, left, right. The option checks test the actual object against the
		/// constants set in Disclaimer, not against expected, so this helper fits only objects
		/// built from Disclaimer.
		/// </summary>
		static void AssertEqual(CRuleActionInsertDisclaimer expected, CRuleActionInsertDisclaimer actual)
		{
			Assert.Equal(expected.ID, actual.ID);
			Assert.Equal(expected.DataDirPath, actual.DataDirPath);
			// Each HTML part compares text, visibility and file path together. Because they sit in
			// one array, a failure shows all three at once.
			foreach (var pair in new[] { expected.HtmlTemplates.Top, expected.HtmlTemplates.Bottom, expected.HtmlTemplates.Left, expected.HtmlTemplates.Right }
				.Zip(new[] { actual.HtmlTemplates.Top, actual.HtmlTemplates.Bottom, actual.HtmlTemplates.Left, actual.HtmlTemplates.Right }, (e, a) => new { e, a }))
				Assert.Equal(new object[] { pair.e.TemplateText, pair.e.Visible, pair.e.TemplateFilePath }, new object[] { pair.a.TemplateText, pair.a.Visible, pair.a.TemplateFilePath });
			foreach (var pair in new[] { expected.RtfTemplates.Top, expected.RtfTemplates.Bottom }.Zip(new[] { actual.RtfTemplates.Top, actual.RtfTemplates.Bottom }, (e, a) => new { e, a }))
				Assert.Equal(new object[] { pair.e.TemplateText, pair.e.Visible }, new object[] { pair.a.TemplateText, pair.a.Visible });
			foreach (var pair in new[] { expected.TextTemplates.Top, expected.TextTemplates.Bottom }.Zip(new[] { actual.TextTemplates.Top, actual.TextTemplates.Bottom }, (e, a) => new { e, a }))
				Assert.Equal(new object[] { pair.e.MarkupTemplateText, pair.e.ParserReadyTemplateText, pair.e.Visible }, new object[] { pair.a.MarkupTemplateText, pair.a.ParserReadyTemplateText, pair.a.Visible });
			Assert.True(actual.Options.Top.DoNotInsertIfAlreadyExists);
			Assert.Equal(CDisclaimerOptionsBottom.EnumInsertOption.InsertAfterConversationMessage, actual.Options.Bottom.InsertOptions);
		}

		/// <summary>
		/// Compares auto-replies. The numeric, enum and hot-folder values are checked against the
		/// constants from AutoRespond rather than against expected.
		/// </summary>
		static void AssertEqual(CRuleActionAutoRespond expected, CRuleActionAutoRespond actual)
		{
			Assert.Equal(new object[] { expected.ID, expected.DataDirPath, expected.SubjectTemplate, expected.SubjectMarkup, expected.Format, expected.OriginalMessageAction },
				new object[] { actual.ID, actual.DataDirPath, actual.SubjectTemplate, actual.SubjectMarkup, actual.Format, actual.OriginalMessageAction });
			Assert.Equal(new[] { expected.TemplateHtml.TemplateText, expected.TemplateHtml.TemplateFilePath, expected.TemplateRtf.TemplateText, expected.TemplatePureText.MarkupTemplateText, expected.TemplatePureText.ParserReadyTemplateText },
				new[] { actual.TemplateHtml.TemplateText, actual.TemplateHtml.TemplateFilePath, actual.TemplateRtf.TemplateText, actual.TemplatePureText.MarkupTemplateText, actual.TemplatePureText.ParserReadyTemplateText });
			Assert.Equal(new object[] { 3, CRuleActionAutoRespond.EnumTimeUnitType.Day, "/hot", CRuleActionAutoRespond.CAttachmentsSettings.EnumAttachmentsFilesSource.attachSourceHotFolder },
				new object[] { actual.Options.MaxFrequency, actual.Options.TimeUnit, actual.Attachments.HotFolderPath, actual.Attachments.FilesSource });
			// Recipients and Sender are never set in AutoRespond, so these lines check what the
			// loaded object holds on its own: one original-sender recipient and an
			// original-recipient sender.
			Assert.IsType<Settings.Actions.CRecipientDescOriginalSender>(Assert.Single(actual.Recipients));
			Assert.IsType<Settings.Actions.CSenderDescOriginalRecipient>(actual.Sender);
		}

		[Fact]
		public void DisclaimerAndAutoReplySaveToDiskAndStreamAndLoadBack()
		{
			using (var folder = new CSettingsFolder())
			{
				// Both image files sit in the settings root with known bytes, so the copies made
				// under each action's Images folder can be checked byte for byte.
				string strImage = Path.Combine(folder.Root, "logo.png");
				File.WriteAllBytes(strImage, new byte[] { 1, 2, 3 });
				File.WriteAllBytes(Path.Combine(folder.Root, "reply.gif"), new byte[] { 4, 5 });
				var container = new CRuleDescContainer();
				var rule = CSettingsFolder.Rule("Sign", Disclaimer(strImage), AutoRespond(Path.Combine(folder.Root, "template.html")));
				container.Add(rule);

				// The save goes to disk (true), so the context carries RulesDatPath and the action
				// data is written into folders beside it. Single also checks that the container
				// loads back with exactly one rule.
				var loaded = CRuleDescContainerTests.SaveAndLoad(folder.RulesDatPath, true, container).Single();
				var disclaimer = (CRuleActionInsertDisclaimer)loaded.Actions[0];
				var reply = (CRuleActionAutoRespond)loaded.Actions[1];
				// The original action is compared with the loaded one, including data folder, file
				// paths and the rewritten image source. For that to pass, saving must leave the
				// original holding the same values as the loaded copy.
				AssertEqual((CRuleActionInsertDisclaimer)rule.Actions[0], disclaimer);
				AssertEqual((CRuleActionAutoRespond)rule.Actions[1], reply);

				// The rule's folder is its name, a dash and its ID, under Rules. Each action has
				// its own folder inside it: "Disclaimer-" or "AutoResponder-" followed by the
				// action ID.
				string strRuleDir = Path.Combine(folder.Root, "Rules", "Sign-" + rule.ID);
				Assert.Equal(Path.Combine(strRuleDir, "Disclaimer-" + disclaimer.ID), disclaimer.DataDirPath);
				Assert.Equal(Path.Combine(disclaimer.DataDirPath, "template_top.html"), disclaimer.HtmlTemplates.Top.TemplateFilePath);
				// The absolute src given in Disclaimer is expected to come back relative, as
				// Images/logo.png, pointing into the action's own data folder.
				Assert.Equal("<p>Top <img src=\"Images/logo.png\"></p>", disclaimer.HtmlTemplates.Top.TemplateText);
				Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(disclaimer.DataDirPath, "Images", "logo.png")));
				// The template file keeps its name but moves into the action folder, and the
				// relative reply.gif is copied into that folder's Images.
				Assert.Equal(Path.Combine(strRuleDir, "AutoResponder-" + reply.ID, "template.html"), reply.TemplateHtml.TemplateFilePath);
				Assert.Equal(new byte[] { 4, 5 }, File.ReadAllBytes(Path.Combine(reply.DataDirPath, "Images", "reply.gif")));

				// The disk-loaded rule is saved again to a plain stream with an empty context. Its
				// paths and rewritten text must load back unchanged, which shows a stream save
				// leaves them as they are.
				var streamed = CRuleDescContainerTests.SaveAndLoad(Path.Combine(folder.Root, "rules.bin"), false, new CRuleDescContainer { loaded }).Single();
				AssertEqual(disclaimer, (CRuleActionInsertDisclaimer)streamed.Actions[0]);
				AssertEqual(reply, (CRuleActionAutoRespond)streamed.Actions[1]);
			}
		}

		/// <summary>
		/// Two copies of each action type share one rule. Each copy gets a new ID, so it must save
		/// into its own folder and not overwrite the original's template.
		/// </summary>
		[Fact]
		public void ClonesGivenNewIDsSaveBesideTheOriginalsInTheirOwnFolders()
		{
			using (var folder = new CSettingsFolder())
			{
				var disclaimer = new CRuleActionInsertDisclaimer();
				disclaimer.HtmlTemplates.Top.TemplateText = "<p>Original</p>";
				var reply = new CRuleActionAutoRespond();
				reply.TemplateHtml.TemplateText = "<p>Original</p>";
				// A stream round trip with an empty context gives a separate copy of the action.
				// The copy keeps the original's ID until SetNewIDAfterClone replaces it.
				var disclaimerCopy = CRuleDescContainerTests.SaveAndLoad(Path.Combine(folder.Root, "disclaimer.bin"), false, disclaimer);
				disclaimerCopy.SetNewIDAfterClone(System.Guid.NewGuid().ToString());
				disclaimerCopy.HtmlTemplates.Top.TemplateText = "<p>Copy</p>";
				var replyCopy = CRuleDescContainerTests.SaveAndLoad(Path.Combine(folder.Root, "reply.bin"), false, reply);
				replyCopy.SetNewIDAfterClone(System.Guid.NewGuid().ToString());
				replyCopy.TemplateHtml.TemplateText = "<p>Copy</p>";

				var loaded = CRuleDescContainerTests.SaveAndLoad(folder.RulesDatPath, true,
					new CRuleDescContainer { CSettingsFolder.Rule("Sign", disclaimer, disclaimerCopy, reply, replyCopy) }).Single();

				// OfType keeps the order of the Actions list, so the original's text comes first
				// and the copy's second. If the copy had been written into the original's folder,
				// both would read back the same text.
				Assert.Equal(new[] { "<p>Original</p>", "<p>Copy</p>" }, loaded.Actions.OfType<CRuleActionInsertDisclaimer>().Select(action => action.HtmlTemplates.Top.TemplateText));
				Assert.Equal(new[] { "<p>Original</p>", "<p>Copy</p>" }, loaded.Actions.OfType<CRuleActionAutoRespond>().Select(action => action.TemplateHtml.TemplateText));
			}
		}
	}
}
