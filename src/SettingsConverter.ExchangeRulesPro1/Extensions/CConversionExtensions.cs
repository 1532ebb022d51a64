/*
 * Converts legacy rule, placeholder, directory and security settings objects into the newer
 * settings model through overloaded extension methods named Convert. Composite converters call the
 * smaller ones for their nested values, so converting one action walks down its object graph, with
 * the compiler choosing each overload from the property's type. The enum converters map values
 * case by case and throw ArgumentException for any value they do not list, which aborts the
 * enclosing conversion. Null handling differs by method: many return null for null, the
 * filename-collection list returns an empty array, and several dereference the argument without
 * checking. Template markup goes through CTemplateConverter.Proceed, with a new converter per
 * action or per ToTemplateText call. The security converters build LDAP DirectoryEntry objects,
 * leave out users and groups whose conversion throws, and read a private field through reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using C2Common.AD;
using Common;
using ER.Shared.Placeholders;
using ER.Shared.Settings.Phrases;
using SettingsConverter.Common.ReflectionExtensions;
using SettingsServer.Lib;
using ActionAddAttachment = Settings.Actions.ActionAddAttachment;
using ActionAddRecipients = Settings.Actions.ActionAddRecipients;
using ActionApplyInsertDisclaimer = Settings.Actions.ActionApplyInsertDisclaimer;
using ActionAutoRespond = Settings.Actions.ActionAutoRespond;
using ActionBlockMessage = Settings.Actions.ActionBlockMessage;
using ActionCompressAttachments = Settings.Actions.ActionCompressAttachments;
using ActionForwardMessage2 = Settings.Actions.ActionForwardMessage2;
using ActionModifySubject = Settings.Actions.ActionModifySubject;
using ActionRemoveContent = Settings.Actions.ActionRemoveContent;
using ActionRemoveContentOptions = Settings.Actions.ActionRemoveContentOptions;
using ActionRemoveKeyword = Settings.Actions.ActionRemoveKeyword;
using ActionRemoveStationery = Settings.Actions.ActionRemoveStationery;
using ActionRemoveAttachments = Settings.Actions.RemoveAttachments.ActionRemoveAttachments;
using ActionSenderAddressRewrite2 = Settings.Actions.ActionSenderAddressRewrite2;
using AdvancedSettings = Settings.Advanced.AdvancedSettings;
using AttachmentsFilenamesCollection = Settings.Filters.Attachments.AttachmentsFilenamesCollection;
using AttachmentsFilenamesCollectionsArray = Settings.Filters.Attachments.AttachmentsFilenamesCollectionsArray;
using AttachmentsSizeDesc = Settings.Filters.Attachments.AttachmentsSizeDesc;
using ContentCategoryDesc = Settings.Phrases.ContentCategoryDesc;
using ContentCategoryDescContainer = Settings.Phrases.ContentCategoryDescContainer;
using CRuleActionAddAttachment = Settings.Actions.CRuleActionAddAttachment;
using CRuleActionAddRecipients = Settings.Actions.CRuleActionAddRecipients;
using CRuleActionBlockMessage = Settings.Actions.CRuleActionBlockMessage;
using CRuleActionCompressAttachments = Legacy.CRuleActionCompressAttachments;
using CRuleActionForceEmailFormat = Settings.Actions.CRuleActionForceEmailFormat;
using CRuleActionForwardMessage = Settings.Actions.CRuleActionForwardMessage;
using CRuleActionInsertDisclaimer = Legacy.CRuleActionInsertDisclaimer;
using CRuleActionModifySubject = Settings.Actions.CRuleActionModifySubject;
using CRuleActionRemoveAttachments = Settings.Actions.RemoveAttachments.CRuleActionRemoveAttachments;
using CRuleActionRemoveContent = Settings.Actions.CRuleActionRemoveContent;
using CRuleActionRemoveContentOptions = Settings.Actions.CRuleActionRemoveContentOptions;
using CRuleActionRemoveKeyword = Settings.Actions.CRuleActionRemoveKeyword;
using CRuleActionRemoveStationery = Settings.Actions.CRuleActionRemoveStationery;
using CRuleActionSenderAddressRewrite = Settings.Actions.CRuleActionSenderAddressRewrite;
using EnumAttachmentFilesSource = Settings.EnumAttachmentFilesSource;
using EnumDisplayNameChange = Settings.Actions.EnumDisplayNameChange;
using EnumTextSearchLocation = Settings.Phrases.EnumTextSearchLocation;
using FilePathsList = Settings.Actions.FilePathsList;
using FilterAttachments = Settings.Filters.FilterAttachments;
using KeywordDesc = Settings.Phrases.KeywordDesc;
using KeywordDescContainer = Settings.Phrases.KeywordDescContainer;
using LegacyAdvancedSettings = Legacy.CSettingsAdvanced;
using LegacyAutoRespondSettings = Legacy.CRuleActionAutoRespond;
using LegacyEnumC2LogFileLevel = Legacy.EnumC2LogFileLevel;
using LegacyEnumOriginalMessageAction = Legacy.EnumOriginalMessageAction;
using LegacyEnumSiuUsersScope = Legacy.EnumSiuUsersScope;
using LegacySentItemsUpdaterSettings = Legacy.CSettingsSentItemsUpdater;
using PlaceholderCounter = ER.Shared.Placeholders.PlaceholderCounter;
using PlaceholderMessageAttachmentsFilenames = ER.Shared.Placeholders.PlaceholderMessageAttachmentsFilenames;
using PlaceholderRotatingImage = ER.Shared.Placeholders.PlaceholderRotatingImage;
using PlaceholderRotatingText = ER.Shared.Placeholders.PlaceholderRotatingText;
using RemoveAttachments = Settings.Actions.RemoveAttachments;
using SentItemsUpdateVersion29 = Legacy.Version29.SentItemsUpdate;
using RewriteAddresses2 = Settings.Actions.RewriteAddresses2;
using RewriteMapped = Settings.Actions.RewriteMapped;
using SecurityDescList = Legacy.Version26.Security.SecurityDescList;
using TemplateText = ER.Shared.Settings.Disclaimers.TemplateText;

namespace SettingsConverter.ExchangeRulesPro1.Extensions
{
    public static partial class CConversionExtensions
    {
        /// <summary>
        /// The files-source enum goes through the mapping further down, which throws
        /// ArgumentException for anything other than Fixed or FromHotFolder. Fixed paths are
        /// appended one at a time to the collection the new ActionAddAttachment already holds, in
        /// source order. There is no null guard, so a null argument or a null FixedPaths throws
        /// NullReferenceException.
        /// </summary>
        public static ActionAddAttachment Convert(this CRuleActionAddAttachment old)
        {
            var ret = new ActionAddAttachment();

            // This must be a legal source value, because an unlisted one stops the whole
            // add-attachment conversion.
            ret.FilesSource = old.FilesSource.Convert();
            foreach (string fixedPath in old.FixedPaths)
            {
                ret.FixedPaths.Add(fixedPath);
            }
            // The hot-folder path is copied even when the source is Fixed, so both settings
            // survive the conversion.
            ret.HotFolderPath = old.HotFolderPath;

            return ret;
        }

        /// <summary>
        /// Null in gives null out. The threshold is copied unchanged, and the exception list goes
        /// through whichever Convert overload matches its type.
        /// </summary>
        public static ActionCompressAttachments Convert(this CRuleActionCompressAttachments old)
        {
            if (old == null)
            {
                return null;
            }

            return new ActionCompressAttachments()
            {
                CompressionTreshold = old.CompressionTreshold,
                Exceptions = old.Exceptions.Convert(),
            };
        }

        /// <summary>
        /// Copies the set into an array in enumeration order. Null gives null and an empty set
        /// gives an empty array, so callers can still tell an absent set from an empty one.
        /// </summary>
        public static string[] Convert(this CStringSet old)
        {
            if (old == null)
            {
                return null;
            }
            var converted = new List<string>();
            converted.AddRange(old);
            return converted.ToArray();
        }

        /// <summary>
        /// The legacy names map to the shared attachment-source enum: Fixed becomes FixedFiles and
        /// FromHotFolder becomes HotFolder.
        /// </summary>
        public static EnumAttachmentFilesSource Convert(this CRuleActionAddAttachment.EnumFilesSource old)
        {
            switch (old)
            {
                case CRuleActionAddAttachment.EnumFilesSource.Fixed:
                    return EnumAttachmentFilesSource.FixedFiles;
                case CRuleActionAddAttachment.EnumFilesSource.FromHotFolder:
                    return EnumAttachmentFilesSource.HotFolder;
                default:
                    throw new ArgumentException("Not supported enum value");
            }
        }

        /// <summary>
        /// The legacy block action has nothing to copy and the argument is never read, so even a
        /// null argument yields a fresh ActionBlockMessage.
        /// </summary>
        public static ActionBlockMessage Convert(this CRuleActionBlockMessage old)
        {
            return new ActionBlockMessage();
        }

        /// <summary>
        /// Null gives null. Otherwise only the target format is carried over, through the Convert
        /// overload for its enum type.
        /// </summary>
        public static ER.Shared.Settings.Actions.ActionForceEmailFormat Convert(this CRuleActionForceEmailFormat old)
        {
            if (old == null)
            {
                return null;
            }

            return new ER.Shared.Settings.Actions.ActionForceEmailFormat()
            {
                TargetFormat = old.TargetFormat.Convert(),
            };
        }

        /// <summary>
        /// There is no null check, so a null argument throws NullReferenceException. The subject
        /// markup becomes a TemplateText through ToTemplateText, which creates its own
        /// CTemplateConverter for this call.
        /// </summary>
        public static ActionForwardMessage2 Convert(this CRuleActionForwardMessage old)
        {
            return new ActionForwardMessage2()
            {
                Addresses = old.Addresses.Convert(),
                SubjectTemplate = old.SubjectMarkup.ToTemplateText(),
            };
        }

        /// <summary>
        /// Wraps each address string in a CAddressForwardMessage and keeps the vector's order. An
        /// empty vector gives an empty container, and a null one throws from the foreach.
        /// </summary>
        public static Settings.Actions.CAddressesVectorForwardMessage Convert(this global::Common.CAddressVector old)
        {
            Settings.Actions.CAddressesVectorForwardMessage ret = new Settings.Actions.CAddressesVectorForwardMessage();

            foreach (string oldAddress in old)
            {
                ret.Add(new Settings.Actions.CAddressForwardMessage(oldAddress));
            }

            return ret;
        }

        /// <summary>
        /// The legacy action stores its keywords as Conditions; they become the new action's
        /// Keywords list through the container converter below.
        /// </summary>
        public static ActionRemoveKeyword Convert(this CRuleActionRemoveKeyword old)
        {
            return new ActionRemoveKeyword
            {
                Keywords = old.Conditions.Convert()
            };
        }

        /// <summary>
        /// Converts each keyword in container order. A null container throws from the foreach, and
        /// an empty one gives an empty container.
        /// </summary>
        public static KeywordDescContainer Convert(this CKeywordDescContainer old)
        {
            KeywordDescContainer ret = new KeywordDescContainer();
            foreach (CKeywordDesc keywordDesc in old)
            {
                ret.Add(keywordDesc.Convert());
            }
            return ret;
        }

        /// <summary>
        /// The keyword text is copied verbatim; only the search location is remapped.
        /// </summary>
        public static KeywordDesc Convert(this CKeywordDesc old)
        {
            return new KeywordDesc
            {
                Keyword = old.Keyword,
                SearchLocation = old.SearchLocation.Convert()
            };
        }

        /// <summary>
        /// Message, Subject and All keep their names. Unknown has no counterpart and is folded into
        /// All, so an unset location converts instead of throwing. Any other value throws
        /// ArgumentException.
        /// </summary>
        public static EnumTextSearchLocation Convert(this ER.Shared.Settings.Phrases.EnumTextSearchLocation old)
        {
            switch (old)
            {
                case ER.Shared.Settings.Phrases.EnumTextSearchLocation.Message:
                    return Settings.Phrases.EnumTextSearchLocation.Message;
                case ER.Shared.Settings.Phrases.EnumTextSearchLocation.Subject:
                    return Settings.Phrases.EnumTextSearchLocation.Subject;
                case ER.Shared.Settings.Phrases.EnumTextSearchLocation.All:
                    return Settings.Phrases.EnumTextSearchLocation.All;
                // Unknown is the only case whose target name differs from its source name.
                case ER.Shared.Settings.Phrases.EnumTextSearchLocation.Unknown:
                    return Settings.Phrases.EnumTextSearchLocation.All;
                default:
                    throw new ArgumentException("Not supported enum value");
            }
        }

        /// <summary>
        /// As with the block action, nothing is read from the argument, and a fresh empty
        /// ActionRemoveStationery is always returned.
        /// </summary>
        public static ActionRemoveStationery Convert(this CRuleActionRemoveStationery old)
        {
            return new ActionRemoveStationery();
        }

        /// <summary>
        /// The recipients go through the overload matching their type. There is no null guard on
        /// the action itself.
        /// </summary>
        public static ActionAddRecipients Convert(this CRuleActionAddRecipients old)
        {
            return new ActionAddRecipients
            {
                Recipients = old.Recipients.Convert()
            };
        }

        /// <summary>
        /// The options and the phrase conditions are converted separately. The legacy Conditions
        /// container becomes the new Phrases list.
        /// </summary>
        public static ActionRemoveContent Convert(this CRuleActionRemoveContent old)
        {
            return new ActionRemoveContent
            {
                Options = old.Options.Convert(),
                Phrases = old.Conditions.Convert()
            };
        }

        /// <summary>
        /// Only Values is iterated, so the source container's keys are dropped. Each category is
        /// added in the order Values yields it, and a null container throws NullReferenceException.
        /// </summary>
        public static ContentCategoryDescContainer Convert(this Settings.Phrases.CContentCategoryDescContainer old)
        {
            var ret = new ContentCategoryDescContainer();
            foreach (var item in old.Values)
            {
                ret.Add(item.Convert());
            }

            return ret;
        }

        /// <summary>
        /// Active, CategoryName and MinimalScore are copied unchanged; only the search location is
        /// remapped.
        /// </summary>
        public static ContentCategoryDesc Convert(this Settings.Phrases.CContentCategoryDesc old)
        {
            return new ContentCategoryDesc
            {
                Active = old.Active,
                CategoryName = old.CategoryName,
                MinimalScore = old.MinimalScore,
                SearchLocation = old.SearchLocation.Convert()
            };
        }

        /// <summary>
        /// The replacement phrase is copied verbatim even when the removal mode is not
        /// PhraseReplaced. That keeps the text if the mode is changed later.
        /// </summary>
        public static ActionRemoveContentOptions Convert(this CRuleActionRemoveContentOptions old)
        {
            return new ActionRemoveContentOptions
            {
                RemovalMode = old.RemovalMode.Convert(),
                ReplacementPhrase = old.ReplacementPhrase
            };
        }

        /// <summary>
        /// The three removal modes map one to one by name. Any other value throws
        /// ArgumentException.
        /// </summary>
        public static ActionRemoveContentOptions.EnumRemovalMode Convert(this CRuleActionRemoveContentOptions.EnumRemovalMode old)
        {
            switch (old)
            {
                case CRuleActionRemoveContentOptions.EnumRemovalMode.PhraseOnly:
                    return ActionRemoveContentOptions.EnumRemovalMode.PhraseOnly;
                case CRuleActionRemoveContentOptions.EnumRemovalMode.PhraseParagraphsSentences:
                    return ActionRemoveContentOptions.EnumRemovalMode.PhraseParagraphsSentences;
                case CRuleActionRemoveContentOptions.EnumRemovalMode.PhraseReplaced:
                    return ActionRemoveContentOptions.EnumRemovalMode.PhraseReplaced;
                default:
                    throw new ArgumentException("Not supported enum value");
            }
        }

        /// <summary>
        /// The mapped addresses, the default rewrite and the default-address flag all come from the
        /// same RewriteAddreses object, so it must be non-null.
        /// </summary>
        public static ActionSenderAddressRewrite2 Convert(this CRuleActionSenderAddressRewrite old)
        {
            var ret = new ActionSenderAddressRewrite2();
            ret.Addresses = old.RewriteAddreses.Convert();
            // The simple mapped address always becomes the default rewrite, whatever the rewrite
            // type, with no display-name change and an empty string as the third argument.
            ret.DefaultRewrite = new RewriteMapped(old.RewriteAddreses.SimpleMappedEmail, EnumDisplayNameChange.None, string.Empty);
            ret.UseDefaultAddress = old.RewriteAddreses.UseAlternativeAddress;
            // Simple mapping forces the default address on. For example, an srtSimpleMapping
            // action with UseAlternativeAddress false ends with UseDefaultAddress true. Any other
            // rewrite type keeps the legacy flag unchanged.
            if (old.RewriteType == CRuleActionSenderAddressRewrite.EnumSenderRewriteType.srtSimpleMapping)
            {
                ret.UseDefaultAddress = true;
            }

            return ret;
        }

        /// <summary>
        /// Each key/value pair of MappedEmails becomes an entry whose key maps to a RewriteMapped
        /// built from the value. It has the same shape as the default rewrite: no display-name
        /// change and an empty string.
        /// </summary>
        public static RewriteAddresses2 Convert(this Settings.Actions.CRewriteAddressesDesc old)
        {
            var ret = new RewriteAddresses2();
            foreach (var mapped in old.MappedEmails)
            {
                RewriteMapped newMapped = new RewriteMapped(mapped.Value, EnumDisplayNameChange.None, string.Empty);
                ret.Add(mapped.Key, newMapped);
            }
            return ret;
        }

        /// <summary>
        /// Every sub-part goes through its own Convert overload. An unlisted value in scope,
        /// processing type, notification or if-file-exists aborts the whole action with
        /// ArgumentException.
        /// </summary>
        public static ActionRemoveAttachments Convert(this CRuleActionRemoveAttachments old)
        {
            var ret = new ActionRemoveAttachments();

            foreach (var attachments in old.AttachmentsFilenamesCollection)
            {
                ret.AttachmentsFilenamesCollection.Add(attachments.Convert());
            }

            // The size-limits converter returns null for a null source, so missing limits stay
            // null instead of becoming an empty description.
            ret.AttachmentsSizeDesc = old.AttachmentsSizeDesc.Convert();
            ret.AttachmentsFilenamesCollection = old.AttachmentsFilenamesCollection.Convert();
            // The directory tree template is flattened into one placeholder array; a null template
            // stays null.
            ret.DirectoryTreeTemplate = old.DirectoryTreeTemplate.Convert();

            ret.IfFileExists = old.IfFileExists.Convert();
            ret.Notification = old.Notification.Convert();
            ret.ProcessingType = old.ProcessingType.Convert();
            ret.Scope = old.Scope.Convert();

            ret.TargetFolderPath = old.TargetFolderPath;

            // FilenameTemplate must be non-null, because its FilenameMarkup is read directly. The
            // markup is converted by a fresh converter inside ToTemplateText.
            ret.FilenameTemplate = old.FilenameTemplate.FilenameMarkup.ToTemplateText();

            #region TemplateHtml

            // A single converter instance serves all three notification templates, one Proceed
            // call per format.
            CTemplateConverter templateConverter = new CTemplateConverter();

            ret.NotificationTemplateHtml = templateConverter.Proceed(old.TemplateHtml);
            ret.NotificationTemplatePlainText = templateConverter.Proceed(old.TemplatePlainText);
            ret.NotificationTemplateRtf = templateConverter.Proceed(old.TemplateRtf);

            #endregion TemplateHtml

            return ret;
        }

        /// <summary>
        /// Null gives null. Every nested part is converted by its own overload, so an invalid enum
        /// value in Format, OriginalMessageAction or the time unit throws ArgumentException out of
        /// this method.
        /// </summary>
        public static ActionAutoRespond Convert(this LegacyAutoRespondSettings old)
        {
            if (old == null)
            {
                return null;
            }
            var ret = new ActionAutoRespond();

            ret.Attachments = old.Attachments.Convert();
            ret.Format = old.Format.Convert();
            ret.Options = old.Options.Convert();
            ret.OriginalMessageAction = old.OriginalMessageAction.Convert();
            ret.Recipients = old.Recipients.Convert();
            ret.Sender = old.Sender.Convert();

            #region TemplateHtml

            // The HTML and plain-text bodies share this converter, while the subject below goes
            // through ToTemplateText with its own instance.
            CTemplateConverter templateConverter = new CTemplateConverter();

            ret.TemplateHtml = templateConverter.Proceed(old.TemplateHtml);
            ret.TemplatePureText = templateConverter.Proceed(old.TemplatePureText);

            #endregion TemplateHtml

            #region TemplateSubject

            ret.TemplateSubject = old.SubjectMarkup.ToTemplateText();

            #endregion TemplateSubject

            return ret;
        }

        /// <summary>
        /// The three original-message actions map one to one by name. Any other value throws
        /// ArgumentException.
        /// </summary>
        public static EnumOriginalMessageAction Convert(this LegacyEnumOriginalMessageAction old)
        {
            switch (old)
            {
                case LegacyEnumOriginalMessageAction.InsertAsAttachment:
                    return EnumOriginalMessageAction.InsertAsAttachment;
                case LegacyEnumOriginalMessageAction.InsertAsReply:
                    return EnumOriginalMessageAction.InsertAsReply;
                case LegacyEnumOriginalMessageAction.None:
                    return EnumOriginalMessageAction.None;
                default:
                    throw new ArgumentException("Not supported enum value");
            }
        }

        /// <summary>
        /// Loop protection, the maximum frequency and the time frequency are copied unchanged; only
        /// the time unit is remapped. There is no null guard, so null options throw
        /// NullReferenceException.
        /// </summary>
        public static ActionAutoRespond.CRuleActionAutoRespondOptions Convert(this LegacyAutoRespondSettings.CRuleActionAutoRespondOptions old)
        {
            return new ActionAutoRespond.CRuleActionAutoRespondOptions
            {
                LoopProtection = old.LoopProtection,
                MaxFrequency = old.MaxFrequency,
                TimeFrequency = old.TimeFrequency,
                TimeUnit = old.TimeUnit.Convert()
            };
        }

        /// <summary>
        /// Day, Hour and Minute map by name. Any other unit throws ArgumentException.
        /// </summary>
        public static ActionAutoRespond.EnumTimeUnitType Convert(this LegacyAutoRespondSettings.EnumTimeUnitType old)
        {
            switch (old)
            {
                case LegacyAutoRespondSettings.EnumTimeUnitType.Day:
                    return ActionAutoRespond.EnumTimeUnitType.Day;
                case LegacyAutoRespondSettings.EnumTimeUnitType.Hour:
                    return ActionAutoRespond.EnumTimeUnitType.Hour;
                case LegacyAutoRespondSettings.EnumTimeUnitType.Minute:
                    return ActionAutoRespond.EnumTimeUnitType.Minute;
                default:
                    throw new ArgumentException("Not supported enum value");
            }
        }

        /// <summary>
        /// Null gives null. The hot-folder path is copied even when the source uses fixed files,
        /// and the fixed paths go through their list converter.
        /// </summary>
        public static ActionAutoRespond.CAttachmentsSettings Convert(this LegacyAutoRespondSettings.CAttachmentsSettings old)
        {
            if (old == null)
            {
                return null;
            }

            return new ActionAutoRespond.CAttachmentsSettings
            {
                FilesSource = old.FilesSource.Convert(),
                FixedPaths = old.FixedPaths.Convert(),
                HotFolderPath = old.HotFolderPath
            };
        }

        /// <summary>
        /// Null gives null. All entries are copied in order into a new FilePathsList, so the result
        /// is a different list object from the source.
        /// </summary>
        public static FilePathsList Convert(this Settings.Actions.CFilePathsList old)
        {
            if (old == null)
            {
                return null;
            }
            var ret = new FilePathsList();
            ret.AddRange(old);
            return ret;
        }

        /// <summary>
        /// The legacy prefixed names map onto the same shared enum the add-attachment mapping uses:
        /// attachSourceFixedFiles becomes FixedFiles and attachSourceHotFolder becomes HotFolder.
        /// </summary>
        public static EnumAttachmentFilesSource Convert(this LegacyAutoRespondSettings.CAttachmentsSettings.EnumAttachmentsFilesSource old)
        {
            switch (old)
            {
                case LegacyAutoRespondSettings.CAttachmentsSettings.EnumAttachmentsFilesSource.attachSourceFixedFiles:
                    return EnumAttachmentFilesSource.FixedFiles;
                case LegacyAutoRespondSettings.CAttachmentsSettings.EnumAttachmentsFilesSource.attachSourceHotFolder:
                    return EnumAttachmentFilesSource.HotFolder;
                default:
                    throw new ArgumentException("Not supported enum value");
            }
        }

        /// <summary>
        /// The target names differ from the source names: scopeAll becomes AllAttachments,
        /// scopeAllSub becomes AtLeastCountSplit and scopePerSession becomes AttachmentsPerSession.
        /// </summary>
        public static ActionRemoveAttachments.EnumScope Convert(this RemoveAttachments.CRuleActionRemoveAttachments.EnumScope old)
        {
            switch (old)
            {
                case RemoveAttachments.CRuleActionRemoveAttachments.EnumScope.scopeAll:
                    return ActionRemoveAttachments.EnumScope.AllAttachments;

                case RemoveAttachments.CRuleActionRemoveAttachments.EnumScope.scopeAllSub:
                    return ActionRemoveAttachments.EnumScope.AtLeastCountSplit;

                case RemoveAttachments.CRuleActionRemoveAttachments.EnumScope.scopePerSession:
                    return ActionRemoveAttachments.EnumScope.AttachmentsPerSession;

                default:
                    throw new ArgumentException("Not supported enum value");
            }
        }

        /// <summary>
        /// Copy, Move and RenameExpr map one to one by name. Any other value throws
        /// ArgumentException.
        /// </summary>
        public static ActionRemoveAttachments.EnumProcessingType Convert(this RemoveAttachments.CRuleActionRemoveAttachments.EnumProcessingType old)
        {
            switch (old)
            {
                case RemoveAttachments.CRuleActionRemoveAttachments.EnumProcessingType.Copy:
                    return ActionRemoveAttachments.EnumProcessingType.Copy;

                case RemoveAttachments.CRuleActionRemoveAttachments.EnumProcessingType.Move:
                    return ActionRemoveAttachments.EnumProcessingType.Move;

                case RemoveAttachments.CRuleActionRemoveAttachments.EnumProcessingType.RenameExpr:
                    return ActionRemoveAttachments.EnumProcessingType.RenameExpr;
                default:
                    throw new ArgumentException("Not supported enum value");
            }
        }

        /// <summary>
        /// Html, PlainText, Rtf and None map by name. The notification format chosen here sits
        /// alongside the three notification templates the action converter fills.
        /// </summary>
        public static ActionRemoveAttachments.EnumNotification Convert(this RemoveAttachments.CRuleActionRemoveAttachments.EnumNotification old)
        {
            switch (old)
            {
                case RemoveAttachments.CRuleActionRemoveAttachments.EnumNotification.Html:
                    return ActionRemoveAttachments.EnumNotification.Html;

                case RemoveAttachments.CRuleActionRemoveAttachments.EnumNotification.PlainText:
                    return ActionRemoveAttachments.EnumNotification.PlainText;

                case RemoveAttachments.CRuleActionRemoveAttachments.EnumNotification.Rtf:
                    return ActionRemoveAttachments.EnumNotification.Rtf;

                case RemoveAttachments.CRuleActionRemoveAttachments.EnumNotification.None:
                    return ActionRemoveAttachments.EnumNotification.None;

                default:
                    throw new ArgumentException("Not supported enum value");
            }
        }

        /// <summary>
        /// Each entry's Markup is parsed into a TemplateText, and only its Placeholders are kept,
        /// concatenated in entry order. For example, entries with two and one placeholders yield an
        /// array of three, the first entry's two first. Null gives null; an empty template gives an
        /// empty array.
        /// </summary>
        public static IPlaceholderDesc[] Convert(this RemoveAttachments.CAttachmentDirectoryTreeTemplateDesc old)
        {
            if (old == null)
            {
                return null;
            }

            var ret = new List<IPlaceholderDesc>();

            foreach (var item in old)
            {
                ret.AddRange(item.Markup.ToTemplateText().Placeholders);
            }

            return ret.ToArray();
        }

        /// <summary>
        /// Ignore and Overwrite keep their names, while the legacy Rename value becomes Iterate.
        /// </summary>
        public static ActionRemoveAttachments.EnumIfFileExists Convert(this RemoveAttachments.CRuleActionRemoveAttachments.EnumIfFileExists old)
        {
            switch (old)
            {
                case RemoveAttachments.CRuleActionRemoveAttachments.EnumIfFileExists.Ignore:
                    return ActionRemoveAttachments.EnumIfFileExists.Ignore;
                case RemoveAttachments.CRuleActionRemoveAttachments.EnumIfFileExists.Overwrite:
                    return ActionRemoveAttachments.EnumIfFileExists.Overwrite;
                case RemoveAttachments.CRuleActionRemoveAttachments.EnumIfFileExists.Rename:
                    return ActionRemoveAttachments.EnumIfFileExists.Iterate;
                default:
                    throw new ArgumentException("Not supported enum value");
            }
        }

        /// <summary>
        /// The collection's name is passed separately, alongside the source collection itself, to
        /// the new AttachmentsFilenamesCollection constructor.
        /// </summary>
        public static AttachmentsFilenamesCollection Convert(this RemoveAttachments.CAttachmentsFilenamesCollection old)
        {
            return new AttachmentsFilenamesCollection(old.Name, old);
        }

        /// <summary>
        /// Each bound is cast to decimal and keeps its own enabled flag and unit. For example,
        /// SizeAtLeast 5 in KiloBytes (enabled) and SizeAtMost 2 in MegaBytes (disabled) give From
        /// = 5 KiloBytes enabled and To = 2 MegaBytes disabled.
        /// </summary>
        public static AttachmentsSizeDesc Convert(this RemoveAttachments.CAttachmentsSizeDesc old)
        {
            if (old == null)
            {
                return null;
            }
            return new AttachmentsSizeDesc
            {
                From = new AttachmentsSizeDesc.SizeDesc((decimal)old.SizeAtLeast) { Enabled = old.SizeAtLeastEnable, Unit = old.SizeAtLeastPrefix.Convert() },
                To = new AttachmentsSizeDesc.SizeDesc((decimal)old.SizeAtMost) { Enabled = old.SizeAtMostEnable, Unit = old.SizeAtMostPrefix.Convert() },
                WhatToCheck = old.WhatToCheck.Convert()
            };
        }

        /// <summary>
        /// Each and Together map by name. Any other value throws ArgumentException.
        /// </summary>
        public static AttachmentsSizeDesc.EnumWhatToCheck Convert(this RemoveAttachments.CAttachmentsSizeDesc.EnumWhatToCheck old)
        {
            switch (old)
            {
                case RemoveAttachments.CAttachmentsSizeDesc.EnumWhatToCheck.Each: return AttachmentsSizeDesc.EnumWhatToCheck.Each;
                case RemoveAttachments.CAttachmentsSizeDesc.EnumWhatToCheck.Together: return AttachmentsSizeDesc.EnumWhatToCheck.Together;
                default: throw new ArgumentException("Not supported enum value");
            }
        }

        /// <summary>
        /// Only KiloBytes and MegaBytes are accepted. Any other prefix throws ArgumentException and
        /// aborts the size conversion.
        /// </summary>
        public static AttachmentsSizeDesc.EnumAttachmentSizeUnit Convert(this RemoveAttachments.CAttachmentsSizeDesc.EnumAttachmentSizePrefix old)
        {
            switch (old)
            {
                case RemoveAttachments.CAttachmentsSizeDesc.EnumAttachmentSizePrefix.KiloBytes:
                    return AttachmentsSizeDesc.EnumAttachmentSizeUnit.KiloBytes;
                case RemoveAttachments.CAttachmentsSizeDesc.EnumAttachmentSizePrefix.MegaBytes:
                    return AttachmentsSizeDesc.EnumAttachmentSizeUnit.MegaBytes;
                default:
                    throw new ArgumentException("Not supported enum value");
            }
        }

        /// <summary>
        /// Every call creates its own CTemplateConverter. This helper is used for the single-markup
        /// fields: subjects, filename templates and directory-tree markup.
        /// </summary>
        public static TemplateText ToTemplateText(this string strTemplateMarkup)
        {
            CTemplateConverter templateConverter = new CTemplateConverter();

            return templateConverter.Proceed(strTemplateMarkup);
        }

        /// <summary>
        /// Null gives null. Otherwise the subject markup becomes the action's template through
        /// ToTemplateText.
        /// </summary>
        public static ActionModifySubject Convert(this CRuleActionModifySubject old)
        {
            if (old == null)
            {
                return null;
            }

            return new ActionModifySubject()
            {
                Template = old.SubjectMarkup.ToTemplateText()
            };
        }

        /// <summary>
        /// For the ER.Shared disclaimer type: the HTML, text and RTF template sets are each
        /// converted with the same Options, into the three slots of CompositionLayout. The layout
        /// object comes from the new ActionApplyInsertDisclaimer, since its properties are assigned
        /// directly.
        /// </summary>
        public static ActionApplyInsertDisclaimer Convert(this ER.Shared.Settings.Actions.CRuleActionInsertDisclaimer old)
        {
            if (old == null)
            {
                return null;
            }

            CTemplateConverter templateConverter = new CTemplateConverter();

            var setting = new ActionApplyInsertDisclaimer();
            setting.CompositionLayout.Html = templateConverter.Proceed(old.HtmlTemplates, old.Options);
            setting.CompositionLayout.PureText = templateConverter.Proceed(old.TextTemplates, old.Options);
            setting.CompositionLayout.Rtf = templateConverter.Proceed(old.RtfTemplates, old.Options);

            return setting;
        }

        /// <summary>
        /// Same steps as the ER.Shared overload above, but for the legacy disclaimer action type.
        /// Null gives null, and each format's templates are combined with the shared Options.
        /// </summary>
        public static ActionApplyInsertDisclaimer Convert(this CRuleActionInsertDisclaimer old)
        {
            if (old == null)
            {
                return null;
            }

            CTemplateConverter templateConverter = new CTemplateConverter();

            var setting = new ActionApplyInsertDisclaimer();
            setting.CompositionLayout.Html = templateConverter.Proceed(old.HtmlTemplates, old.Options);
            setting.CompositionLayout.PureText = templateConverter.Proceed(old.TextTemplates, old.Options);
            setting.CompositionLayout.Rtf = templateConverter.Proceed(old.RtfTemplates, old.Options);

            return setting;
        }

        /// <summary>
        /// Cyclically and Random map by name. Any other working mode throws ArgumentException.
        /// </summary>
        public static PlaceholderRotatingText.EnumWorkingMode Convert(this CPlaceholderRotatingText.EnumWorkingMode old)
        {
            switch (old)
            {
                case CPlaceholderRotatingText.EnumWorkingMode.Cyclically:
                    return PlaceholderRotatingText.EnumWorkingMode.Cyclically;
                case CPlaceholderRotatingText.EnumWorkingMode.Random:
                    return PlaceholderRotatingText.EnumWorkingMode.Random;
                default:
                    throw new ArgumentException("Not supported enum value");
            }
        }

        /// <summary>
        /// All four reset modes, including Disabled, map by name. Any other value throws
        /// ArgumentException.
        /// </summary>
        public static PlaceholderCounter.EnumResetMode Convert(this CPlaceholderCounter.EnumResetMode old)
        {
            switch (old)
            {
                case CPlaceholderCounter.EnumResetMode.AtMidnight:
                    return PlaceholderCounter.EnumResetMode.AtMidnight;
                case CPlaceholderCounter.EnumResetMode.ResetAfter:
                    return PlaceholderCounter.EnumResetMode.ResetAfter;
                case CPlaceholderCounter.EnumResetMode.WhenServiceStarts:
                    return PlaceholderCounter.EnumResetMode.WhenServiceStarts;
                case CPlaceholderCounter.EnumResetMode.Disabled:
                    return PlaceholderCounter.EnumResetMode.Disabled;
                default:
                    throw new ArgumentException("Not supported enum value");
            }
        }

        /// <summary>
        /// Count and the two filename modes, with and without extensions, map by name. Any other
        /// value throws ArgumentException.
        /// </summary>
        public static PlaceholderMessageAttachmentsFilenames.EnumMode Convert(this CPlaceholderMessageAttachmentsFilenames.EnumMode old)
        {
            switch (old)
            {
                case CPlaceholderMessageAttachmentsFilenames.EnumMode.Count:
                    return PlaceholderMessageAttachmentsFilenames.EnumMode.Count;
                case CPlaceholderMessageAttachmentsFilenames.EnumMode.FilenamesWithExtensions:
                    return PlaceholderMessageAttachmentsFilenames.EnumMode.FilenamesWithExtensions;
                case CPlaceholderMessageAttachmentsFilenames.EnumMode.FilenamesWithoutExtensions:
                    return PlaceholderMessageAttachmentsFilenames.EnumMode.FilenamesWithoutExtensions;
                default:
                    throw new ArgumentException("Not supported enum value");
            }
        }

        /// <summary>
        /// The same two working modes as the rotating-text mapping, but for rotating images.
        /// </summary>
        public static PlaceholderRotatingImage.EnumWorkingMode Convert(this CPlaceholderRotatingImage.EnumWorkingMode old)
        {
            switch (old)
            {
                case CPlaceholderRotatingImage.EnumWorkingMode.Cyclically:
                    return PlaceholderRotatingImage.EnumWorkingMode.Cyclically;
                case CPlaceholderRotatingImage.EnumWorkingMode.Random:
                    return PlaceholderRotatingImage.EnumWorkingMode.Random;
                default:
                    throw new ArgumentException("Not supported enum value");
            }
        }

        /// <summary>
        /// Null gives null. Each criterion is converted, and those that come back null are left
        /// out, so the result can be shorter than the source; only a null item converts to null.
        /// AndCondition is copied after the loop.
        /// </summary>
        public static ADPropertyCompareCriteria Convert(this AD.ADPropertyCompareCriteria old)
        {
            if (old == null)
            {
                return null;
            }

            var ret = new ADPropertyCompareCriteria();
            foreach (var item in old)
            {
                var criterion = item.Convert();
                if (criterion != null)
                {
                    ret.Add(criterion);
                }
            }

            ret.AndCondition = old.AndCondition;

            return ret;
        }

        /// <summary>
        /// Null gives null. The comparison type, property name and property value are each remapped
        /// by the overload for their type.
        /// </summary>
        public static ADPropertyCompareCriterion Convert(this AD.ADPropertyCompareCriterion old)
        {
            if (old == null)
            {
                return null;
            }

            return new ADPropertyCompareCriterion
            {
                ComparsionType = old.ComparsionType.Convert(),
                PropertyName = old.PropertyName.Convert(),
                PropertyValue = old.PropertyValue.Convert()
            };
        }

        /// <summary>
        /// ContainsPattern, ContainsValue and Equal map by name. Any other value throws
        /// ArgumentException.
        /// </summary>
        public static EnumComparsionType Convert(this AD.EnumComparsionType old)
        {
            switch (old)
            {
                case AD.EnumComparsionType.ContainsPattern:
                    return EnumComparsionType.ContainsPattern;
                case AD.EnumComparsionType.ContainsValue:
                    return EnumComparsionType.ContainsValue;
                case AD.EnumComparsionType.Equal:
                    return EnumComparsionType.Equal;
                default:
                    throw new ArgumentException("Not supported enum value");
            }
        }

        /// <summary>
        /// Null gives null. Only the LDAP name and display name are carried into the new
        /// ADPropertyName.
        /// </summary>
        public static C2Common.AD.ADPropertyName Convert(this AD.ADPropertyName old)
        {
            if (old == null)
            {
                return null;
            }

            return new ADPropertyName(old.LdapName, old.DisplayName);
        }

        /// <summary>
        /// All four allowed and restricted filters, with and without embedded attachments, map by
        /// name. Any other value throws ArgumentException.
        /// </summary>
        public static FilterAttachments.EnumAttachmentFilter Convert(this Settings.Conditions.CRuleConditionAttachments.EnumAttachmentFilter old)
        {
            switch (old)
            {
                case Settings.Conditions.CRuleConditionAttachments.EnumAttachmentFilter.Allowed:
                    return FilterAttachments.EnumAttachmentFilter.Allowed;
                case Settings.Conditions.CRuleConditionAttachments.EnumAttachmentFilter.AllowedNoEmbedded:
                    return FilterAttachments.EnumAttachmentFilter.AllowedNoEmbedded;
                case Settings.Conditions.CRuleConditionAttachments.EnumAttachmentFilter.Restricted:
                    return FilterAttachments.EnumAttachmentFilter.Restricted;
                case Settings.Conditions.CRuleConditionAttachments.EnumAttachmentFilter.RestrictedNoEmbedded:
                    return FilterAttachments.EnumAttachmentFilter.RestrictedNoEmbedded;

                default:
                    throw new ArgumentException("Not supported enum value");
            }
        }

        /// <summary>
        /// Unlike most converters here, a null list gives an empty array rather than null, so the
        /// result is always a usable collection.
        /// </summary>
        public static AttachmentsFilenamesCollectionsArray Convert(this List<RemoveAttachments.CAttachmentsFilenamesCollection> old)
        {
            var ret = new AttachmentsFilenamesCollectionsArray();

            if (old == null)
            {
                return ret;
            }

            foreach (var item in old)
            {
                ret.Add(item.Convert());
            }

            return ret;
        }

        /// <summary>
        /// Null gives null. Only SplitMessages is carried over from the legacy advanced settings.
        /// </summary>
        public static AdvancedSettings Convert(this LegacyAdvancedSettings old)
        {
            if (old == null)
            {
                return null;
            }

            return new AdvancedSettings()
            {
                SplitMessages = old.SplitMessages
            };
        }

        /// <summary>
        /// ServiceActive is always set to false, whatever the legacy state. The user filters, copy
        /// flags and scope are converted from the source.
        /// </summary>
        public static SentItemsUpdateVersion29.SentItemsUpdaterSettings Convert(this LegacySentItemsUpdaterSettings old)
        {
            if (old == null)
            {
                return null;
            }

            return new SentItemsUpdateVersion29.SentItemsUpdaterSettings
            {
                ServiceActive = false,
                FilterUsers = old.Filters.Convert(),
                ReplaceOutlookCopy = old.ReplaceOutlookCopyOfMessage,
                CreateAllCopies = old.SaveAllCopiesOfMessage,
                UsersScope = old.Scope.Convert()
            };
        }

        /// <summary>
        /// Each distinguished name goes through the CDistinguishedName converter and its Value is
        /// kept, in list order. Elements must be non-null: a null element converts to null, and
        /// reading Value from it then throws NullReferenceException.
        /// </summary>
        public static string[] Convert(this List<AD.ADDistinguishedName> old)
        {
            if (old == null)
            {
                return null;
            }

            List<string> ret = new List<string>();

            foreach (var item in old)
            {
                ret.Add(item.Convert().Value);
            }

            return ret.ToArray();
        }

        /// <summary>
        /// UpdateExceptUsers becomes ExceptSelected, UpdateForAll becomes All and
        /// UpdateForScopeUsers becomes Selected. Any other value throws ArgumentException.
        /// </summary>
        public static SentItemsUpdateVersion29.EnumSiuUsersScope Convert(this LegacyEnumSiuUsersScope old)
        {
            switch (old)
            {
                case LegacyEnumSiuUsersScope.UpdateExceptUsers:
                    return SentItemsUpdateVersion29.EnumSiuUsersScope.ExceptSelected;

                case LegacyEnumSiuUsersScope.UpdateForAll:
                    return SentItemsUpdateVersion29.EnumSiuUsersScope.All;

                case LegacyEnumSiuUsersScope.UpdateForScopeUsers:
                    return SentItemsUpdateVersion29.EnumSiuUsersScope.Selected;

                default:
                    throw new ArgumentException("Not supported enum value");
            }
        }

        /// <summary>
        /// Null gives null. Otherwise the string returned by Value() is wrapped in a new
        /// CDistinguishedName.
        /// </summary>
        public static CDistinguishedName Convert(this AD.ADDistinguishedName old)
        {
            if (old == null)
            {
                return null;
            }

            return new CDistinguishedName(old.Value());
        }

        /// <summary>
        /// Only the normal and detailed levels are accepted. Any other log level throws
        /// ArgumentException.
        /// </summary>
        public static C2Common.LogFile.EnumC2LogFileLevel Convert(this LegacyEnumC2LogFileLevel old)
        {
            switch (old)
            {
                case LegacyEnumC2LogFileLevel.levelNormal:
                    return C2Common.LogFile.EnumC2LogFileLevel.levelNormal;

                case LegacyEnumC2LogFileLevel.levelDetailed:
                    return C2Common.LogFile.EnumC2LogFileLevel.levelDetailed;

                default:
                    throw new ArgumentException("Not supported enum value");
            }
        }

        /// <summary>
        /// Null gives null. The allowed users are converted first, because the security flag
        /// depends on the result.
        /// </summary>
        public static Legacy.Version26.Security.RulesSecuritySettings Convert(this CConfiguration old)
        {
            if (old == null)
            {
                return null;
            }

            var ret = new Legacy.Version26.Security.RulesSecuritySettings();
            ret.AllowedUsers = old.AllowedUsers.Convert();
            // Security is enabled only if at least one allowed user survives conversion. For
            // example, three users of whom two fail to convert leave one entry and security on; if
            // all three fail, the list is empty and security is off.
            ret.SecurityEnabled = ret.AllowedUsers != null && ret.AllowedUsers.Count > 0;

            return ret;
        }

        /// <summary>
        /// Null gives null. Entries whose conversion returns null are left out, so the list can be
        /// shorter than the source. A descriptor of an unhandled kind throws
        /// NotImplementedException, which is not caught here.
        /// </summary>
        public static SecurityDescList Convert(this CAllowedUsersContainer old)
        {
            if (old == null)
            {
                return null;
            }

            var ret = new SecurityDescList();

            foreach (var item in old)
            {
                var securityDesc = item.Convert();
                if (securityDesc != null)
                {
                    ret.Add(securityDesc);
                }
            }
            return ret;
        }

        /// <summary>
        /// Dispatches on the runtime type to the user, external-user or group overload. Any other
        /// implementation of ISecurityDesc throws NotImplementedException.
        /// </summary>
        public static Legacy.Version26.Security.ISecurityDesc Convert(this ISecurityDesc old)
        {
            if (old == null)
            {
                return null;
            }
            if (old is CSecurityDescUser asUser)
            {
                return asUser.Convert();
            }
            else if (old is CSecurityDescExternalUser asExternalUser)
            {
                return asExternalUser.Convert();
            }
            else if (old is CSecurityDescGroup asGroup)
            {
                return asGroup.Convert();
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        public static Legacy.Version26.Security.SecurityDescUser Convert(this CSecurityDescUser old)
        {
            if (old == null)
            {
                return null;
            }

            // Any exception in this block returns null instead of propagating, and the container
            // converter then drops the user. That includes a null distinguished name, an error
            // creating the DirectoryEntry, or an error converting the rights.
            try
            {
                string userDN = old.DistinguishedName.Convert().Value;
                return new Legacy.Version26.Security.SecurityDescUser(new System.DirectoryServices.DirectoryEntry(string.Format("LDAP://{0}", userDN)))
                {
                    Rights = old.AdvancedRights.Convert()
                };
            }
            catch (Exception)
            {

            }

            return null;
        }

        /// <summary>
        /// Null gives null. The user name and password pass through unchanged. There is no
        /// try/catch here, so unlike the user and group overloads, exceptions propagate to the
        /// caller.
        /// </summary>
        public static Legacy.Version26.Security.SecurityDescExternalUser Convert(this CSecurityDescExternalUser old)
        {
            if (old == null)
            {
                return null;
            }

            return new Legacy.Version26.Security.SecurityDescExternalUser(old.UserName, old.UserPassword)
            {
                Rights = old.AdvancedRights.Convert()
            };
        }

        public static Legacy.Version26.Security.SecurityDescGroup Convert(this CSecurityDescGroup old)
        {
            if (old == null)
            {
                return null;
            }

            // Any exception raised while building the group entry or its rights returns null,
            // which leaves the group out of the converted list.
            try
            {
                string groupDN = old.DistinguishedName.Convert().Value;
                return new Legacy.Version26.Security.SecurityDescGroup(new System.DirectoryServices.DirectoryEntry(string.Format("LDAP://{0}", groupDN)))
                {
                    Rights = old.AdvancedRights.Convert()
                };
            }
            catch (Exception)
            {

            }
            return null;
        }

        /// <summary>
        /// Null gives null. The result collects one RuleAccessRights per rule listed in the
        /// container's private data.
        /// </summary>
        public static Legacy.Version26.Security.UserAccessRights Convert(this CRuleAccessRightsContainer old)
        {
            if (old == null)
            {
                return null;
            }
            var ret = new Legacy.Version26.Security.UserAccessRights();

            // Every converted rights object allows managing security, regardless of the source
            // container.
            ret.CanManageSecurity = true;

            #region Rules access rights

            // Use reflection to retrieve the rules rights
            var data = CReflections.GetFieldValue(old, "m_data") as Dictionary<string, CRuleAccessRights>;

            // If the field is missing or is not a Dictionary<string, CRuleAccessRights>, the
            // as-cast yields null. The method then returns null, discarding the partly built
            // result, and the owning descriptor ends up with null Rights.
            if (data == null)
            {
                return null;
            }

            // Each non-null entry becomes a RuleAccessRights named by its key; entries with null
            // rights are skipped.
            foreach (var item in data)
            {
                var ruleName = item.Key;
                var rights = item.Value;

                if (rights != null)
                {
                    var ruleRights = new Legacy.Version26.Security.RuleAccessRights(ruleName);
                    ruleRights.CanDelete = rights.CanDelete;
                    ruleRights.CanEdit = rights.CanEdit;
                    ruleRights.Visible = rights.Visible;
                    // Inherit is always false on converted entries, whatever the source held,
                    // because the legacy rights carry no such value.
                    ruleRights.Inherit = false;

                    ret.CustomRulesRights.Add(ruleRights);
                }
            }

            #endregion Rules access rights

            return ret;
        }
    }
}
