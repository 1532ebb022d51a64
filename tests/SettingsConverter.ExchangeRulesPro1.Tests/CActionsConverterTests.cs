using System;
using System.Linq;
using System.Reflection;
using Common;
using ER.Shared.Settings.Actions;
using ER.Shared.Settings.Phrases;
using Settings.Actions;
using Settings.Actions.RemoveAttachments;
using Settings.Phrases;
using SettingsConverter.Common;
using SettingsConverter.ExchangeRulesPro1.Extensions;
using Xunit;
using LegacyAutoRespond = Legacy.CRuleActionAutoRespond;
using NewSearch = Settings.Phrases.EnumTextSearchLocation;
using OldSearch = ER.Shared.Settings.Phrases.EnumTextSearchLocation;
using Removal = Settings.Actions.RemoveAttachments.ActionRemoveAttachments;
using Size = Settings.Filters.Attachments.AttachmentsSizeDesc;

namespace SettingsConverter.ExchangeRulesPro1.Tests
{
	public class CActionsConverterTests
	{
		#region One rule holding each kind of action

		static string Html(string strText)
		{
			return "<html><body><p>" + strText + "</p></body></html>";
		}

		static object[] EveryAction()
		{
			var disclaimer = new Legacy.CRuleActionInsertDisclaimer();
			disclaimer.HtmlTemplates.Top.TemplateText = Html("Legacy top");
			disclaimer.HtmlTemplates.Left.TemplateText = Html("Legacy left");
			disclaimer.RtfTemplates.Bottom.TemplateText = @"{\rtf1 Legacy bottom}";
			disclaimer.TextTemplates.Top.MarkupTemplateText = "Legacy text";
			disclaimer.Options.Top.RemoveExistingDisclaimer = true;
			disclaimer.Options.Bottom.InsertOptions = CDisclaimerOptionsBottom.EnumInsertOption.InsertAfterConversationMessage;

			var respond = new LegacyAutoRespond { Format = EnumMailFormat.RTF, SubjectMarkup = "Re: hello", Sender = new CSenderDesc() };
			respond.OriginalMessageAction = Legacy.EnumOriginalMessageAction.InsertAsReply;
			respond.Recipients.Add(new CRecipientDesc());
			respond.Options.LoopProtection = false;
			respond.Options.MaxFrequency = 3;
			respond.Options.TimeFrequency = 2;
			respond.Options.TimeUnit = LegacyAutoRespond.EnumTimeUnitType.Day;
			respond.Attachments.FilesSource = LegacyAutoRespond.CAttachmentsSettings.EnumAttachmentsFilesSource.attachSourceHotFolder;
			respond.Attachments.HotFolderPath = @"C:\Replies";
			respond.Attachments.FixedPaths.Add(@"C:\reply.pdf");
			respond.TemplateHtml.TemplateText = Html("Thanks for writing");
			respond.TemplatePureText.MarkupTemplateText = "Thanks in text";

			var forward = new CRuleActionForwardMessage { SubjectMarkup = "Fw: hello" };
			forward.Addresses.Add("ann@example.com");

			var remove = new CRuleActionRemoveAttachments
			{
				Scope = CRuleActionRemoveAttachments.EnumScope.scopeAllSub,
				ProcessingType = CRuleActionRemoveAttachments.EnumProcessingType.Move,
				Notification = CRuleActionRemoveAttachments.EnumNotification.Rtf,
				IfFileExists = CRuleActionRemoveAttachments.EnumIfFileExists.Rename,
				TargetFolderPath = @"C:\Removed"
			};
			remove.AttachmentsFilenamesCollection.Add(new CAttachmentsFilenamesCollection { "*.doc", "*.xls" });
			remove.AttachmentsFilenamesCollection[0].Name = "Office";
			remove.AttachmentsSizeDesc.SizeAtLeast = 5;
			remove.AttachmentsSizeDesc.SizeAtLeastEnable = true;
			remove.AttachmentsSizeDesc.SizeAtLeastPrefix = CAttachmentsSizeDesc.EnumAttachmentSizePrefix.MegaBytes;
			remove.AttachmentsSizeDesc.SizeAtMost = 700;
			remove.AttachmentsSizeDesc.WhatToCheck = CAttachmentsSizeDesc.EnumWhatToCheck.Together;
			remove.FilenameTemplate.FilenameMarkup = "removed file";
			remove.TemplateHtml.TemplateText = Html("Removed html");
			remove.TemplatePlainText.MarkupTemplateText = "Removed text";
			remove.TemplateRtf.TemplateText = @"{\rtf1 Removed rtf}";

			var rewrite = new CRuleActionSenderAddressRewrite { RewriteType = CRuleActionSenderAddressRewrite.EnumSenderRewriteType.srtSimpleMapping };
			rewrite.RewriteAddreses.MappedEmails.Add("ann@example.com", "info@example.com");
			rewrite.RewriteAddreses.SimpleMappedEmail = "all@example.com";

			var content = new CRuleActionRemoveContent();
			content.Options.RemovalMode = CRuleActionRemoveContentOptions.EnumRemovalMode.PhraseReplaced;
			content.Options.ReplacementPhrase = "***";
			content.Conditions.Add(new CContentCategoryDesc { Active = true, CategoryName = "Swearing", MinimalScore = 4, SearchLocation = OldSearch.Subject });

			var recipients = new CRuleActionAddRecipients();
			recipients.Recipients.Add(new CRecipientDescOriginalSender());

			var keyword = new CRuleActionRemoveKeyword();
			keyword.Conditions.Add(new CKeywordDesc { Keyword = "urgent", SearchLocation = OldSearch.Message });

			var compress = new Legacy.CRuleActionCompressAttachments { CompressionTreshold = 4096 };
			compress.Exceptions.Add("zip");

			var attach = new CRuleActionAddAttachment { FilesSource = CRuleActionAddAttachment.EnumFilesSource.FromHotFolder, HotFolderPath = @"C:\Hot" };
			attach.FixedPaths.Add(@"C:\terms.pdf");

			return new object[]
			{
				new Settings.Actions.CRuleActionModifySubject { SubjectMarkup = "[External] hello" }, disclaimer, respond, forward, remove, rewrite,
				content, recipients, new CRuleActionRemoveStationery(), keyword,
				new CRuleActionForceEmailFormat { TargetFormat = EnumMailFormat.PureText }, new CRuleActionBlockMessage(), compress, attach
			};
		}

		[Fact]
		public void ConvertsEveryActionOfRule()
		{
			using (var folder = new CSettingsFolder())
			{
				var settings = new Legacy.CSettings();
				settings.Rules.Add(CSettingsFolder.Rule("All actions", EveryAction()));
				string strPath = folder.WriteSettings(settings);

				var trace = new CConversionTrace();
				var result = new CSettingsConverterExchangeRulesPro1().Proceed(strPath, trace, new CListLog());
				var item = Assert.Single(trace);
				Assert.True(item.State == EnumConversionResultState.Success, item.Message);
				var actions = Assert.Single(result.EngineSettings.Rules).Actions;
				Assert.Equal(14, actions.Count);

				Assert.Equal("[External] hello", Assert.IsType<ActionModifySubject>(actions[0]).Template.Content);

				var legacyLayout = Assert.IsType<ActionApplyInsertDisclaimer>(actions[1]).CompositionLayout;
				Assert.Contains("Legacy top", legacyLayout.Html.Top.Content);
				Assert.Contains("Legacy left", legacyLayout.Html.Left.Content);
				Assert.False(legacyLayout.Html.Left.Visible);
				Assert.True(legacyLayout.Html.Top.Options.RemoveExistingDisclaimer);
				Assert.Contains("Legacy bottom", legacyLayout.Rtf.Bottom.Content);
				Assert.True(legacyLayout.Rtf.Bottom.AfterReplyMessage);
				Assert.Equal("Legacy text", legacyLayout.PureText.Top.Content);

				var respond = Assert.IsType<ActionAutoRespond>(actions[2]);
				Assert.Equal(EnumMailFormat.RTF, respond.Format);
				Assert.Equal(new[] { typeof(CRecipientDescOriginalSender), typeof(CRecipientDesc) }, respond.Recipients.Select(recipient => recipient.GetType()));
				Assert.IsType<CSenderDesc>(respond.Sender);
				Assert.False(respond.Options.LoopProtection);
				Assert.Equal(new[] { 3, 2 }, new[] { respond.Options.MaxFrequency, respond.Options.TimeFrequency });
				Assert.Equal(ActionAutoRespond.EnumTimeUnitType.Day, respond.Options.TimeUnit);
				Assert.Equal(Settings.EnumAttachmentFilesSource.HotFolder, respond.Attachments.FilesSource);
				Assert.Equal(@"C:\Replies", respond.Attachments.HotFolderPath);
				Assert.Equal(new[] { @"C:\reply.pdf" }, respond.Attachments.FixedPaths);
				Assert.Equal(EnumOriginalMessageAction.InsertAsReply, respond.OriginalMessageAction);
				Assert.Contains("Thanks for writing", respond.TemplateHtml.Content);
				Assert.Equal("Thanks in text", respond.TemplatePureText.Content);
				Assert.Equal("Re: hello", respond.TemplateSubject.Content);

				var forward = Assert.IsType<ActionForwardMessage2>(actions[3]);
				Assert.Equal("ann@example.com", Assert.Single(forward.Addresses).Address);
				Assert.Equal("Fw: hello", forward.SubjectTemplate.Content);

				var remove = Assert.IsType<Removal>(actions[4]);
				Assert.Equal(Removal.EnumScope.AtLeastCountSplit, remove.Scope);
				Assert.Equal(Removal.EnumProcessingType.Move, remove.ProcessingType);
				Assert.Equal(Removal.EnumNotification.Rtf, remove.Notification);
				Assert.Equal(Removal.EnumIfFileExists.Iterate, remove.IfFileExists);
				Assert.Equal(@"C:\Removed", remove.TargetFolderPath);
				var names = Assert.Single(remove.AttachmentsFilenamesCollection);
				Assert.Equal("Office", names.Name);
				Assert.Equal(new[] { "*.doc", "*.xls" }, names);
				Assert.Equal(5m, remove.AttachmentsSizeDesc.From.Size);
				Assert.True(remove.AttachmentsSizeDesc.From.Enabled);
				Assert.Equal(Size.EnumAttachmentSizeUnit.MegaBytes, remove.AttachmentsSizeDesc.From.Unit);
				Assert.Equal(700m, remove.AttachmentsSizeDesc.To.Size);
				Assert.False(remove.AttachmentsSizeDesc.To.Enabled);
				Assert.Equal(Size.EnumWhatToCheck.Together, remove.AttachmentsSizeDesc.WhatToCheck);
				Assert.Equal("removed file", remove.FilenameTemplate.Content);
				Assert.Contains("Removed html", remove.NotificationTemplateHtml.Content);
				Assert.Equal("Removed text", remove.NotificationTemplatePlainText.Content);
				Assert.Contains("Removed rtf", remove.NotificationTemplateRtf.Content);

				var rewrite = Assert.IsType<ActionSenderAddressRewrite2>(actions[5]);
				Assert.Equal("info@example.com", Assert.Single(rewrite.Addresses, pair => pair.Key == "ann@example.com").Value.Address);
				Assert.Equal("all@example.com", rewrite.DefaultRewrite.Address);
				Assert.True(rewrite.UseDefaultAddress);

				var content = Assert.IsType<ActionRemoveContent>(actions[6]);
				Assert.Equal(ActionRemoveContentOptions.EnumRemovalMode.PhraseReplaced, content.Options.RemovalMode);
				Assert.Equal("***", content.Options.ReplacementPhrase);
				var category = Assert.Single(content.Phrases);
				Assert.True(category.Active);
				Assert.Equal("Swearing", category.CategoryName);
				Assert.Equal(4, category.MinimalScore);
				Assert.Equal(NewSearch.Subject, category.SearchLocation);

				Assert.IsType<CRecipientDescOriginalSender>(Assert.Single(Assert.IsType<ActionAddRecipients>(actions[7]).Recipients));
				Assert.IsType<ActionRemoveStationery>(actions[8]);
				var keyword = Assert.Single(Assert.IsType<ActionRemoveKeyword>(actions[9]).Keywords);
				Assert.Equal("urgent", keyword.Keyword);
				Assert.Equal(NewSearch.Message, keyword.SearchLocation);
				Assert.Equal(EnumMailFormat.PureText, Assert.IsType<ActionForceEmailFormat>(actions[10]).TargetFormat);
				Assert.IsType<ActionBlockMessage>(actions[11]);

				var compress = Assert.IsType<ActionCompressAttachments>(actions[12]);
				Assert.Equal(4096, compress.CompressionTreshold);
				Assert.Equal(new[] { "jpg", "gif", "png", "jpeg", "zip" }, compress.Exceptions);

				var attach = Assert.IsType<ActionAddAttachment>(actions[13]);
				Assert.Equal(Settings.EnumAttachmentFilesSource.HotFolder, attach.FilesSource);
				Assert.Equal(new[] { @"C:\terms.pdf" }, attach.FixedPaths);
				Assert.Equal(@"C:\Hot", attach.HotFolderPath);
			}
		}

		class CUnknownAction : ER.Shared.Settings.IRuleActionDesc { }

		/// <summary>
		/// The ER.Shared disclaimer action, which a settings stream never yields (the binder reads its name as the legacy one);
		/// then an action of no handler gives null, not the previous result.
		/// </summary>
		[Fact]
		public void ConvertsSharedDisclaimerThenNullForUnknownAction()
		{
			var converter = new CActionsConverter();
			var shared = new ER.Shared.Settings.Actions.CRuleActionInsertDisclaimer();
			shared.HtmlTemplates.Bottom.TemplateText = Html("Shared bottom");
			shared.HtmlTemplates.Right.Visible = false;
			shared.RtfTemplates.Top.TemplateText = @"{\rtf1 Shared top}";
			shared.TextTemplates.Bottom.MarkupTemplateText = "Shared text";
			shared.Options.Left.DoNotInsertIfAlreadyExists = true;

			var layout = Assert.IsType<ActionApplyInsertDisclaimer>(converter.Proceed(shared)).CompositionLayout;
			Assert.Contains("Shared bottom", layout.Html.Bottom.Content);
			Assert.False(layout.Html.Right.Visible);
			Assert.True(layout.Html.Left.Options.DoNotInsertIfAlreadyExists);
			Assert.Contains("Shared top", layout.Rtf.Top.Content);
			Assert.Equal("Shared text", layout.PureText.Bottom.Content);
			Assert.Null(converter.Proceed(new CUnknownAction()));
		}

		#endregion

		#region Enum conversions

		[Theory]
		[InlineData(EnumMailFormat.mailFormatHTML, EnumMailFormat.HTML)]
		[InlineData(EnumMailFormat.RawHtml, null)]
		[InlineData(Legacy.EnumOriginalMessageAction.None, EnumOriginalMessageAction.None)]
		[InlineData(Legacy.EnumOriginalMessageAction.InsertAsAttachment, EnumOriginalMessageAction.InsertAsAttachment)]
		[InlineData(LegacyAutoRespond.EnumTimeUnitType.Minute, ActionAutoRespond.EnumTimeUnitType.Minute)]
		[InlineData(LegacyAutoRespond.EnumTimeUnitType.Hour, ActionAutoRespond.EnumTimeUnitType.Hour)]
		[InlineData(LegacyAutoRespond.CAttachmentsSettings.EnumAttachmentsFilesSource.attachSourceFixedFiles, Settings.EnumAttachmentFilesSource.FixedFiles)]
		[InlineData(CRuleActionAddAttachment.EnumFilesSource.Fixed, Settings.EnumAttachmentFilesSource.FixedFiles)]
		[InlineData(CRuleActionRemoveAttachments.EnumScope.scopeAll, Removal.EnumScope.AllAttachments)]
		[InlineData(CRuleActionRemoveAttachments.EnumScope.scopePerSession, Removal.EnumScope.AttachmentsPerSession)]
		[InlineData(CRuleActionRemoveAttachments.EnumProcessingType.Copy, Removal.EnumProcessingType.Copy)]
		[InlineData(CRuleActionRemoveAttachments.EnumProcessingType.RenameExpr, Removal.EnumProcessingType.RenameExpr)]
		[InlineData(CRuleActionRemoveAttachments.EnumNotification.None, Removal.EnumNotification.None)]
		[InlineData(CRuleActionRemoveAttachments.EnumNotification.Html, Removal.EnumNotification.Html)]
		[InlineData(CRuleActionRemoveAttachments.EnumNotification.PlainText, Removal.EnumNotification.PlainText)]
		[InlineData(CRuleActionRemoveAttachments.EnumIfFileExists.Ignore, Removal.EnumIfFileExists.Ignore)]
		[InlineData(CRuleActionRemoveAttachments.EnumIfFileExists.Overwrite, Removal.EnumIfFileExists.Overwrite)]
		[InlineData(CAttachmentsSizeDesc.EnumWhatToCheck.Each, Size.EnumWhatToCheck.Each)]
		[InlineData(CAttachmentsSizeDesc.EnumAttachmentSizePrefix.KiloBytes, Size.EnumAttachmentSizeUnit.KiloBytes)]
		[InlineData(CRuleActionRemoveContentOptions.EnumRemovalMode.PhraseOnly, ActionRemoveContentOptions.EnumRemovalMode.PhraseOnly)]
		[InlineData(CRuleActionRemoveContentOptions.EnumRemovalMode.PhraseParagraphsSentences, ActionRemoveContentOptions.EnumRemovalMode.PhraseParagraphsSentences)]
		[InlineData(OldSearch.All, NewSearch.All)]
		[InlineData(OldSearch.Unknown, NewSearch.All)]
		[InlineData((OldSearch)4, null)]
		public void ConvertsEnum(object legacy, object expected)
		{
			MethodInfo convert = typeof(CConversionExtensions).GetMethod("Convert", new[] { legacy.GetType() });
			Func<object> call = () => convert.Invoke(null, new[] { legacy });
			if (expected == null)
				Assert.Equal("Not supported enum value", Assert.IsType<ArgumentException>(Assert.Throws<TargetInvocationException>(call).InnerException).Message);
			else
				Assert.Equal(expected, call());
		}

		#endregion
	}
}
