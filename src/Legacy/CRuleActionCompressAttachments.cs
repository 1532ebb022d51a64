/*
 * Holds the settings of a rule action that compresses attachments above a size threshold. It keeps
 * a set of file extensions, compared without regard to case, as exceptions. Changes to the
 * threshold mark the dirty indicator, and replacing the indicator passes it on to the exceptions
 * set.
 */
using System;
using System.Collections.Generic;
using C2Common;
using ER.Shared.Settings;
using Common;

namespace Legacy
{
	[Serializable]
	public partial class CRuleActionCompressAttachments : IRuleActionDesc, IDirtyIndicatorHost
	{
		public CRuleActionCompressAttachments()
		{
			m_strID = Guid.NewGuid().ToString();
			m_dirtyIndicator = new Common.CDirtyIndicator();

			// 1 * 1024 * 1024 = 1048576 bytes.
			m_iCompressionTreshold = 1 * 1024 * 1024; //1 MB

			// The comparer makes, e.g., "JPG" and "jpg" the same entry.
			m_listExceptions = new Common.CStringSet(new CComparer());
			m_listExceptions.Add("jpg");
			m_listExceptions.Add("gif");
			m_listExceptions.Add("png");
			m_listExceptions.Add("jpeg");
		}

		public CStringSet Exceptions
		{
			get { return m_listExceptions; }
		}
		public double CompressionTreshold
		{
			get { return m_iCompressionTreshold; }
			set
			{
				m_iCompressionTreshold = value;
				if (m_dirtyIndicator != null)
					m_dirtyIndicator.IsDirty = true;
			}
		}


		public string DisplayName
		{
			get { return "Compress attachments"; }
		}
		public CDescription Description
		{
			get
			{
				CDescription descriptionRet = new CDescription();

				IDescriptionPart part = new CDescriptionPartText("Compress attachments bigger than");
				descriptionRet.Add(part);

				// The threshold is formatted through CFileSizeFormatProvider with the "fs" format.
				string strLinkText = string.Format((new C2Common.CFileSizeFormatProvider(true)), "{0:fs}", m_iCompressionTreshold);

				part = new CDescriptionPartLink(strLinkText, this);
				descriptionRet.Add(part);

				return descriptionRet;
			}
		}
		public Common.CDirtyIndicator DirtyIndicator
		{
			get { return m_dirtyIndicator; }
			set
			{
				m_dirtyIndicator = value;
				m_listExceptions.DirtyIndicator = value;
			}
		}

		public string ID
		{
			get { return m_strID; }
		}
		/// <summary>
		/// Only the ID changes; there is no per-ID folder here.
		/// </summary>
		public void SetNewIDAfterClone(string newID)
		{
			m_strID = newID;
		}

		#region CComparer

		[Serializable]
		private class CComparer : IComparer<string>
		{
			public int Compare(string x, string y)
			{
				// The third argument true makes the comparison ignore case.
				return string.Compare(x, y, true);
			}
		}

		#endregion CComparer
	}
}
