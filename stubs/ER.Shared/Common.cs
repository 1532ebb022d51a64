// Stand-in for the maker's Common library (not available): the shared settings infrastructure and descriptors that old settings streams hold.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization;
using ER.Shared.Placeholders;
using ER.Shared.Settings.Disclaimers;

namespace Common
{
	#region Settings infrastructure

	/// <summary>
	/// Declares settings, mail, placeholder and archive types, most of them with empty bodies. The
	/// few with bodies hold a dirty flag, a version number, a string set that skips items its
	/// comparer calls equal and marks its attached dirty indicator on each real add, a binder that
	/// resolves a type by assembly-qualified name, then by plain name across loaded assemblies and
	/// otherwise gives null, and an extractor that unpacks a zip archive into a directory.
	/// </summary>
	[Serializable]
	public class CDirtyIndicator
	{
		public bool IsDirty { get; set; }
	}

	public interface IDirtyIndicatorHost
	{
	}

	public interface IServicesContainer
	{
	}

	public interface IService
	{
	}

	[Serializable]
	public class CSettingsVersion
	{
		public CSettingsVersion(int iVersionNumber)
		{
			VersionNumber = iVersionNumber;
		}

		public int VersionNumber { get; private set; }
	}

	/// <summary>
	/// Resolves the types of an old settings stream by their names.
	/// </summary>
	public class CSerializationLegacyVersionBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			Type type = Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));
			if (type != null)
				return type;
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				type = assembly.GetType(typeName);
				if (type != null)
					return type;
			}
			return null;
		}
	}

	#endregion

	#region Collections

	[Serializable]
	public class CStringSet : IEnumerable<string>
	{
		private List<string> m_listItems = new List<string>();
		private IComparer<string> m_comparer;

		[NonSerialized]
		private CDirtyIndicator m_dirtyIndicator;

		public CStringSet(IComparer<string> comparer)
		{
			m_comparer = comparer;
		}

		public void Add(string strItem)
		{
			if (m_listItems.Any(item => m_comparer.Compare(item, strItem) == 0))
				return;
			m_listItems.Add(strItem);
			if (m_dirtyIndicator != null)
				m_dirtyIndicator.IsDirty = true;
		}

		public CDirtyIndicator DirtyIndicator
		{
			get { return m_dirtyIndicator; }
			set { m_dirtyIndicator = value; }
		}

		public IEnumerator<string> GetEnumerator()
		{
			return m_listItems.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	[Serializable]
	public class CAddressVector : List<string>
	{
	}

	#endregion

	#region Mail formats and persons

	[Serializable]
	public enum EnumMailFormat
	{
		PureText,
		RTF,
		HTML,
		RawHtml,
		Rtf,
		UnicodeRtf,
		HtmlText,
		RichText,
		mailFormatHTML
	}

	[Serializable]
	public enum EnumMessageType
	{
		Text,
		Rtf,
		Html,
		MHtml
	}

	[Serializable]
	public enum EnumRecipientType
	{
	}

	[Serializable]
	public enum EnumOriginalMessageAction
	{
		None,
		InsertAsAttachment,
		InsertAsReply
	}

	public interface IEmailPerson
	{
	}

	public interface IRecipientDesc
	{
	}

	public interface ISenderDesc
	{
	}

	[Serializable]
	public class CRecipientDesc : IRecipientDesc
	{
	}

	[Serializable]
	public class CSenderDesc : ISenderDesc
	{
	}

	[Serializable]
	public class CRecipientDescList : List<IRecipientDesc>
	{
	}

	#endregion

	#region Placeholders and content

	public interface IPlaceholderDesc
	{
	}

	public class CContentAttachmentDesc
	{
		public CContentAttachmentDesc(string strFilePath, string strContentID)
		{
			FilePath = strFilePath;
			ContentID = strContentID;
		}

		public string FilePath { get; private set; }
		public string ContentID { get; private set; }
	}

	#endregion

	#region Archives

	public class CZip
	{
		public static void C2UncompressDirectory(string strTargetDirectory, string strArchivePath)
		{
			ZipFile.ExtractToDirectory(strArchivePath, strTargetDirectory);
		}
	}

	#endregion
}

namespace Common.Placeholders
{
	public class TemplateTextHtml
	{
		public PlaceholdersCollection Placeholders { get; } = new PlaceholdersCollection();
		public string Content { get; set; }
		public CompositionImages Images { get; } = new CompositionImages();
	}
}
