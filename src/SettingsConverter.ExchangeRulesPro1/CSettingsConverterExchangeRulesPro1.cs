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
		public CSettingsConverterExchangeRulesPro1() : base((IAssemblyResolver)new CAssemblyResolver())
		{
		}

		public override CConversionResult Proceed(string strDatFilePath, CConversionTrace trace, IC2LogFile2 log)
		{
			((IC2LogFile)log).LogInfoMessage("Proceeding ER Pro 1 conversion");
			strDatFilePath = GetUncompressedDataFilePath(strDatFilePath);
			Legacy.CSettings cSettings = null;
			using (FileStream fileStream = new FileStream(strDatFilePath, FileMode.Open, FileAccess.Read))
			{
				if (fileStream.Length == 0)
				{
					return null;
				}
				CSerializationAdditionalData context = new CSerializationAdditionalData(strDatFilePath);
				BinaryFormatter binaryFormatter = new BinaryFormatter(null, new StreamingContext(StreamingContextStates.File, (object)context));
				binaryFormatter.AssemblyFormat = FormatterAssemblyStyle.Simple;
				binaryFormatter.Binder = new CSerializationLegacyVersionBinder();
				CSettingsVersion cSettingsVersion = binaryFormatter.Deserialize(fileStream) as CSettingsVersion;
				context.Version = cSettingsVersion;
				binaryFormatter.Binder = new CSerializationLegacyBinder();
				cSettings = (binaryFormatter.Deserialize(fileStream) as Legacy.CSettings);
			}
			if (cSettings == null)
			{
				return null;
			}
			CSettings cSettings2 = new CSettings();
			foreach (CRuleDesc rule in cSettings.Rules)
			{
				try
				{
					CConversionTraceItem cConversionTraceItem = new CConversionTraceItem(rule.Name, null, EnumConversionResultState.Success);
					cSettings2.Rules.Add(ConvertRule(rule, cConversionTraceItem));
					trace.Add(cConversionTraceItem);
				}
				catch (Exception ex)
				{
					trace.Add(new CConversionTraceItem(rule.Name, ex.Message, EnumConversionResultState.Error));
					log.LogException(ex);
				}
			}
			AdvancedSettings advancedSettings = cSettings.AdvancedSettings.Convert();
			SentItemsUpdaterSettings sentItemsUpdaterSettings = cSettings.SettingsSentItemsUpdate.Convert();
			CConversionResult cConversionResult = new CConversionResult();
			cConversionResult.EngineSettings = cSettings2;
			cConversionResult.SentItemsUpdaterSettings = sentItemsUpdaterSettings;
			cConversionResult.AdvancedSettings = advancedSettings;
			string settingsDatFilePat = GetSettingsDatFilePat(strDatFilePath, "ExchangeRulesPhrases.dat");
			CPhrasesConverterExchangeRulesPro1 cPhrasesConverterExchangeRulesPro = new CPhrasesConverterExchangeRulesPro1();
			if (cPhrasesConverterExchangeRulesPro.CanConvert(settingsDatFilePat))
			{
				cConversionResult.Phrases = cPhrasesConverterExchangeRulesPro.Proceed(settingsDatFilePat, trace, log);
			}
			string settingsDatFilePat2 = GetSettingsDatFilePat(strDatFilePath, "ExchangeRulesSettingsServer.dat");
			CSecuritySettingsConverterExchangeRulesPro1 cSecuritySettingsConverterExchangeRulesPro = new CSecuritySettingsConverterExchangeRulesPro1();
			if (cSecuritySettingsConverterExchangeRulesPro.CanConvert(settingsDatFilePat2))
			{
				try
				{
					cConversionResult.SecuritySettings = cSecuritySettingsConverterExchangeRulesPro.Proceed(settingsDatFilePat2, trace);
					trace.Add(new CConversionTraceItem("Rules access rights settings", null, EnumConversionResultState.Success));
				}
				catch (Exception ex2)
				{
					trace.Add(new CConversionTraceItem("Rules access rights settings", ex2.Message, EnumConversionResultState.Error));
					log.LogException(ex2, "Access rights converting error");
				}
			}
			DeleteUncompressedDirectory();
			((IC2LogFile)log).LogInfoMessage("Finished ER Pro 1 conversion");
			return cConversionResult;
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
					BinaryFormatter binaryFormatter = new BinaryFormatter(null, new StreamingContext(StreamingContextStates.File, (object)context));
					binaryFormatter.AssemblyFormat = FormatterAssemblyStyle.Simple;
					binaryFormatter.Binder = new CSerializationLegacyVersionBinder();
					CSettingsVersion cSettingsVersion = binaryFormatter.Deserialize(fileStream) as CSettingsVersion;
					if (cSettingsVersion.VersionNumber < 2 || cSettingsVersion.VersionNumber > 3)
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
				DeleteUncompressedDirectory();
			}
		}

		public static string GetSettingsDatFilePat(string strRulesDatFilePath, string strFileName)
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
			string text = Path.Combine(parent.FullName, strFileName);
			if (!File.Exists(text))
			{
				return null;
			}
			return text;
		}

		private string GetUncompressedDataFilePath(string strDatFilePath)
		{
			if (Path.GetExtension(strDatFilePath).ToLower() != ".c2saf")
			{
				return strDatFilePath;
			}
			string text = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			if (Directory.Exists(text))
			{
				Directory.Delete(text, true);
			}
			Directory.CreateDirectory(text);
			m_strUncompressedDirectory = text;
			CZip.C2UncompressDirectory(text, strDatFilePath);
			return Path.Combine(text, "Rules\\ExchangeRules.dat");
		}

		/// <summary>
		/// The folder that the archive was last uncompressed to, deleted once its files are read.
		/// </summary>
		private string m_strUncompressedDirectory;

		private void DeleteUncompressedDirectory()
		{
			if (m_strUncompressedDirectory != null && Directory.Exists(m_strUncompressedDirectory))
				Directory.Delete(m_strUncompressedDirectory, true);
			m_strUncompressedDirectory = null;
		}
	}
}
