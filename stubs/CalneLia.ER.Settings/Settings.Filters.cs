// Stand-in for the maker's CalneLia.ER.Settings filters, conditions and phrases (not available): legacy conditions and phrases of old settings streams and the new product's filters and phrases.
using System;
using System.Collections.Generic;
using ER.Shared.Settings;
using ER.Shared.Settings.Conversion;
using ER.Shared.Settings.Filters;
using Settings.Actions.RemoveAttachments;

namespace Settings.Filters
{
	using Settings.Filters.Attachments;
	using Settings.Phrases;

	public enum EnumMessageDirection
	{
		Internal,
		External,
		Inbound
	}

	public class FilterAttachments : Filter
	{
		public enum EnumAttachmentFilter { Allowed, AllowedNoEmbedded, Restricted, RestrictedNoEmbedded }

		public EnumAttachmentFilter AtachmentFilterType { get; set; }
		public AttachmentsFilenamesCollectionsArray FilenameCollection { get; set; }
		public AttachmentsSizeDesc SizeDesc { get; set; }
	}

	public class FilterFindKeyword : Filter
	{
		public class Keyword
		{
			public bool RemoveFromMessage { get; set; }
			public string Value { get; set; }
		}

		public Keyword[] Keywords { get; set; }
		public EnumTextSearchLocation Location { get; set; }
	}

	public class FilterFindContent : Filter
	{
		public List<ContentCategoryDesc> Categories { get; } = new List<ContentCategoryDesc>();
		public EnumTextSearchLocation Location { get; set; }
	}

	public class FilterMessageDirection : Filter
	{
		public EnumMessageDirection Value { get; set; }
	}

	public class FilterMessageType : Filter
	{
		public global::Common.EnumMessageType MessageType { get; set; }
	}
}

namespace Settings.Filters.Attachments
{
	public class AttachmentsFilenamesCollection : List<string>
	{
		public AttachmentsFilenamesCollection(string strName, IEnumerable<string> fileNames) : base(fileNames)
		{
			Name = strName;
		}

		public string Name { get; private set; }
	}

	public class AttachmentsFilenamesCollectionsArray : List<AttachmentsFilenamesCollection>
	{
	}

	public class AttachmentsSizeDesc
	{
		public enum EnumAttachmentSizeUnit { KiloBytes, MegaBytes }
		public enum EnumWhatToCheck { Each, Together }

		public class SizeDesc
		{
			public SizeDesc(decimal dSize)
			{
				Size = dSize;
			}

			public decimal Size { get; private set; }
			public bool Enabled { get; set; }
			public EnumAttachmentSizeUnit Unit { get; set; }
		}

		public SizeDesc From { get; set; }
		public SizeDesc To { get; set; }
		public EnumWhatToCheck WhatToCheck { get; set; }
	}
}

namespace Settings.Phrases
{
	[Flags]
	public enum EnumTextSearchLocation
	{
		Subject = 1,
		Body = 2,
		Message = Body,
		All = Subject | Body
	}

	public class KeywordDesc
	{
		public string Keyword { get; set; }
		public EnumTextSearchLocation SearchLocation { get; set; }
	}

	public class KeywordDescContainer : List<KeywordDesc> { }

	public class ContentCategoryDesc
	{
		public bool Active { get; set; }
		public string CategoryName { get; set; }
		public int MinimalScore { get; set; }
		public EnumTextSearchLocation SearchLocation { get; set; }
	}

	public class ContentCategoryDescContainer : List<ContentCategoryDesc> { }

	[Serializable]
	public class CContentCategoryDesc
	{
		public bool Active { get; set; }
		public string CategoryName { get; set; }
		public int MinimalScore { get; set; }
		public ER.Shared.Settings.Phrases.EnumTextSearchLocation SearchLocation { get; set; }
	}

	[Serializable]
	public class CContentCategoryDescContainer
	{
		private Dictionary<string, CContentCategoryDesc> m_categories = new Dictionary<string, CContentCategoryDesc>();

		public void Add(CContentCategoryDesc category)
		{
			m_categories[category.CategoryName] = category;
		}

		public IEnumerable<CContentCategoryDesc> Values
		{
			get { return m_categories.Values; }
		}
	}

	[Serializable]
	public class CPhrase
	{
		public CPhrase(string strText)
		{
			Text = strText;
		}

		public string Text { get; private set; }
	}

	[Serializable]
	public class CPhrasesContainer : List<CPhrase>
	{
		public string Name { get; set; }
		public bool ContainsOffensiveLanguage { get; set; }
	}

	[Serializable]
	public class CPhrasesDatabase : List<CPhrasesContainer> { }

	public class PhrasesContainer : List<Phrase>
	{
		public PhrasesContainer(string strName)
		{
			Name = strName;
		}

		public string Name { get; private set; }
		public bool ContainsOffensiveLanguage { get; set; }
	}

	public class PhrasesDatabase : List<PhrasesContainer> { }
}

namespace Settings.Conditions
{
	using ER.Shared.Settings.Phrases;

	[Flags]
	public enum EnumMessageType
	{
		Plain = 1,
		RTF = 2,
		HTML = 4,
		MHTML = 8
	}

	[Serializable]
	public class CRuleConditionMessageDirection : IRuleConditionDesc
	{
		public bool IsInternalMessage { get; set; }
		public bool IsOutgoingMessage { get; set; }
		public bool IsIncomingMessage { get; set; }
	}

	[Serializable]
	public class CRuleConditionMessageType : IRuleConditionDesc
	{
		public EnumMessageType MessageType { get; set; }
	}

	[Serializable]
	public class CRuleConditionAttachments : IRuleConditionDesc
	{
		public enum EnumAttachmentFilter { Allowed, AllowedNoEmbedded, Restricted, RestrictedNoEmbedded }

		public EnumAttachmentFilter AtachmentFilterType { get; set; }
		public List<CAttachmentsFilenamesCollection> FilenameCollection { get; } = new List<CAttachmentsFilenamesCollection>();
		public CAttachmentsSizeDesc SizeDesc { get; } = new CAttachmentsSizeDesc();
	}

	[Serializable]
	public class CRuleConditionFindContent : IRuleConditionDesc
	{
		public Settings.Phrases.CContentCategoryDescContainer Conditions { get; } = new Settings.Phrases.CContentCategoryDescContainer();
	}
}
