using System;
using EVVEREL.Patterns;
using ER.Shared.Placeholders;
using SettingsConverter.ExchangeRulesPro1.Extensions;

namespace SettingsConverter.ExchangeRulesPro1
{
    internal partial class CPlaceholdersConverter
    {
        #region Члены данных

        private MethodsContainer m_multimethods = new MethodsContainer();

        #endregion

        #region Конструктор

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

        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderQRCode placeholder)
        {
            var placeholderQRCode = new PlaceholderQRCode
            {
                PhisicalSize = placeholder.PhisicalSize,
            };

            var data = placeholder.QRCodeMarkup.ToTemplateText();
            placeholderQRCode.PlaceholdersContainer = data.Placeholders;
            placeholderQRCode.TemplateContent = data.Content;

            placeholderQRCode.Scale = placeholder.Scale;
            placeholderQRCode.Version = placeholder.Version;

            m_result = placeholderQRCode;
        }

        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderUniqueNumber placeholder)
        {
            var placeholderUniqueNumber = new PlaceholderUniqueNumber
            {
                Formatting = placeholder.Formatting
                    .Convert()
            };

            m_result = placeholderUniqueNumber;
        }

        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderSendingServerName placeholder)
        {
            var placeholderSendingServerName = new PlaceholderSendingServerName
            {
                Formatting = placeholder.Formatting.Convert()
            };

            m_result = placeholderSendingServerName;
        }

        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderSenderWebPageAsLink placeholder)
        {
            var placeholderSenderWebPageAsLink = new PlaceholderSenderWebPageAsLink
            {
                Formatting =
                    placeholder.Formatting.Convert()
            };

            m_result = placeholderSenderWebPageAsLink;
        }

        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderSenderEmailAsLink placeholder)
        {
            var placeholderSenderEmailAsLink = new PlaceholderSenderEmailAsLink
            {
                Formatting = placeholder.Formatting
                    .Convert()
            };

            m_result = placeholderSenderEmailAsLink;
        }

        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderRtOpenTag placeholder)
        {
            var placeholderRtOpenTag = new PlaceholderRtOpenTag();
            m_result = placeholderRtOpenTag;
        }

        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderRtCloseTag placeholder)
        {
            var placeholderRtCloseTag = new PlaceholderRtCloseTag();
            m_result = placeholderRtCloseTag;
        }

        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderRotatingImage placeholder)
        {
            var placeholderRotatingImage = new PlaceholderRotatingImage
            {
                FileMask = placeholder.FileMask,
                FolderPath = placeholder.FolderPath,
                SearchInSubfolders = placeholder.SearchInSubfolders,
                WorkingMode = placeholder.WorkingMode.Convert()
            };

            m_result = placeholderRotatingImage;
        }

        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderRecipientShort placeholder)
        {
            var placeholderRecipientShort = new PlaceholderRecipientShort
            {
                Formatting = placeholder.Formatting
                    .Convert()
            };

            m_result = placeholderRecipientShort;
        }

        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderOriginalRecipient placeholder)
        {
            var placeholderOriginalRecipient = new PlaceholderOriginalRecipient();
            m_result = placeholderOriginalRecipient;
        }

        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderMessageTime placeholder)
        {
            var placeholderMessageTime = new PlaceholderMessageTime
            {
                Format = placeholder.Format
            };

            m_result = placeholderMessageTime;
        }

        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderMessageSubject placeholder)
        {
            var placeholderMessageSubject = new PlaceholderMessageSubject
            {
                Formatting = placeholder.Formatting.Convert()
            };

            m_result = placeholderMessageSubject;
        }

        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderMessageID placeholder)
        {
            var placeholderMessageId = new PlaceholderMessageID
            {
                Formatting = placeholder.Formatting.Convert()
            };
            m_result = placeholderMessageId;
        }

        private void Proceed(
            global::ER.Shared.Placeholders.CPlaceholderMessageAttachmentsFilenamesAsLinks placeholder)
        {
            var placeholderMessageAttachmentsFilenamesAsLinks = new PlaceholderMessageAttachmentsFilenamesAsLinks
            {
                Formatting = placeholder.Formatting.Convert()
            };

            m_result = placeholderMessageAttachmentsFilenamesAsLinks;
        }

        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderSenderPhoto placeholder)
        {
            var placeholderSenderPhoto = new PlaceholderSenderPhoto();
            m_result = placeholderSenderPhoto;
        }

        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderMessageAttachmentsFilenames placeholder)
        {
            var placeholderMessageAttachmentsFilenames = new PlaceholderMessageAttachmentsFilenames
            {
                Formatting = placeholder.Formatting.Convert(),
                Mode = placeholder.Mode.Convert()
            };

            m_result = placeholderMessageAttachmentsFilenames;
        }

        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderMessageAttachmentFilename placeholder)
        {
            var placeholderMessageAttachmentFilename = new PlaceholderMessageAttachmentFilename();
            m_result = placeholderMessageAttachmentFilename;
        }

        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderDateTime placeholder)
        {
            var placeholderDateTime = new PlaceholderDateTime
            {
                Format = placeholder.Format
            };

            m_result = placeholderDateTime;
        }

        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderCounter placeholder)
        {
            var placeholderCounter = new PlaceholderCounter
            {
                ResetMode = placeholder.ResetMode.Convert()
            };

            m_result = placeholderCounter;
        }

        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderRotatingText placeholder)
        {
            var placeholderRotatingText = new PlaceholderRotatingText
            {
                FileMask = placeholder.FileMask,
                FolderPath = placeholder.FolderPath,
                Formatting = placeholder.Formatting.Convert(),
                SearchInSubfolders = placeholder.SearchInSubfolders,
                WorkingMode = placeholder.WorkingMode.Convert()
            };

            m_result = placeholderRotatingText;
        }

        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderRecipientAddress placeholder)
        {
            var placeholderRecipientAddress = new PlaceholderRecipientAddress
            {
                Formatting = placeholder.Formatting.Convert()
            };

            m_result = placeholderRecipientAddress;
        }

        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderOriginalSubject placeholder)
        {
            var placeholderOriginalSubject = new PlaceholderOriginalSubject
            {
                Formatting = placeholder.Formatting.Convert()
            };

            m_result = placeholderOriginalSubject;
        }

        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderOriginalSender placeholder)
        {
            var placeholderOriginalSender = new PlaceholderOriginalSender();
            m_result = placeholderOriginalSender;
        }

        private void Proceed(global::ER.Shared.Placeholders.CPlaceholderSenderProperty placeholder)
        {
            var placeholderSenderProperty = new PlaceholderSenderProperty(placeholder.DisplayName)
            {
                Formatting = placeholder.Formatting.Convert()
            };
            m_result = placeholderSenderProperty;
        }

        #endregion
    }
}
