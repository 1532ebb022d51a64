// Stand-in for the maker's ER.Shared.Settings library (not available): the legacy rule model and disclaimer templates that old settings streams hold.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Common;

namespace ER.Shared.Settings
{
	#region Rules

	public interface IRuleActionDesc
	{
	}

	public interface IRuleConditionDesc
	{
	}

	[Serializable]
	public class CRuleConditionsContainer : List<IRuleConditionDesc>
	{
		public bool AndMode { get; set; } = true;
	}

	[Serializable]
	public class CRuleConditionsGroup : List<IRuleConditionDesc>, IRuleConditionDesc
	{
		public bool AndMode { get; set; } = true;
	}

	[Serializable]
	public class CRuleActionsContainer : List<IRuleActionDesc>
	{
	}

	[Serializable]
	public class CRuleProcessingOptions
	{
	}

	[Serializable]
	public class CRuleDateRange
	{
	}

	[Serializable]
	public class CRuleDateRangesList : List<CRuleDateRange>
	{
	}

	[Serializable]
	public class CRuleDesc
	{
		private string m_strID = Guid.NewGuid().ToString();
		private CRuleConditionsContainer m_conditions = new CRuleConditionsContainer();
		private CRuleActionsContainer m_actions = new CRuleActionsContainer();
		private CRuleProcessingOptions m_processingOptions = new CRuleProcessingOptions();
		private CRuleDateRangesList m_dateRanges = new CRuleDateRangesList();

		[NonSerialized]
		private CDirtyIndicator m_dirtyIndicator;

		public string Name { get; set; }

		public string ID
		{
			get { return m_strID; }
		}

		public CRuleConditionsContainer Conditions
		{
			get { return m_conditions; }
		}

		public CRuleActionsContainer Actions
		{
			get { return m_actions; }
		}

		public CDirtyIndicator DirtyIndicator
		{
			get { return m_dirtyIndicator; }
			set { m_dirtyIndicator = value; }
		}
	}

	public class CRuleStub
	{
		public CRuleStub(CRuleDesc rule)
		{
			Name = rule.Name;
			ID = rule.ID;
		}

		public string Name { get; private set; }
		public string ID { get; private set; }
	}

	public class CSerializationAdditionalData
	{
		public CSerializationAdditionalData(string strDataFilePath)
		{
			DataFilePath = strDataFilePath;
		}

		public string DataFilePath { get; private set; }
		public CSettingsVersion Version { get; set; }
	}

	#endregion

	#region Descriptions

	public interface IDescriptionPart
	{
		string Text { get; }
	}

	public class CDescriptionPartText : IDescriptionPart
	{
		public CDescriptionPartText(string strText)
		{
			Text = strText;
		}

		public string Text { get; private set; }
	}

	public class CDescriptionPartLink : IDescriptionPart
	{
		public CDescriptionPartLink(string strText, object owner)
		{
			Text = strText;
		}

		public string Text { get; private set; }
	}

	public class CDescription : List<IDescriptionPart>
	{
	}

	#endregion

	#region Disclaimer templates

	[Serializable]
	public class CDisclaimerTemplateDescHtml
	{
		[NonSerialized]
		private CDirtyIndicator m_dirtyIndicator;

		public string TemplateText { get; set; }
		public string TemplateFilePath { get; set; }
		public bool Visible { get; set; } = true;

		public CDirtyIndicator DirtyIndicator
		{
			get { return m_dirtyIndicator; }
			set { m_dirtyIndicator = value; }
		}

		public void CopyFrom(CDisclaimerTemplateDescHtml other)
		{
			TemplateText = other.TemplateText;
			TemplateFilePath = other.TemplateFilePath;
			Visible = other.Visible;
		}
	}

	[Serializable]
	public class CDisclaimerTemplateDescText
	{
		[NonSerialized]
		private CDirtyIndicator m_dirtyIndicator;

		public string MarkupTemplateText { get; set; }
		public string ParserReadyTemplateText { get; set; }
		public bool Visible { get; set; } = true;

		public CDirtyIndicator DirtyIndicator
		{
			get { return m_dirtyIndicator; }
			set { m_dirtyIndicator = value; }
		}
	}

	[Serializable]
	public class CDisclaimerTemplateDescRtf
	{
		[NonSerialized]
		private CDirtyIndicator m_dirtyIndicator;

		public string TemplateText { get; set; }
		public bool Visible { get; set; } = true;

		public CDirtyIndicator DirtyIndicator
		{
			get { return m_dirtyIndicator; }
			set { m_dirtyIndicator = value; }
		}
	}

	[Serializable]
	public class CDisclaimerTemplatesHtml
	{
		public CDisclaimerTemplateDescHtml Top { get; } = new CDisclaimerTemplateDescHtml();
		public CDisclaimerTemplateDescHtml Bottom { get; } = new CDisclaimerTemplateDescHtml();
		public CDisclaimerTemplateDescHtml Left { get; } = new CDisclaimerTemplateDescHtml();
		public CDisclaimerTemplateDescHtml Right { get; } = new CDisclaimerTemplateDescHtml();
	}

	[Serializable]
	public class CDisclaimerTemplatesPureText
	{
		public CDisclaimerTemplateDescText Top { get; } = new CDisclaimerTemplateDescText();
		public CDisclaimerTemplateDescText Bottom { get; } = new CDisclaimerTemplateDescText();
	}

	[Serializable]
	public class CDisclaimerTemplatesRTF
	{
		public CDisclaimerTemplateDescRtf Top { get; } = new CDisclaimerTemplateDescRtf();
		public CDisclaimerTemplateDescRtf Bottom { get; } = new CDisclaimerTemplateDescRtf();
	}

	/// <summary>
	/// Copies the local images that HTML templates reference into an images folder and points their src at the copy
	/// (relative to the template's folder, which holds the images folder).
	/// </summary>
	public class CDisclaimerTemplateHtmlImagesHarvester
	{
		public static readonly string ImagesFolderName = "Images";

		private string m_strImagesFolderPath;
		private List<CDisclaimerTemplateDescHtml> m_listTemplates = new List<CDisclaimerTemplateDescHtml>();
		private static readonly Regex m_regexSource = new Regex("(?<=<img[^>]*?src\\s*=\\s*[\"'])[^\"']*(?=[\"'])", RegexOptions.IgnoreCase);

		public CDisclaimerTemplateHtmlImagesHarvester(string strImagesFolderPath)
		{
			m_strImagesFolderPath = strImagesFolderPath;
		}

		public void AddTemplate(CDisclaimerTemplateDescHtml template)
		{
			m_listTemplates.Add(template);
		}

		public void Proceed()
		{
			foreach (var template in m_listTemplates)
			{
				if (string.IsNullOrEmpty(template.TemplateText))
					continue;
				string strBaseDir = string.IsNullOrEmpty(template.TemplateFilePath) ? null : Path.GetDirectoryName(template.TemplateFilePath);
				template.TemplateText = m_regexSource.Replace(template.TemplateText, match => CopyImage(match.Value, strBaseDir));
			}
		}

		private string CopyImage(string strSource, string strBaseDir)
		{
			if (Regex.IsMatch(strSource, "^(https?:|data:|cid:)", RegexOptions.IgnoreCase))
				return strSource;
			string strPath = Regex.Replace(strSource, "^file:/{2,3}", "", RegexOptions.IgnoreCase);
			if (!Path.IsPathRooted(strPath) && strBaseDir != null)
				strPath = Path.Combine(strBaseDir, strPath);
			if (!File.Exists(strPath))
				return strSource;
			string strFileName = Path.GetFileName(strPath);
			string strCopyPath = Path.Combine(m_strImagesFolderPath, strFileName);
			if (!string.Equals(Path.GetFullPath(strPath), Path.GetFullPath(strCopyPath), StringComparison.OrdinalIgnoreCase))
				File.Copy(strPath, strCopyPath, true);
			return ImagesFolderName + "/" + strFileName;
		}
	}

	#endregion
}
