// Stand-in for the maker's ER.Shared.Settings.Actions and .Disclaimers libraries (not available): disclaimer options and the new composition layouts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common;
using ER.Shared.Placeholders;

namespace ER.Shared.Settings.Actions
{
	[Serializable]
	public class CDisclaimerOptionsCommon
	{
		public bool DoNotInsertIfAlreadyExists { get; set; }
		public bool RemoveExistingDisclaimer { get; set; }
	}

	[Serializable]
	public class CDisclaimerOptionsBottom : CDisclaimerOptionsCommon
	{
		[Serializable]
		public enum EnumInsertOption
		{
			InsertAtBottom,
			InsertAfterConversationMessage
		}

		public EnumInsertOption InsertOptions { get; set; }
	}

	[Serializable]
	public class CDisclaimerOptionsSet
	{
		public CDisclaimerOptionsCommon Top { get; } = new CDisclaimerOptionsCommon();
		public CDisclaimerOptionsBottom Bottom { get; } = new CDisclaimerOptionsBottom();
		public CDisclaimerOptionsCommon Left { get; } = new CDisclaimerOptionsCommon();
		public CDisclaimerOptionsCommon Right { get; } = new CDisclaimerOptionsCommon();
	}

	[Serializable]
	public class CRuleActionInsertDisclaimer : IRuleActionDesc
	{
		public CDisclaimerTemplatesHtml HtmlTemplates { get; } = new CDisclaimerTemplatesHtml();
		public CDisclaimerTemplatesPureText TextTemplates { get; } = new CDisclaimerTemplatesPureText();
		public CDisclaimerTemplatesRTF RtfTemplates { get; } = new CDisclaimerTemplatesRTF();
		public CDisclaimerOptionsSet Options { get; } = new CDisclaimerOptionsSet();
	}

	public class CRuleActionModifySubject
	{
		public enum EnumEditSubjectPosition
		{
			Append,
			Prepend,
			Replace
		}
	}

	public class ActionForceEmailFormat
	{
		public EnumMailFormat TargetFormat { get; set; }
	}
}

namespace ER.Shared.Settings.Disclaimers
{
	public class TemplateText
	{
		public PlaceholdersCollection Placeholders { get; } = new PlaceholdersCollection();
		public string Content { get; set; }
	}

	public class CompositionImage
	{
		public string FileName { get; set; }
		public byte[] Data { get; set; }
	}

	/// <summary>
	/// The images of a layout: each one with its bytes, named by a file name unique in the layout.
	/// </summary>
	public class CompositionImages : IEnumerable<CompositionImage>
	{
		private List<CompositionImage> m_listImages = new List<CompositionImage>();

		public CompositionImage Add(string strFilePath)
		{
			byte[] data = File.ReadAllBytes(strFilePath);
			string strName = Path.GetFileNameWithoutExtension(strFilePath);
			string strExtension = Path.GetExtension(strFilePath);
			string strFileName = strName + strExtension;
			for (int i = 1; m_listImages.Any(image => string.Equals(image.FileName, strFileName, StringComparison.OrdinalIgnoreCase)); i++)
			{
				var existing = m_listImages.First(image => string.Equals(image.FileName, strFileName, StringComparison.OrdinalIgnoreCase));
				if (existing.Data.SequenceEqual(data))
					return existing;
				strFileName = string.Format("{0}({1}){2}", strName, i, strExtension);
			}
			var imageNew = new CompositionImage { FileName = strFileName, Data = data };
			m_listImages.Add(imageNew);
			return imageNew;
		}

		public IEnumerator<CompositionImage> GetEnumerator()
		{
			return m_listImages.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public class CompositionPartOptions
	{
		public bool DoNotInsertIfAlreadyExists { get; set; }
		public bool RemoveExistingDisclaimer { get; set; }
	}

	public class CompositionPart
	{
		public string Content { get; set; }
		public bool Visible { get; set; }
		public CompositionPartOptions Options { get; } = new CompositionPartOptions();
	}

	public class CompositionPartBottom : CompositionPart
	{
		public bool AfterReplyMessage { get; set; }
	}

	public class CompositionLayoutHtml
	{
		public PlaceholdersCollection Placeholders { get; } = new PlaceholdersCollection();
		public CompositionImages Images { get; } = new CompositionImages();
		public CompositionPart Top { get; } = new CompositionPart();
		public CompositionPartBottom Bottom { get; } = new CompositionPartBottom();
		public CompositionPart Left { get; } = new CompositionPart();
		public CompositionPart Right { get; } = new CompositionPart();
	}

	public class CompositionLayoutPureText
	{
		public PlaceholdersCollection Placeholders { get; } = new PlaceholdersCollection();
		public CompositionPart Top { get; } = new CompositionPart();
		public CompositionPartBottom Bottom { get; } = new CompositionPartBottom();
	}

	public class CompositionLayoutRtf
	{
		public PlaceholdersCollection Placeholders { get; } = new PlaceholdersCollection();
		public CompositionPart Top { get; } = new CompositionPart();
		public CompositionPartBottom Bottom { get; } = new CompositionPartBottom();
	}

	public class CompositionLayout
	{
		public CompositionLayoutHtml Html { get; set; }
		public CompositionLayoutPureText PureText { get; set; }
		public CompositionLayoutRtf Rtf { get; set; }
	}
}
