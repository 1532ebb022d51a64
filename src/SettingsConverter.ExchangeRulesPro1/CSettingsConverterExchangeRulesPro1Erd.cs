/*
 * Converts an ER Pro 1 ERD settings file into a CConversionResult. The file holds a signature
 * string, an object that is skipped, and then the legacy CSettings. Each legacy rule is converted
 * on its own, so a failing rule is traced as FatalError while the rest go on. Advanced and
 * sent-items settings are converted afterwards. Phrases are then loaded from the same file by
 * CPhrasesConverterExchangeRulesPro1Erd, which reads further into the stream.
 */
namespace SettingsConverter.ExchangeRulesPro1
{
	using System;
	using System.IO;
	using System.Runtime.Serialization.Formatters.Binary;
	using global::Common;
	using Legacy;
	using ER.Shared.Common;
	using SettingsConverter.Common;
	using SettingsConverter.ExchangeRulesPro1.Extensions;
	using C2Common.LogFile;

	public class CSettingsConverterExchangeRulesPro1Erd : CSettingsConverterExchangeRulesPro1
	{
		/// <summary>
		/// Must be the first serialized object in the file; both this class and the phrases
		/// converter compare against it.
		/// </summary>
		public const string SettingsERDSignature = "{A833E87E-6258-4b50-9581-B95CD5C8C6FA}";

		public override CConversionResult Proceed(string strDatFilePath, CConversionTrace trace, IC2LogFile2 log)
		{
			log.LogInfoMessage("Proceeding ER Pro 1 ERD conversion");

			Legacy.CSettings settingsLegacy = null;

			using (FileStream strm = new FileStream(strDatFilePath, FileMode.Open, FileAccess.Read))
			{
				// An empty file, a wrong signature or a third object of another type all give null
				// rather than an exception.
				if (strm.Length == 0)
					return null;

				BinaryFormatter formatter = new BinaryFormatter();
				formatter.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;

				formatter.Binder = new global::Common.CSerializationLegacyVersionBinder();
				string strSignature = formatter.Deserialize(strm) as string;

				if (strSignature != SettingsERDSignature)
					return null;

				formatter.Deserialize(strm);
				formatter.Binder = new CSerializationLegacyBinder();

				settingsLegacy = formatter.Deserialize(strm) as Legacy.CSettings;
			}

			if (settingsLegacy == null) 
				return null;


			var settings = new SettingsConverter.Common.CSettings();

			foreach (var ruleLegacy in settingsLegacy.Rules)
			{
				try
				{
					var traceRule = new CConversionTraceItem(ruleLegacy.Name, null, EnumConversionResultState.Converted);
					// The trace item goes into ConvertRule and is added only after the rule
					// converts, so a rule that throws gets the FatalError item instead.
					settings.Rules.Add(ConvertRule(ruleLegacy, traceRule));

					trace.Add(traceRule);
				}
				catch (Exception ex)
				{
					trace.Add(new CConversionTraceItem(ruleLegacy.Name, ex.Message, EnumConversionResultState.FatalError));
					log.LogException(ex);
				}
			}

			var converted = new CConversionResult();
			converted.EngineSettings = settings;
			converted.AdvancedSettings = settingsLegacy.AdvancedSettings.Convert();
			converted.SentItemsUpdaterSettings = settingsLegacy.SettingsSentItemsUpdate.Convert();

			// Returns the settings path itself, so phrases come from the same file. If CanConvert
			// fails, phrases are skipped without a trace entry.
			var phrasesDatFilePath = GetPhrasesDatFilePath(strDatFilePath);
			//Load Phrases
			var phrasesConverter = new CPhrasesConverterExchangeRulesPro1Erd();
			if (phrasesConverter.CanConvert(phrasesDatFilePath))
			{
				converted.Phrases = phrasesConverter.Proceed(phrasesDatFilePath, trace, log);
			}

			log.LogInfoMessage("Finished ER Pro 1 ERD conversion");

			return converted;
		}

		public override bool CanConvert(string strDatFilePath)
		{
			try
			{
				if (!File.Exists(strDatFilePath))
					return false;

				using (FileStream strm = new FileStream(strDatFilePath, FileMode.Open, FileAccess.Read))
				{
					BinaryFormatter formatter = new BinaryFormatter();
					formatter.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;

					string strSignature = formatter.Deserialize(strm) as string;

					if (strSignature != SettingsERDSignature)
						return false;
				}

				return true;
			}
			catch
			{
				return false;
			}
		}

		private string GetPhrasesDatFilePath(string strDatFilePath)
		{
			return strDatFilePath;
		}
	}
}
