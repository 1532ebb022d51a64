/*
 * Turns an HTML disclaimer into output text in three passes, each of which reparses the markup.
 * First a DIV carrying the body tag's attributes is inserted inside the body, then paragraphs that
 * enclose a table are closed before it and reopened after it. In the final parse, image tags and
 * spans whose id marks a C2Field, C2RTOpen or C2RTClose placeholder become dedicated fragments and
 * all other fragments are copied. The fragment list then goes to a tree executor with the base
 * URL, image container and calculator, and Result stays empty if any step throws.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using ER.Shared.HtmlDom;
using ER.Shared.Placeholders;
using ER.Shared.RulesProcessor;
using ER.Shared.RulesProcessor.Parser;
using ER.Shared.Html;

namespace Legacy
{
	public class CParserHtml
	{
		/// <summary>
		/// Built on the first span examined and reused for later spans and later Proceed calls on
		/// this instance.
		/// </summary>
		private Regex m_regexFields;
		private CContentImagesContainer m_contentImages;
		private IPlaceholderValueCalculator m_customPlaceholdersCalculator;
		private string m_strHtmlBaseUrl;
		private string m_strResult = string.Empty;

		private bool m_bReplacePlaceholders = true;
		private bool m_bProcessImages = true;

		public CParserHtml(string strHtmlBaseUrl, CContentImagesContainer contentImages, IPlaceholderValueCalculator calculator)
		{
			Calculator = calculator;
			m_strHtmlBaseUrl = strHtmlBaseUrl;
			m_contentImages = contentImages;
		}

		public bool ReplacePlaceholders
		{
			get { return m_bReplacePlaceholders; }
			set { m_bReplacePlaceholders = value; }
		}

		public bool ProcessImages
		{
			get { return m_bProcessImages; }
			set { m_bProcessImages = value; }
		}

		public IPlaceholderValueCalculator Calculator { get; private set; }

		public string Result
		{
			get { return m_strResult; }
		}
		public void Proceed(string strHtml)
		{
			// Cleared first so that a run which throws leaves Result empty instead of showing the
			// previous output.
			m_strResult = string.Empty;
			try
			{
				// Each preparation step parses the string and serializes it back, so the table
				// pass already sees the inserted DIV tags.
				strHtml = this.AddDivWithBodyStyle(strHtml);
				strHtml = this.CloseParagraphBeforeTable(strHtml);
				CHtmlDocument doc = new CHtmlDocument();
				doc.Load(strHtml);

				CTextFragmentsList htmlDoc = new CTextFragmentsList();

				for (int i = 0; i < doc.Count; i++)
				{
					ITextFragment fragment = doc[i];
					ITextFragment adaptedFragment = null;

					if (m_bProcessImages &&
						fragment is CHtmlFragmentTagImg)
					{
						adaptedFragment = new CTextFragmentImage(fragment.Value);
					}
					else if (m_bReplacePlaceholders && fragment is CHtmlFragmentTagEx)
					{
						CHtmlFragmentTagEx spanTag = fragment as CHtmlFragmentTagEx;
						// Only span tags with a known closing peer are candidates; a span missing
						// its closing tag is copied unchanged.
						if (spanTag != null && string.Compare("span", spanTag.TagName.Trim(), true) == 0)
						{
							CHtmlFragmentTagEx closingPeerTag = spanTag.ClosingPeerTag;
							if (closingPeerTag != null)
							{
								int indexOpenTag = doc.IndexOf(spanTag);
								int indexClosingTag = doc.IndexOf(closingPeerTag);

								//Is field span
								if (m_regexFields == null)
								{
									string strPattern = @"(?<groupField>id=C2Field[^<>]*?)|(?<groupRtOpen>id=C2RTOpen[^<>]*?)|(?<groupRtClose>id=C2RTClose[^<>]*?)";
									m_regexFields = new Regex(strPattern, RegexOptions.IgnoreCase);
								}
								Match match = m_regexFields.Match(spanTag.Value);
								if (match != null && match.Success)
								{
									Group groupField = match.Groups["groupField"];
									if (groupField != null && groupField.Success)
									{
										// The fragments between the two tags become the
										// placeholder's content. Moving i to the closing tag lets
										// the loop's increment skip past it, so nothing inside is
										// copied twice; for example, a span at 5 closing at 9
										// passes 6 and 8 to Subfragments, and the loop resumes at
										// 10.
										adaptedFragment = new CTextFragmentPlaceholderHtml(spanTag, doc.Subfragments(indexOpenTag + 1, indexClosingTag - 1));
										i = indexClosingTag;
									}

									Group groupRtOpen = match.Groups["groupRtOpen"];
									if (groupRtOpen != null && groupRtOpen.Success)
									{
										// RTOpen and RTClose markers keep only the opening tag's
										// text, and whatever the span wrapped is skipped the same
										// way.
										adaptedFragment = new CTextFragmentRtOpen(fragment.Value);
										i = indexClosingTag;
									}

									Group groupRtClose = match.Groups["groupRtClose"];
									if (groupRtClose != null && groupRtClose.Success)
									{
										adaptedFragment = new CTextFragmentRtClose(fragment.Value);
										i = indexClosingTag;
									}
								}
							}
						}
					}

					//2. Processed fragment
					if (adaptedFragment != null)
					{
						htmlDoc.Add(adaptedFragment);
					}
					else//original fragment => copy to new document collection
					{
						htmlDoc.Add(fragment);
					}

				}
				var treeExecutor = new CTreeExecutorHtml(m_strHtmlBaseUrl, htmlDoc, m_contentImages, this.Calculator);
				treeExecutor.Proceed();
				m_strResult = treeExecutor.Result.Text;
			}
			catch (Exception)
			{
				//	уменьшаем кол-во критических. никак не обрабатываем.
			}
		}

		/// <summary>
		/// Runs the recursive scan from the start with no paragraph open, then serializes the
		/// changed fragment list back to HTML.
		/// </summary>
		private string CloseParagraphBeforeTable(string strHtml)
		{

			CHtmlDocument doc = new CHtmlDocument();
			doc.Load(strHtml);
			this.FindTableBetweenParagraph(doc, 0, false);
			return doc.ToString();
		}

		/// <summary>
		/// Returns the index where the caller should resume. An opening table inside an open
		/// paragraph gets a &lt;/P&gt; inserted before it, and that paragraph's closing P then gets
		/// a &lt;P&gt; inserted after the last table tag seen. An opening P recurses one level
		/// deeper, and any closing P ends the current level. For example,
		/// &lt;p&gt;a&lt;table&gt;x&lt;/table&gt;b&lt;/p&gt; becomes
		/// &lt;p&gt;a&lt;/P&gt;&lt;table&gt;x&lt;/table&gt;&lt;P&gt;b&lt;/p&gt;.
		/// </summary>
		private int FindTableBetweenParagraph(CHtmlDocument doc, int iIndex, bool bInPTag)
		{
			int iTableIndex = -1;
			bool bPTag = bInPTag;

			while (iIndex < doc.Count)
			{
				var fragment = doc[iIndex] as CHtmlFragmentTag;
				if (fragment == null)
				{
					iIndex++;
					continue;
				}
				CHtmlFragmentTagEx curFragment = new CHtmlFragmentTagEx(fragment.TagName, fragment.Value, fragment.Index, fragment.Length);
				if (curFragment.TagName.ToLower() == "table")
				{
					if (curFragment.TagType == EnumTagType.TagOpening && bPTag)
					{
						CHtmlFragmentTagEx refTag = new CHtmlFragmentTagEx(
															"P",
															"</P>",
															0,
															0);
						doc.Insert(iIndex, refTag);
						bPTag = false;
						iIndex++;
					}
					else
					{
						iTableIndex = iIndex;
					}
				}
				if (curFragment.TagName.ToLower() == "p")
				{
					if (curFragment.TagType == EnumTagType.TagOpening)
					{
						curFragment.ClosingPeerTag = new CHtmlFragmentTagEx(fragment.TagName,
																"</P>",
																fragment.Index,
																fragment.Length);
						iIndex++;
						iIndex = this.FindTableBetweenParagraph(doc, iIndex, true);
						continue;
					}
					else//TagClosing
					{
						if (iTableIndex > -1 && !bPTag)
						{
							CHtmlFragmentTagEx refTag = new CHtmlFragmentTagEx(
																				"P",
																				"<P>",
																				0,
																				0);
							doc.Insert(iTableIndex + 1, refTag);
						}
						iIndex++;
						break;
					}
				}

				iIndex++;
			}
			return iIndex;
		}

		/// <summary>
		/// Copies the first body tag with every "body" in its text replaced case-insensitively by
		/// DIV, so &lt;body style="x"&gt; yields &lt;DIV style="x"&gt; right after it, and the
		/// rewritten closing tag goes just before &lt;/body&gt;. Without a body tag the input is
		/// returned unchanged.
		/// </summary>
		private string AddDivWithBodyStyle(string strHtml)
		{
			CHtmlDocument doc = new CHtmlDocument();
			doc.Load(strHtml);
			var bodyTag = doc.OfType<CHtmlFragmentTagBody>().FirstOrDefault();
			if (bodyTag == null)
				return strHtml;
			int iBodyIndex = doc.IndexOf(bodyTag);
			string strBodyOpening = Regex.Replace(bodyTag.Value, "Body", "DIV", RegexOptions.IgnoreCase);
			CHtmlFragmentTagDiv divBodyOpening = new CHtmlFragmentTagDiv("DIV", strBodyOpening, bodyTag.Index + bodyTag.Length, bodyTag.Length);
			doc.Insert(iBodyIndex + 1, divBodyOpening);
			CHtmlFragmentTagEx bodyTagClosing = bodyTag.ClosingPeerTag;
			if (bodyTagClosing != null)
			{
				int iBodyClosingIndex = doc.IndexOf(bodyTagClosing);
				string strBodyClosing = Regex.Replace(bodyTagClosing.Value, "Body", "DIV", RegexOptions.IgnoreCase);
				CHtmlFragmentTagDiv divBodyClosing = new CHtmlFragmentTagDiv("DIV", strBodyClosing, bodyTagClosing.Index + bodyTagClosing.Length, bodyTagClosing.Length);
				doc.Insert(iBodyClosingIndex, divBodyClosing);
			}
			return doc.ToString();
		}
	}

}
