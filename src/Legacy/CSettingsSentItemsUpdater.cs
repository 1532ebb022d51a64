/*
 * Sent-items updater settings: activation, copy handling, user scope, distinguished-name filters
 * and an account user. Each setter marks the attached dirty indicator, even when the value is
 * unchanged, and then stores the value.
 */
using System;
using AD;
using Common;

namespace Legacy
{
	[Serializable]
	public class CSettingsSentItemsUpdater : IDirtyIndicatorHost 
	{
		/// <summary>
		/// Activated and SaveAllCopiesOfMessage start false and ReplaceOutlookCopyOfMessage starts
		/// true; Scope keeps its enum default.
		/// </summary>
		public CSettingsSentItemsUpdater()
		{
			m_bActivated = false;
			m_bSaveAllCopiesOfMessage = false;
			m_bReplaceOutlookCopyOfMessage = true;
		}

		public bool Activated
		{
			get { return m_bActivated; }
			set
			{
				if (m_dirtyIndicator != null)
					m_dirtyIndicator.IsDirty = true;
				m_bActivated = value;
			}
		}
			
		public bool SaveAllCopiesOfMessage
		{
			get { return m_bSaveAllCopiesOfMessage; }
			set
			{
				if (m_dirtyIndicator != null)
					m_dirtyIndicator.IsDirty = true;
				m_bSaveAllCopiesOfMessage = value;
			}
		}
			
		public bool ReplaceOutlookCopyOfMessage
		{
			get { return m_bReplaceOutlookCopyOfMessage; }
			set
			{
				if (m_dirtyIndicator != null)
					m_dirtyIndicator.IsDirty = true;
				m_bReplaceOutlookCopyOfMessage = value;
			}
		}
			
		public EnumSiuUsersScope Scope
		{
			get { return m_scope;}
			set { if (m_dirtyIndicator != null) m_dirtyIndicator.IsDirty = true; m_scope = value;}
		}
			
		/// <summary>
		/// Only replacing the list marks dirty; adding or removing items through the returned list
		/// does not.
		/// </summary>
		public System.Collections.Generic.List<ADDistinguishedName> Filters
		{
			get { return m_filters; }
			set { if (m_dirtyIndicator != null) m_dirtyIndicator.IsDirty = true; m_filters = value;}
		}

		public string AccountUser
		{
			get { return m_accountUser; }
			set { if (m_dirtyIndicator != null) m_dirtyIndicator.IsDirty = true; m_accountUser = value;}
		}
		
		[NonSerialized]
		protected CDirtyIndicator m_dirtyIndicator = new CDirtyIndicator();
		public CDirtyIndicator DirtyIndicator
		{
			get { return m_dirtyIndicator; }
			set { m_dirtyIndicator = value; }
		}

		private bool m_bActivated;
		private bool m_bSaveAllCopiesOfMessage;
		private bool m_bReplaceOutlookCopyOfMessage;
		private	EnumSiuUsersScope m_scope;
		/// <summary>
		/// Starts as an empty list, so it is not null unless Filters is set to null.
		/// </summary>
		private	System.Collections.Generic.List<ADDistinguishedName> m_filters	= new System.Collections.Generic.List<ADDistinguishedName>();
		private	string m_accountUser = "";
	}
}
