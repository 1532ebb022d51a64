/*
 * Stores one rule action that inserts a disclaimer or signature as HTML, RTF and plain-text
 * templates plus an options set, and reports edits through a shared dirty indicator. It persists
 * itself through ISerializable in one of two ways, chosen by whether the streaming context carries
 * CSerializationAdditionalData. On the disk path only the ID, directory name, options and
 * visibility flags go into the serialization info, while each template body is written to its own
 * file in a per-action directory. On the binary path the template objects themselves are
 * serialized. Each reader must mirror its writer's keys and file names.
 */
using System;
using System.Text;
using System.Runtime.Serialization;

using ER.Shared.Settings;
using ER.Shared.Settings.Actions;
using Common;

namespace Legacy
{
	[Serializable]
	public class CRuleActionInsertDisclaimer : IRuleActionDesc, IDirtyIndicatorHost, System.Runtime.Serialization.ISerializable
	{
		#region [ fields ]
		/// <summary>
		/// Used as the stored ID and as the suffix of the data directory name, so changing it
		/// without rebuilding m_strDataDirName splits the two apart.
		/// </summary>
		protected
			string m_strID;

		/// <summary>
		/// Relative folder name, "Disclaimer-{ID}", under the directory of the settings data file.
		/// </summary>
		string m_strDataDirName;
		/// <summary>
		/// Full data directory path. It stays empty until a disk save or load computes it, or until
		/// a version 2 binary load restores it.
		/// </summary>
		string m_strDataDirPath;

		/// <summary>
		/// The template and option setters mark it dirty. It can be replaced, or set to null,
		/// through DirtyIndicator.
		/// </summary>
		CDirtyIndicator m_dirtyIndicator = new CDirtyIndicator();

		/// <summary>
		///  data: templates
		/// </summary>
		CDisclaimerTemplatesHtml m_htmlTemplates = new CDisclaimerTemplatesHtml();
		CDisclaimerTemplatesPureText m_textTemplates = new CDisclaimerTemplatesPureText();
		CDisclaimerTemplatesRTF m_rtfTemplates = new CDisclaimerTemplatesRTF();

		/// <summary>
		///  data: options
		/// </summary>
		CDisclaimerOptionsSet m_options =
			new CDisclaimerOptionsSet();
		#endregion

		#region [ construction ]
		/// <summary>
		/// Each new action gets a fresh GUID, so two actions never share a data directory name.
		/// </summary>
		public CRuleActionInsertDisclaimer()
		{
			m_strID = System.Guid.NewGuid().ToString();
			m_strDataDirName = String.Empty;
			m_strDataDirPath = String.Empty;

			// New actions start with only the top and bottom HTML parts visible.
			this.m_htmlTemplates.Left.Visible = false;
			this.m_htmlTemplates.Right.Visible = false;

			m_strDataDirName = String.Format("Disclaimer-{0}", this.ID);
		}
		#endregion
		#region [ properties ]
		public string DataDirPath { get { return m_strDataDirPath; } }
		public CDisclaimerTemplatesHtml HtmlTemplates
		{
			get
			{
				return m_htmlTemplates;
			}
			set
			{
				// The null check is needed because the DirtyIndicator setter accepts null.
				// Assigning a value marks the action dirty even when it is the same object.
				if (m_dirtyIndicator != null) 
					m_dirtyIndicator.IsDirty = true;
				m_htmlTemplates = value;
			}
		}
		public CDisclaimerTemplatesPureText TextTemplates
		{
			get
			{
				return m_textTemplates;
			}
			set
			{
				if (m_dirtyIndicator != null) 
					m_dirtyIndicator.IsDirty = true;
				m_textTemplates = value;
			}
		}
		public CDisclaimerTemplatesRTF RtfTemplates
		{
			get
			{
				return m_rtfTemplates;
			}
			set
			{
				if (m_dirtyIndicator != null) 
					m_dirtyIndicator.IsDirty = true;
				m_rtfTemplates = value;
			}
		}

		#region [ options set ]

		public CDisclaimerOptionsSet Options
		{
			get
			{
				return m_options;
			}
			set
			{
				if (m_dirtyIndicator != null) 
					m_dirtyIndicator.IsDirty = true;
				m_options = value;
			}
		}
		#endregion


		#region IDefinitionDesc Members

		public string DisplayName
		{
			get
			{
				return "Insert disclaimer/signature";
			}
		}

		#endregion
		#endregion
		#region [ IDirtyIndicatorHost ]
		public virtual CDirtyIndicator DirtyIndicator
		{
			get
			{
				return m_dirtyIndicator;
			}
			set
			{
				m_dirtyIndicator = value;
			}
		}
		#endregion
		#region IRuleActionDesc Members

		/// <summary>
		/// Builds a fresh three-part description on every read: "Insert", then a "defined" link
		/// that refers back to this action, then "disclaimer/signature".
		/// </summary>
		public CDescription Description
		{
			get
			{
				CDescription d = new CDescription();

				d.Add(new CDescriptionPartText("Insert"));
				d.Add(new CDescriptionPartLink("defined", this));
				d.Add(new CDescriptionPartText("disclaimer/signature"));

				return d;
			}
		}

		#endregion

		#region ISerializable Members

		/// <summary>
		/// Assigns a new GUID first, but both readers then overwrite it with the stored ID. The
		/// branch must match the one GetObjectData took when writing.
		/// </summary>
		public CRuleActionInsertDisclaimer(SerializationInfo info, StreamingContext context)
		{
			this.m_strID = System.Guid.NewGuid().ToString();
			m_strDataDirName = String.Empty;
			m_strDataDirPath = String.Empty;

			CSerializationAdditionalData pData = context.Context as CSerializationAdditionalData;

			if (null != pData)
				DeserializeFromDisk(info, pData);
			else
				DeserializeFromBinaryData(info);
		}

		/// <summary>
		/// Reads the state written by SerializeToBinaryData. Options is assigned through its
		/// property, which also sets the dirty flag on the freshly constructed indicator.
		/// </summary>
		void DeserializeFromBinaryData(SerializationInfo info)
		{
			// Written as an int, so GetInt32 matches even though the local is long.
			long nVersion = info.GetInt32("version");

			this.m_strID = info.GetString("ID");
			m_strDataDirName = info.GetString("DataDirName");

			this.Options =
				info.GetValue("Options", typeof (CDisclaimerOptionsSet)) as CDisclaimerOptionsSet;

			this.m_htmlTemplates =
				info.GetValue("HtmlTemplates", typeof (CDisclaimerTemplatesHtml)) as CDisclaimerTemplatesHtml;
			this.m_textTemplates =
				info.GetValue("TextTemplates", typeof (CDisclaimerTemplatesPureText)) as CDisclaimerTemplatesPureText;
			this.m_rtfTemplates =
				info.GetValue("RTFTemplates", typeof (CDisclaimerTemplatesRTF)) as CDisclaimerTemplatesRTF;

			// Version 2:
			//      - CRuleActionInsertDisclaimer.m_strDataDirPath and HTML template file paths added
			if (2 <= nVersion)
			{
				// Each of these keys exists only from version 2 on. A stream at version 1 skips
				// the block and leaves the directory path empty.
				m_strDataDirPath = SafeDeserializeString(info, "DataDirPath");
				m_htmlTemplates.Top.TemplateFilePath = SafeDeserializeString(info, "HtmlTemplatePathTop");
				m_htmlTemplates.Bottom.TemplateFilePath = SafeDeserializeString(info, "HtmlTemplatePathBottom");
				m_htmlTemplates.Left.TemplateFilePath = SafeDeserializeString(info, "HtmlTemplatePathLeft");
				m_htmlTemplates.Right.TemplateFilePath = SafeDeserializeString(info, "HtmlTemplatePathRight");
			}
		}
		/// <summary>
		/// Returns "" in place of throwing when the key is absent or unreadable, so a partly
		/// written version 2 stream still loads.
		/// </summary>
		private string SafeDeserializeString(SerializationInfo info, string strVariableName)
		{
			try
			{
				return info.GetString(strVariableName);
			}
			catch
			{
			}

			return "";
		}

		/// <summary>
		/// Rebuilds the templates from the eight files that SerializeToDisk wrote into the action's
		/// data directory. StreamReader throws FileNotFoundException if any one of them is missing,
		/// which aborts the whole load.
		/// </summary>
		void DeserializeFromDisk(SerializationInfo info, CSerializationAdditionalData serializationData)
		{
			long nVersion = info.GetInt32("version");

			this.m_strID = info.GetString("ID");

			m_strDataDirName = info.GetString("DataDirName");

			this.Options =
				info.GetValue("Options", typeof (CDisclaimerOptionsSet)) as CDisclaimerOptionsSet;

			// The path is computed the same way as on save. For example, a data file at
			// dir/rules.xml with DataDirName "Disclaimer-x" gives dir/Disclaimer-x.
			m_strDataDirPath = System.IO.Path.GetDirectoryName(serializationData.DataFilePath);
			m_strDataDirPath = System.IO.Path.Combine(m_strDataDirPath, m_strDataDirName);

			// load and manage "Html - top"
			{
				m_htmlTemplates.Top.Visible = info.GetBoolean("HtmlTemplateTopVisible");
				String strTemplateFileName = System.IO.Path.Combine(m_strDataDirPath, "template_top.html");
				using (System.IO.StreamReader sr = new System.IO.StreamReader(strTemplateFileName))
				{
					m_htmlTemplates.Top.TemplateText = sr.ReadToEnd();
					// Only the HTML parts keep the path of the file they were loaded from.
					m_htmlTemplates.Top.TemplateFilePath = strTemplateFileName;
				}
			}

			// load and manage "Html - bottom"
			{
				m_htmlTemplates.Bottom.Visible = info.GetBoolean("HtmlTemplateBottomVisible");
				String strTemplateFileName = System.IO.Path.Combine(m_strDataDirPath, "template_bottom.html");
				using (System.IO.StreamReader sr = new System.IO.StreamReader(strTemplateFileName))
				{
					m_htmlTemplates.Bottom.TemplateText = sr.ReadToEnd();
					m_htmlTemplates.Bottom.TemplateFilePath = strTemplateFileName;
				}
			}

			// load and manage "Html - left"
			{
				m_htmlTemplates.Left.Visible = info.GetBoolean("HtmlTemplateLeftVisible");
				String strTemplateFileName = System.IO.Path.Combine(m_strDataDirPath, "template_left.html");
				using (System.IO.StreamReader sr = new System.IO.StreamReader(strTemplateFileName))
				{
					m_htmlTemplates.Left.TemplateText = sr.ReadToEnd();
					m_htmlTemplates.Left.TemplateFilePath = strTemplateFileName;
				}
			}

			// load and manage "Html - right"
			{
				m_htmlTemplates.Right.Visible = info.GetBoolean("HtmlTemplateRightVisible");
				String strTemplateFileName = System.IO.Path.Combine(m_strDataDirPath, "template_right.html");
				using (System.IO.StreamReader sr = new System.IO.StreamReader(strTemplateFileName))
				{
					m_htmlTemplates.Right.TemplateText = sr.ReadToEnd();
					m_htmlTemplates.Right.TemplateFilePath = strTemplateFileName;
				}
			}


			// load and manage "RTF - top"
			{
				m_rtfTemplates.Top.Visible = info.GetBoolean("RTFTemplateTopVisible");

				using (System.IO.StreamReader sr = new System.IO.StreamReader(System.IO.Path.Combine(m_strDataDirPath, "template_top.rtf")))
				{
					m_rtfTemplates.Top.TemplateText = sr.ReadToEnd();
				}
			}

			// load and manage "RTF - bottom"
			{
				m_rtfTemplates.Bottom.Visible = info.GetBoolean("RTFTemplateBottomVisible");

				using (System.IO.StreamReader sr = new System.IO.StreamReader(System.IO.Path.Combine(m_strDataDirPath, "template_bottom.rtf")))
				{
					m_rtfTemplates.Bottom.TemplateText = sr.ReadToEnd();
				}
			}



			// load and manage "Text - top"
			{
				m_textTemplates.Top.Visible = info.GetBoolean("TXTTemplateTopVisible");

				using (System.IO.StreamReader sr = new System.IO.StreamReader(System.IO.Path.Combine(m_strDataDirPath, "template_top.txt")))
				{
					m_textTemplates.Top.MarkupTemplateText = sr.ReadToEnd();
				}
			}

			// load and manage "Text - bottom"
			{
				m_textTemplates.Bottom.Visible = info.GetBoolean("TXTTemplateBottomVisible");

				using (System.IO.StreamReader sr = new System.IO.StreamReader(System.IO.Path.Combine(m_strDataDirPath, "template_bottom.txt")))
				{
					m_textTemplates.Bottom.MarkupTemplateText = sr.ReadToEnd();
				}
			}


			// The .dat files hold the parser-ready form of the text templates, kept separately
			// from the markup form in the .txt files.
			using (System.IO.StreamReader sr = new System.IO.StreamReader(System.IO.Path.Combine(m_strDataDirPath, "template_top.dat")))
			{
				m_textTemplates.Top.ParserReadyTemplateText = sr.ReadToEnd();
			}

			using (System.IO.StreamReader sr = new System.IO.StreamReader(System.IO.Path.Combine(m_strDataDirPath, "template_bottom.dat")))
			{
				m_textTemplates.Bottom.ParserReadyTemplateText = sr.ReadToEnd();
			}
		}

		/// <summary>
		/// Picks the format from the runtime type of context.Context. Any other context object,
		/// including null, selects binary serialization.
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			CSerializationAdditionalData pData = context.Context as CSerializationAdditionalData;

			if (null != pData)
				SerializeToDisk(info, pData);
			else
				SerializeToBinaryData(info);
		}

		void SerializeToBinaryData(SerializationInfo info)
		{
			// Version 2 adds the data directory path and the four HTML template paths. A reader at
			// version 2 or higher expects all five keys.
			info.AddValue("version", 2);
			info.AddValue("ID", m_strID);
			info.AddValue("DataDirName", m_strDataDirName);
			info.AddValue("DataDirPath", m_strDataDirPath);

			info.AddValue("Options", this.Options);

			info.AddValue("HtmlTemplates", m_htmlTemplates);
			info.AddValue("TextTemplates", m_textTemplates);
			info.AddValue("RTFTemplates", m_rtfTemplates);

			// Written alongside the template objects so that version 2 readers can restore the
			// paths explicitly.
			info.AddValue("HtmlTemplatePathTop", m_htmlTemplates.Top.TemplateFilePath);
			info.AddValue("HtmlTemplatePathBottom", m_htmlTemplates.Bottom.TemplateFilePath);
			info.AddValue("HtmlTemplatePathLeft", m_htmlTemplates.Left.TemplateFilePath);
			info.AddValue("HtmlTemplatePathRight", m_htmlTemplates.Right.TemplateFilePath);
		}
		/// <summary>
		/// Writes the visibility flags into info and each template body into a file. This
		/// overwrites m_strDataDirPath and the HTML template paths with their new on-disk
		/// locations.
		/// </summary>
		void SerializeToDisk(SerializationInfo info, CSerializationAdditionalData serializationData)
		{
			info.AddValue("version", 2);
			info.AddValue("ID", m_strID);

			info.AddValue("DataDirName", m_strDataDirName);
			info.AddValue("Options", this.Options);


			//
			//	Organizing directory's structure
			//
			m_strDataDirPath = System.IO.Path.GetDirectoryName(serializationData.DataFilePath);
			// Must be computed before any file is written, because every following path is built
			// from it.
			m_strDataDirPath = System.IO.Path.Combine(m_strDataDirPath, m_strDataDirName);

			String strTemplateFileName = System.IO.Path.Combine(m_strDataDirPath,
				CDisclaimerTemplateHtmlImagesHarvester.ImagesFolderName);

			// Creating the images subfolder also creates the data directory above it, so the later
			// StreamWriter calls find their folder.
			if (false == System.IO.Directory.Exists(strTemplateFileName))
				try
				{
					System.IO.Directory.CreateDirectory(strTemplateFileName);
				}
				catch (Exception ex)
				{
					throw new Exception(String.Format("Failed to create directory '{0}'", m_strDataDirPath), ex);
				}

			// harvest process for attachment images
			CDisclaimerTemplateHtmlImagesHarvester harvester =
				new CDisclaimerTemplateHtmlImagesHarvester(strTemplateFileName);
			
			// The harvester is given all four HTML parts and runs before their text is written, so
			// any change it makes to the templates is included in the saved files.
			harvester.AddTemplate(this.m_htmlTemplates.Bottom);
			harvester.AddTemplate(this.m_htmlTemplates.Top);
			harvester.AddTemplate(this.m_htmlTemplates.Left);
			harvester.AddTemplate(this.m_htmlTemplates.Right);

			harvester.Proceed();


			//
			//			save HTML template - Top	//			
			//
			{
				info.AddValue("HtmlTemplateTopVisible", m_htmlTemplates.Top.Visible);
				// The file names here must match those read in DeserializeFromDisk. Renaming one
				// side alone breaks loading.
				strTemplateFileName = System.IO.Path.Combine(m_strDataDirPath, "template_top.html");

				using (System.IO.StreamWriter sw = new System.IO.StreamWriter(strTemplateFileName))
				{

					sw.Write(m_htmlTemplates.Top.TemplateText);
				}

				m_htmlTemplates.Top.TemplateFilePath = strTemplateFileName;
			}

			//
			//			save HTML template - Bottom	//			
			//
			{
				info.AddValue("HtmlTemplateBottomVisible", m_htmlTemplates.Bottom.Visible);
				strTemplateFileName = System.IO.Path.Combine(m_strDataDirPath, "template_bottom.html");

				using (System.IO.StreamWriter sw = new System.IO.StreamWriter(strTemplateFileName))
				{

					sw.Write(m_htmlTemplates.Bottom.TemplateText);
				}

				m_htmlTemplates.Bottom.TemplateFilePath = strTemplateFileName;
			}

			//
			//			save HTML template - Left	//			
			//
			{
				info.AddValue("HtmlTemplateLeftVisible", m_htmlTemplates.Left.Visible);
				strTemplateFileName = System.IO.Path.Combine(m_strDataDirPath, "template_left.html");

				using (System.IO.StreamWriter sw = new System.IO.StreamWriter(strTemplateFileName))
				{

					sw.Write(m_htmlTemplates.Left.TemplateText);
				}

				m_htmlTemplates.Left.TemplateFilePath = strTemplateFileName;
			}

			//
			//			save HTML template - Right	//			
			//
			{
				info.AddValue("HtmlTemplateRightVisible", m_htmlTemplates.Right.Visible);
				strTemplateFileName = System.IO.Path.Combine(m_strDataDirPath, "template_right.html");

				using (System.IO.StreamWriter sw = new System.IO.StreamWriter(strTemplateFileName))
				{

					sw.Write(m_htmlTemplates.Right.TemplateText);
				}

				m_htmlTemplates.Right.TemplateFilePath = strTemplateFileName;
			}


			//
			//			save RTF template - Top	//			
			//
			{
				info.AddValue("RTFTemplateTopVisible", m_rtfTemplates.Top.Visible);

				using (System.IO.StreamWriter sw = new System.IO.StreamWriter(System.IO.Path.Combine(m_strDataDirPath, "template_top.rtf")))
				{
					sw.Write(m_rtfTemplates.Top.TemplateText);
				}
			}

			//
			//			save RTF template - Bottom	//			
			//
			{
				info.AddValue("RTFTemplateBottomVisible", m_rtfTemplates.Bottom.Visible);

				using (System.IO.StreamWriter sw = new System.IO.StreamWriter(System.IO.Path.Combine(m_strDataDirPath, "template_bottom.rtf")))
				{
					sw.Write(m_rtfTemplates.Bottom.TemplateText);
				}
			}


			//
			//			save TXT template - Top	//			
			//
			{
				info.AddValue("TXTTemplateTopVisible", m_textTemplates.Top.Visible);

				using (System.IO.StreamWriter sw = new System.IO.StreamWriter(System.IO.Path.Combine(m_strDataDirPath, "template_top.txt")))
				{
					sw.Write(m_textTemplates.Top.MarkupTemplateText);
				}
			}

			//
			//			save TXT template - Bottom	//			
			//
			{
				info.AddValue("TXTTemplateBottomVisible", m_textTemplates.Bottom.Visible);

				using (System.IO.StreamWriter sw = new System.IO.StreamWriter(System.IO.Path.Combine(m_strDataDirPath, "template_bottom.txt")))
				{
					sw.Write(m_textTemplates.Bottom.MarkupTemplateText);
				}
			}

			// Both forms of each text template are saved, because the loader reads the .txt markup
			// and the .dat parser-ready text separately.
			using (System.IO.StreamWriter sw = new System.IO.StreamWriter(System.IO.Path.Combine(m_strDataDirPath, "template_top.dat")))
			{
				sw.Write(m_textTemplates.Top.ParserReadyTemplateText);
			}

			using (System.IO.StreamWriter sw = new System.IO.StreamWriter(System.IO.Path.Combine(m_strDataDirPath, "template_bottom.dat")))
			{
				sw.Write(m_textTemplates.Bottom.ParserReadyTemplateText);
			}
		}
		#endregion
		#region [ ID ]

		public string ID
		{
			get { return m_strID; }
		}

		/// <summary>
		/// After a clone, the copy gets its own ID and directory name so that saving it does not
		/// overwrite the original's files. DataDirPath stays unchanged until the next disk save or
		/// load.
		/// </summary>
		public void SetNewIDAfterClone(string newID)
		{
			m_strID = newID;
			m_strDataDirName = String.Format("Disclaimer-{0}", this.ID);
		}
		#endregion
	}
}
