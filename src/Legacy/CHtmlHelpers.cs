using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Legacy
{
	/// <summary>
	/// Static helpers for HTML strings: placeholder span detection, body extraction, entity
	/// escaping and rewriting of image src paths.
	/// </summary>
	public class CHtmlHelpers
	{
		/// <summary>
		/// Built lazily on first use. Two callers racing here may each build one, and either
		/// instance matches the same pattern.
		/// </summary>
		static volatile Regex m_fieldsDetectorRegex;

		//--- Public Static Methods ---
		public static bool IsPlaceholderTag(string strTagValue)
		{
			if (m_fieldsDetectorRegex == null)
			{
				// Matches an id attribute value beginning C2Field, C2RTOpen or C2RTClose, in any
				// letter case. CParserHtml builds the same pattern, so keep the two in step.
				string strPattern = @"(?<groupField>id=C2Field[^<>]*?)|(?<groupRtOpen>id=C2RTOpen[^<>]*?)|(?<groupRtClose>id=C2RTClose[^<>]*?)";
				m_fieldsDetectorRegex = new Regex(strPattern, RegexOptions.IgnoreCase);
			}

			// A null strTagValue makes Regex.Match throw ArgumentNullException.
			Match match = m_fieldsDetectorRegex.Match(strTagValue);
			if (match != null && match.Success)
			{
				var groupField = match.Groups["groupField"];
				var groupRtOpen = match.Groups["groupRtOpen"];
				var groupRtClose = match.Groups["groupRtClose"];
				// A successful match always comes through exactly one of the three alternatives,
				// so this is true whenever the match succeeded.
				if ((groupField != null && groupField.Success) ||
					(groupRtOpen != null && groupRtOpen.Success) ||
					(groupRtClose != null && groupRtClose.Success))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Extracts html body:
		/// <body>prefix<body>html<!-- body details --></body>suffix</body>
		/// </summary>
		/// <param name="strHtml"></param>
		/// <returns>
		/// html
		/// </returns>
		public static string ExtractHtmlBody(string strHtml)
		{
			Group openingTag = FindHtmlTag("body", strHtml);
			Group closingTag = FindHtmlTag("/body", strHtml);

			int iBodyStart = -1;
			int iBodyEnd = -1;

			if (openingTag != null)
			{
				// Content starts just after the '>' of the first body tag. Example:
				// "<html><body>Hi</body>" has the opening tag at 6 with length 6, so start is 12;
				// the closing tag at 14 gives "Hi".
				iBodyStart = openingTag.Index + openingTag.Length;
			}
			if (closingTag != null)
			{
				iBodyEnd = closingTag.Index;
			}

			// Returns the input unchanged when either tag is missing or the first closing tag
			// comes before the first opening tag.
			if (-1 == iBodyStart ||
				-1 == iBodyEnd ||
				iBodyEnd < iBodyStart)
			{
				//Body tags could not be found or they are incorrect. Use original code to 'break' format

				return strHtml;
			}

			return strHtml.Substring(iBodyStart, iBodyEnd - iBodyStart);
		}


		public static string ExtractHtmlBody(string strHtml, bool bKeepBodyStyle)
		{
			Group bodyHtmlTag = FindHtmlTag("body", strHtml);
			string strBodyHtml = ExtractHtmlBody(strHtml);

			// No wrapper is added when the body is empty or no body tag exists.
			if (bKeepBodyStyle && !string.IsNullOrEmpty(strBodyHtml) && bodyHtmlTag != null)
			{
				// Takes only the first style attribute, single or double quoted, whose value holds
				// no '<' or '>'. Example: <body style="color:red"> gives <DIV style="color:red">.
				Match styleMatch = Regex.Match(bodyHtmlTag.Value, @"style\s*=\s*(('{1}[^'<>]*?'{1})|(""{1}[^""<>]*?""{1}))");
				if (styleMatch.Success)
				{
					strBodyHtml = "<DIV " + styleMatch.Value + ">" + strBodyHtml + "</DIV>";
				}
			}

			return strBodyHtml;
		}

		/// <summary>
		/// Extracts html body:
		/// prefix<body>html</body>suffix
		/// </summary>
		/// <param name="strTopRemainder">prefix output param</param>
		/// <param name="strBottomRemainder"></param>
		/// <param name="strHtml">
		/// </param>
		/// <returns>
		/// html
		/// </returns>
		public static string ExtractHtmlBody(string strHtml, out string strTopRemainder, out string strBottomRemainder)
		{
			Group openingTag = FindHtmlTag("body", strHtml);
			Group closingTag = FindHtmlTag("/body", strHtml);

			int iBodyStart = -1;
			int iBodyEnd = -1;

			if (openingTag != null)
			{
				iBodyStart = openingTag.Index + openingTag.Length;
			}
			if (closingTag != null)
			{
				iBodyEnd = closingTag.Index;
			}

			if (-1 == iBodyStart ||
				-1 == iBodyEnd ||
				iBodyEnd < iBodyStart)
			{
				//Body tags could not be found or they are incorrect. Use original code to 'break' format

				strTopRemainder = "";
				strBottomRemainder = "";

				return strHtml;
			}

			// The top remainder keeps the opening body tag and the bottom remainder starts at the
			// closing tag, so top + result + bottom equals strHtml.
			strTopRemainder = strHtml.Substring(0, iBodyStart);
			strBottomRemainder = strHtml.Substring(iBodyEnd);

			return strHtml.Substring(iBodyStart, iBodyEnd - iBodyStart);
		}

		public static Group FindHtmlTag(string strTag, string strHtml)
		{
			try
			{
				// strTag goes into the pattern as regex syntax, so callers pass plain tag names
				// such as "body" or "/body". Any exception, including one from a null strHtml,
				// ends in a null return.
				Regex re = new Regex(string.Format(@"<\s*{0}\b[^<>]*?>", strTag), RegexOptions.IgnoreCase);
				Match match = re.Match(strHtml);
				if (!match.Success) return null;

				if (match.Groups.Count > 0)
				{
					return match.Groups[0];
				}
			}
			catch (Exception) { }

			return null;
		}

		public static string EscapeHtmlEntities(string strSourceText)
		{
			// '&' must go first; otherwise the '&' of the later "&lt;" and "&gt;" would become
			// "&amp;".
			strSourceText = strSourceText.Replace("&", "&amp;");
			strSourceText = strSourceText.Replace("<", "&lt;");
			strSourceText = strSourceText.Replace(">", "&gt;");
			return strSourceText;
		}

		//Converts all the characters that aren't 7-bit ascii code to entity format
		public static string EncodeHtmlEntities(string strHtml, bool bHexHtmlEntities)
		{
			StringBuilder strbEncodedHtml = new StringBuilder();

			for (int i = 0; i < strHtml.Length; i++)
			{
				char chCurrChar = strHtml[i];

				// '~' is 0x7E. Everything up to it, control characters included, is copied as is;
				// DEL and above become numeric entities. Example: 'é' gives "&#233;" or "&#xE9;".
				if (chCurrChar <= '~')
				{
					strbEncodedHtml.Append(chCurrChar);
				}
				else
				{
					// A surrogate pair becomes one code point, and i++ skips its low half.
					// Example: U+1F600 gives "&#x1F600;". A lone surrogate is encoded as its own
					// value.
					int iCharValue = char.IsSurrogatePair(strHtml, i) ? char.ConvertToUtf32(strHtml, i++) : chCurrChar;

					if (bHexHtmlEntities)
					{
						strbEncodedHtml.AppendFormat("&#x{0};", iCharValue.ToString("X"));
					}
					else
					{
						strbEncodedHtml.AppendFormat("&#{0};", iCharValue.ToString());
					}
				}
			}

			return strbEncodedHtml.ToString();
		}

		/// <summary>
		/// Extracts paths from src attribute of img tag.
		/// Warning - only src="..." is considered. Single quotes are not supported!
		/// </summary>
		public static IList<string> ExtractAllImagesPath(string strHtml)
		{
			var filenames = new List<string>();
			// The lookbehind and lookahead keep the quotes out of match.Value. An empty src=""
			// gives an empty path.
			const string imageSrcPattern = @"(?<=src\s*=\s*"")[^""]*?(?="")";
			Regex re = new Regex(imageSrcPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.Multiline);
			var matches = re.Matches(strHtml);
			if (matches == null || matches.Count == 0)
			{
				return filenames;
			}

			foreach (Match match in matches)
				filenames.Add(match.Value);
			return filenames;
		}

		/// <summary>
		/// Changes paths to absolute and returns old to new paths dictionary.
		/// </summary>
		/// <param name="paths">Paths to modify.</param>
		/// <param name="strBasePath">Absolute base path.</param>
		/// <returns>Modified paths dictionary.</returns>
		public static IDictionary<string, string> ChangePathsToAbsolute(IEnumerable<string> paths, string strBasePath)
		{
			var dictionary = new Dictionary<string, string>();
			// Distinct keeps Add from throwing on a repeated path.
			foreach (var filePath in paths.Distinct())
			{
				if (Path.IsPathRooted(filePath))
				{
					dictionary.Add(filePath, filePath);
					continue;
				}
				// Example: "img/a.png" with base "C:\site" gives "C:\site\img/a.png".
				dictionary.Add(filePath, Path.Combine(strBasePath, filePath));
			}
			return dictionary;
		}

		/// <summary>
		/// Converts images path to relative for an input html.
		/// Warning - only src="..." is considered. Single quotes are not supported!
		/// </summary>
		public static string ReplaceImagesPathToRelative(string strHtml, string strRelativePath)
		{
			const string imageSrcPattern = @"(?<=src\s*=\s*"")[^""]*?(?="")";
			Regex re = new Regex(imageSrcPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.Multiline);
			MatchCollection matches = re.Matches(strHtml);
			if (matches == null || matches.Count <= 0) return strHtml;

			// Rewrites from the last match backwards, so earlier match indexes stay valid while
			// lengths change.
			foreach (Match match in matches.Cast<Match>().Reverse())
			{
				string strValue = match.Value;
				// Only the file name is kept. Example: "pics/sub/a.png" with "/files/" gives
				// "files" + separator + "a.png".
				string strFileName = Path.GetFileName(strValue);
				strRelativePath = strRelativePath.Trim(new char[] { '\\', '/' });

				string strNewPath = Path.Combine(strRelativePath, strFileName);

				strHtml = strHtml.Remove(match.Index, match.Length).Insert(match.Index, strNewPath);
			}

			return strHtml;
		}


		/// <summary>
		/// Converts images path to absolute for an input html.
		/// Warning - only src="..." is considered. Single quotes are not supported!
		/// </summary>
		public static string ReplaceImagesPathToAbsolute(string strHtml, string strBaseUrl)
		{
			const string imageSrcPattern = @"(?<=src\s*=\s*"")[^""]*?(?="")";
			Regex re = new Regex(imageSrcPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.Multiline);
			MatchCollection matches = re.Matches(strHtml);
			if (matches == null || matches.Count <= 0) return strHtml;

			foreach (Match match in matches.Cast<Match>().Reverse())
			{
				string strValue = match.Value;
				// Paths resolve against the directory of strBaseUrl. A rooted src is returned
				// unchanged by Path.Combine. Example: base "C:\t\page.html" and "a.png" give
				// "C:\t\a.png".
				string strNewPath = Path.Combine(Path.GetDirectoryName(strBaseUrl), strValue);

				strHtml = strHtml.Remove(match.Index, match.Length).Insert(match.Index, strNewPath);
			}

			return strHtml;
		}
	}
}
