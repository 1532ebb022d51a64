using ER.Shared.Settings;
using Settings.Phrases;
using SettingsConverter.Common;
using SettingsConverter.ExchangeRulesPro1.Extensions;
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace SettingsConverter.ExchangeRulesPro1
{
	/// <summary>
	/// Converts the ER Pro 1 phrases file into a PhrasesDatabase.
	/// </summary>
	public class CPhrasesConverterExchangeRulesPro1 : CPhrasesConverter
	{
		public CPhrasesConverterExchangeRulesPro1() : base(new CAssemblyResolver())
		{

		}

		public override PhrasesDatabase Proceed(string strPhrasesDatFilePath, CConversionTrace trace, C2Common.LogFile.IC2LogFile2 log)
		{
			try
			{
				log.LogInfoMessage("Proceeding ER Pro 1 phrases conversion");

				CPhrasesDatabase phrasesDatabase = null;
				using (FileStream fileStream = new FileStream(strPhrasesDatFilePath, FileMode.Open, FileAccess.Read))
				{
					var serAdditionalData = new CSerializationAdditionalData(strPhrasesDatFilePath);

					// The file holds two serialized objects in sequence, a CSettingsVersion and
					// then the CPhrasesDatabase. The streaming context passes the file path and
					// the version to the objects being deserialized.
					var decoder = new BinaryFormatter(null, new System.Runtime.Serialization.StreamingContext(System.Runtime.Serialization.StreamingContextStates.File, serAdditionalData));
					decoder.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
					decoder.Binder = new global::Common.CSerializationLegacyVersionBinder();

					// The version must be in the context before the second Deserialize runs.
					serAdditionalData.Version = decoder.Deserialize(fileStream) as global::Common.CSettingsVersion;

					phrasesDatabase = decoder.Deserialize(fileStream) as CPhrasesDatabase;
				}

				// If the second object is not a CPhrasesDatabase, this returns null and adds no
				// trace item.
				if (phrasesDatabase == null)
				{
					return null;
				}

				PhrasesDatabase newPhrasesDatabase = new PhrasesDatabase();

				foreach (CPhrasesContainer container in phrasesDatabase)
				{
					PhrasesContainer newContainer = new PhrasesContainer(container.Name);
					newContainer.ContainsOffensiveLanguage = container.ContainsOffensiveLanguage;
					foreach (CPhrase phrase in container)
					{
						newContainer.Add(phrase.Convert());
					}
					newPhrasesDatabase.Add(newContainer);
				}

				trace.Add(new CConversionTraceItem(SettingsConverter.Common.Properties.Resources.IDS_PHRASES, null, EnumConversionResultState.Successful));

				log.LogInfoMessage("Finished ER Pro 1 phrases conversion");

				return newPhrasesDatabase;
			}
			catch (Exception e)
			{
				// Any failure adds a Failed trace item and is logged, and the method returns null
				// instead of throwing.
				trace.Add(new CConversionTraceItem(SettingsConverter.Common.Properties.Resources.IDS_PHRASES, e.Message, EnumConversionResultState.Failed));
				log.LogException(e);
			}
			return null;
		}

		public override bool CanConvert(string strPhrasesDatFilePath)
		{
			try
			{
				if (!File.Exists(strPhrasesDatFilePath))
					return false;

				using (FileStream fileStream = new FileStream(strPhrasesDatFilePath, FileMode.Open, FileAccess.Read))
				{
					var serAdditionalData = new CSerializationAdditionalData(strPhrasesDatFilePath);
					var decoder = new BinaryFormatter(null, new System.Runtime.Serialization.StreamingContext(System.Runtime.Serialization.StreamingContextStates.File, serAdditionalData));
					decoder.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
					decoder.Binder = new global::Common.CSerializationLegacyVersionBinder();

					var version = decoder.Deserialize(fileStream) as global::Common.CSettingsVersion;
					// Only version 1 files are accepted. A null version throws here, the catch
					// handles it, and the result is false.
					if (version.VersionNumber != 1)
					{
						return false;
					}
				}

				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
