/*
 * Wraps a native RTF processor that PutRTF creates from an RTF string and that is then edited in
 * place: removal, replacement, asterisk masking, insertion of more RTF and placeholder
 * substitution. PutRTF must run before ReplacePlaceHolders, and until it does, the other getters
 * and editors return an empty string or do nothing. The encoding taken from the \ansicpg code page
 * is kept and reused to turn inserted RTF into bytes. Each placeholder arrives as hex text, is
 * deserialized, evaluated by the calculator and written back as text, link or image.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using C2TextProcessingEx;
using System.Reflection;
using System.IO;
using ER.Shared.RulesProcessor.Parser;
using System.Text.RegularExpressions;
using Common;
using ER.Shared.RulesProcessor.RTF;
using System.Resources;
using System.Drawing;
using ER.Shared.Placeholders.Utils;
using ER.Shared.Placeholders;


namespace Legacy
{
	public class CRtfProcessor : IDisposable
	{
		struct CDeletedFieldDesc
		{
			private int m_iFieldID;
			private bool m_bKeepText;
			public CDeletedFieldDesc(int iFieldID, bool bKeepText)
			{
				m_iFieldID = iFieldID;
				m_bKeepText = bKeepText;
			}
			public int FieldID { get { return m_iFieldID; } }
			public bool KeepText { get { return m_bKeepText; } }
		}

		private CRtfProcessorEx m_nativeProcessor;

		public IPlaceholderValueCalculator Calculator { get; private set; }

		/// <summary>
		/// Stays Encoding.Default until PutRTF finds a code page, and a later PutRTF without one
		/// keeps the previous encoding.
		/// </summary>
		private Encoding m_encoding = Encoding.Default;

		public CRtfProcessor(IPlaceholderValueCalculator calculator)
		{
			Calculator = calculator;
		}



		#region IDisposable Members
		public void Dispose()
		{

		}

		#endregion

		//--- Public Member Methods ---
		public void PutRTF(string strRTF)
		{
			// For \ansicpg1251\deff0 the value is 1251 and that code page is used; 0 means no code
			// page was found.
			int iCodepage = ExtractCodepage(strRTF);
			if (iCodepage != 0)
			{
				m_encoding = Encoding.GetEncoding(iCodepage);
			}
			m_nativeProcessor = new CRtfProcessorEx(m_encoding.GetBytes(strRTF), m_encoding.CodePage);
		}

		public string GetText()
		{
			if (m_nativeProcessor == null) return string.Empty;
			return m_nativeProcessor.GetText();
		}

		public string GetRTF()
		{
			if (m_nativeProcessor == null) return string.Empty;
			return m_nativeProcessor.GetRTF();
		}

		public void Remove(int index, int length, bool trim)
		{
			if (m_nativeProcessor == null) return;
			m_nativeProcessor.RemoveText(index, length, trim);
		}

		public void Replace(int index, int length, string strText)
		{
			if (m_nativeProcessor == null) return;
			m_nativeProcessor.ReplaceWithText(index, length, strText);
		}

		public void ReplaceWithAsteriks(int index, int length)
		{
			if (m_nativeProcessor == null) return;
			m_nativeProcessor.ReplaceWithAsteriks(index, length);
		}

		/// <summary>
		/// Values are applied to each placeholder, and the native side substitutes them all at the
		/// end. Empty strings are skipped and plain text is set directly. HTML is accepted only for
		/// the sender email and web page link placeholders, while other HTML or rich text throws
		/// and stops the whole pass.
		/// </summary>
		public void ReplacePlaceHolders()
		{
			IPlaceholderValueCalculator calculator = this.Calculator;

			List<CRtfPlaceholderRange> openRtRange = new List<CRtfPlaceholderRange>();
			List<CRtfPlaceholderRange> closedRtRange = new List<CRtfPlaceholderRange>();
			//Scan for placeholders
			foreach (var serializedPlaceholder in m_nativeProcessor.GetPlaceholders())
			{
				var placeholder = this.DeserializePlaceholder(serializedPlaceholder);
				calculator.Proceed(placeholder);
				var value = calculator.Result;
				if (value is CPlaceholderValueString)
				{
					CPlaceholderValueString stringValue = (CPlaceholderValueString)value;
					if (string.IsNullOrEmpty(stringValue.Value))
					{
						continue;
					}

					this.UpdateOpenRanges(openRtRange, false);

					switch (stringValue.Format)
					{
						case EnumMailFormat.PureText:
							{
								serializedPlaceholder.SetPlaceholderValuePureText(stringValue.Value);
								break;
							}
						case EnumMailFormat.HtmlText:
							{
								if (placeholder is CPlaceholderSenderEmailAsLink ||
									placeholder is CPlaceholderSenderWebPageAsLink)
								{
									string strLinkText = string.Empty;
									string strUrl = string.Empty;

									// The anchor is split into its URL and its link text; if it
									// doesn't match, both stay empty.
									this.GetPlainTextFromHtmlPlaceholder(stringValue.Value, out strUrl, out strLinkText);

									serializedPlaceholder.SetPlaceholderValueLink(strLinkText, strUrl);
								}
								else
								{
									throw new Exception("HTML placeholder value is not supported in RTF format");
								}
								break;
							}
						case EnumMailFormat.RichText:
							{
								throw new Exception("Rich text formated placeholder value is not supported in RTF format");
							}
					}//switch
					continue;
				}
				if (value is CPlaceholderValueImage)
				{
					this.UpdateOpenRanges(openRtRange, false);

					CPlaceholderValueImage imageValue = (CPlaceholderValueImage)value;
					// The file is read twice, once as an image for its size and once as raw bytes
					// hex-encoded without separators; for example, 0A-1F-FF becomes 0A1FFF.
					var img = Image.FromFile(imageValue.FilePath);
					string strHexEncodedImage = BitConverter.ToString(File.ReadAllBytes(imageValue.FilePath)).Replace("-", string.Empty);

					serializedPlaceholder.SetPlaceholderValueImage(img.Width, img.Height, strHexEncodedImage);
					img.Dispose();
				}
			}

			foreach (var range in closedRtRange)
			{
				m_nativeProcessor.RemovePlaceholderRange(range.OpeningPlaceholder, range.ClosingPlaceholder);
			}
			//Replace fields with text
			m_nativeProcessor.ReplacePlaceholdersWithText();
		}

		public void InsertRTF(int index, string strRTF, bool isMultiDisclaimer)
		{
			if (m_nativeProcessor == null) return;
			m_nativeProcessor.InsertRTF(index, m_encoding.GetBytes(strRTF), isMultiDisclaimer);
		}

		public void InsertRTF(EnumInsertPosition position, string rtf)
		{
			InsertRTF(position, rtf, false);
		}

		/// <summary>
		/// Append passes -1 to the native processor, and every other position passes 0.
		/// </summary>
		public void InsertRTF(EnumInsertPosition position, string strRTF, bool isMultiDisclaimer)
		{
			if (m_nativeProcessor == null) return;
			int iInsertIndex = 0;
			if (position == EnumInsertPosition.Append)
				iInsertIndex = -1;

			m_nativeProcessor.InsertRTF(iInsertIndex, m_encoding.GetBytes(strRTF), isMultiDisclaimer);
		}

		/// <summary>
		/// Uses its own processor and encoding and leaves this instance's state untouched. Null or
		/// empty input counts as empty, while any extracted text, whitespace included, counts as
		/// non-empty.
		/// </summary>
		public bool IsRtfTextEmpty(string strRtf)
		{
			if (string.IsNullOrEmpty(strRtf)) return true;

			var encoding = Encoding.Default;
			int iCodepage = ExtractCodepage(strRtf);
			if (iCodepage != 0)
			{
				encoding = Encoding.GetEncoding(iCodepage);
			}
			var processor = new CRtfProcessorEx(encoding.GetBytes(strRtf), encoding.CodePage);
			var strText = processor.GetText();


			return string.IsNullOrEmpty(strText);
		}
		/// <summary>
		/// Writes the hex pairs into the even slots of a buffer as long as the string, decodes it
		/// as ASCII and drops the zeros left in the odd slots; for example, 5145 gives QE. An odd
		/// length throws.
		/// </summary>
		private string EncodeHexStringToBase64(string strHexString)
		{
			byte[] bytes = new byte[strHexString.Length];
			for (int i = 0; i < strHexString.Length; i += 2)
			{
				bytes[i] = Convert.ToByte(strHexString.Substring(i, 2), 16);
			}
			return Encoding.ASCII.GetString(bytes).Replace("\0", "");
		}

		private void UpdateOpenRanges(List<CRtfPlaceholderRange> rtRanges, bool bIsEmpty)
		{
			foreach (CRtfPlaceholderRange range in rtRanges)
			{
				range.IsEmpty = bIsEmpty;
			}
		}


		private Common.IPlaceholderDesc DeserializePlaceholder(CRtfPlaceholderEx serializedPlaceholder)
		{
			// The native data is hex text of Base64 text of the binary-formatted object.
			// Zero-length data yields null, and so does an object that isn't an IPlaceholderDesc.
			byte[] data = Convert.FromBase64String(this.EncodeHexStringToBase64(serializedPlaceholder.GetSerializedData()));
			using (Stream serStream = new MemoryStream(data))
			{
				if (serStream.Length == 0) return null;

				//Fix bad serialization from VS2010 build
				System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
				// The Simple assembly format lets type lookup ignore version information, and the
				// legacy binder decides which types the stored names resolve to.
				formatter.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
				formatter.Binder = new CPlaceholderSerializationLegacyBinder();

				return formatter.Deserialize(serStream) as Common.IPlaceholderDesc;
			}
		}

		private void GetPlainTextFromHtmlPlaceholder(string strInput, out string strUrl, out string strText)
		{
			strUrl = string.Empty;
			strText = string.Empty;

			// Matches only a lowercase a tag whose sole attribute is a double-quoted href and
			// whose text has no markup; for example, <a href="u">Site</a> gives url u and text
			// Site.
			string strPattern = @"<a\s*href\s*=\s*?""(?<url>[^""<>]*?)""\s*>(?<text>[^<>]*?)</a>";
			Match match = Regex.Match(strInput, strPattern);
			if (match.Success)
			{
				strText = match.Groups["text"].Value;
				strUrl = match.Groups["url"].Value;
			}
		}

		private int ExtractCodepage(string strRTF)
		{
			// The lazy digits stop at the next backslash, and a keyword with no digits, as in
			// \ansicpg\, makes Int32.Parse throw.
			string strPattern = @"\\ansicpg(?<codepage>\d*?)\\";
			Match match = Regex.Match(strRTF, strPattern);
			if (match.Success)
			{
				return Int32.Parse(match.Groups["codepage"].Value);
			}
			return 0;
		}
	}
}
