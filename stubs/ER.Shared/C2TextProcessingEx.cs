// Stand-in for the maker's C2TextProcessingEx native RTF processor (not available): a small working RTF parser/editor.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace C2TextProcessingEx
{
	public enum EnumInsertPosition { Prepend, Append }

	public class CRtfPlaceholderRange
	{
		public bool IsEmpty { get; set; }
		public CRtfPlaceholderEx OpeningPlaceholder { get; set; }
		public CRtfPlaceholderEx ClosingPlaceholder { get; set; }
	}

	public class CRtfPlaceholderEx
	{
		#region Fields
		internal CRtfGroup m_field;
		internal string m_strData;
		internal int m_iKind;	// 0 = no value, 1 = text, 2 = link, 3 = image
		internal string m_strText;
		internal string m_strUrl;
		internal int m_iWidth;
		internal int m_iHeight;
		#endregion

		internal CRtfPlaceholderEx(CRtfGroup field, string strData)
		{
			m_field = field;
			m_strData = strData;
		}

		#region Public Methods
		public string GetSerializedData() { return m_strData; }

		public void SetPlaceholderValuePureText(string text) { m_iKind = 1; m_strText = text ?? string.Empty; }

		public void SetPlaceholderValueLink(string text, string url) { m_iKind = 2; m_strText = text ?? string.Empty; m_strUrl = url ?? string.Empty; }

		public void SetPlaceholderValueImage(int width, int height, string hexImage)
		{
			m_iKind = 3; m_iWidth = width; m_iHeight = height; m_strText = hexImage ?? string.Empty;
		}
		#endregion
	}

	#region Document tree (internal helpers)
	internal abstract class CRtfNode
	{
		internal CRtfGroup m_parent;
		internal virtual string Text => string.Empty;
	}

	internal sealed class CRtfGroup : CRtfNode
	{
		internal List<CRtfNode> m_children = new List<CRtfNode>();
		internal bool m_bRoot;
		internal bool m_bSkip;		// destination holding no text
		internal string m_strRaw;	// verbatim RTF of a skipped destination
		internal int m_iUc = 1;
		internal int m_iStart;
		internal CRtfPlaceholderEx m_placeholder;

		internal void Add(CRtfNode node) { Insert(m_children.Count, node); }
		internal void Insert(int index, CRtfNode node) { node.m_parent = this; m_children.Insert(index, node); }
		internal bool IsField => m_children.Count > 0 && (m_children[0] as CRtfControl)?.m_strWord == "field";

		// The group's destination word (the first control word, past \*), or null.
		internal string FirstWord()
		{
			foreach (CRtfNode node in m_children)
				if (!(node is CRtfControl ctl)) return null;
				else if (ctl.m_strWord != "*") return ctl.m_strWord;
			return null;
		}
	}

	internal sealed class CRtfControl : CRtfNode
	{
		internal string m_strWord;
		internal bool m_bHasParam;
		internal int m_iParam;
		internal bool m_bSymbol;

		internal override string Text => m_strWord == "par" || m_strWord == "line" || m_strWord == "row" ? "\r\n"
			: m_strWord == "tab" || m_strWord == "cell" ? "\t" : string.Empty;
	}

	internal sealed class CRtfText : CRtfNode
	{
		internal string m_strText;
		internal override string Text => m_strText;
	}

	internal sealed class CRtfLeaf
	{
		internal CRtfNode m_node;
		internal int m_iStart;
		internal int End => m_iStart + m_node.Text.Length;
	}
	#endregion

	public class CRtfProcessorEx
	{
		#region Fields
		private static readonly HashSet<string> m_destinations = new HashSet<string>(new[] {
			"fonttbl", "colortbl", "stylesheet", "info", "pict", "header", "headerl", "headerr", "headerf",
			"footer", "footerl", "footerr", "footerf", "fldinst", "listtable", "listoverridetable", "rsidtbl",
			"revtbl", "filetbl", "generator", "xmlnstbl", "themedata", "colorschememapping", "datastore",
			"latentstyles", "object", "objdata", "footnote", "annotation", "pntext", "pntxta", "pntxtb",
			"listtext", "template", "nonshppict", "shpinst", "bkmkstart", "bkmkend", "pgdsctbl", "mmathPr" });
		private static readonly HashSet<string> m_headerWords = new HashSet<string>(new[] {
			"rtf", "ansi", "mac", "pc", "pca", "ansicpg", "deff", "adeff", "deflang", "deflangfe", "adeflang",
			"stshfdbch", "stshfloch", "stshfhich", "stshfbi", "viewkind", "viewscale", "fromtext", "fromhtml",
			"htmautsp", "nouicompat", "paperw", "paperh", "margl", "margr", "margt", "margb", "deftab" });
		private static readonly HashSet<string> m_headerGroups = new HashSet<string>(new[] {
			"fonttbl", "colortbl", "stylesheet", "info", "listtable", "listoverridetable", "rsidtbl", "revtbl",
			"filetbl", "generator", "xmlnstbl", "themedata", "colorschememapping", "datastore", "latentstyles",
			"pgdsctbl", "mmathPr", "header", "headerl", "headerr", "headerf", "footer", "footerl", "footerr", "footerf" });
		private static readonly Dictionary<string, string> m_charWords = new Dictionary<string, string> {
			{ "emdash", "\u2014" }, { "endash", "\u2013" }, { "bullet", "\u2022" }, { "lquote", "\u2018" },
			{ "rquote", "\u2019" }, { "ldblquote", "\u201C" }, { "rdblquote", "\u201D" },
			{ "emspace", " " }, { "enspace", " " }, { "qmspace", " " } };

		private readonly Encoding m_encoding;	// encoding of the RTF text itself
		private readonly Encoding m_ansi;		// code page of \'hh escapes: the RTF's own \ansicpg, else the one handed in (1252 for a Unicode one)
		private readonly CRtfGroup m_root;
		private int m_iDelimiter = -1;	// output position just after a control word's delimiter space
		#endregion

		public CRtfProcessorEx(byte[] rtf, int codePage)
		{
			try { m_encoding = Encoding.GetEncoding(codePage); }
			catch (Exception) { m_encoding = Encoding.GetEncoding(1252); }
			int iCp = m_encoding.CodePage;
			m_ansi = iCp == 65001 || iCp == 65000 || iCp == 1200 || iCp == 1201 || iCp == 12000 || iCp == 12001 ? Encoding.GetEncoding(1252) : m_encoding;
			m_root = Parse(rtf ?? new byte[0], ref m_ansi);
		}

		#region Public Methods
		public string GetText()
		{
			StringBuilder sb = new StringBuilder();
			foreach (CRtfLeaf leaf in Collect()) sb.Append(leaf.m_node.Text);
			return sb.ToString();
		}

		public string GetRTF()
		{
			StringBuilder sb = new StringBuilder();
			int iUc = 1;
			m_iDelimiter = -1;
			Write(sb, m_root, ref iUc);
			return sb.ToString();
		}

		public void RemoveText(int index, int length, bool trim)
		{
			if (trim)
			{
				string strText = GetText();
				Clamp(strText.Length, ref index, ref length);
				int iEnd = index + length;
				while (iEnd < strText.Length && IsBlank(strText[iEnd])) iEnd++;
				if (iEnd >= strText.Length || strText[iEnd] == '\r' || strText[iEnd] == '\n')
					while (index > 0 && IsBlank(strText[index - 1])) index--;
				length = iEnd - index;
			}
			RemoveRange(index, length);
		}

		public void ReplaceWithText(int index, int length, string text)
		{
			Clamp(GetText().Length, ref index, ref length);
			if (!string.IsNullOrEmpty(text))
			{
				CRtfGroup parent;
				int iPos = SplitAt(index, out parent);
				List<CRtfNode> nodes = ParseFragment(Escape(text, 1));
				for (int i = 0; i < nodes.Count; i++) parent.Insert(iPos + i, nodes[i]);
				foreach (CRtfNode node in nodes) index += node.Text.Length;
			}
			RemoveRange(index, length);
		}

		public void ReplaceWithAsteriks(int index, int length)
		{
			List<CRtfLeaf> leaves = Collect();
			Clamp(Total(leaves), ref index, ref length);
			int iEnd = index + length;
			foreach (CRtfLeaf leaf in leaves)
			{
				int iFrom = Math.Max(index, leaf.m_iStart), iTo = Math.Min(iEnd, leaf.End);
				if (iFrom >= iTo) continue;
				if (leaf.m_node is CRtfText run)
					run.m_strText = run.m_strText.Remove(iFrom - leaf.m_iStart, iTo - iFrom).Insert(iFrom - leaf.m_iStart, new string('*', iTo - iFrom));
				else
				{
					CRtfGroup parent = leaf.m_node.m_parent;
					int iPos = parent.m_children.IndexOf(leaf.m_node);
					parent.m_children[iPos] = new CRtfText { m_strText = new string('*', leaf.m_node.Text.Length), m_parent = parent };
				}
			}
		}

		public List<CRtfPlaceholderEx> GetPlaceholders()
		{
			List<CRtfPlaceholderEx> list = new List<CRtfPlaceholderEx>();
			FindPlaceholders(m_root, list);
			return list;
		}

		public void RemovePlaceholderRange(CRtfPlaceholderEx opening, CRtfPlaceholderEx closing)
		{
			if (opening == null || closing == null) return;
			List<CRtfPlaceholderEx> list = GetPlaceholders();
			int iOpen = list.IndexOf(opening), iClose = list.IndexOf(closing);
			if (iOpen < 0 || iClose < 0) return;
			if (iOpen > iClose) { CRtfPlaceholderEx tmp = opening; opening = closing; closing = tmp; }
			bool bInside = false, bDone = false;
			RemoveBetween(m_root, opening.m_field, closing.m_field, ref bInside, ref bDone);
		}

		public void ReplacePlaceholdersWithText()
		{
			foreach (CRtfPlaceholderEx ph in GetPlaceholders())
			{
				CRtfGroup field = ph.m_field, parent = field.m_parent;
				int iPos = parent == null ? -1 : parent.m_children.IndexOf(field);
				if (iPos < 0) continue;
				parent.m_children.RemoveAt(iPos);
				string strRtf = null;
				if (ph.m_iKind == 1)
					strRtf = Escape(ph.m_strText, 1);
				else if (ph.m_iKind == 2)
					strRtf = "{\\field{\\*\\fldinst HYPERLINK \"" + Escape(ph.m_strUrl, 1) + "\"}{\\fldrslt{\\ul " + Escape(ph.m_strText, 1) + "}}}";
				else if (ph.m_iKind == 3)
				{
					string strHex = Regex.Replace(ph.m_strText, "[^0-9A-Fa-f]", string.Empty);
					string strBlip = strHex.StartsWith("FFD8", StringComparison.OrdinalIgnoreCase) ? "\\jpegblip" : "\\pngblip";
					strRtf = string.Format(CultureInfo.InvariantCulture, "{{\\pict{0}\\picw{1}\\pich{2}\\picwgoal{3}\\pichgoal{4} {5}}}",
						strBlip, ph.m_iWidth, ph.m_iHeight, ph.m_iWidth * 15, ph.m_iHeight * 15, strHex);
				}
				if (strRtf == null) continue;
				List<CRtfNode> nodes = ParseFragment(strRtf);
				for (int i = 0; i < nodes.Count; i++) parent.Insert(iPos + i, nodes[i]);
			}
		}

		public void InsertRTF(int index, byte[] rtf, bool isMultiDisclaimer)
		{
			Encoding ansi = m_ansi;
			CRtfGroup other = DocGroup(Parse(rtf ?? new byte[0], ref ansi));
			CRtfGroup body = new CRtfGroup();
			foreach (CRtfNode node in other.m_children)
			{
				if (node is CRtfControl ctl && m_headerWords.Contains(ctl.m_strWord)) continue;
				if (node is CRtfGroup grp && grp.m_bSkip && m_headerGroups.Contains(grp.FirstWord() ?? string.Empty)) continue;
				body.Add(node);
			}
			if (body.m_children.Count == 0) return;

			CRtfGroup doc = DocGroup(m_root), parent = doc;
			List<CRtfLeaf> leaves = Collect();
			int iTotal = Total(leaves), iPos = doc.m_children.Count;
			if (index == 0 && leaves.Count > 0)
			{
				CRtfNode top = leaves[0].m_node;
				while (top.m_parent != null && top.m_parent != doc) top = top.m_parent;
				if (top.m_parent == doc) iPos = doc.m_children.IndexOf(top);
			}
			else if (index > 0 && index < iTotal)
			{
				iPos = SplitAt(index, out parent);
				CRtfGroup outerField = null;
				for (CRtfGroup g = parent; g != null; g = g.m_parent) if (g.IsField) outerField = g;
				if (outerField != null) { parent = outerField.m_parent; iPos = parent.m_children.IndexOf(outerField); }
			}
			parent.Insert(iPos, body);
		}
		#endregion

		#region Parsing
		// Parses RTF; 'ansi' decodes \'hh escapes until the RTF names its own code page (\ansicpgN), and is left at that.
		private CRtfGroup Parse(byte[] data, ref Encoding ansi)
		{
			CRtfGroup root = new CRtfGroup { m_bRoot = true }, cur = root;
			List<byte> bytes = new List<byte>();
			StringBuilder chars = new StringBuilder();
			int iSkip = 0, i = 0;
			bool bHexBytes = false;
			Encoding hexAnsi = ansi;
			Action flushBytes = () => { if (bytes.Count > 0) { chars.Append((bHexBytes ? hexAnsi : m_encoding).GetString(bytes.ToArray())); bytes.Clear(); } };
			Action<byte, bool> addByte = (v, bHex) =>
			{
				if (v < 0x80 && !bHex) bHex = bHexBytes;
				if (bytes.Count > 0 && bHex != bHexBytes) flushBytes();
				bHexBytes = bHex;
				bytes.Add(v);
			};
			Action flush = () =>
			{
				flushBytes();
				if (chars.Length == 0) return;
				CRtfText last = cur.m_children.Count > 0 ? cur.m_children[cur.m_children.Count - 1] as CRtfText : null;
				if (last != null) last.m_strText += chars.ToString();
				else cur.Add(new CRtfText { m_strText = chars.ToString() });
				chars.Clear();
			};
			while (i < data.Length)
			{
				byte b = data[i++];
				if (b == '{')
				{
					flush();
					iSkip = 0;
					CRtfGroup g = new CRtfGroup { m_bSkip = cur.m_bSkip, m_iUc = cur.m_iUc, m_iStart = i - 1 };
					cur.Add(g);
					cur = g;
				}
				else if (b == '}')
				{
					flush();
					iSkip = 0;
					if (cur.m_bRoot) continue;
					if (cur.m_bSkip && !cur.m_parent.m_bSkip) cur.m_strRaw = m_encoding.GetString(data, cur.m_iStart, i - cur.m_iStart);
					cur = cur.m_parent;
				}
				else if (b == '\r' || b == '\n' || b == 0) { }
				else if (b == '\\' && i < data.Length)
				{
					byte c = data[i];
					if (IsLetter(c))
					{
						int iWord = i;
						while (i < data.Length && IsLetter(data[i])) i++;
						string strWord = Encoding.ASCII.GetString(data, iWord, i - iWord);
						int iNum = i;
						if (i < data.Length && data[i] == '-') i++;
						int iDigits = i;
						while (i < data.Length && data[i] >= '0' && data[i] <= '9') i++;
						bool bHasParam = i > iDigits;
						long lParam = 0;
						if (bHasParam) long.TryParse(Encoding.ASCII.GetString(data, iNum, Math.Min(i - iNum, 12)), out lParam);
						else i = iNum;
						if (i < data.Length && data[i] == ' ') i++;
						int iParam = (int)Math.Max(int.MinValue, Math.Min(int.MaxValue, lParam));
						if (iSkip > 0) { iSkip--; continue; }
						if (strWord == "u") { flushBytes(); chars.Append((char)(short)iParam); iSkip = cur.m_iUc; continue; }
						if (m_charWords.TryGetValue(strWord, out string strChar)) { flushBytes(); chars.Append(strChar); continue; }
						flush();
						if (strWord == "bin") { i = (int)Math.Min(data.Length, (long)i + Math.Max(0, iParam)); continue; }
						if (strWord == "uc") cur.m_iUc = Math.Max(0, iParam);
						if (strWord == "ansicpg") try { hexAnsi = Encoding.GetEncoding(iParam); } catch (Exception) { }
						if (m_destinations.Contains(strWord) && !cur.m_bRoot && cur.m_children.TrueForAll(n => (n as CRtfControl)?.m_strWord == "*"))
							cur.m_bSkip = true;
						cur.Add(new CRtfControl { m_strWord = strWord, m_bHasParam = bHasParam, m_iParam = iParam });
						continue;
					}
					i++;
					if (c == '\'')
					{
						int iVal = 0;
						if (i + 1 >= data.Length || !int.TryParse(Encoding.ASCII.GetString(data, i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out iVal)) continue;
						i += 2;
						if (iSkip > 0) iSkip--;
						else addByte((byte)iVal, true);
						continue;
					}
					if (iSkip > 0) { iSkip--; continue; }
					if (c == '\\' || c == '{' || c == '}') addByte(c, false);
					else if (c == '~') { flushBytes(); chars.Append('\u00A0'); }
					else if (c == '_') { flushBytes(); chars.Append('\u2011'); }
					else if (c == '\r' || c == '\n') { flush(); cur.Add(new CRtfControl { m_strWord = "par" }); }
					else
					{
						flush();
						if (c == '*' && cur.m_children.Count == 0 && !cur.m_bRoot) cur.m_bSkip = true;
						cur.Add(new CRtfControl { m_strWord = ((char)c).ToString(), m_bSymbol = true });
					}
				}
				else if (iSkip > 0) iSkip--;
				else addByte(b, false);
			}
			flush();
			ansi = hexAnsi;
			return root;
		}

		private List<CRtfNode> ParseFragment(string strRtf)
		{
			Encoding ansi = m_ansi;
			CRtfGroup root = Parse(m_encoding.GetBytes(strRtf), ref ansi);
			List<CRtfNode> nodes = new List<CRtfNode>(root.m_children);
			root.m_children.Clear();
			return nodes;
		}

		private static bool IsLetter(byte b) => (b >= 'a' && b <= 'z') || (b >= 'A' && b <= 'Z');
		#endregion

		#region Writing
		private void Write(StringBuilder sb, CRtfNode node, ref int iUc)
		{
			if (node is CRtfGroup grp)
			{
				if (grp.m_strRaw != null) { Append(sb, grp.m_strRaw); return; }
				int iSaved = iUc;
				if (!grp.m_bRoot) Append(sb, "{");
				foreach (CRtfNode child in grp.m_children) Write(sb, child, ref iUc);
				if (!grp.m_bRoot) Append(sb, "}");
				iUc = iSaved;
			}
			else if (node is CRtfControl ctl)
			{
				Append(sb, "\\" + ctl.m_strWord + (ctl.m_bHasParam ? ctl.m_iParam.ToString(CultureInfo.InvariantCulture) : string.Empty));
				if (ctl.m_strWord == "uc") iUc = ctl.m_iParam;
				if (!ctl.m_bSymbol) sb.Append(ctl.m_strWord == "par" ? "\r\n" : " ");
				if (!ctl.m_bSymbol && ctl.m_strWord != "par") m_iDelimiter = sb.Length;
			}
			else Append(sb, Escape(node.Text, iUc));
		}

		// Appends a piece of RTF, dropping the previous control word's delimiter space where it is not needed.
		private void Append(StringBuilder sb, string strPiece)
		{
			if (strPiece.Length == 0) return;
			if (m_iDelimiter == sb.Length && "{}\\\r".IndexOf(strPiece[0]) >= 0) sb.Length--;
			sb.Append(strPiece);
			m_iDelimiter = -1;
		}

		private string Escape(string strText, int iUc)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < strText.Length; i++)
			{
				char c = strText[i];
				if (c == '\\' || c == '{' || c == '}') sb.Append('\\').Append(c);
				else if (c == '\t') sb.Append("\\tab ");
				else if (c == '\r' || c == '\n')
				{
					if (c == '\r' && i + 1 < strText.Length && strText[i + 1] == '\n') i++;
					sb.Append("\\par\r\n");
				}
				else if (c >= 0x20 && c < 0x7F) sb.Append(c);
				else if (c < 0x20 || c == 0x7F) continue;
				else
				{
					string strChar = c.ToString();
					byte[] encoded = m_ansi.GetBytes(strChar);
					if (m_ansi.GetString(encoded) == strChar)
						foreach (byte b in encoded) sb.Append("\\'").Append(b.ToString("x2"));
					else
						sb.Append("\\u").Append(((short)c).ToString(CultureInfo.InvariantCulture)).Append(iUc > 0 ? new string('?', iUc) : " ");
				}
			}
			return sb.ToString();
		}
		#endregion

		#region Tree helpers
		// The text-bearing leaves (text runs, breaks, tabs) in document order, with their plain-text positions.
		private List<CRtfLeaf> Collect()
		{
			List<CRtfLeaf> leaves = new List<CRtfLeaf>();
			int iPos = 0;
			CollectInto(m_root, leaves, ref iPos);
			return leaves;
		}

		private static void CollectInto(CRtfGroup group, List<CRtfLeaf> leaves, ref int iPos)
		{
			if (group.m_bSkip) return;
			foreach (CRtfNode node in group.m_children)
			{
				if (node is CRtfGroup grp) { CollectInto(grp, leaves, ref iPos); continue; }
				int iLen = node.Text.Length;
				if (iLen == 0) continue;
				leaves.Add(new CRtfLeaf { m_node = node, m_iStart = iPos });
				iPos += iLen;
			}
		}

		private static int Total(List<CRtfLeaf> leaves) => leaves.Count == 0 ? 0 : leaves[leaves.Count - 1].End;

		private static void Clamp(int iTotal, ref int index, ref int length)
		{
			index = Math.Max(0, Math.Min(index, iTotal));
			length = Math.Max(0, Math.Min(length, iTotal - index));
		}

		private static bool IsBlank(char c) => c == ' ' || c == '\t';

		private static CRtfGroup DocGroup(CRtfGroup root)
		{
			return (CRtfGroup)root.m_children.Find(n => n is CRtfGroup) ?? root;
		}

		// All text of a node, destinations included (used for field instructions).
		private static string AllText(CRtfNode node)
		{
			if (!(node is CRtfGroup grp)) return node.Text;
			StringBuilder sb = new StringBuilder();
			foreach (CRtfNode child in grp.m_children) sb.Append(AllText(child));
			return sb.ToString();
		}

		// Makes a node boundary at a plain-text position; returns the child index (in 'parent') of the node starting there.
		private int SplitAt(int index, out CRtfGroup parent)
		{
			List<CRtfLeaf> leaves = Collect();
			foreach (CRtfLeaf leaf in leaves)
			{
				if (leaf.End <= index) continue;
				parent = leaf.m_node.m_parent;
				int iPos = parent.m_children.IndexOf(leaf.m_node);
				CRtfText run = leaf.m_node as CRtfText;
				if (run == null || index <= leaf.m_iStart) return iPos;
				int iOff = index - leaf.m_iStart;
				parent.Insert(iPos + 1, new CRtfText { m_strText = run.m_strText.Substring(iOff) });
				run.m_strText = run.m_strText.Substring(0, iOff);
				return iPos + 1;
			}
			if (leaves.Count > 0)
			{
				CRtfNode last = leaves[leaves.Count - 1].m_node;
				parent = last.m_parent;
				return parent.m_children.IndexOf(last) + 1;
			}
			parent = DocGroup(m_root);
			return parent.m_children.Count;
		}

		private void RemoveRange(int index, int length)
		{
			List<CRtfLeaf> leaves = Collect();
			Clamp(Total(leaves), ref index, ref length);
			int iEnd = index + length;
			foreach (CRtfLeaf leaf in leaves)
			{
				int iFrom = Math.Max(index, leaf.m_iStart), iTo = Math.Min(iEnd, leaf.End);
				if (iFrom >= iTo) continue;
				CRtfText run = leaf.m_node as CRtfText;
				if (run != null) run.m_strText = run.m_strText.Remove(iFrom - leaf.m_iStart, iTo - iFrom);
				if (run == null || run.m_strText.Length == 0) leaf.m_node.m_parent.m_children.Remove(leaf.m_node);
			}
		}

		private void FindPlaceholders(CRtfGroup group, List<CRtfPlaceholderEx> list)
		{
			if (group.m_strRaw != null) return;
			if (group.IsField)
			{
				foreach (CRtfNode node in group.m_children)
				{
					if (!(node is CRtfGroup inst) || inst.FirstWord() != "fldinst") continue;
					string strInst = AllText(inst).Trim();
					if (!strInst.StartsWith("C2FIELD", StringComparison.OrdinalIgnoreCase)) break;
					if (group.m_placeholder == null)
					{
						string[] parts = strInst.Substring(7).Split(new[] { ' ', '\t', '\r', '\n', '\\' }, StringSplitOptions.RemoveEmptyEntries);
						group.m_placeholder = new CRtfPlaceholderEx(group, parts.Length > 0 ? parts[0].Trim('"') : string.Empty);
					}
					list.Add(group.m_placeholder);
					return;
				}
			}
			foreach (CRtfNode node in group.m_children)
				if (node is CRtfGroup child) FindPlaceholders(child, list);
		}

		// Removes the two fields and, between them, all text, breaks, skipped destinations (pictures...) and fields.
		private static void RemoveBetween(CRtfGroup group, CRtfGroup opening, CRtfGroup closing, ref bool bInside, ref bool bDone)
		{
			for (int i = 0; i < group.m_children.Count && !bDone; i++)
			{
				CRtfNode node = group.m_children[i];
				CRtfGroup grp = node as CRtfGroup;
				if (node == opening || node == closing)
				{
					group.m_children.RemoveAt(i--);
					bDone = bInside || opening == closing;
					bInside = true;
					continue;
				}
				if (grp != null && grp.m_strRaw == null && !(bInside && grp.IsField))
				{
					RemoveBetween(grp, opening, closing, ref bInside, ref bDone);
					continue;
				}
				if (bInside && (grp != null || node.Text.Length > 0)) group.m_children.RemoveAt(i--);
			}
		}
		#endregion
	}
}

namespace ER.Shared.RulesProcessor
{
	using C2TextProcessingEx;

	// Stand-in for the TX Text Control RTF-to-HTML converter: plain text of the RTF as HTML.
	public class CTXControlRtfConverter : IDisposable
	{
		#region Fields
		private string m_strText = string.Empty;
		#endregion

		public CTXControlRtfConverter() { }

		#region Public Methods
		public void PutRTF(string rtf)
		{
			if (string.IsNullOrEmpty(rtf)) { m_strText = string.Empty; return; }
			Match match = Regex.Match(rtf, @"\\ansicpg(\d+)");
			int iCodePage = 1252;
			if (match.Success && (!int.TryParse(match.Groups[1].Value, out iCodePage) || iCodePage <= 0)) iCodePage = 1252;
			Encoding encoding;
			try { encoding = Encoding.GetEncoding(iCodePage); }
			catch (Exception) { encoding = Encoding.GetEncoding(1252); }
			m_strText = new CRtfProcessorEx(encoding.GetBytes(rtf), encoding.CodePage).GetText();
		}

		public string GetHtml()
		{
			string strBody = m_strText.Replace("\r\n", "\n").Replace('\r', '\n')
				.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\n", "<br />");
			return "<html><body>" + strBody + "</body></html>";
		}

		public void Dispose() { }
		#endregion
	}
}
