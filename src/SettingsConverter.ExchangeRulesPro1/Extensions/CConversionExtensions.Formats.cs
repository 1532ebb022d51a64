/*
 * Extension overloads that carry legacy settings values into the new product's types, each by a
 * direct mapping or unwrap with no further checks. The recipient list, AD string and formatting
 * overloads return null for a null input. The phrase and distinguished-name overloads read a
 * member of their argument, so they need it non-null.
 */
using System;
using System.Linq;
using Common;
using ER.Shared.Placeholders;
using ER.Shared.Settings.Conversion;

namespace SettingsConverter.ExchangeRulesPro1.Extensions
{
    public static partial class CConversionExtensions
    {
        public static EnumMailFormat Convert(this EnumMailFormat old)
        {
            // Both legacy HTML values fold into HTML; any other value, RawHtml for one, reaches
            // the default and throws ArgumentException.
            switch (old)
            {
                case EnumMailFormat.mailFormatHTML:
                case EnumMailFormat.HTML:
                    return EnumMailFormat.HTML;
                case EnumMailFormat.RTF:
                    return EnumMailFormat.RTF;
                case EnumMailFormat.PureText:
                    return EnumMailFormat.PureText;
                default:
                    throw new ArgumentException("Not supported enum value");
            }
        }

        public static IRecipientDesc[] Convert(this CRecipientDescList old)
        {
            if (old == null)
            {
                return null;
            }

            return old.ToArray();
        }

        /// <summary>
        /// Returns the very same sender object, so the new action and the legacy one share it.
        /// </summary>
        public static ISenderDesc Convert(this ISenderDesc old)
        {
            return old;
        }

        public static string Convert(this AD.ADValueString old)
        {
            if (old == null)
            {
                return null;
            }

            return old.Value;
        }

        public static PlaceholderFormatting Convert(this CPlaceholderFormatting old)
        {
            if (old == null)
            {
                return null;
            }

            // Only Prefix and Suffix are carried over.
            return new PlaceholderFormatting
            {
                Prefix = old.Prefix,
                Suffix = old.Suffix
            };
        }

        public static Phrase Convert(this Settings.Phrases.CPhrase old)
        {
            return new Phrase
            {
                Text = old.Text
            };
        }

        public static string Value(this AD.ADDistinguishedName old)
        {
            return old.DistinguishedName;
        }
    }
}
