using ER.Shared.Settings;
using SettingsConverter.Common;

namespace SettingsConverter.ExchangeRulesPro1
{
	public partial class CSettingsConverterExchangeRulesPro1
	{
		/// <summary>
		/// The new rule from a legacy one: its name, its conditions as filters and each of its actions converted.
		/// </summary>
		protected Settings.Rule ConvertRule(CRuleDesc rule, CConversionTraceItem trace)
		{
			var ruleNew = new Settings.Rule();
			ruleNew.Name = rule.Name;
			// Conditions become the rule's filter list, which is empty when there are no
			// conditions.
			ruleNew.Filters = new CFiltersConverter().Proceed(rule.Conditions);

			var actionsConverter = new CActionsConverter();
			// Actions keep their order. An exception here propagates, and the caller records the
			// whole rule as an Error.
			foreach (IRuleActionDesc action in rule.Actions)
				ruleNew.Actions.Add(actionsConverter.Proceed(action));

			return ruleNew;
		}
	}
}
