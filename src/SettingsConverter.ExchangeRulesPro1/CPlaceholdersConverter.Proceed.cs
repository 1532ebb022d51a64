using Common;

namespace SettingsConverter.ExchangeRulesPro1
{
    internal partial class CPlaceholdersConverter
    {
        #region Члены данных

        private IPlaceholderDesc m_result;

        #endregion

        #region Обработка

        /// <summary>
        /// The new placeholder for a legacy one; null when no handler takes its type.
        /// </summary>
        public IPlaceholderDesc Proceed(IPlaceholderDesc placeholder)
        {
            // Reset so that an unhandled type returns null rather than the previous call's result.
            m_result = null;
            m_multimethods.Invoke(placeholder);
            return m_result;
        }

        #endregion
    }
}
