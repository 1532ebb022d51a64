/*
 * Turns a list of parsed text fragments into HTML by walking the list in order and appending each
 * fragment's output to a CTreeExecutorResult. A MethodsContainer dispatches placeholder, image and
 * rule-tag open/close fragments to Proceed overloads. Other fragments, and any fragment whose
 * handler throws, are copied through as their raw Value. Placeholders and rule tags are evaluated
 * by the shared calculator and formatted for HTML. Images are either linked by a rebased path or,
 * when a content images container is given, registered as attachments and referenced by cid:. The
 * result also counts the placeholders found and replaced.
 */
namespace Legacy
{
	using System;
	using System.Text;
	using System.Runtime.InteropServices;
	using System.IO;
	using System.Linq;
	using ER.Shared.Html;
	using ER.Shared.RulesProcessor;
	using ER.Shared.RulesProcessor.Parser;
	using EVVEREL.Patterns;
	using ER.Shared.Placeholders.Utils;

	internal class CTreeExecutorHtml
	{
		MethodsContainer m_multimethods = new MethodsContainer();
		CTextFragmentsList m_fragmentsList;
		CTreeExecutorResult m_result = new CTreeExecutorResult();
		/// <summary>
		/// Index of the next fragment to handle. It is kept between calls, so a second Proceed call
		/// resumes where the last one stopped and does nothing once the list is exhausted.
		/// </summary>
		int m_iFragmentToProcess;

		string m_strHtmlBaseUrl = "";
		/// <summary>
		/// Directory part of the base URL, used to rebase relative image sources. A base of
		/// C:\mail\t.htm gives C:\mail; a null, empty or whitespace-only base leaves it empty.
		/// </summary>
		string m_strHtmlWorkingDir = "";

		IPlaceholderValueCalculator m_customPlaceholdersCalculator = null;

		CContentImagesContainer m_contentImages;

		public CTreeExecutorHtml(string strHtmlBaseUrl, CTextFragmentsList fragmentsList, CContentImagesContainer contentImages, IPlaceholderValueCalculator calculator)
		{
			Calculator = calculator;

			if (!string.IsNullOrEmpty(strHtmlBaseUrl))
			{
				m_strHtmlBaseUrl = strHtmlBaseUrl.Trim();

				if (m_strHtmlBaseUrl.Length > 0)
					m_strHtmlWorkingDir = Path.GetDirectoryName(m_strHtmlBaseUrl);
			}

			m_fragmentsList = fragmentsList;
			m_contentImages = contentImages;

			// Only these four fragment types get special handling; the loop in Proceed copies
			// every other fragment through unchanged.
			m_multimethods.Add<CTextFragmentPlaceholderHtml>(Proceed);
			m_multimethods.Add<CTextFragmentImage>(Proceed);
			m_multimethods.Add<CTextFragmentRtOpen>(Proceed);
			m_multimethods.Add<CTextFragmentRtClose>(Proceed);
		}

		public IPlaceholderValueCalculator Calculator { get; private set; }

		/// <summary>
		/// Windows shell function that turns a file URL into a local path;
		/// ConvertFilePathToContentID treats a return of 0 (S_OK) as success.
		/// </summary>
		[DllImport("shlwapi.dll", EntryPoint = "PathCreateFromUrl", SetLastError = true)]
		static extern int PathCreateFromUrl([In() ]string url, [Out() ]StringBuilder path, [In(), Out() ]ref uint pathLength, [In() ]uint reserved);

		public void Proceed()
		{
			while (m_iFragmentToProcess < m_fragmentsList.Count)
			{
				ITextFragment fragment = null;

				try
				{
					// The index advances before dispatch, so a fragment whose handler throws is
					// not retried on a later call.
					fragment = m_fragmentsList[m_iFragmentToProcess++];

					// When Invoke reports that it handled nothing, the fragment's raw Value goes
					// into the output.
					if (!m_multimethods.Invoke(fragment))
						m_result.AppendText(fragment.Value);
				}
				catch (Exception)
				{
					if (fragment != null)
						m_result.AppendText(fragment.Value);
				}
			}
		}

		public CTreeExecutorResult Result
		{
			get
			{
				return m_result;
			}
		}

		private void Proceed(CTextFragmentPlaceholderHtml fragment)
		{
			// A blob that does not decode to a placeholder is copied as text and is not counted as
			// found.
			var placeholderDesc = CPlaceholderHelper.PlaceholderFromBlob(fragment.Blob);

			if (placeholderDesc == null)
			{
				m_result.AppendText(fragment.Value);
				return;
			}

			// Counted as found before evaluation; ReplacedPlaceholdersCount rises only if
			// non-empty text comes out.
			m_result.FoundPlaceholdersCount++;

			IPlaceholderValueCalculator calc = Calculator;
			calc.Proceed(placeholderDesc);

			string strResultValue = string.Empty;
			var pv = calc.Result;

			if (pv is CPlaceholderValueString)
			{
				CPlaceholderValueString stringPv = (CPlaceholderValueString)pv;
				// RawHtml is escaped and its line breaks become <br />, Rtf passes through
				// unchanged, and UnicodeRtf is converted to HTML with only the body kept. Any
				// other format leaves the value empty.
				switch (stringPv.Format)
				{

					case Common.EnumMailFormat.RawHtml:
						strResultValue = CHtmlHelpers.EscapeHtmlEntities(stringPv.Value);
						strResultValue = strResultValue.Replace(Environment.NewLine, "<br />");
						break;

					case Common.EnumMailFormat.Rtf:
						strResultValue = stringPv.Value;
						break;

					case Common.EnumMailFormat.UnicodeRtf:
						using (CTXControlRtfConverter conv = new CTXControlRtfConverter())
						{
							conv.PutRTF(stringPv.Value);
							strResultValue = CHtmlHelpers.ExtractHtmlBody(conv.GetHtml());
						}
						break;
				}

				// What is emitted is the fragment's Value after the placeholder value is set into
				// it, not the bare formatted string.
				fragment.SetPlaceholderValue(strResultValue);
				strResultValue = fragment.Value;
			}
			else if (pv is CPlaceholderValueImage)
			{
				CPlaceholderValueImage imagePv = (CPlaceholderValueImage)pv;
				// Without a container the image is linked by file path. With one it is referenced
				// by cid:, and if the file cannot be registered nothing is emitted and nothing is
				// counted as replaced.
				if (m_contentImages == null)
				{
					strResultValue = string.Format(@"<IMG border=0 hspace=0 alt="""" src=""{0}"">", imagePv.FilePath);
				}
				else
				{
					string contentID = "";
					if (ConvertFilePathToContentID(imagePv.FilePath, out contentID))
					{
						strResultValue = string.Format(@"<IMG border=0 hspace=0 alt="""" src=""cid:{0}"">", contentID);
					}
				}
			}

			m_result.AppendText(strResultValue);

			if (!string.IsNullOrEmpty(strResultValue))
				m_result.ReplacedPlaceholdersCount++;
		}

		private void Proceed(CTextFragmentImage fragment)
		{
			// Quotes and spaces are stripped before resolving. A relative source such as
			// 'img/a.png' with working dir C:\mail becomes C:\mail\img/a.png; absolute URIs are
			// left as they are.
			string strImgSrc = fragment.FilePath.Trim('"', '\'', ' ');

			if (!string.IsNullOrEmpty(m_strHtmlWorkingDir) && !Uri.IsWellFormedUriString(strImgSrc, UriKind.Absolute))
			{
				strImgSrc = Path.Combine(m_strHtmlWorkingDir, strImgSrc);
			}


			if (m_contentImages != null)
			{
				string strFragmentValue = fragment.Value;
				string contentID = "";
				if (!ConvertFilePathToContentID(strImgSrc, out contentID))
				{
					m_result.AppendText(strFragmentValue);
					return;
				}

				// If registration fails the tag is emitted unchanged; otherwise every occurrence
				// of the original FilePath text in the tag is swapped for the cid: reference.
				strFragmentValue = strFragmentValue.Replace(fragment.FilePath, "cid:" + contentID);
				m_result.AppendText(strFragmentValue);
			}
			else
			{
				string strFragmentValue = fragment.Value;
				strFragmentValue = strFragmentValue.Replace(fragment.FilePath, strImgSrc);

				m_result.AppendText(strFragmentValue);
			}
		}

		/// <summary>
		/// Registers a local image file as an inline attachment and returns its content ID; false
		/// means the caller keeps the original source.
		/// </summary>
		bool ConvertFilePathToContentID(string path, out string strResultContentID)
		{
			strResultContentID = "";

			if (path.Length < 3)
				return false;

			if (path.IndexOf("http://") >= 0)
				return false;

			StringBuilder sanitizePathBuffer = new StringBuilder(2048);
			uint len = 2047;
			// A file URL becomes a local path when the shell call succeeds; otherwise the string
			// is used as given, and forward slashes are then turned into backslashes.
			if (PathCreateFromUrl(path, sanitizePathBuffer, ref len, 0) == 0)
			{
				path = sanitizePathBuffer.ToString();
			}

			path = path.Replace('/', '\\');

			if (!File.Exists(path))
				return false;

			// The ID is the bare file name plus the first six characters of a new GUID, so logo
			// plus 3f2a9c gives logo3f2a9c. The container then makes the ID unique, spaces are
			// removed, and the path is added as an attachment.
			var fileName = Path.GetFileNameWithoutExtension(path);
			fileName += GetRandomGeneratedPart();

			if (m_contentImages != null)
			{
				fileName = m_contentImages.MakeContentIdUnique(fileName).Replace(" ", "");
				m_contentImages.Add(new Common.CContentAttachmentDesc(path, fileName));
			}

			strResultContentID = fileName;

			return true;
		}

		private string GetRandomGeneratedPart()
		{
			return Guid.NewGuid().ToString().Substring(0, 6);
		}

		/// <summary>
		/// Open and close tags are fed to the calculator as fixed placeholder objects, and whatever
		/// it yields is written in place of the fragment.
		/// </summary>
		private void Proceed(CTextFragmentRtOpen fragment)
		{
			IPlaceholderValueCalculator calc = Calculator;
			calc.Proceed(new ER.Shared.Placeholders.CPlaceholderRtOpenTag());

			ProcessRTTagValue(calc);
		}

		private void Proceed(CTextFragmentRtClose fragment)
		{
			IPlaceholderValueCalculator calc = Calculator;
			calc.Proceed(new ER.Shared.Placeholders.CPlaceholderRtCloseTag());

			ProcessRTTagValue(calc);
		}

		/// <summary>
		/// Formats the calculator result the same way as a placeholder value but appends it
		/// directly, without SetPlaceholderValue and without changing either counter.
		/// </summary>
		private void ProcessRTTagValue(IPlaceholderValueCalculator calculator)
		{
			var pv = calculator.Result;
			string strResultValue = string.Empty;

			if (pv is CPlaceholderValueString)
			{
				CPlaceholderValueString stringPv = (CPlaceholderValueString)pv;
				switch (stringPv.Format)
				{

					case Common.EnumMailFormat.RawHtml:
						strResultValue = CHtmlHelpers.EscapeHtmlEntities(stringPv.Value);
						strResultValue = strResultValue.Replace(Environment.NewLine, "<br />");
						break;

					case Common.EnumMailFormat.Rtf:
						strResultValue = stringPv.Value;
						break;

					case Common.EnumMailFormat.UnicodeRtf:
						using (CTXControlRtfConverter conv = new CTXControlRtfConverter())
						{
							conv.PutRTF(stringPv.Value);
							strResultValue = CHtmlHelpers.ExtractHtmlBody(conv.GetHtml());
						}
						break;
				}
			}
			else if (pv is CPlaceholderValueImage)
			{
				CPlaceholderValueImage imagePv = (CPlaceholderValueImage)pv;
				if (m_contentImages == null)
				{
					strResultValue = string.Format(@"<IMG border=0 hspace=0 alt="""" src=""{0}"">", imagePv.FilePath);
				}
				else
				{
					string contentID = "";
					if (ConvertFilePathToContentID(imagePv.FilePath, out contentID))
					{
						strResultValue = string.Format(@"<IMG border=0 hspace=0 alt="""" src=""cid:{0}"">", contentID);
					}
				}
			}

			m_result.AppendText(strResultValue);
		}
	}

	/// <summary>
	/// Accumulates output text and placeholder counters; AppendResult folds another result's text
	/// and counts into this one.
	/// </summary>
	internal class CTreeExecutorResult
	{
		public int ReplacedPlaceholdersCount = 0;
		public int FoundPlaceholdersCount = 0;

		StringBuilder m_builder = new StringBuilder();

		public CTreeExecutorResult()
		{
		}

		public void AppendText(string strText)
		{
			m_builder.Append(strText);
		}

		public void AppendResult(CTreeExecutorResult result)
		{
			m_builder.Append(result.Text);
			ReplacedPlaceholdersCount += result.ReplacedPlaceholdersCount;
			FoundPlaceholdersCount += result.FoundPlaceholdersCount;
		}

		public string Text
		{
			get
			{
				// Builds a new string from the buffer on every read.
				return m_builder.ToString();
			}
		}
	}
}
