/*
 * Converts placeholders for one mail format, dispatching each converted placeholder to a
 * ProceedInner overload chosen by its runtime type through a MethodsContainer. The email and
 * web-page link placeholders both become linkable placeholders, labelled "E-mail" and "Web Page".
 */
using ER.Shared.Placeholders;
using EVVEREL.Patterns;

namespace SettingsConverter.ExchangeRulesPro1
{
	public partial class CPlaceholderValueCalculatorTagConverter : ER.Shared.RulesProcessor.Parser.IPlaceholderValueCalculator
	{
		MethodsContainer m_multimethods = new MethodsContainer();

		public CPlaceholderValueCalculatorTagConverter(PlaceholdersCollection placeholdersCollection, global::Common.EnumMailFormat format)
		{
			m_placeholdersConverter = new CPlaceholdersConverter();
			m_placeholdersCollectionEx = new PlaceholdersCollectionEx(placeholdersCollection);
			m_format = format;

			// Only these three placeholder types have registered handlers in the container.
			m_multimethods.Add<PlaceholderSenderWebPageAsLink>(ProceedInner);
			m_multimethods.Add<PlaceholderSenderEmailAsLink>(ProceedInner);
			m_multimethods.Add<PlaceholderSenderPhoto>(ProceedInner);
		}

		void ProceedInner(PlaceholderSenderEmailAsLink convertedPlaceholder)
		{
			AddLinkablePlaceholder("E-mail");
		}
		
		void ProceedInner(PlaceholderSenderWebPageAsLink convertedPlaceholder)
		{
			AddLinkablePlaceholder("Web Page");
		}
	}
}
