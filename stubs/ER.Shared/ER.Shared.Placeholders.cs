// Stand-in for the maker's ER.Shared.Placeholders and rules processor libraries (not available): legacy and new placeholders, placeholder values and blobs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Common;

namespace ER.Shared.Placeholders
{
	#region Legacy placeholders

	[Serializable]
	public class CPlaceholderFormatting
	{
		public string Prefix { get; set; }
		public string Suffix { get; set; }
	}

	[Serializable]
	public abstract class CPlaceholderFormatted : IPlaceholderDesc
	{
		public CPlaceholderFormatting Formatting { get; set; } = new CPlaceholderFormatting();
	}

	[Serializable] public class CPlaceholderMessageAttachmentFilename : IPlaceholderDesc { }
	[Serializable] public class CPlaceholderSenderPhoto : IPlaceholderDesc { }
	[Serializable] public class CPlaceholderOriginalRecipient : IPlaceholderDesc { }
	[Serializable] public class CPlaceholderOriginalSender : IPlaceholderDesc { }
	[Serializable] public class CPlaceholderRtOpenTag : IPlaceholderDesc { }
	[Serializable] public class CPlaceholderRtCloseTag : IPlaceholderDesc { }
	[Serializable] public class CPlaceholderMessageAttachmentsFilenamesAsLinks : CPlaceholderFormatted { }
	[Serializable] public class CPlaceholderMessageID : CPlaceholderFormatted { }
	[Serializable] public class CPlaceholderMessageSubject : CPlaceholderFormatted { }
	[Serializable] public class CPlaceholderOriginalSubject : CPlaceholderFormatted { }
	[Serializable] public class CPlaceholderRecipientAddress : CPlaceholderFormatted { }
	[Serializable] public class CPlaceholderRecipientShort : CPlaceholderFormatted { }
	[Serializable] public class CPlaceholderSenderEmailAsLink : CPlaceholderFormatted { }
	[Serializable] public class CPlaceholderSenderWebPageAsLink : CPlaceholderFormatted { }
	[Serializable] public class CPlaceholderSendingServerName : CPlaceholderFormatted { }
	[Serializable] public class CPlaceholderUniqueNumber : CPlaceholderFormatted { }

	[Serializable]
	public class CPlaceholderSenderProperty : CPlaceholderFormatted
	{
		public string DisplayName { get; set; }
	}

	[Serializable]
	public class CPlaceholderDateTime : IPlaceholderDesc
	{
		public string Format { get; set; }
	}

	[Serializable]
	public class CPlaceholderMessageTime : IPlaceholderDesc
	{
		public string Format { get; set; }
	}

	[Serializable]
	public class CPlaceholderCounter : IPlaceholderDesc
	{
		public enum EnumResetMode { Disabled, AtMidnight, ResetAfter, WhenServiceStarts }

		public EnumResetMode ResetMode { get; set; }
	}

	[Serializable]
	public class CPlaceholderMessageAttachmentsFilenames : CPlaceholderFormatted
	{
		public enum EnumMode { Count, FilenamesWithExtensions, FilenamesWithoutExtensions }

		public EnumMode Mode { get; set; }
	}

	[Serializable]
	public class CPlaceholderRotatingImage : IPlaceholderDesc
	{
		public enum EnumWorkingMode { Cyclically, Random }

		public string FileMask { get; set; }
		public string FolderPath { get; set; }
		public bool SearchInSubfolders { get; set; }
		public EnumWorkingMode WorkingMode { get; set; }
	}

	[Serializable]
	public class CPlaceholderRotatingText : CPlaceholderFormatted
	{
		public enum EnumWorkingMode { Cyclically, Random }

		public string FileMask { get; set; }
		public string FolderPath { get; set; }
		public bool SearchInSubfolders { get; set; }
		public EnumWorkingMode WorkingMode { get; set; }
	}

	[Serializable]
	public class CPlaceholderQRCode : IPlaceholderDesc
	{
		public int PhisicalSize { get; set; }
		public string QRCodeMarkup { get; set; }
		public int Scale { get; set; }
		public int Version { get; set; }
	}

	#endregion

	#region New placeholders

	public class PlaceholderFormatting
	{
		public string Prefix { get; set; }
		public string Suffix { get; set; }
	}

	public abstract class PlaceholderFormatted : IPlaceholderDesc
	{
		public PlaceholderFormatting Formatting { get; set; }
	}

	public class PlaceholderMessageAttachmentFilename : IPlaceholderDesc { }
	public class PlaceholderSenderPhoto : IPlaceholderDesc { }
	public class PlaceholderOriginalRecipient : IPlaceholderDesc { }
	public class PlaceholderOriginalSender : IPlaceholderDesc { }
	public class PlaceholderRtOpenTag : IPlaceholderDesc { }
	public class PlaceholderRtCloseTag : IPlaceholderDesc { }
	public class PlaceholderMessageAttachmentsFilenamesAsLinks : PlaceholderFormatted { }
	public class PlaceholderMessageID : PlaceholderFormatted { }
	public class PlaceholderMessageSubject : PlaceholderFormatted { }
	public class PlaceholderOriginalSubject : PlaceholderFormatted { }
	public class PlaceholderRecipientAddress : PlaceholderFormatted { }
	public class PlaceholderRecipientShort : PlaceholderFormatted { }
	public class PlaceholderSenderEmailAsLink : PlaceholderFormatted { }
	public class PlaceholderSenderWebPageAsLink : PlaceholderFormatted { }
	public class PlaceholderSendingServerName : PlaceholderFormatted { }
	public class PlaceholderUniqueNumber : PlaceholderFormatted { }

	public class PlaceholderSenderProperty : PlaceholderFormatted
	{
		public PlaceholderSenderProperty(string strDisplayName)
		{
			DisplayName = strDisplayName;
		}

		public string DisplayName { get; private set; }
	}

	public class PlaceholderDateTime : IPlaceholderDesc
	{
		public string Format { get; set; }
	}

	public class PlaceholderMessageTime : IPlaceholderDesc
	{
		public string Format { get; set; }
	}

	public class PlaceholderCounter : IPlaceholderDesc
	{
		public enum EnumResetMode { Disabled, AtMidnight, ResetAfter, WhenServiceStarts }

		public EnumResetMode ResetMode { get; set; }
	}

	public class PlaceholderMessageAttachmentsFilenames : PlaceholderFormatted
	{
		public enum EnumMode { Count, FilenamesWithExtensions, FilenamesWithoutExtensions }

		public EnumMode Mode { get; set; }
	}

	public class PlaceholderRotatingImage : IPlaceholderDesc
	{
		public enum EnumWorkingMode { Cyclically, Random }

		public string FileMask { get; set; }
		public string FolderPath { get; set; }
		public bool SearchInSubfolders { get; set; }
		public EnumWorkingMode WorkingMode { get; set; }
	}

	public class PlaceholderRotatingText : PlaceholderFormatted
	{
		public enum EnumWorkingMode { Cyclically, Random }

		public string FileMask { get; set; }
		public string FolderPath { get; set; }
		public bool SearchInSubfolders { get; set; }
		public EnumWorkingMode WorkingMode { get; set; }
	}

	public class PlaceholderQRCode : IPlaceholderDesc
	{
		public int PhisicalSize { get; set; }
		public PlaceholdersCollection PlaceholdersContainer { get; set; }
		public string TemplateContent { get; set; }
		public int Scale { get; set; }
		public int Version { get; set; }
	}

	#endregion

	#region Collections

	public class PlaceholdersCollection : List<IPlaceholderDesc>
	{
	}

	/// <summary>
	/// Adds placeholders to a collection and gives each its tag: {%TypeName:index%}.
	/// </summary>
	public class PlaceholdersCollectionEx
	{
		private PlaceholdersCollection m_collection;

		public PlaceholdersCollectionEx(PlaceholdersCollection collection)
		{
			m_collection = collection;
		}

		public string Add(IPlaceholderDesc placeholder)
		{
			m_collection.Add(placeholder);
			return string.Format("{{%{0}:{1}%}}", placeholder.GetType().Name, m_collection.Count - 1);
		}
	}

	#endregion
}

namespace ER.Shared.Placeholders.Utils
{
	using ER.Shared.RulesProcessor.RTF;

	public class CPlaceholderHelper
	{
		/// <summary>
		/// The legacy placeholder serialized in an HTML template's blob (base64 of its BinaryFormatter bytes); null when it can't be read.
		/// </summary>
		public static IPlaceholderDesc PlaceholderFromBlob(string strBlob)
		{
			try
			{
				using (var stream = new MemoryStream(Convert.FromBase64String(strBlob)))
				{
					var formatter = new BinaryFormatter();
					formatter.Binder = new CPlaceholderSerializationLegacyBinder();
					return formatter.Deserialize(stream) as IPlaceholderDesc;
				}
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}

namespace ER.Shared.RulesProcessor.RTF
{
	/// <summary>
	/// Binds a legacy placeholder type name (any namespace and assembly) to the ER.Shared.Placeholders type of the same name.
	/// </summary>
	public class CPlaceholderSerializationLegacyBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			string strShortName = typeName.Substring(typeName.LastIndexOf('.') + 1);
			Type type = typeof(ER.Shared.Placeholders.CPlaceholderFormatting).Assembly.GetType("ER.Shared.Placeholders." + strShortName);
			return type ?? Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));
		}
	}
}

namespace ER.Shared.RulesProcessor.Parser
{
	public interface IPlaceholderValueCalculator
	{
		void Proceed(IPlaceholderDesc placeholder);
		object Result { get; }
	}

	public class CPlaceholderValueString
	{
		public CPlaceholderValueString(string strValue, EnumMailFormat format)
		{
			Value = strValue;
			Format = format;
		}

		public string Value { get; private set; }
		public EnumMailFormat Format { get; private set; }
	}

	public class CPlaceholderValueImage
	{
		public CPlaceholderValueImage(string strFilePath)
		{
			FilePath = strFilePath;
		}

		public string FilePath { get; private set; }
	}

	public class CContentImagesContainer : List<CContentAttachmentDesc>
	{
		public string MakeContentIdUnique(string strContentID)
		{
			string strUnique = strContentID;
			for (int i = 1; this.Any(item => item.ContentID == strUnique); i++)
				strUnique = strContentID + i;
			return strUnique;
		}
	}
}
