/*
 * Root settings object that owns the rule list, rule groups, advanced, log file and sent-items
 * settings, and makes all five share one dirty indicator so that a change in any of them shows on
 * Dirty. The indicator is not serialized, so it is rebuilt and pushed down again after
 * deserialization.
 */
using System;
using System.Runtime.Serialization;
using Common;

namespace Legacy
{
	[Serializable]
	public class CSettings : IService
	{
		public CDirtyIndicator Dirty
		{
			get { return m_dirtyIndicator; }
		}

		public CSettings()
		{
			m_dirtyIndicator = new CDirtyIndicator();
			m_rules = new CRuleDescContainer(m_dirtyIndicator);
			// Created with its own indicator, which SetDirtyIndicatorOnChildObjects then replaces.
			m_rulesGroups = new CRulesGroupContainer();
			m_settingsAdvanced = new CSettingsAdvanced();
			m_settingsLogFile = new CSettingsLogFile();
			m_settingsSentItemsUpdate = new CSettingsSentItemsUpdater();
			SetDirtyIndicatorOnChildObjects();
		}

		public CRuleDescContainer Rules
		{
			get { return m_rules; }
		}

		public CRulesGroupContainer RulesGroups
		{
			get { return m_rulesGroups; }
		}

		public CSettingsAdvanced AdvancedSettings
		{
			get { return m_settingsAdvanced; }
		}

		public CSettingsLogFile LogFileSettings
		{
			get { return m_settingsLogFile; }
		}

		public CSettingsSentItemsUpdater SettingsSentItemsUpdate
		{
			get { return m_settingsSentItemsUpdate; }
		}

		/// <summary>
		/// Runs once the object graph is loaded; at that point the indicator field is null and the
		/// children hold null or their own indicators, so all five must be reassigned here.
		/// </summary>
		[OnDeserialized]
		private void AfterDeserialization(StreamingContext context)
		{
			m_dirtyIndicator = new CDirtyIndicator();
			SetDirtyIndicatorOnChildObjects();
		}

		private void SetDirtyIndicatorOnChildObjects()
		{
			m_rules.DirtyIndicator = m_dirtyIndicator;
			m_rulesGroups.DirtyIndicator = m_dirtyIndicator;
			m_settingsAdvanced.DirtyIndicator = m_dirtyIndicator;
			m_settingsLogFile.DirtyIndicator = m_dirtyIndicator;
			m_settingsSentItemsUpdate.DirtyIndicator = m_dirtyIndicator;
		}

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

		public void Reset()
		{

		}

		public bool KillAfterSettingsChange
		{
			get { return false; }
		}

		#endregion

		[NonSerialized]
		protected CDirtyIndicator m_dirtyIndicator;

		private CRuleDescContainer m_rules;

		private CRulesGroupContainer m_rulesGroups;

		private CSettingsAdvanced m_settingsAdvanced;

		private CSettingsLogFile m_settingsLogFile;

		private CSettingsSentItemsUpdater m_settingsSentItemsUpdate;
	}
}
