/*
 * Another settings holder that bundles advanced, rule, sent-items and archiving settings, all
 * created fresh in the constructor. Unlike CSettings it does not pass its indicator to these
 * children, so each keeps the indicator it created itself and changes in them do not mark
 * m_dirtyIndicator.
 */
using System;
using Common;

namespace Legacy
{
	[Serializable]
	public class CSettingsContainer : IDirtyIndicatorHost, IService
	{
		public CSettingsContainer()
		{
			m_dirtyIndicator = new CDirtyIndicator();
			m_advancedSettings = new CSettingsAdvanced();
			// Created with its own default indicator, not m_dirtyIndicator.
			m_rules = new CRuleDescContainer();
			m_sentItemsUpdate = new CSettingsSentItemsUpdater();
			m_archiving = new ExchangeRulesLib.CSettingsArchiving();
		}
		public CSettingsAdvanced AdvancedSettings
		{
			get
			{
				return m_advancedSettings;
			}
		}
		public CRuleDescContainer RulesContainer
		{
			get
			{
				return m_rules;
			}
		}
		public CSettingsSentItemsUpdater SentItemsUpdate
		{
			get
			{
				return m_sentItemsUpdate;
			}
		}

		public ExchangeRulesLib.CSettingsArchiving Archiving
		{
			get
			{
				return m_archiving;
			}
		}

		public CDirtyIndicator DirtyIndicator { get { return m_dirtyIndicator; } set { m_dirtyIndicator = value; } }
		/// <summary>
		/// Not set in the constructor, so it is null until assigned.
		/// </summary>
		public CSettingsLogFile LogFile { get; set; }
		protected CDirtyIndicator m_dirtyIndicator;
		protected CSettingsVersion m_version;
		private CRuleDescContainer m_rules;
		private CSettingsAdvanced m_advancedSettings;
		private CSettingsSentItemsUpdater m_sentItemsUpdate;
		private ExchangeRulesLib.CSettingsArchiving m_archiving;
		#region IService members

		/// <summary>
		/// Initialize service.
		/// </summary>
		/// <param name="parentContainer">
		/// interface to services container object
		/// </param>
		/// <remarks>
		/// Called only once after constructing service object
		/// </remarks>
		public void Create(IServicesContainer parentContainer)
		{
		}

		/// <summary>
		/// Settable here and false until assigned.
		/// </summary>
		public bool KillAfterSettingsChange { get; set;  }

		public void Reset()
		{
		}
		#endregion
	}
}
