/*
 * Redirects type names found in older serialized settings to the types this converter uses now, so
 * legacy settings can be read back into the current object model. BindToType chooses by typeName
 * alone through a large switch. Most names map straight to a fixed type, several names share one
 * target, and a few are resolved by name from a fixed assembly with Type.GetType. After the
 * switch, generic List names whose element is a legacy rule action, condition or date range are
 * rebound by substring match. Anything still unresolved falls back to loading the name from the
 * assembly given in the stream.
 */
using System;
using System.Runtime.Serialization;

namespace SettingsConverter.ExchangeRulesPro1
{
    /// <summary>
    /// A formatter using this binder asks it for each stored type name. A name missing from the
    /// table is loaded under its stored name and assembly.
    /// </summary>
    public class CSerializationLegacyBinder : SerializationBinder
    {
        /// <summary>
        /// The switch and the List checks ignore assemblyName; it is used only in the final
        /// fallback. As a result, the same type name coming from any assembly binds to the same
        /// target.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            // Stays null until a case or a List check matches, and that null is what triggers the
            // fallback below.
            Type type = null;

            switch (typeName)
            {
                #region ExchangeRulesPro4

                // Settings container, log file and general settings types map to classes in the
                // Legacy namespace rather than to current settings types, so the stored data is
                // read into those Legacy classes.
                case "ExchangeRulesLib.CSettingsContainer":
                    type = typeof(Legacy.CSettingsContainer);
                    break;
                case "ExchangeRulesLib.CSettingsLogFile":
                    type = typeof(Legacy.CSettingsLogFile);
                    break;
                case "Settings.CSettings":
                    type = typeof(Legacy.CSettings);
                    break;
                // Three stored log level enum names bind to the same Legacy.EnumC2LogFileLevel:
                // Common.EnumAgentLogLevel here, and Ifaces.EnumAgentLogLevel and
                // C2Common.EnumC2LogFileLevel further down.
                case "Common.EnumAgentLogLevel":
                    type = typeof(Legacy.EnumC2LogFileLevel);
                    break;
                case "Common.CSenderDesc":
                    type = typeof(global::Common.CSenderDesc);
                    break;
                // Sent items updater settings are reached from two names, this one and
                // Settings.CSettingsSentItemsUpdater further down, and both land in the same
                // Legacy type.
                case "ER.Shared.Settings.CSettingsSentItemsUpdater":
                    type = typeof(Legacy.CSettingsSentItemsUpdater);
                    break;
                case "ER.Shared.Settings.EnumSiuUsersScope":
                    type = typeof(Legacy.EnumSiuUsersScope);
                    break;
                // Both the old Settings.Actions name and the ER.Shared name bind to the Legacy
                // HTML template class, so data stored under the newer namespace is still read into
                // the legacy class. The RTF and plain text template types, by contrast, map
                // directly to current ER.Shared classes.
                case "Settings.Actions.CDisclaimerTemplatesHtml":
                case "ER.Shared.Settings.CDisclaimerTemplatesHtml":
                    type = typeof(Legacy.CDisclaimerTemplatesHtml);
                    break;
                case "Settings.Actions.CDisclaimerTemplatesRTF":
                    type = typeof(ER.Shared.Settings.CDisclaimerTemplatesRTF);
                    break;
                case "Settings.Actions.CDisclaimerTemplatesPureText":
                    type = typeof(ER.Shared.Settings.CDisclaimerTemplatesPureText);
                    break;
                case "Settings.Actions.CDisclaimerTemplateDescHtml":
                    type = typeof(ER.Shared.Settings.CDisclaimerTemplateDescHtml);
                    break;
                case "Settings.Actions.CDisclaimerTemplateDescRtf":
                    type = typeof(ER.Shared.Settings.CDisclaimerTemplateDescRtf);
                    break;
                case "Settings.Actions.CDisclaimerTemplateDescText":
                    type = typeof(ER.Shared.Settings.CDisclaimerTemplateDescText);
                    break;
                case "Settings.Actions.CRuleActionInsertDisclaimer":
                    type = typeof(Legacy.CRuleActionInsertDisclaimer);
                    break;
                case "Settings.Actions.CDisclaimerOptionsSet":
                    type = typeof(ER.Shared.Settings.Actions.CDisclaimerOptionsSet);
                    break;
                case "Settings.Actions.CDisclaimerOptionsBottom":
                    type = typeof(ER.Shared.Settings.Actions.CDisclaimerOptionsBottom);
                    break;
                case "Settings.Actions.CDisclaimerOptionsCommon":
                    type = typeof(ER.Shared.Settings.Actions.CDisclaimerOptionsCommon);
                    break;
                // Stored names write a nested type with a plus sign between the outer and inner
                // type, as for this enum inside CDisclaimerOptionsBottom. The case string must
                // match that exact form to bind.
                case "Settings.Actions.CDisclaimerOptionsBottom+EnumInsertOption":
                    type = typeof(ER.Shared.Settings.Actions.CDisclaimerOptionsBottom.EnumInsertOption);
                    break;
                case "Settings.Phrases.EnumTextSearchLocation":
                    type = typeof(ER.Shared.Settings.Phrases.EnumTextSearchLocation);
                    break;
                case "Settings.Conditions.UserFilters.CUserFilterAdGroup":
                    type = typeof(ER.Shared.Settings.Conditions.UserFilters.CUserFilterAdGroup);
                    break;
                case "Settings.Conditions.UserFilters.CUserFilterAdProperty":
                    type = typeof(ER.Shared.Settings.Conditions.UserFilters.CUserFilterAdProperty);
                    break;
                case "Settings.Conditions.UserFilters.CUserFilterAdUser":
                    type = typeof(ER.Shared.Settings.Conditions.UserFilters.CUserFilterAdUser);
                    break;
                case "Settings.Conditions.UserFilters.CUserFilterOrganizationalUnit":
                    type = typeof(ER.Shared.Settings.Conditions.UserFilters.CUserFilterOrganizationalUnit);
                    break;
                case "Settings.Conditions.UserFilters.CUserFilterInternalUser":
                    type = typeof(ER.Shared.Settings.Conditions.UserFilters.CUserFilterInternalUser);
                    break;
                case "Settings.Conditions.UserFilters.CUserFilterNotExistingInAD":
                    type = typeof(ER.Shared.Settings.Conditions.UserFilters.CUserFilterNotExistingInAD);
                    break;
                case "Settings.Conditions.UserFilters.CUserFilterDisabledInAD":
                    type = typeof(ER.Shared.Settings.Conditions.UserFilters.CUserFilterDisabledInAD);
                    break;
                case "Settings.Conditions.UserFilters.CUserFilterSmtpAddressRecipients":
                    type = typeof(ER.Shared.Settings.Conditions.UserFilters.CUserFilterSmtpAddressRecipients);
                    break;
                case "Settings.Conditions.UserFilters.CUserFilterExternalUser":
                    type = typeof(ER.Shared.Settings.Conditions.UserFilters.CUserFilterExternalUser);
                    break;
                case "Settings.Conditions.UserFilters.CUserFilterSmtpAddress":
                    type = typeof(ER.Shared.Settings.Conditions.UserFilters.CUserFilterSmtpAddress);
                    break;
                case "Settings.Conditions.UserFilters.IUserFilter":
                    type = typeof(ER.Shared.Settings.Conditions.UserFilters.IUserFilter);
                    break;
                case "Settings.Conditions.UserFilters.CUserFiltersCollection":
                    type = typeof(ER.Shared.Settings.Conditions.UserFilters.CUserFiltersCollection);
                    break;
                case "Settings.Phrases.CKeywordDesc":
                    type = typeof(ER.Shared.Settings.Phrases.CKeywordDesc);
                    break;
                case "Settings.Phrases.CKeywordDescContainer":
                    type = typeof(ER.Shared.Settings.Phrases.CKeywordDescContainer);
                    break;
                case "Settings.Conditions.CRuleConditionSenderIs":
                    type = typeof(ER.Shared.Settings.Conditions.CRuleConditionSenderIs);
                    break;
                case "Settings.Conditions.CRuleConditionRecipientIs":
                    type = typeof(ER.Shared.Settings.Conditions.CRuleConditionRecipientIs);
                    break;
                case "Settings.Conditions.CRuleConditionFindKeywords":
                    type = typeof(ER.Shared.Settings.Conditions.CRuleConditionFindKeywords);
                    break;
                case "Settings.IRuleActionDesc":
                    type = typeof(ER.Shared.Settings.IRuleActionDesc);
                    break;
                case "Settings.IRuleConditionDesc":
                    type = typeof(ER.Shared.Settings.IRuleConditionDesc);
                    break;
                // As with the HTML templates, the rule container is rebound to its Legacy class
                // from both the old name and the ER.Shared name. The rule, options, actions,
                // conditions and date range types beside it bind to ER.Shared classes.
                case "Settings.CRuleDescContainer":
                case "ER.Shared.Settings.CRuleDescContainer":
                    type = typeof(Legacy.CRuleDescContainer);
                    break;
                case "Settings.CRuleDesc":
                    type = typeof(ER.Shared.Settings.CRuleDesc);
                    break;
                case "Settings.CRuleProcessingOptions":
                    type = typeof(ER.Shared.Settings.CRuleProcessingOptions);
                    break;
                case "Settings.CRuleActionsContainer":
                    type = typeof(ER.Shared.Settings.CRuleActionsContainer);
                    break;
                case "Settings.CRuleDateRangesList":
                    type = typeof(ER.Shared.Settings.CRuleDateRangesList);
                    break;
                case "Settings.CRuleDateRange":
                    type = typeof(ER.Shared.Settings.CRuleDateRange);
                    break;
                case "Settings.CRuleConditionsContainer":
                    type = typeof(ER.Shared.Settings.CRuleConditionsContainer);
                    break;
                case "Settings.CSettingsSentItemsUpdater":
                    type = typeof(Legacy.CSettingsSentItemsUpdater);
                    break;
                // Enums and interfaces from the old Ifaces namespace, and helpers from Common,
                // bind to the root Common namespace. global:: makes that lookup start at the root
                // instead of at any nearer namespace with the same name.
                case "Ifaces.EnumMailFormat":
                    type = typeof(global::Common.EnumMailFormat);
                    break;
                case "Ifaces.EnumMessageType":
                    type = typeof(global::Common.EnumMessageType);
                    break;
                case "Ifaces.EnumRecipientType":
                    type = typeof(global::Common.EnumRecipientType);
                    break;
                case "Ifaces.IRecipientDesc":
                    type = typeof(global::Common.IRecipientDesc);
                    break;
                case "Ifaces.IEmailPerson":
                    type = typeof(global::Common.IEmailPerson);
                    break;
                case "Common.CAddressVector":
                    type = typeof(global::Common.CAddressVector);
                    break;
                case "Common.CStringSet":
                    type = typeof(global::Common.CStringSet);
                    break;
                case "Common.CRecipientDesc":
                    type = typeof(global::Common.CRecipientDesc);
                    break;
                case "Common.CRecipientDescList":
                    type = typeof(global::Common.CRecipientDescList);
                    break;
                case "AD.ADDistinguishedName":
                    type = typeof(AD.ADDistinguishedName);
                    break;
                case "Ifaces.EnumAgentLogLevel":
                    type = typeof(Legacy.EnumC2LogFileLevel);
                    break;
                case "C2Common.EnumC2LogFileLevel":
                    type = typeof(Legacy.EnumC2LogFileLevel);
                    break;
                // The ER.Shared name of the disclaimer action also lands in the Legacy class,
                // matching the older Settings.Actions name handled above.
                case "ER.Shared.Settings.Actions.CRuleActionInsertDisclaimer":
                    type = typeof(Legacy.CRuleActionInsertDisclaimer);
                    break;
                case "Settings.Actions.CRuleActionCompressAttachments":
                    type = typeof(Legacy.CRuleActionCompressAttachments);
                    break;
                case "Settings.Actions.CRuleActionAutoRespond":
                    type = typeof(Legacy.CRuleActionAutoRespond);
                    break;
                // The auto-respond action and its nested settings, options and enum types map into
                // the same nesting inside Legacy.CRuleActionAutoRespond, so outer and nested types
                // stay together.
                case "Settings.Actions.CRuleActionAutoRespond+CAttachmentsSettings":
                    type = typeof(Legacy.CRuleActionAutoRespond.CAttachmentsSettings);
                    break;
                case "Settings.Actions.CRuleActionAutoRespond+CAttachmentsSettings+EnumAttachmentsFilesSource":
                    type = typeof(Legacy.CRuleActionAutoRespond.CAttachmentsSettings
                        .EnumAttachmentsFilesSource);
                    break;
                case "Settings.Actions.CRuleActionAutoRespond+CRuleActionAutoRespondOptions":
                    type = typeof(Legacy.CRuleActionAutoRespond.CRuleActionAutoRespondOptions);
                    break;
                case "Settings.Actions.CRuleActionAutoRespond+EnumTimeUnitType":
                    type = typeof(Legacy.CRuleActionAutoRespond.EnumTimeUnitType);
                    break;
                case "Settings.CSettingsLogFile":
                    type = typeof(Legacy.CSettingsLogFile);
                    break;
                case "Settings.CRulesGroupContainer":
                    type = typeof(Legacy.CRulesGroupContainer);
                    break;
                case "ExchangeRulesLib.CSettingsAdvanced":
                case "Settings.CSettingsAdvanced":
                    type = typeof(Legacy.CSettingsAdvanced);
                    break;
                case "Settings.Actions.CSenderDescOriginalRecipient":
                case "Settings.Actions.CRecipientDescOriginalSender":
                case "Settings.Conditions.CRuleConditionMessageDirection":
                case "Settings.Actions.CFilePathsList":
                case "Settings.CRulesGroup":
                    // These names are kept unchanged and loaded from a fixed assembly. For
                    // typeName Settings.CRulesGroup, the format call yields Settings.CRulesGroup,
                    // a comma and that assembly name, and Type.GetType resolves the resulting
                    // assembly-qualified name. If that lookup finds nothing, Type.GetType returns
                    // null, and the fallback below then retries with the stream's own assembly
                    // name.
                    type = Type.GetType(string.Format("{0}, {1}", typeName, "CalneLia.ER.Settings"));
                    break;

                case "ER.Shared.RulesProcessor.EnumOriginalMessageAction":
                case "Settings.Actions.CRuleActionAutoRespond+EnumOriginalMessageAction":
                    // One enum is stored under two names, a top-level one and one nested in the
                    // auto-respond action, and both bind to a single Legacy enum.
                    type = typeof(Legacy.EnumOriginalMessageAction);
                    break;

                case "AD.IADValueInteger":
                case "AD.ADPropertyCompareCriterion":
                case "AD.ADPropertyNamesContainer":
                case "AD.ADPropertyCompareCriteria":
                case "AD.ADQueryResultsetConverter":
                case "AD.EnumComparsionType":
                case "AD.EnumADPropertyType":
                case "AD.ADQueryResultset":
                case "AD.ADPropertyName":
                case "AD.ADValueInteger":
                case "AD.ADCache":
                case "AD.ADGroup":
                case "AD.ADValueBinary":
                case "AD.ADValueString":
                case "AD.UserAdAdata":
                case "AD.UserAdGroup":
                case "AD.IADLogFile":
                case "AD.IADValue":
                    // Active Directory types keep their names and are loaded from a second fixed
                    // assembly, in the same way as the group above, including the null fallback.
                    type = Type.GetType(string.Format("{0}, {1}", typeName, "ER.Shared.AD"));
                    break;
                #endregion

                #region SettingsServer

                case "SettingsServer.CConfiguration":
                    // Settings server configuration and its security descriptors move from the
                    // SettingsServer namespace to SettingsServer.Lib under the same type names.
                    type = typeof(SettingsServer.Lib.CConfiguration);
                    break;
                case "SettingsServer.CAllowedUsersContainer":
                    type = typeof(SettingsServer.Lib.CAllowedUsersContainer);
                    break;
                case "SettingsServer.ISecurityDesc":
                    type = typeof(SettingsServer.Lib.ISecurityDesc);
                    break;
                case "SettingsServer.CSecurityDescUser":
                    type = typeof(SettingsServer.Lib.CSecurityDescUser);
                    break;
                case "SettingsServer.CSecurityDescGroup":
                    type = typeof(SettingsServer.Lib.CSecurityDescGroup);
                    break;

                #endregion
            }

            // Ассамблеи списков, если есть
            if (typeName.IndexOf("System.Collections.Generic.List`1[[Settings.IRuleActionDesc") != -1)
            {
                // The List checks run after the switch and use IndexOf, so they match any generic
                // List name containing the legacy element name, whatever assembly details follow
                // it. For example, a stored List of Settings.IRuleActionDesc with any assembly
                // qualifier becomes a List of the ER.Shared interface.
                type = typeof(System.Collections.Generic.List<ER.Shared.Settings.IRuleActionDesc>);
            }

            if (typeName.IndexOf("System.Collections.Generic.List`1[[Settings.IRuleConditionDesc") != -1)
            {
                type = typeof(System.Collections.Generic.List<ER.Shared.Settings.IRuleConditionDesc>);
            }

            if (typeName.IndexOf("System.Collections.Generic.List`1[[Settings.CRuleDateRange") != -1)
            {
                type = typeof(System.Collections.Generic.List<ER.Shared.Settings.CRuleDateRange>);
            }

            // Reached when nothing above matched or a fixed-assembly lookup returned null. The
            // stored name is then combined with the stream's own assembly name, so types that need
            // no redirection, such as framework types, load as written.
            if (type == null)
            {
                type = Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));
            }

            // Can still be null when the fallback finds no type, and that null is returned to the
            // formatter unchanged.
            return type;
        }
    }
}
