/*
 * Stored fields of a legacy attachment-compression action: an identifier, a dirty indicator, a
 * threshold and exceptions.
 */
using System;

namespace Legacy
{
	public partial class CRuleActionCompressAttachments
	{
		private string m_strID;
		[NonSerialized]
		private Common.CDirtyIndicator m_dirtyIndicator;
		private double m_iCompressionTreshold;
		private Common.CStringSet m_listExceptions;
	}
}
