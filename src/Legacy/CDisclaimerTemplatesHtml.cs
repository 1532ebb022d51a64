/*
 * Groups four HTML disclaimer template descriptions, one per side (left, top, right, bottom). The
 * set can be deep-cloned or overwritten in place from another instance, and it can be wired to one
 * dirty indicator that the setter hands to all four sides.
 */
using System;
using C2.Serializers;
using Common;
using ER.Shared.Settings;

namespace Legacy
{
	[Serializable()]
	public class CDisclaimerTemplatesHtml : IDirtyIndicatorHost
	{
		//--- Private Member Variables ---
		[NonSerialized]
		protected CDirtyIndicator m_dirtyIndicator = new CDirtyIndicator();
		//--- Public Member Variables ---
		public CDisclaimerTemplateDescHtml Left = new CDisclaimerTemplateDescHtml();
		public CDisclaimerTemplateDescHtml Top = new CDisclaimerTemplateDescHtml();
		public CDisclaimerTemplateDescHtml Right = new CDisclaimerTemplateDescHtml();
		public CDisclaimerTemplateDescHtml Bottom = new CDisclaimerTemplateDescHtml();
		//--- Public Member Methods ---
		public CDisclaimerTemplatesHtml Clone()
		{
			return CObjectCloner<CDisclaimerTemplatesHtml>.Proceed(this);
		}

		/// <summary>
		/// Copies side by side into the existing description objects instead of replacing them;
		/// other and each of its four parts must be non-null.
		/// </summary>
		public void CopyFrom(CDisclaimerTemplatesHtml other)
		{
			this.Left.CopyFrom(other.Left);
			this.Top.CopyFrom(other.Top);
			this.Right.CopyFrom(other.Right);
			this.Bottom.CopyFrom(other.Bottom);
		}

		public CDirtyIndicator DirtyIndicator
		{
			get { return m_dirtyIndicator; }
			set
			{
				m_dirtyIndicator = value;
				Left.DirtyIndicator = value;
				Top.DirtyIndicator = value;
				Right.DirtyIndicator = value;
				Bottom.DirtyIndicator = value;
			}
		}
	}
}
