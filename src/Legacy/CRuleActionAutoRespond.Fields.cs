/*
 * Declares only the stored state of a legacy auto-respond rule action, with no logic: identifier,
 * dirty indicator, data folder, reply bodies as HTML, text and RTF templates, subject, format,
 * recipients, sender and original-message action. The nested options add a loop-protection flag,
 * two integers and a minute, hour or day unit. The nested attachment settings hold either fixed
 * paths or a hot folder path, chosen by the source enum.
 */
using System;
using ER.Shared.Settings;
using Common;

namespace Legacy
{
	public partial class CRuleActionAutoRespond
	{
		[Serializable]
		public enum EnumTimeUnitType
		{
			Minute,
			Hour,
			Day
		}

		private string m_strID;
		private CDirtyIndicator m_dirtyIndicator;
		private string m_strDataDirName;
		private string m_strDataDirPath;
		private CDisclaimerTemplateDescHtml m_templateHtml;
		private CDisclaimerTemplateDescText m_templatePureText;
		private CDisclaimerTemplateDescRtf m_templateRtf;
		private string m_strSubjectTemplate;
		private string m_strSubjectMarkup;
		private EnumMailFormat m_format;
		private CAttachmentsSettings m_attachments;
		private CRuleActionAutoRespondOptions m_options;
		private CRecipientDescList m_recipients;
		private ISenderDesc m_sender;
		private EnumOriginalMessageAction m_enumOriginalMsgAction;

		public partial class CRuleActionAutoRespondOptions
		{
			private bool m_bLoopProtection;
			private int m_iMaxFrequency;
			private int m_iTimeFrequency;
			private EnumTimeUnitType m_enumTimeUnit;
		}

		public partial class CAttachmentsSettings
		{
			[Serializable]
			public enum EnumAttachmentsFilesSource
			{
				attachSourceFixedFiles,
				attachSourceHotFolder
			}

			private Settings.Actions.CFilePathsList m_fixedPaths;
			private string m_strHotFolderPath;
			private EnumAttachmentsFilesSource m_filesSource;
		}
	}
}
