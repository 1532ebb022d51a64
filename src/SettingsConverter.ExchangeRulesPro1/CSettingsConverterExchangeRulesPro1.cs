/*
 * Converts a legacy binary-serialized rules settings file, which may be packed in a .c2saf
 * archive, into a CConversionResult. Proceed and CanConvert both resolve the input through
 * GetUncompressedDataFilePath, which may unpack the archive into a temp folder recorded in
 * m_strUncompressedDirectory for DeleteUncompressedDirectory to remove later. The data file holds
 * a version object followed by a settings object, read in that order with a different binder for
 * each. Phrases and access rights come from sibling .dat files one folder above the data file's
 * directory.
 */
using C2Common.LogFile;
using Common;
using ER.Shared.Settings;
using Settings.Advanced;
using Legacy.Version29.SentItemsUpdate;
using SettingsConverter.Common;
using SettingsConverter.ExchangeRulesPro1.Extensions;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;

namespace SettingsConverter.ExchangeRulesPro1
{
	public partial class CSettingsConverterExchangeRulesPro1 : CSettingsConverter
	{
		public CSettingsConverterExchangeRulesPro1() : base(new CAssemblyResolver())
		{
		}

		/// <summary>
		/// Returns null when the data file is empty or its second object is not a Legacy.CSettings.
		/// </summary>
		public override CConversionResult Proceed(string strDatFilePath, CConversionTrace trace, IC2LogFile2 log)
		{
			log.LogInfoMessage("Proceeding ER Pro 1 conversion");
			strDatFilePath = GetUncompressedDataFilePath(strDatFilePath);
			Legacy.CSettings settingsLegacy = null;
			using (FileStream fileStream = new FileStream(strDatFilePath, FileMode.Open, FileAccess.Read))
			{
				if (fileStream.Length == 0)
				{
					return null;
				}
				CSerializationAdditionalData context = new CSerializationAdditionalData(strDatFilePath);
				BinaryFormatter binaryFormatter = new BinaryFormatter(null, new StreamingContext(StreamingContextStates.File, context));
				binaryFormatter.AssemblyFormat = FormatterAssemblyStyle.Simple;
				binaryFormatter.Binder = new CSerializationLegacyVersionBinder();
				// The version is stored on the shared context before the settings object is read,
				// so deserialization of the settings can see which version it is reading.
				context.Version = binaryFormatter.Deserialize(fileStream) as CSettingsVersion;
				// The binder is swapped only after the version object is consumed, because both
				// objects are read one after another from the same stream.
				binaryFormatter.Binder = new CSerializationLegacyBinder();
				settingsLegacy = binaryFormatter.Deserialize(fileStream) as Legacy.CSettings;
			}
			if (settingsLegacy == null)
			{
				return null;
			}
			CSettings settings = new CSettings();
			foreach (CRuleDesc rule in settingsLegacy.Rules)
			{
				try
				{
					// The item starts as Success but is added only if ConvertRule returns, so a
					// failing rule gets a single Error entry and the loop goes on to the next
					// rule.
					CConversionTraceItem traceRule = new CConversionTraceItem(rule.Name, null, EnumConversionResultState.Success);
					settings.Rules.Add(ConvertRule(rule, traceRule));
					trace.Add(traceRule);
				}
				catch (Exception ex)
				{
					trace.Add(new CConversionTraceItem(rule.Name, ex.Message, EnumConversionResultState.Error));
					log.LogException(ex);
				}
			}
			CConversionResult converted = new CConversionResult();
			converted.EngineSettings = settings;
			converted.AdvancedSettings = settingsLegacy.AdvancedSettings.Convert();
			converted.SentItemsUpdaterSettings = settingsLegacy.SettingsSentItemsUpdate.Convert();
			// GetSettingsDatFilePath gives null when the folder or file is missing.
			string phrasesDatFilePath = GetSettingsDatFilePath(strDatFilePath, "ExchangeRulesPhrases.dat");
			CPhrasesConverterExchangeRulesPro1 phrasesConverter = new CPhrasesConverterExchangeRulesPro1();
			if (phrasesConverter.CanConvert(phrasesDatFilePath))
			{
				converted.Phrases = phrasesConverter.Proceed(phrasesDatFilePath, trace, log);
			}
			string securityDatFilePath = GetSettingsDatFilePath(strDatFilePath, "ExchangeRulesSettingsServer.dat");
			CSecuritySettingsConverterExchangeRulesPro1 securityConverter = new CSecuritySettingsConverterExchangeRulesPro1();
			// Access-rights failures are traced and logged but still leave the rest of the result
			// to be returned.
			if (securityConverter.CanConvert(securityDatFilePath))
			{
				try
				{
					converted.SecuritySettings = securityConverter.Proceed(securityDatFilePath, trace);
					trace.Add(new CConversionTraceItem("Rules access rights settings", null, EnumConversionResultState.Success));
				}
				catch (Exception ex)
				{
					trace.Add(new CConversionTraceItem("Rules access rights settings", ex.Message, EnumConversionResultState.Error));
					log.LogException(ex, "Access rights converting error");
				}
			}
			// Cleanup waits until here because the phrases and security files are looked up
			// relative to the possibly unpacked data file.
			DeleteUncompressedDirectory();
			log.LogInfoMessage("Finished ER Pro 1 conversion");
			return converted;
		}

		public override bool CanConvert(string strDatFilePath)
		{
			try
			{
				if (!File.Exists(strDatFilePath))
				{
					return false;
				}
				strDatFilePath = GetUncompressedDataFilePath(strDatFilePath);
				using (FileStream fileStream = new FileStream(strDatFilePath, FileMode.Open, FileAccess.Read))
				{
					CSerializationAdditionalData context = new CSerializationAdditionalData(strDatFilePath);
					BinaryFormatter binaryFormatter = new BinaryFormatter(null, new StreamingContext(StreamingContextStates.File, context));
					binaryFormatter.AssemblyFormat = FormatterAssemblyStyle.Simple;
					binaryFormatter.Binder = new CSerializationLegacyVersionBinder();
					CSettingsVersion version = binaryFormatter.Deserialize(fileStream) as CSettingsVersion;
					// Only versions 2 and 3 are accepted; 1 or 4 give false, and a null version
					// throws and is caught below.
					if (version.VersionNumber < 2 || version.VersionNumber > 3)
					{
						return false;
					}
				}
				return true;
			}
			catch
			{
				return false;
			}
			finally
			{
				// Runs on every path, including the early returns, so a probe leaves no unpacked
				// folder behind.
				DeleteUncompressedDirectory();
			}
		}

		/// <summary>
		/// For C:\Data\Rules\ExchangeRules.dat and "ExchangeRulesPhrases.dat" the result is
		/// C:\Data\ExchangeRulesPhrases.dat; null if the directory, its parent or the file is
		/// missing.
		/// </summary>
		public static string GetSettingsDatFilePath(string strRulesDatFilePath, string strFileName)
		{
			string directoryName = Path.GetDirectoryName(strRulesDatFilePath);
			if (!Directory.Exists(directoryName))
			{
				return null;
			}
			DirectoryInfo parent = new DirectoryInfo(directoryName).Parent;
			if (parent == null || !parent.Exists)
			{
				return null;
			}
			string strFilePath = Path.Combine(parent.FullName, strFileName);
			if (!File.Exists(strFilePath))
			{
				return null;
			}
			return strFilePath;
		}

		private string GetUncompressedDataFilePath(string strDatFilePath)
		{
			// The extension check ignores case; any other extension is read directly.
			if (Path.GetExtension(strDatFilePath).ToLower() != ".c2saf")
			{
				return strDatFilePath;
			}
			string strDirectory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			if (Directory.Exists(strDirectory))
			{
				Directory.Delete(strDirectory, true);
			}
			Directory.CreateDirectory(strDirectory);
			// Stored before unpacking so the folder can be deleted even if unpacking throws inside
			// CanConvert's try.
			m_strUncompressedDirectory = strDirectory;
			CZip.C2UncompressDirectory(strDirectory, strDatFilePath);
			// The archive is expected to hold the rules file at Rules\ExchangeRules.dat.
			return Path.Combine(strDirectory, "Rules\\ExchangeRules.dat");
		}

		/// <summary>
		/// The folder that the archive was last uncompressed to, deleted once its files are read.
		/// </summary>
		private string m_strUncompressedDirectory;

		/// <summary>
		/// Clears the field afterwards so repeated calls do nothing.
		/// </summary>
		private void DeleteUncompressedDirectory()
		{
			if (m_strUncompressedDirectory != null && Directory.Exists(m_strUncompressedDirectory))
				Directory.Delete(m_strUncompressedDirectory, true);
			m_strUncompressedDirectory = null;
		}
	}
}
