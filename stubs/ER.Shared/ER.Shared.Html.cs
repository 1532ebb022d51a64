// Stand-in for the maker's ER.Shared.Html / ER.Shared.HtmlDom libraries (not available): a small working HTML fragment splitter.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using ER.Shared.Html;

namespace ER.Shared.Html
{
	/// <summary>
	/// Splits an HTML string into text fragments and tag fragments in document order, pairing each
	/// closing tag with the innermost still-open tag of the same name, if there is one.
	/// Self-closing and void tags are never left open. Comments, doctypes, processing instructions
	/// and stray '&lt;' characters stay inside the surrounding text. The bodies of script and style
	/// elements are kept as raw text up to their closing tag. ToString joins the values of all
	/// non-null fragments back into one string.
	/// </summary>
	public interface ITextFragment
	{
		string Value { get; }
	}

	public class CHtmlFragmentText : ITextFragment
	{
		#region Construction
		public CHtmlFragmentText(string value)
		{
			m_strValue = value;
		}
		#endregion

		#region ITextFragment Members
		public string Value
		{
			get { return m_strValue; }
			set { m_strValue = value; }
		}
		#endregion

		private string m_strValue;
	}

	public class CTextFragmentsList : List<ITextFragment>
	{
	}
}

namespace ER.Shared.HtmlDom
{
	public enum EnumTagType
	{
		TagOpening,
		TagClosing
	}

	public class CHtmlFragmentTag : ITextFragment
	{
		#region Construction
		protected CHtmlFragmentTag(string tagName, string value, int index, int length)
		{
			m_strTagName = tagName;
			m_strValue = value;
			m_iIndex = index;
			m_iLength = length;
		}
		#endregion

		#region Properties
		public string TagName { get { return m_strTagName; } }
		public string Value { get { return m_strValue; } }
		public int Index { get { return m_iIndex; } }
		public int Length { get { return m_iLength; } }
		#endregion

		private readonly string m_strTagName;
		private readonly string m_strValue;
		private readonly int m_iIndex;
		private readonly int m_iLength;
	}

	public class CHtmlFragmentTagEx : CHtmlFragmentTag
	{
		#region Construction
		public CHtmlFragmentTagEx(string tagName, string value, int index, int length)
			: base(tagName, value, index, length)
		{
			m_tagType = value != null && value.TrimStart().StartsWith("</", StringComparison.Ordinal)
				? EnumTagType.TagClosing
				: EnumTagType.TagOpening;
		}
		#endregion

		#region Properties
		public EnumTagType TagType { get { return m_tagType; } }

		public CHtmlFragmentTagEx ClosingPeerTag
		{
			get { return m_closingPeerTag; }
			set { m_closingPeerTag = value; }
		}
		#endregion

		private readonly EnumTagType m_tagType;
		private CHtmlFragmentTagEx m_closingPeerTag;
	}

	public class CHtmlFragmentTagBody : CHtmlFragmentTagEx
	{
		public CHtmlFragmentTagBody(string tagName, string value, int index, int length) : base(tagName, value, index, length) { }
	}

	public class CHtmlFragmentTagDiv : CHtmlFragmentTagEx
	{
		public CHtmlFragmentTagDiv(string tagName, string value, int index, int length) : base(tagName, value, index, length) { }
	}

	public class CHtmlFragmentTagImg : CHtmlFragmentTagEx
	{
		public CHtmlFragmentTagImg(string tagName, string value, int index, int length) : base(tagName, value, index, length) { }
	}

	public class CHtmlDocument : IEnumerable<ITextFragment>
	{
		#region Construction
		public CHtmlDocument()
		{
		}
		#endregion

		#region Public members
		public int Count { get { return m_listFragments.Count; } }

		public ITextFragment this[int i] { get { return m_listFragments[i]; } }

		public void Load(string html)
		{
			m_listFragments.Clear();
			string strHtml = html ?? string.Empty;
			List<CHtmlFragmentTagEx> stackOpen = new List<CHtmlFragmentTagEx>();
			int iTextStart = 0;
			int iPos = 0;
			while (iPos < strHtml.Length)
			{
				int iLt = strHtml.IndexOf('<', iPos);
				if (iLt < 0)
					break;
				int iEnd = FindTagEnd(strHtml, iLt);
				if (iEnd < 0)
				{
					// not a tag (comment, doctype, processing instruction or a stray '<'): part of the text
					iPos = SkipNonTag(strHtml, iLt);
					continue;
				}
				AddText(strHtml, iTextStart, iLt);
				CHtmlFragmentTagEx tag = CreateTag(strHtml, iLt, iEnd + 1 - iLt);
				m_listFragments.Add(tag);
				iPos = iTextStart = iEnd + 1;
				if (tag.TagType == EnumTagType.TagClosing)
				{
					MatchClosing(stackOpen, tag);
				}
				else if (!tag.Value.EndsWith("/>", StringComparison.Ordinal) && !IsVoid(tag.TagName))
				{
					stackOpen.Add(tag);
					if (IsRawText(tag.TagName))
					{
						// script/style content is raw text up to its closing tag
						int iClose = strHtml.IndexOf("</" + tag.TagName, iPos, StringComparison.OrdinalIgnoreCase);
						iPos = iClose < 0 ? strHtml.Length : iClose;
					}
				}
			}
			AddText(strHtml, iTextStart, strHtml.Length);
		}

		public int IndexOf(ITextFragment fragment)
		{
			if (fragment == null)
				return -1;
			for (int i = 0; i < m_listFragments.Count; i++)
			{
				if (ReferenceEquals(m_listFragments[i], fragment))
					return i;
			}
			return -1;
		}

		public List<ITextFragment> Subfragments(int from, int to)
		{
			List<ITextFragment> listResult = new List<ITextFragment>();
			int iFrom = Math.Max(from, 0);
			int iTo = Math.Min(to, m_listFragments.Count - 1);
			for (int i = iFrom; i <= iTo; i++)
				listResult.Add(m_listFragments[i]);
			return listResult;
		}

		public void Insert(int index, ITextFragment fragment)
		{
			m_listFragments.Insert(index, fragment);
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			foreach (ITextFragment fragment in m_listFragments)
			{
				if (fragment != null)
					sb.Append(fragment.Value);
			}
			return sb.ToString();
		}
		#endregion

		#region IEnumerable Members
		IEnumerator<ITextFragment> IEnumerable<ITextFragment>.GetEnumerator()
		{
			return m_listFragments.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return m_listFragments.GetEnumerator();
		}
		#endregion

		#region Parsing helpers
		private void AddText(string strHtml, int iFrom, int iTo)
		{
			if (iTo > iFrom)
				m_listFragments.Add(new CHtmlFragmentText(strHtml.Substring(iFrom, iTo - iFrom)));
		}

		// Position of the '>' ending the tag starting at iLt, or -1 when '<' does not start an element tag.
		private static int FindTagEnd(string strHtml, int iLt)
		{
			int iName = iLt + 1;
			if (iName < strHtml.Length && strHtml[iName] == '/')
				iName++;
			if (iName >= strHtml.Length || !char.IsLetter(strHtml[iName]))
				return -1;
			char chQuote = '\0';
			for (int i = iName; i < strHtml.Length; i++)
			{
				char ch = strHtml[i];
				if (chQuote != '\0')
				{
					if (ch == chQuote)
						chQuote = '\0';
				}
				else if ((ch == '"' || ch == '\'') && PrevNonSpace(strHtml, i, iLt) == '=')
					chQuote = ch;
				else if (ch == '>')
					return i;
			}
			// unterminated quote: fall back to the first '>'
			return strHtml.IndexOf('>', iName);
		}

		private static char PrevNonSpace(string strHtml, int i, int iLimit)
		{
			for (int j = i - 1; j > iLimit; j--)
			{
				if (!char.IsWhiteSpace(strHtml[j]))
					return strHtml[j];
			}
			return '\0';
		}

		// Position just after a comment / <!...> / <?...?> starting at iLt, or after a stray '<'.
		private static int SkipNonTag(string strHtml, int iLt)
		{
			if (string.CompareOrdinal(strHtml, iLt, "<!--", 0, 4) == 0)
			{
				int iClose = strHtml.IndexOf("-->", iLt + 4, StringComparison.Ordinal);
				return iClose < 0 ? strHtml.Length : iClose + 3;
			}
			if (iLt + 1 < strHtml.Length && (strHtml[iLt + 1] == '!' || strHtml[iLt + 1] == '?'))
			{
				int iClose = strHtml.IndexOf('>', iLt);
				return iClose < 0 ? strHtml.Length : iClose + 1;
			}
			return iLt + 1;
		}

		private static CHtmlFragmentTagEx CreateTag(string strHtml, int iIndex, int iLength)
		{
			string strValue = strHtml.Substring(iIndex, iLength);
			int iName = strValue.StartsWith("</", StringComparison.Ordinal) ? 2 : 1;
			int iNameEnd = iName;
			while (iNameEnd < strValue.Length && !char.IsWhiteSpace(strValue[iNameEnd]) && strValue[iNameEnd] != '/' && strValue[iNameEnd] != '>')
				iNameEnd++;
			string strName = strValue.Substring(iName, iNameEnd - iName);
			switch (strName.ToLowerInvariant())
			{
				case "body": return new CHtmlFragmentTagBody(strName, strValue, iIndex, iLength);
				case "div": return new CHtmlFragmentTagDiv(strName, strValue, iIndex, iLength);
				case "img": return new CHtmlFragmentTagImg(strName, strValue, iIndex, iLength);
				default: return new CHtmlFragmentTagEx(strName, strValue, iIndex, iLength);
			}
		}

		// Pairs a closing tag with the innermost open tag of the same name; open tags above it stay unclosed.
		private static void MatchClosing(List<CHtmlFragmentTagEx> stackOpen, CHtmlFragmentTagEx closing)
		{
			for (int i = stackOpen.Count - 1; i >= 0; i--)
			{
				if (string.Equals(stackOpen[i].TagName, closing.TagName, StringComparison.OrdinalIgnoreCase))
				{
					stackOpen[i].ClosingPeerTag = closing;
					stackOpen.RemoveRange(i, stackOpen.Count - i);
					return;
				}
			}
		}

		private static bool IsVoid(string strName)
		{
			return Array.IndexOf(s_voidTags, strName.ToLowerInvariant()) >= 0;
		}

		private static bool IsRawText(string strName)
		{
			return string.Equals(strName, "script", StringComparison.OrdinalIgnoreCase) || string.Equals(strName, "style", StringComparison.OrdinalIgnoreCase);
		}
		#endregion

		private readonly List<ITextFragment> m_listFragments = new List<ITextFragment>();
		private static readonly string[] s_voidTags = { "area", "base", "br", "col", "embed", "hr", "img", "input", "link", "meta", "param", "source", "track", "wbr" };
	}
}
