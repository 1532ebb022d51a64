// Stand-in for the maker's CalneLia.ER.Settings actions (not available): the legacy rule actions of old settings streams and the new product's actions.
using System;
using System.Collections.Generic;
using Common;
using Common.Placeholders;
using ER.Shared.Settings;
using ER.Shared.Settings.Disclaimers;
using ER.Shared.Settings.Phrases;
using Settings.Filters.Attachments;
using Settings.Phrases;

namespace Settings.Actions
{
	#region Legacy actions

	[Serializable] public class CRecipientDescOriginalSender : IRecipientDesc { }
	[Serializable] public class CSenderDescOriginalRecipient : ISenderDesc { }
	[Serializable] public class CFilePathsList : List<string> { }
	[Serializable] public class CRuleActionBlockMessage : IRuleActionDesc { }
	[Serializable] public class CRuleActionRemoveStationery : IRuleActionDesc { }

	[Serializable]
	public class CRuleActionAddAttachment : IRuleActionDesc
	{
		public enum EnumFilesSource { Fixed, FromHotFolder }

		public EnumFilesSource FilesSource { get; set; }
		public CFilePathsList FixedPaths { get; } = new CFilePathsList();
		public string HotFolderPath { get; set; }
	}

	[Serializable]
	public class CRuleActionForceEmailFormat : IRuleActionDesc
	{
		public EnumMailFormat TargetFormat { get; set; }
	}

	[Serializable]
	public class CRuleActionForwardMessage : IRuleActionDesc
	{
		public CAddressVector Addresses { get; } = new CAddressVector();
		public string SubjectMarkup { get; set; }
	}

	[Serializable]
	public class CRuleActionRemoveKeyword : IRuleActionDesc
	{
		public CKeywordDescContainer Conditions { get; } = new CKeywordDescContainer();
	}

	[Serializable]
	public class CRuleActionAddRecipients : IRuleActionDesc
	{
		public CRecipientDescList Recipients { get; } = new CRecipientDescList();
	}

	[Serializable]
	public class CRuleActionRemoveContentOptions
	{
		public enum EnumRemovalMode { PhraseOnly, PhraseParagraphsSentences, PhraseReplaced }

		public EnumRemovalMode RemovalMode { get; set; }
		public string ReplacementPhrase { get; set; }
	}

	[Serializable]
	public class CRuleActionRemoveContent : IRuleActionDesc
	{
		public CRuleActionRemoveContentOptions Options { get; } = new CRuleActionRemoveContentOptions();
		public CContentCategoryDescContainer Conditions { get; } = new CContentCategoryDescContainer();
	}

	[Serializable]
	public class CRewriteAddressesDesc
	{
		public Dictionary<string, string> MappedEmails { get; } = new Dictionary<string, string>();
		public string SimpleMappedEmail { get; set; }
		public bool UseAlternativeAddress { get; set; }
	}

	[Serializable]
	public class CRuleActionSenderAddressRewrite : IRuleActionDesc
	{
		public enum EnumSenderRewriteType { srtAddressMapping, srtSimpleMapping }

		public CRewriteAddressesDesc RewriteAddreses { get; } = new CRewriteAddressesDesc();
		public EnumSenderRewriteType RewriteType { get; set; }
	}

	[Serializable]
	public class CRuleActionModifySubject : IRuleActionDesc
	{
		public string SubjectMarkup { get; set; }
	}

	#endregion

	#region New actions

	public class ActionBlockMessage { }
	public class ActionRemoveStationery { }

	public class ActionAddAttachment
	{
		public EnumAttachmentFilesSource FilesSource { get; set; }
		public List<string> FixedPaths { get; } = new List<string>();
		public string HotFolderPath { get; set; }
	}

	public class ActionCompressAttachments
	{
		public double CompressionTreshold { get; set; }
		public string[] Exceptions { get; set; }
	}

	public class CAddressForwardMessage
	{
		public CAddressForwardMessage(string strAddress)
		{
			Address = strAddress;
		}

		public string Address { get; private set; }
	}

	public class CAddressesVectorForwardMessage : List<CAddressForwardMessage> { }

	public class ActionForwardMessage2
	{
		public CAddressesVectorForwardMessage Addresses { get; set; }
		public TemplateText SubjectTemplate { get; set; }
	}

	public class ActionRemoveKeyword
	{
		public KeywordDescContainer Keywords { get; set; }
	}

	public class ActionAddRecipients
	{
		public IRecipientDesc[] Recipients { get; set; }
	}

	public class ActionRemoveContentOptions
	{
		public enum EnumRemovalMode { PhraseOnly, PhraseParagraphsSentences, PhraseReplaced }

		public EnumRemovalMode RemovalMode { get; set; }
		public string ReplacementPhrase { get; set; }
	}

	public class ActionRemoveContent
	{
		public ActionRemoveContentOptions Options { get; set; }
		public ContentCategoryDescContainer Phrases { get; set; }
	}

	public enum EnumDisplayNameChange
	{
		None
	}

	public class RewriteMapped
	{
		public RewriteMapped(string strAddress, EnumDisplayNameChange displayNameChange, string strDisplayName)
		{
			Address = strAddress;
			DisplayNameChange = displayNameChange;
			DisplayName = strDisplayName;
		}

		public string Address { get; private set; }
		public EnumDisplayNameChange DisplayNameChange { get; private set; }
		public string DisplayName { get; private set; }
	}

	public class RewriteAddresses2 : Dictionary<string, RewriteMapped> { }

	public class ActionSenderAddressRewrite2
	{
		public RewriteAddresses2 Addresses { get; set; }
		public RewriteMapped DefaultRewrite { get; set; }
		public bool UseDefaultAddress { get; set; }
	}

	public class FilePathsList : List<string> { }

	public class ActionAutoRespond
	{
		public enum EnumTimeUnitType { Minute, Hour, Day }

		public class CRuleActionAutoRespondOptions
		{
			public bool LoopProtection { get; set; }
			public int MaxFrequency { get; set; }
			public int TimeFrequency { get; set; }
			public EnumTimeUnitType TimeUnit { get; set; }
		}

		public class CAttachmentsSettings
		{
			public EnumAttachmentFilesSource FilesSource { get; set; }
			public FilePathsList FixedPaths { get; set; }
			public string HotFolderPath { get; set; }
		}

		public CAttachmentsSettings Attachments { get; set; }
		public EnumMailFormat Format { get; set; }
		public CRuleActionAutoRespondOptions Options { get; set; }
		public EnumOriginalMessageAction OriginalMessageAction { get; set; }
		public IRecipientDesc[] Recipients { get; set; }
		public ISenderDesc Sender { get; set; }
		public TemplateTextHtml TemplateHtml { get; set; }
		public TemplateText TemplatePureText { get; set; }
		public TemplateText TemplateSubject { get; set; }
	}

	public class ActionModifySubject
	{
		public TemplateText Template { get; set; }
	}

	public class ActionApplyInsertDisclaimer
	{
		public CompositionLayout CompositionLayout { get; } = new CompositionLayout();
	}

	#endregion
}

namespace Settings.Actions.RemoveAttachments
{
	[Serializable]
	public class CAttachmentsFilenamesCollection : List<string>
	{
		public string Name { get; set; }
	}

	[Serializable]
	public class CAttachmentsSizeDesc
	{
		public enum EnumAttachmentSizePrefix { KiloBytes, MegaBytes }
		public enum EnumWhatToCheck { Each, Together }

		public long SizeAtLeast { get; set; }
		public long SizeAtMost { get; set; }
		public bool SizeAtLeastEnable { get; set; }
		public bool SizeAtMostEnable { get; set; }
		public EnumAttachmentSizePrefix SizeAtLeastPrefix { get; set; }
		public EnumAttachmentSizePrefix SizeAtMostPrefix { get; set; }
		public EnumWhatToCheck WhatToCheck { get; set; }
	}

	[Serializable]
	public class CAttachmentDirectoryTreeItemDesc
	{
		public string Markup { get; set; }
	}

	[Serializable]
	public class CAttachmentDirectoryTreeTemplateDesc : List<CAttachmentDirectoryTreeItemDesc> { }

	[Serializable]
	public class CFilenameTemplateDesc
	{
		public string FilenameMarkup { get; set; }
	}

	[Serializable]
	public class CRuleActionRemoveAttachments : IRuleActionDesc
	{
		public enum EnumIfFileExists { Ignore, Overwrite, Rename }
		public enum EnumNotification { None, Html, PlainText, Rtf }
		public enum EnumProcessingType { Copy, Move, RenameExpr }
		public enum EnumScope { scopeAll, scopeAllSub, scopePerSession }

		public List<CAttachmentsFilenamesCollection> AttachmentsFilenamesCollection { get; } = new List<CAttachmentsFilenamesCollection>();
		public CAttachmentsSizeDesc AttachmentsSizeDesc { get; } = new CAttachmentsSizeDesc();
		public CAttachmentDirectoryTreeTemplateDesc DirectoryTreeTemplate { get; } = new CAttachmentDirectoryTreeTemplateDesc();
		public EnumIfFileExists IfFileExists { get; set; }
		public EnumNotification Notification { get; set; }
		public EnumProcessingType ProcessingType { get; set; }
		public EnumScope Scope { get; set; }
		public string TargetFolderPath { get; set; }
		public CFilenameTemplateDesc FilenameTemplate { get; } = new CFilenameTemplateDesc();
		public CDisclaimerTemplateDescHtml TemplateHtml { get; } = new CDisclaimerTemplateDescHtml();
		public CDisclaimerTemplateDescText TemplatePlainText { get; } = new CDisclaimerTemplateDescText();
		public CDisclaimerTemplateDescRtf TemplateRtf { get; } = new CDisclaimerTemplateDescRtf();
	}

	public class ActionRemoveAttachments
	{
		public enum EnumIfFileExists { Ignore, Overwrite, Iterate }
		public enum EnumNotification { None, Html, PlainText, Rtf }
		public enum EnumProcessingType { Copy, Move, RenameExpr }
		public enum EnumScope { AllAttachments, AtLeastCountSplit, AttachmentsPerSession }

		public AttachmentsFilenamesCollectionsArray AttachmentsFilenamesCollection { get; set; } = new AttachmentsFilenamesCollectionsArray();
		public AttachmentsSizeDesc AttachmentsSizeDesc { get; set; }
		public IPlaceholderDesc[] DirectoryTreeTemplate { get; set; }
		public EnumIfFileExists IfFileExists { get; set; }
		public EnumNotification Notification { get; set; }
		public EnumProcessingType ProcessingType { get; set; }
		public EnumScope Scope { get; set; }
		public string TargetFolderPath { get; set; }
		public TemplateText FilenameTemplate { get; set; }
		public TemplateTextHtml NotificationTemplateHtml { get; set; }
		public TemplateText NotificationTemplatePlainText { get; set; }
		public TemplateText NotificationTemplateRtf { get; set; }
	}
}
