/*
 * Turns placeholder objects from ER.Shared.Placeholders into their counterpart placeholder
 * objects, with one Proceed overload per source type. The constructor fills m_multimethods by
 * pairing each source type with the Proceed overload that takes it, so a caller dispatching
 * through that container reaches the right overload by the placeholder's type. Every overload
 * builds one new target object and stores it in m_result. That replaces whatever the previous
 * conversion left there, so the result has to be read after each conversion, before the next one
 * runs. Enum-like settings and Formatting go through Convert() extensions, while plain values such
 * as paths, masks and format strings are copied unchanged.
 */
using System;
using EVVEREL.Patterns;
using ER.Shared.Placeholders;
using SettingsConverter.ExchangeRulesPro1.Extensions;

namespace SettingsConverter.ExchangeRulesPro1
{
    internal partial class CPlaceholdersConverter
    {
        #region Члены данных

        /// <summary>
        /// Dispatch table from source placeholder type to handler, created once per converter and
        /// filled in the constructor before any conversion can be dispatched.
        /// </summary>
        private MethodsContainer m_multimethods = new MethodsContainer();

        #endregion

        #region Конструктор

        /// <summary>
        /// Registers one handler per supported source type. The generic argument picks which
        /// Proceed overload the method group binds to. A new source placeholder type needs both a
        /// Proceed overload below and an Add line here, because a type without a line here has no
        /// handler in m_multimethods.
        /// </summary>
        public CPlaceholdersConverter()
        {
            m_multimethods.Add<CPlaceholderCounter>(Proceed);
            m_multimethods.Add<CPlaceholderDateTime>(Proceed);
            m_multimethods.Add<CPlaceholderMessageAttachmentFilename>(Proceed);
            m_multimethods.Add<CPlaceholderMessageAttachmentsFilenames>(Proceed);
            m_multimethods.Add<CPlaceholderMessageAttachmentsFilenamesAsLinks>(Proceed);
            m_multimethods.Add<CPlaceholderSenderPhoto>(Proceed);
            m_multimethods.Add<CPlaceholderMessageID>(Proceed);
            m_multimethods.Add<CPlaceholderMessageSubject>(Proceed);
            m_multimethods.Add<CPlaceholderMessageTime>(Proceed);
            m_multimethods.Add<CPlaceholderOriginalRecipient>(Proceed);
            m_multimethods.Add<CPlaceholderOriginalSender>(Proceed);
            m_multimethods.Add<CPlaceholderOriginalSubject>(Proceed);
            m_multimethods.Add<CPlaceholderRecipientAddress>(Proceed);
            m_multimethods.Add<CPlaceholderRecipientShort>(Proceed);
            m_multimethods.Add<CPlaceholderRotatingImage>(Proceed);
            m_multimethods.Add<CPlaceholderRotatingText>(Proceed);
            m_multimethods.Add<CPlaceholderQRCode>(Proceed);
            m_multimethods.Add<CPlaceholderRtCloseTag>(Proceed);
            m_multimethods.Add<CPlaceholderRtOpenTag>(Proceed);
            m_multimethods.Add<CPlaceholderSenderEmailAsLink>(Proceed);
            m_multimethods.Add<CPlaceholderSenderProperty>(Proceed);
            m_multimethods.Add<CPlaceholderSenderWebPageAsLink>(Proceed);
            m_multimethods.Add<CPlaceholderSendingServerName>(Proceed);
            m_multimethods.Add<CPlaceholderUniqueNumber>(Proceed);
        }

        #endregion

        #region Обработка

        /// <summary>
        /// Besides size, scale and version, the QR code content is itself a template.
        /// ToTemplateText turns the markup into text content plus the placeholders embedded in it,
        /// and both parts are copied so that placeholders inside the QR code survive the
        /// conversion.
        /// </summary>
        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderQRCode placeholder)
        {
            var placeholderQRCode = new PlaceholderQRCode
            {
                PhisicalSize = placeholder.PhisicalSize,
            };

            // The markup is converted once and both parts are taken from that same call, which
            // keeps the content and its placeholder container consistent with each other.
            var data = placeholder.QRCodeMarkup.ToTemplateText();
            placeholderQRCode.PlaceholdersContainer = data.Placeholders;
            placeholderQRCode.TemplateContent = data.Content;

            placeholderQRCode.Scale = placeholder.Scale;
            placeholderQRCode.Version = placeholder.Version;

            // Published last, so m_result receives the QR placeholder only after all of its
            // properties are set.
            m_result = placeholderQRCode;
        }

        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderUniqueNumber placeholder)
        {
            m_result = new PlaceholderUniqueNumber
            {
                Formatting = placeholder.Formatting
                    .Convert()
            };
        }

        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderSendingServerName placeholder)
        {
            m_result = new PlaceholderSendingServerName
            {
                Formatting = placeholder.Formatting.Convert()
            };
        }

        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderSenderWebPageAsLink placeholder)
        {
            m_result = new PlaceholderSenderWebPageAsLink
            {
                Formatting =
                    placeholder.Formatting.Convert()
            };
        }

        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderSenderEmailAsLink placeholder)
        {
            m_result = new PlaceholderSenderEmailAsLink
            {
                Formatting = placeholder.Formatting
                    .Convert()
            };
        }

        /// <summary>
        /// Open and close tags carry no settings, so only the placeholder type carries over. The
        /// parameter is unused here and in the other parameterless conversions; it is still there
        /// so that the overload matches its registered type.
        /// </summary>
        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderRtOpenTag placeholder)
        {
            m_result = new PlaceholderRtOpenTag();
        }

        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderRtCloseTag placeholder)
        {
            m_result = new PlaceholderRtCloseTag();
        }

        /// <summary>
        /// The folder, file mask and subfolder flag are kept as they are. Only WorkingMode needs
        /// Convert() to map onto the target's WorkingMode type.
        /// </summary>
        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderRotatingImage placeholder)
        {
            m_result = new PlaceholderRotatingImage
            {
                FileMask = placeholder.FileMask,
                FolderPath = placeholder.FolderPath,
                SearchInSubfolders = placeholder.SearchInSubfolders,
                WorkingMode = placeholder.WorkingMode.Convert()
            };
        }

        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderRecipientShort placeholder)
        {
            m_result = new PlaceholderRecipientShort
            {
                Formatting = placeholder.Formatting
                    .Convert()
            };
        }

        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderOriginalRecipient placeholder)
        {
            m_result = new PlaceholderOriginalRecipient();
        }

        /// <summary>
        /// Format is copied as a raw value, not through Convert(), unlike the Formatting property
        /// of most other placeholders. The same holds for CPlaceholderDateTime below.
        /// </summary>
        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderMessageTime placeholder)
        {
            m_result = new PlaceholderMessageTime
            {
                Format = placeholder.Format
            };
        }

        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderMessageSubject placeholder)
        {
            m_result = new PlaceholderMessageSubject
            {
                Formatting = placeholder.Formatting.Convert()
            };
        }

        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderMessageID placeholder)
        {
            m_result = new PlaceholderMessageID
            {
                Formatting = placeholder.Formatting.Convert()
            };
        }

        private void Proceed(
            global::ER.Shared.Placeholders.CPlaceholderMessageAttachmentsFilenamesAsLinks placeholder)
        {
            m_result = new PlaceholderMessageAttachmentsFilenamesAsLinks
            {
                Formatting = placeholder.Formatting.Convert()
            };
        }

        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderSenderPhoto placeholder)
        {
            m_result = new PlaceholderSenderPhoto();
        }

        /// <summary>
        /// Formatting and the attachment listing Mode are converted separately, so a change to
        /// either source type needs its own Convert() mapping.
        /// </summary>
        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderMessageAttachmentsFilenames placeholder)
        {
            m_result = new PlaceholderMessageAttachmentsFilenames
            {
                Formatting = placeholder.Formatting.Convert(),
                Mode = placeholder.Mode.Convert()
            };
        }

        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderMessageAttachmentFilename placeholder)
        {
            m_result = new PlaceholderMessageAttachmentFilename();
        }

        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderDateTime placeholder)
        {
            m_result = new PlaceholderDateTime
            {
                Format = placeholder.Format
            };
        }

        /// <summary>
        /// A counter keeps only its reset mode, which goes through Convert().
        /// </summary>
        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderCounter placeholder)
        {
            m_result = new PlaceholderCounter
            {
                ResetMode = placeholder.ResetMode.Convert()
            };
        }

        /// <summary>
        /// Rotating text combines the rotating image settings with Formatting: three values are
        /// copied unchanged and two are converted.
        /// </summary>
        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderRotatingText placeholder)
        {
            m_result = new PlaceholderRotatingText
            {
                FileMask = placeholder.FileMask,
                FolderPath = placeholder.FolderPath,
                Formatting = placeholder.Formatting.Convert(),
                SearchInSubfolders = placeholder.SearchInSubfolders,
                WorkingMode = placeholder.WorkingMode.Convert()
            };
        }

        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderRecipientAddress placeholder)
        {
            m_result = new PlaceholderRecipientAddress
            {
                Formatting = placeholder.Formatting.Convert()
            };
        }

        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderOriginalSubject placeholder)
        {
            m_result = new PlaceholderOriginalSubject
            {
                Formatting = placeholder.Formatting.Convert()
            };
        }

        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderOriginalSender placeholder)
        {
            m_result = new PlaceholderOriginalSender();
        }

        /// <summary>
        /// DisplayName goes to the constructor rather than an initializer, so the target receives
        /// it at creation. Formatting is then set on the constructed object.
        /// </summary>
        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderSenderProperty placeholder)
        {
            m_result = new PlaceholderSenderProperty(placeholder.DisplayName)
            {
                Formatting = placeholder.Formatting.Convert()
            };
        }

        #endregion
    }
}
