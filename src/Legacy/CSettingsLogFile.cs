/*
 * Log file settings: a maximum log count that defaults to 10, and a log level. Each setter stores
 * the value, then marks the indicator dirty when one is attached.
 */
using System;
using Common;

namespace Legacy
{
	[Serializable]
	public class CSettingsLogFile : IDirtyIndicatorHost
	{
		public long MaxLogCount
		{
			get { return m_iMaxLogCount; }
			set
			{
				m_iMaxLogCount = value;
				if (m_dirtyIndicator != null)
					m_dirtyIndicator.IsDirty = true;
			}
		}

		public EnumC2LogFileLevel LogLevel
		{
			get { return m_logLevel; }
			set
			{
				m_logLevel = value;
				if (m_dirtyIndicator != null)
					m_dirtyIndicator.IsDirty = true;
			}
		}
		/// <summary>
		/// Replaced by the owner's indicator through DirtyIndicator; null stops the marking.
		/// </summary>
		[NonSerialized]
		protected CDirtyIndicator m_dirtyIndicator = new CDirtyIndicator();
		public CDirtyIndicator DirtyIndicator
		{
			get { return m_dirtyIndicator; }
			set { m_dirtyIndicator = value; }
		}

		private long m_iMaxLogCount = 10;
		private EnumC2LogFileLevel	m_logLevel;
	}
}
