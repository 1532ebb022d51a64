/*
 * Holds the split-messages flag and marks the dirty indicator when it is set. Deserialization
 * reads the value stored under the auto-property backing field name and ignores any failure, which
 * leaves it false; GetObjectData adds no values.
 */
using System;
using System.Runtime.Serialization;
using Common;

namespace Legacy
{
	[Serializable]
	public class CSettingsAdvanced : IDirtyIndicatorHost,
		ISerializable
	{
		public CSettingsAdvanced()
		{
		}

		public bool SplitMessages
		{
			get { return m_bSplitMessages; }
			set
			{
				if (m_dirtyIndicator != null)
					m_dirtyIndicator.IsDirty = true;
				m_bSplitMessages = value;
			}
		}

		public CDirtyIndicator DirtyIndicator
		{
			get { return m_dirtyIndicator; }
			set { m_dirtyIndicator = value; }
		}

		#region Serialization

		private CSettingsAdvanced(SerializationInfo info, StreamingContext context)
		{
			// The field initializer has already created m_dirtyIndicator, so this assignment marks
			// that indicator dirty.
			try { SplitMessages = info.GetBoolean("<SplitMessages>k__BackingField"); }
			catch { }
		}

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{}

		#endregion //Serialization

		private bool m_bSplitMessages;

		[NonSerialized]
		protected CDirtyIndicator m_dirtyIndicator = new CDirtyIndicator();
	}
}
