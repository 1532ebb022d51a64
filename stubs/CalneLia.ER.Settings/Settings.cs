// Stand-in for the maker's CalneLia.ER.Settings library (not available): rule groups and the new product's rule.
using System;
using System.Collections.Generic;
using Common;
using ER.Shared.Settings.Filters;

namespace Settings
{
	[Serializable]
	public class CRulesGroup
	{
		[NonSerialized]
		private CDirtyIndicator m_dirtyIndicator;

		public CDirtyIndicator DirtyIndicator
		{
			get { return m_dirtyIndicator; }
			set { m_dirtyIndicator = value; }
		}
	}

	public enum EnumAttachmentFilesSource
	{
		FixedFiles,
		HotFolder
	}

	/// <summary>
	/// A rule of the new product: its filters and its actions.
	/// </summary>
	public class Rule
	{
		public string Name { get; set; }
		public FilterCollection Filters { get; set; }
		public List<object> Actions { get; } = new List<object>();
	}
}

namespace Settings.Advanced
{
	public class AdvancedSettings
	{
		public bool SplitMessages { get; set; }
	}
}
