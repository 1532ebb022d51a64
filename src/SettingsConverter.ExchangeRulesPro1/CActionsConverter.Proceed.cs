namespace SettingsConverter.ExchangeRulesPro1
{
	using ER.Shared.Settings;

	public partial class CActionsConverter
	{
		object m_result;

		/// <summary>
		/// Converts a legacy rule action to the new product's action; null when no handler takes its type.
		/// </summary>
		public object Proceed(IRuleActionDesc action)
		{
			m_result = null;
			m_multimethods.Invoke(action);
			return m_result;
		}
	}
}
