/*
 * Holds the settings of an auto-respond rule action: the subject, HTML, RTF and plain-text message
 * templates, recipients, sender, attachments, rate options and what to do with the original
 * message. Serialization has two modes, picked by the StreamingContext. When it carries a
 * CSerializationAdditionalData, template bodies and the subject markup go to text files in a
 * per-action folder beside the data file, and only the other settings go into the
 * SerializationInfo. Otherwise everything goes into the SerializationInfo. Property setters mark
 * the shared dirty indicator, and the folder name is derived from the ID.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using C2Common;
using ER.Shared.Settings;
using Common;

namespace Legacy
{
	public enum EnumC2LogFileLevel
	{
		levelNormal,
		levelDetailed
	}
	/// <summary>
	/// Stored in OriginalMessageAction; serialized only from format version 2 onward.
	/// </summary>
	[Serializable] public enum EnumOriginalMessageAction
	{
		None,
		InsertAsAttachment,
		InsertAsReply
	}

	[Serializable] public enum EnumSiuUsersScope
	{
		UpdateForAll,
		UpdateForScopeUsers,
		UpdateExceptUsers
	}

	[Serializable]
	public partial class CRuleActionAutoRespond : ER.Shared.Settings.IRuleActionDesc, IDirtyIndicatorHost, ISerializable
	{
		/// <summary>
		/// New actions default to HTML format, with the original sender as the only recipient and
		/// the original recipient as sender.
		/// </summary>
		public CRuleActionAutoRespond()
		{
			m_strID = Guid.NewGuid().ToString();
			m_dirtyIndicator = new CDirtyIndicator();

			m_strDataDirName = string.Empty;
			m_strDataDirPath = string.Empty;
			m_templateHtml = new CDisclaimerTemplateDescHtml();
			m_templatePureText = new CDisclaimerTemplateDescText();
			m_templateRtf = new CDisclaimerTemplateDescRtf();
			m_strSubjectTemplate = "";
			m_strSubjectMarkup = "";

			m_format = EnumMailFormat.mailFormatHTML;
			m_attachments = new CAttachmentsSettings();
			m_options = new CRuleActionAutoRespondOptions();

			m_recipients = new CRecipientDescList();
			m_recipients.Add(new Settings.Actions.CRecipientDescOriginalSender());
			m_sender = new Settings.Actions.CSenderDescOriginalRecipient();

			// Must follow the ID assignment because ID reads m_strID; yields "AutoResponder-"
			// followed by the new GUID.
			m_strDataDirName = string.Format("AutoResponder-{0}", ID);
		}

		public string DisplayName
		{
			get { return "Auto respond"; }
		}
		public CDescription Description
		{
			get
			{
				CDescription descriptionRet = new CDescription();
				descriptionRet.Add(new CDescriptionPartText("Auto respond with"));
				// The middle part is a link bound to this action, between two plain text parts.
				descriptionRet.Add(new CDescriptionPartLink("defined", this));
				descriptionRet.Add(new CDescriptionPartText("message"));

				return descriptionRet;
			}
		}
		public CDirtyIndicator DirtyIndicator
		{
			get { return m_dirtyIndicator; }
			// Hands the same indicator to the three templates so their edits mark this action
			// dirty as well.
			set
			{
				m_dirtyIndicator = value;
				m_templateHtml.DirtyIndicator = value;
				m_templatePureText.DirtyIndicator = value;
				m_templateRtf.DirtyIndicator = value;
			}
		}

		#region Serialization

		/// <summary>
		/// Every field is first given a default, so a value the chosen path doesn't read keeps a
		/// valid state, e.g. the data folder path for binary data older than version 3. The fresh
		/// GUID is replaced by the stored ID on both paths.
		/// </summary>
		public CRuleActionAutoRespond(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			m_strID = Guid.NewGuid().ToString();

			m_dirtyIndicator = new CDirtyIndicator();
			m_strDataDirName = string.Empty;
			m_strDataDirPath = string.Empty;
			m_templateHtml = new CDisclaimerTemplateDescHtml();
			m_templatePureText = new CDisclaimerTemplateDescText();
			m_templateRtf = new CDisclaimerTemplateDescRtf();
			m_strSubjectTemplate = "";
			m_strSubjectMarkup = "";

			m_format = EnumMailFormat.mailFormatHTML;
			m_attachments = new CAttachmentsSettings();
			m_options = new CRuleActionAutoRespondOptions();	

			// This must match the context used by GetObjectData, since the two modes write
			// different key sets.
			CSerializationAdditionalData siData = context.Context as CSerializationAdditionalData;
			if (siData != null)
				DeserializeFromDisk(info, siData);
			else
				DeserializeFromBinaryData(info);
		}

		/// <summary>
		/// Reads the full state written by SerializeToBinaryData, including the template objects
		/// themselves. Version 1 data lacks OriginalMessageAction, which then keeps its field
		/// default; version 3 adds the folder path and HTML template path.
		/// </summary>
		private void DeserializeFromBinaryData(System.Runtime.Serialization.SerializationInfo info)
		{
			// The version is stored as an Int32 and widened to long here.
			long iVersion = info.GetInt32("version");

			m_strID = info.GetString("ID");
			m_strDataDirName = info.GetString("DataDirName");
			m_strSubjectTemplate = info.GetString("Subject");
			m_strSubjectMarkup = info.GetString("SubjectMarkup");

			m_format = (EnumMailFormat)info.GetValue("Format", typeof(EnumMailFormat));
			m_templateHtml = info.GetValue("TemplateHtml", typeof(CDisclaimerTemplateDescHtml)) as CDisclaimerTemplateDescHtml;
			m_templateRtf = info.GetValue("TemplateRtf", typeof(CDisclaimerTemplateDescRtf)) as CDisclaimerTemplateDescRtf;
			m_templatePureText = info.GetValue("TemplatePureText", typeof(CDisclaimerTemplateDescText)) as CDisclaimerTemplateDescText;

			m_recipients = info.GetValue("Recipients", typeof(CRecipientDescList)) as CRecipientDescList;
			m_sender = info.GetValue("Sender", typeof(ISenderDesc)) as ISenderDesc;

			m_attachments = info.GetValue("Attachments", typeof(CAttachmentsSettings)) as CAttachmentsSettings;
			m_options = info.GetValue("Options", typeof(CRuleActionAutoRespondOptions)) as CRuleActionAutoRespondOptions;

			if (iVersion >= 2)
			{
				m_enumOriginalMsgAction = (EnumOriginalMessageAction)info.GetValue("OriginalMessageAction", typeof(EnumOriginalMessageAction));
			}

			if(iVersion >= 3)
			{
				m_strDataDirPath = SafeDeserializeString(info, "DataDirPath");
				// Overrides whatever path came with the deserialized HTML template using the
				// top-level copy.
				m_templateHtml.TemplateFilePath = SafeDeserializeString(info, "HtmlTemplatePathTop");
			}
		}

		/// <summary>
		/// Any exception from GetString, such as a missing entry, yields an empty string instead of
		/// failing the whole deserialization.
		/// </summary>
		private string SafeDeserializeString(System.Runtime.Serialization.SerializationInfo info, string strVariableName)
		{
			try
			{
				return info.GetString(strVariableName);
			}
			catch{}
			return string.Empty;
		}

		/// <summary>
		/// The SerializationInfo holds only the non-template settings here; template texts and
		/// subject markup are read from files, so a missing file throws out of the constructor. The
		/// template objects are the fresh ones created by the constructor, with only their text
		/// filled in.
		/// </summary>
		private void DeserializeFromDisk(System.Runtime.Serialization.SerializationInfo info, CSerializationAdditionalData serializationData)
		{
			long iVersion = info.GetInt32("version");

			m_strID = info.GetString("ID");
			m_strDataDirName = info.GetString("DataDirName");
			m_strSubjectTemplate = info.GetString("Subject");

			m_format = (EnumMailFormat)info.GetValue("Format", typeof(EnumMailFormat));

			m_recipients = info.GetValue("Recipients", typeof(CRecipientDescList)) as CRecipientDescList;
			m_sender = info.GetValue("Sender", typeof(ISenderDesc)) as ISenderDesc;

			m_attachments = info.GetValue("Attachments", typeof(CAttachmentsSettings)) as CAttachmentsSettings;
			m_options = info.GetValue("Options", typeof(CRuleActionAutoRespondOptions)) as CRuleActionAutoRespondOptions;

			if (iVersion >= 2)
			{
				m_enumOriginalMsgAction = (EnumOriginalMessageAction)info.GetValue("OriginalMessageAction", typeof(EnumOriginalMessageAction));
			}

			// The folder sits beside the data file, e.g. data file C:\cfg\rules.dat and name
			// AutoResponder-X give C:\cfg\AutoResponder-X.
			m_strDataDirPath = System.IO.Path.GetDirectoryName(serializationData.DataFilePath);
			m_strDataDirPath = System.IO.Path.Combine(m_strDataDirPath, m_strDataDirName);

			string strFilePath;

			strFilePath = System.IO.Path.Combine(m_strDataDirPath, "template.html");
			// Only the HTML template also records where its text was loaded from.
			using (StreamReader sr = new StreamReader(strFilePath))
			{
				m_templateHtml.TemplateText = sr.ReadToEnd();
				m_templateHtml.TemplateFilePath = strFilePath;
			}

			strFilePath = System.IO.Path.Combine(m_strDataDirPath, "template.rtf");
			using (StreamReader sr = new StreamReader(strFilePath))
				m_templateRtf.TemplateText = sr.ReadToEnd();

			strFilePath = System.IO.Path.Combine(m_strDataDirPath, "template.txt");
			// The plain-text template has two files: the markup text and a parser-ready text
			// stored as template.txt.dat.
			using (StreamReader sr = new StreamReader(strFilePath))
				m_templatePureText.MarkupTemplateText = sr.ReadToEnd();

			strFilePath = System.IO.Path.Combine(m_strDataDirPath, "template.txt.dat");
			using (StreamReader sr = new StreamReader(strFilePath))
				m_templatePureText.ParserReadyTemplateText = sr.ReadToEnd();

			strFilePath = System.IO.Path.Combine(m_strDataDirPath, "SubjectMarkup.txt");
			using (StreamReader sr = new StreamReader(strFilePath))
				m_strSubjectMarkup = sr.ReadToEnd();

		}

		public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			CSerializationAdditionalData siData = context.Context as CSerializationAdditionalData;
			if (siData != null)
				SerializeToDisk(info, siData);
			else
				SerializeToBinaryData(info);
		}

		/// <summary>
		/// Writes version 3 keys; the key names must stay in step with DeserializeFromBinaryData.
		/// </summary>
		private void SerializeToBinaryData(System.Runtime.Serialization.SerializationInfo info)
		{
			info.AddValue("version", 3);
			info.AddValue("ID", m_strID);
			info.AddValue("DataDirName", m_strDataDirName);
			info.AddValue("DataDirPath", m_strDataDirPath);
			info.AddValue("Subject", m_strSubjectTemplate);
			info.AddValue("SubjectMarkup", m_strSubjectMarkup);
			info.AddValue("Format", m_format);
			info.AddValue("TemplateHtml", m_templateHtml);
			info.AddValue("TemplateRtf", m_templateRtf);
			info.AddValue("TemplatePureText", m_templatePureText);
			info.AddValue("Recipients", m_recipients);
			info.AddValue("Sender", m_sender);
			info.AddValue("Attachments", m_attachments);
			info.AddValue("Options", m_options);
			info.AddValue("OriginalMessageAction", m_enumOriginalMsgAction);
			// Duplicates the HTML template path at the top level so the reader can fetch it with
			// SafeDeserializeString.
			info.AddValue("HtmlTemplatePathTop", m_templateHtml.TemplateFilePath);
		}

		/// <summary>
		/// Apart from filling the SerializationInfo, this recomputes m_strDataDirPath and the HTML
		/// template path on the instance. The folders are created before any file is written. The
		/// image harvester runs on the HTML template before template.html is written, so any change
		/// Proceed makes to the template text is included.
		/// </summary>
		private void SerializeToDisk(System.Runtime.Serialization.SerializationInfo info, CSerializationAdditionalData serializationData)
		{
			info.AddValue("version", 3);
			info.AddValue("ID", m_strID);
			info.AddValue("DataDirName", m_strDataDirName);
			info.AddValue("Subject", m_strSubjectTemplate);
			info.AddValue("Format", m_format);
			info.AddValue("Recipients", m_recipients);
			info.AddValue("Sender", m_sender);
			info.AddValue("Attachments", m_attachments);
			info.AddValue("Options", m_options);
			info.AddValue("OriginalMessageAction", m_enumOriginalMsgAction);


			m_strDataDirPath = System.IO.Path.GetDirectoryName(serializationData.DataFilePath);
			m_strDataDirPath = System.IO.Path.Combine(m_strDataDirPath, m_strDataDirName);

			// Failure is rethrown with the folder path in the message; the original exception is
			// kept as the inner exception.
			if(false == Directory.Exists(m_strDataDirPath))
			{
				try
				{
					Directory.CreateDirectory(m_strDataDirPath);
				}
				catch(Exception ex)
				{
					throw new Exception(string.Format("Failed to create directory '{0}'", m_strDataDirPath), ex);
				}
			}


			//Create image folder and links harvest object
			var imageFolderPath = Path.Combine(m_strDataDirPath, CDisclaimerTemplateHtmlImagesHarvester.ImagesFolderName);
			if (!Directory.Exists(imageFolderPath))//create folder if not exists
			{
				try
				{
					Directory.CreateDirectory(imageFolderPath);
				}
				catch (Exception error)
				{
					throw new Exception($"Failed to create directory '{imageFolderPath}'", error);
				}
			}

			var harvester = new CDisclaimerTemplateHtmlImagesHarvester(imageFolderPath);
			harvester.AddTemplate(m_templateHtml);
			harvester.Proceed();

			string strFilePath;
			strFilePath = System.IO.Path.Combine(m_strDataDirPath, "template.html");
			// StreamWriter replaces any existing file, so each save overwrites the previous texts.
			using (StreamWriter sw = new StreamWriter(strFilePath))
				sw.Write(m_templateHtml.TemplateText);

			// Set after the write so the path always names a file that has been written.
			m_templateHtml.TemplateFilePath = strFilePath;

			using (StreamWriter sw = new StreamWriter(System.IO.Path.Combine(m_strDataDirPath, "template.rtf")))
				sw.Write(m_templateRtf.TemplateText);

			using (StreamWriter sw = new StreamWriter(System.IO.Path.Combine(m_strDataDirPath, "template.txt")))
				sw.Write(m_templatePureText.MarkupTemplateText);

			using (StreamWriter sw = new StreamWriter(System.IO.Path.Combine(m_strDataDirPath, "template.txt.dat")))
				sw.Write(m_templatePureText.ParserReadyTemplateText);

			using (StreamWriter sw = new StreamWriter(System.IO.Path.Combine(m_strDataDirPath, "SubjectMarkup.txt")))
				sw.Write(m_strSubjectMarkup);
		}

		#endregion Serialization
		
		/// <summary>
		/// Empty until the action is loaded from or saved to disk, or loaded from version 3 binary
		/// data.
		/// </summary>
		public string DataDirPath
		{
			get { return m_strDataDirPath; }
		}
		
		[Serializable]
		public partial class CRuleActionAutoRespondOptions
		{
			/// <summary>
			/// Defaults: loop protection on, MaxFrequency 10, TimeFrequency 1, TimeUnit Hour.
			/// </summary>
			public CRuleActionAutoRespondOptions()
			{
				m_bLoopProtection = true;
				m_iMaxFrequency = 10;
				m_iTimeFrequency = 1;
				m_enumTimeUnit = EnumTimeUnitType.Hour;
			}	

			public bool LoopProtection
			{
				get { return m_bLoopProtection; }
				set { m_bLoopProtection = value; }
			}
			public int MaxFrequency
			{
				get { return m_iMaxFrequency; }
				set { m_iMaxFrequency = value; }
			}
			public int TimeFrequency
			{
				get { return m_iTimeFrequency; }
				set { m_iTimeFrequency = value; }
			}
			public EnumTimeUnitType TimeUnit
			{
				get { return m_enumTimeUnit; }
				set { m_enumTimeUnit = value; }
			}
		}

		[Serializable]
		public partial class CAttachmentsSettings
		{
			/// <summary>
			/// FilesSource is not set here and keeps its enum default.
			/// </summary>
			public CAttachmentsSettings()
			{
				m_fixedPaths = new Settings.Actions.CFilePathsList();
				m_strHotFolderPath = "";
			}
			
			public Settings.Actions.CFilePathsList FixedPaths
			{
				get { return m_fixedPaths; }
			}

			public string HotFolderPath
			{
				get { return m_strHotFolderPath; }
				set { m_strHotFolderPath = value; }
			}

			public EnumAttachmentsFilesSource FilesSource
			{
				get { return m_filesSource; }
				set { m_filesSource = value; }
			}

			/// <summary>
			/// For fixed files, returns the file names without folders, joined by "; ". E.g.
			/// C:\a\x.pdf and C:\b\y.doc build "x.pdf; y.doc; ", which Trim cuts to "x.pdf; y.doc".
			/// Any other source yields an empty string.
			/// </summary>
			public override string ToString()
			{
				string strRet = "";

				switch(m_filesSource)
				{
					case EnumAttachmentsFilesSource.attachSourceFixedFiles:
						System.Text.StringBuilder strb = new System.Text.StringBuilder();
						foreach(string filepath in m_fixedPaths)
						{
							strb.Append(Path.GetFileName(filepath));
							strb.Append("; ");
						}
						strRet = strb.ToString().Trim(new char[]{' ', ';'});
						break;
					case EnumAttachmentsFilesSource.attachSourceHotFolder:
						strRet = string.Format("All files from '{0}'", m_strHotFolderPath);
						break;
				}

				return strRet;
			}
		}

		/// <summary>
		/// Each setter checks for null because the DirtyIndicator setter accepts any value,
		/// including null.
		/// </summary>
		public string SubjectTemplate
		{
			get { return m_strSubjectTemplate; }
			set
			{
				if (m_dirtyIndicator != null)
					m_dirtyIndicator.IsDirty = true;

				m_strSubjectTemplate = value;
			}
		}
		public string SubjectMarkup
		{
			get { return m_strSubjectMarkup; }
			set
			{
				if (m_dirtyIndicator != null)
					m_dirtyIndicator.IsDirty = true;

				m_strSubjectMarkup = value;
			}
		}
		public EnumMailFormat Format
		{
			get { return m_format; }
			set
			{
				if (m_dirtyIndicator != null)
					m_dirtyIndicator.IsDirty = true;

				m_format = value;
			}
		}
		public CAttachmentsSettings Attachments
		{
			get { return m_attachments; }
			set
			{
				m_attachments = value;
				if (m_dirtyIndicator != null)
					m_dirtyIndicator.IsDirty = true;
			}
		}
		public CRecipientDescList Recipients
		{
			get { return m_recipients; }
			set
			{
				m_recipients = value;
				if (m_dirtyIndicator != null)
					m_dirtyIndicator.IsDirty = true;
			}
		}
		public ISenderDesc Sender
		{
			get { return m_sender; }
			set
			{
				m_sender = value;
				if (m_dirtyIndicator != null)
					m_dirtyIndicator.IsDirty = true;
			}
		}
		public CRuleActionAutoRespondOptions Options
		{
			get { return m_options; }
			set
			{
				if (m_dirtyIndicator != null)
					m_dirtyIndicator.IsDirty = true;

				m_options = value;
			}
		}
		public EnumOriginalMessageAction OriginalMessageAction
		{
			get { return m_enumOriginalMsgAction; }
			set
			{
				if (m_dirtyIndicator != null)
					m_dirtyIndicator.IsDirty = true;

				m_enumOriginalMsgAction = value;
			}
		}
		/// <summary>
		/// The template getters have no setters; the instances are replaced only by binary
		/// deserialization.
		/// </summary>
		public CDisclaimerTemplateDescHtml TemplateHtml
		{
			get { return m_templateHtml; }
		}
		public CDisclaimerTemplateDescText TemplatePureText
		{
			get { return m_templatePureText; }
		}
		public CDisclaimerTemplateDescRtf TemplateRtf
		{
			get { return m_templateRtf; }
		}

		public string ID
		{
			get { return m_strID; }
		}
		/// <summary>
		/// Recomputes the data folder name from the new ID so a clone does not reuse the source's
		/// folder; m_strDataDirPath keeps its old value until the next save to disk.
		/// </summary>
		public void SetNewIDAfterClone(string newID)
		{
			m_strID = newID;
			m_strDataDirName = string.Format("AutoResponder-{0}", ID);
		}
	}
}
