/*
 * Reads the phrases database from an ER Pro 1 ERD settings file and converts it to the current
 * PhrasesDatabase model. CanConvert only checks the leading signature string. Proceed checks the
 * signature again, skips two serialized objects, reads the fourth object as the old phrases
 * database, and copies each container and phrase into new objects. The outcome goes into the
 * conversion trace: Converted on success, or FatalError with the exception message, after which
 * null is returned.
 */
using System;
using System.Text;
using System.IO;

using System.Runtime.Serialization.Formatters.Binary;
using SettingsConverter.ExchangeRulesPro1.Extensions;
using Settings.Phrases;
using SettingsConverter.Common;
using SettingsConverter.Common.Properties;

using CPhrase = Settings.Phrases.CPhrase;
using C2Common.LogFile;
using ER.Shared.Settings;
using ER.Shared.Settings.Conversion;


namespace SettingsConverter.ExchangeRulesPro1
{
    public class CPhrasesConverterExchangeRulesPro1Erd : CPhrasesConverter
    {
        public CPhrasesConverterExchangeRulesPro1Erd()
            : base(new CAssemblyResolver())
        {
        }

        public override PhrasesDatabase Proceed(string strDatFilePath, CConversionTrace trace, IC2LogFile2 log)
        {
            log.LogInfoMessage("Proceeding ER Pro 1 ERD phrases conversion");

            try
            {
                CPhrasesDatabase phrasesDatabase = null;

                using (FileStream strm = new FileStream(strDatFilePath, FileMode.Open, FileAccess.Read))
                {
                    // An empty file yields null without a trace entry.
                    if (strm.Length == 0)
                        return null;

                    BinaryFormatter formatter = new BinaryFormatter();
                    formatter.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
                    formatter.Binder = new global::Common.CSerializationLegacyVersionBinder();

                    string strSignature = formatter.Deserialize(strm) as string;
                    if (strSignature != CSettingsConverterExchangeRulesPro1Erd.SettingsERDSignature)
                        return null;

                    // The second object is read only to move the stream forward. The third is
                    // skipped the same way after the binder switch, which leaves the phrases
                    // database as the fourth object.
                    formatter.Deserialize(strm);
                    formatter.Binder = new CSerializationLegacyBinder();

                    formatter.Deserialize(strm);
                    phrasesDatabase = formatter.Deserialize(strm) as CPhrasesDatabase;
                }

                // Null here means the fourth object was not a CPhrasesDatabase; this case also
                // adds no trace entry.
                if (phrasesDatabase == null) { return null; }

                PhrasesDatabase phrases = new PhrasesDatabase();
                foreach (CPhrasesContainer phraseContainerItem in phrasesDatabase)
                {
                    PhrasesContainer phraseContainerNew = new PhrasesContainer(phraseContainerItem.Name);
                    // Each container keeps its name and offensive-language flag, and its phrases
                    // are converted one by one in their stored order.
                    phraseContainerNew.ContainsOffensiveLanguage = phraseContainerItem.ContainsOffensiveLanguage;

                    foreach (CPhrase phraseItem in phraseContainerItem)
                    {
                        phraseContainerNew.Add(phraseItem.Convert());
                    }

                    phrases.Add(phraseContainerNew);
                }

                // One trace entry covers the whole phrases set, with no per-phrase detail.
                trace.Add(new CConversionTraceItem(Resources.IDS_PHRASES, null, EnumConversionResultState.Converted));

                log.LogInfoMessage("Finished ER Pro 1 ERD phrases conversion");

                return phrases;
            }
            catch (Exception ex)
            {
                // Any exception, such as a missing file or one thrown by a phrase's Convert, is
                // reported once and ends the conversion with null.
                trace.Add(new CConversionTraceItem(Resources.IDS_PHRASES, ex.Message, EnumConversionResultState.FatalError));
                log.LogException(ex);
            }

            return null;
        }

        public override bool CanConvert(string strDatFilePath)
        {
            try
            {
                if (!File.Exists(strDatFilePath))
                    return false;

                using (FileStream strm = new FileStream(strDatFilePath, FileMode.Open, FileAccess.Read))
                {
                    // Only the first object is read, with no binder set; any read error makes
                    // CanConvert return false.
                    BinaryFormatter formatter = new BinaryFormatter();
                    formatter.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;

                    string strSignature = formatter.Deserialize(strm) as string;
                    if (strSignature != CSettingsConverterExchangeRulesPro1Erd.SettingsERDSignature)
                        return false;
                }

                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
