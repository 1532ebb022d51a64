/*
 * Text fragment for image markup that keeps the raw text as Value and pulls the src attribute
 * value into FilePath.
 */
using System.Text.RegularExpressions;
using ER.Shared.Html;

namespace Legacy
{
	class CTextFragmentImage : ITextFragment
	{
		public CTextFragmentImage(string strValue)
		{
			m_strValue = strValue;
			// The pattern is built once and shared by all instances.
			if (m_regex == null)
				m_regex = new Regex(@"(src=[""']?(?<source>[^'""]*)[""']?)", RegexOptions.IgnoreCase);
			Match matchResult = m_regex.Match(strValue);
			// For <img src="a.png"> FilePath becomes a.png; without a src attribute it stays null.
			if (matchResult != null && matchResult.Success)
			{
				Group groupSource = matchResult.Groups["source"];
				if (groupSource != null)
					m_strFilePath = groupSource.Value;
			}
		}

		public string FilePath
		{
			get { return m_strFilePath; }
		}

		#region ITextFragment Members

		public string Value
		{
			get { return m_strValue; }
		}

		#endregion
		
		private string	m_strValue;
		private string	m_strFilePath;
		private static volatile Regex m_regex;
	}
}
