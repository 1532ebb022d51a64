/*
 * Placeholder fragment built from an opening span and its inner fragments. The span's alt value
 * becomes Blob, Value joins the inner fragments' text, and SetPlaceholderValue replaces the braced
 * text inside.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;
using ER.Shared.Html;

namespace Legacy
{
	class CTextFragmentPlaceholderHtml: ITextFragment
	{
		public CTextFragmentPlaceholderHtml(ITextFragment fragmentOpeningSpan, List<ITextFragment> listSubfragments)
		{
			// The list is kept by reference, so later changes made by the caller show in Value.
			m_listSubfragments = listSubfragments;
			if (m_regex == null)
				m_regex = new Regex(@"alt=[""']?(?<groupBlob>[^'""\s]*)['\""]?", RegexOptions.IgnoreCase);
			Match matchResult = m_regex.Match(fragmentOpeningSpan.Value);
			if (matchResult != null && matchResult.Success)
			{
				Group groupBlob = matchResult.Groups["groupBlob"];
				if (groupBlob != null)
					Blob = groupBlob.Value;
			}
		}

		public string Blob { get; private set; }

		/// <summary>
		/// Replaces only the first CHtmlFragmentText whose trimmed text is longer than two
		/// characters and starts with { and ends with }; {x} qualifies, {} does not. With no such
		/// fragment nothing changes.
		/// </summary>
		public void SetPlaceholderValue(string strValue)
		{
			foreach (var fragment in m_listSubfragments)
			{
				if (fragment is CHtmlFragmentText)
				{
					string strValueTemp = fragment.Value.Trim();
					if (strValueTemp != null && strValueTemp.Length > 2 && strValueTemp[0] == '{' && strValueTemp[strValueTemp.Length-1] == '}')
					{
						//it is enclosed with '{' and '}' so it is placeholder fragment
						(fragment as CHtmlFragmentText).Value = strValue;
						return;
					}
				}
			}
		}

		#region ITextFragment Members
		public string Value
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				foreach (var fragment in m_listSubfragments)
					sb.Append(fragment.Value);
				return sb.ToString();
			}
		}
		#endregion

		private List<ITextFragment> m_listSubfragments;
		private static volatile Regex m_regex;
	}
}
