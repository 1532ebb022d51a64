using Common;
using ER.Shared.Placeholders;
using ER.Shared.RulesProcessor.Parser;

namespace SettingsConverter.ExchangeRulesPro1
{
	/// <summary>
	/// Replaces each legacy placeholder of a template by the tag of its new placeholder, which it adds to the template's collection.
	/// </summary>
	public partial class CPlaceholderValueCalculatorTagConverter
	{
		CPlaceholdersConverter m_placeholdersConverter;
		PlaceholdersCollectionEx m_placeholdersCollectionEx;
		EnumMailFormat m_format;

		IPlaceholderDesc m_convertedPlaceholder;
		object m_result;

		#region IPlaceholderValueCalculator Members

		/// <summary>
		/// Result stays null when the placeholder has no conversion. Converted types that
		/// m_multimethods does not handle get their tag as a plain text value.
		/// </summary>
		public void Proceed(IPlaceholderDesc placeholder)
		{
			// Reset so that a placeholder that fails to convert does not keep the previous
			// placeholder's value.
			m_result = null;
			m_convertedPlaceholder = m_placeholdersConverter.Proceed(placeholder);
			if (m_convertedPlaceholder == null)
				return;
			if (!m_multimethods.Invoke(m_convertedPlaceholder))
				m_result = CreateValue(m_placeholdersCollectionEx.Add(m_convertedPlaceholder));
		}

		public object Result
		{
			get { return m_result; }
		}

		#endregion

		void ProceedInner(PlaceholderSenderPhoto convertedPlaceholder)
		{
			// In HTML, a tag T becomes <img src="T"> so that the photo is rendered as an image.
			string strTag = m_placeholdersCollectionEx.Add(convertedPlaceholder);
			// CTreeExecutorHtml writes a value of format Rtf as it stands, the markup here; RawHtml it escapes
			m_result = m_format == EnumMailFormat.HTML
				? new CPlaceholderValueString(string.Format("<img src=\"{0}\">", strTag), EnumMailFormat.Rtf)
				: CreateValue(strTag);
		}

		/// <summary>
		/// A link placeholder: in RTF a link named strLinkName that points at the tag, elsewhere (HTML, plain text) its tag.
		/// </summary>
		string AddLinkablePlaceholder(string strLinkName)
		{
			string strTag = m_placeholdersCollectionEx.Add(m_convertedPlaceholder);
			// In RTF, tag T with name N becomes <a href="T">N</a> as HtmlText.
			m_result = m_format != EnumMailFormat.RTF
				? CreateValue(strTag)
				: new CPlaceholderValueString(string.Format("<a href=\"{0}\">{1}</a>", strTag, strLinkName), EnumMailFormat.HtmlText);
			return strTag;
		}

		/// <summary>
		/// A text value in the format that the template's processor takes as text: RawHtml for HTML, PureText for RTF and plain text.
		/// </summary>
		CPlaceholderValueString CreateValue(string strText)
		{
			return new CPlaceholderValueString(strText, m_format == EnumMailFormat.HTML ? EnumMailFormat.RawHtml : EnumMailFormat.PureText);
		}
	}
}
