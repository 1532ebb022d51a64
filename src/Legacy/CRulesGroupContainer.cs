/*
 * List of rule groups that shares one dirty indicator with the groups it holds.
 */
using System;
using System.Collections.Generic;
using Settings;
using Common;

namespace Legacy
{
	[Serializable]
	public class CRulesGroupContainer : List<CRulesGroup>,
		IDirtyIndicatorHost
	{
		[NonSerialized]
		private CDirtyIndicator m_dirtyIndicator;

		public CRulesGroupContainer()
		{
			m_dirtyIndicator = new CDirtyIndicator();
		}

		public CRulesGroupContainer(CDirtyIndicator dirtyIndicator)
		{
			m_dirtyIndicator = dirtyIndicator;
		}

		#region IDirtyIndicatorHost Members
		/// <summary>
		/// Pushes the indicator into the groups held now; Add is not overridden, so groups added
		/// later keep their own indicator until this setter runs again.
		/// </summary>
		public CDirtyIndicator DirtyIndicator
		{
			get { return m_dirtyIndicator; }
			set
			{
				m_dirtyIndicator = value;
				foreach (CRulesGroup ruleGroup in this)
					ruleGroup.DirtyIndicator = m_dirtyIndicator;
			}
		}
		#endregion //IDirtyIndicatorHost Members
	}
}
