/*
 * Converts old rule action objects into their current settings form by dispatching on each
 * action's runtime type. The constructor registers one Proceed overload per supported action class
 * in a MethodsContainer. Each overload calls that class's Convert and stores the outcome in
 * m_result, which the caller reads after dispatch. The two disclaimer classes, from the shared
 * settings and Legacy namespaces, each have their own entry.
 */
namespace SettingsConverter.ExchangeRulesPro1
{
	using System;
	using System.Runtime.CompilerServices;
	using ER.Shared.Settings.Actions;
	using SettingsConverter.ExchangeRulesPro1.Extensions;

	using EVVEREL.Common;
    using EVVEREL.Patterns;
    using Legacy;

    public partial class CActionsConverter
	{
		/// <summary>
		/// Filled once in the constructor; its entries decide which action classes this converter
		/// can handle.
		/// </summary>
		MethodsContainer m_multimethods;
		public CActionsConverter()
		{
			m_multimethods = new MethodsContainer();

			m_multimethods.Add<ER.Shared.Settings.Actions.CRuleActionInsertDisclaimer>(Proceed);
			// Both disclaimer classes are registered, and the overload that runs depends on which
			// namespace the action's class comes from.
			m_multimethods.Add<Legacy.CRuleActionInsertDisclaimer>(Proceed);
			m_multimethods.Add<Settings.Actions.CRuleActionModifySubject>(Proceed);
			m_multimethods.Add<Legacy.CRuleActionAutoRespond>(Proceed);
			m_multimethods.Add<Settings.Actions.CRuleActionForwardMessage>(Proceed);
			m_multimethods.Add<Settings.Actions.RemoveAttachments.CRuleActionRemoveAttachments>(Proceed);
			m_multimethods.Add<Settings.Actions.CRuleActionSenderAddressRewrite>(Proceed);
			m_multimethods.Add<Settings.Actions.CRuleActionRemoveContent>(Proceed);
			m_multimethods.Add<Settings.Actions.CRuleActionAddRecipients>(Proceed);
			m_multimethods.Add<Settings.Actions.CRuleActionRemoveStationery>(Proceed);
			m_multimethods.Add<Settings.Actions.CRuleActionRemoveKeyword>(Proceed);
			m_multimethods.Add<Settings.Actions.CRuleActionForceEmailFormat>(Proceed);
			m_multimethods.Add<Settings.Actions.CRuleActionBlockMessage>(Proceed);
			m_multimethods.Add<Legacy.CRuleActionCompressAttachments>(Proceed);
			m_multimethods.Add<Settings.Actions.CRuleActionAddAttachment>(Proceed);
		}

		/// <summary>
		/// Maps the three old subject positions by name; any other value falls back to Prepend.
		/// </summary>
		private static EnumEditSubjectPosition Convert(CRuleActionModifySubject.EnumEditSubjectPosition position)
		{
			switch (position)
			{
				case CRuleActionModifySubject.EnumEditSubjectPosition.Append:
					return EnumEditSubjectPosition.Append;
				case CRuleActionModifySubject.EnumEditSubjectPosition.Prepend:
					return EnumEditSubjectPosition.Prepend;
				case CRuleActionModifySubject.EnumEditSubjectPosition.Replace:
					return EnumEditSubjectPosition.Replace;
			}

			return EnumEditSubjectPosition.Prepend;

		}

		/// <summary>
		/// Each overload overwrites m_result, so only the last dispatched action's conversion is
		/// kept.
		/// </summary>
		private void Proceed(Settings.Actions.CRuleActionModifySubject action)
		{
			m_result = action.Convert();
		}

		private void Proceed(ER.Shared.Settings.Actions.CRuleActionInsertDisclaimer action)
		{
			m_result = action.Convert();
		}

		private void Proceed(Legacy.CRuleActionInsertDisclaimer action)
		{
			m_result = action.Convert();
		}

		private void Proceed(Legacy.CRuleActionAutoRespond action)
		{
			m_result = action.Convert();
		}

		private void Proceed(Settings.Actions.CRuleActionForwardMessage action)
		{
			m_result = action.Convert();
		}

		private void Proceed(Settings.Actions.RemoveAttachments.CRuleActionRemoveAttachments action)
		{
			m_result = action.Convert();
		}

		private void Proceed(Settings.Actions.CRuleActionSenderAddressRewrite action)
		{
			m_result = action.Convert();
		}

		private void Proceed(Settings.Actions.CRuleActionRemoveContent action)
		{
			m_result = action.Convert();
		}

		private void Proceed(Settings.Actions.CRuleActionAddRecipients action)
		{
			m_result = action.Convert();
		}

		private void Proceed(Settings.Actions.CRuleActionRemoveStationery action)
		{
			m_result = action.Convert();
		}

		private void Proceed(Settings.Actions.CRuleActionRemoveKeyword action)
		{
			m_result = action.Convert();
		}

		private void Proceed(Settings.Actions.CRuleActionForceEmailFormat action)
		{
			m_result = action.Convert();
		}

		private void Proceed(Settings.Actions.CRuleActionBlockMessage action)
		{
			m_result = action.Convert();
		}

		private void Proceed(Legacy.CRuleActionCompressAttachments action)
		{
			m_result = action.Convert();
		}

		private void Proceed(Settings.Actions.CRuleActionAddAttachment action)
		{
			m_result = action.Convert();
		}
	}
}
