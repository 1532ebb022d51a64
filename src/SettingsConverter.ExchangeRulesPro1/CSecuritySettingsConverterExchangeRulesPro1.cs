/*
 * Reads the security settings of an ER Pro 1 data file and converts them to RulesSecuritySettings.
 * DeserializeSettings uses the version binder to skip the first serialized object, then switches
 * to the legacy binder and reads the second object as a CConfiguration. CanConvert reports whether
 * that read succeeds, and Proceed converts the result.
 */
namespace SettingsConverter.ExchangeRulesPro1
{
	using System;
	using System.IO;
	using System.Runtime.Serialization.Formatters.Binary;
	using global::Common;
	using Legacy.Version26.Security;
	using SettingsConverter.Common;
	using SettingsConverter.ExchangeRulesPro1.Extensions;
	using ER.Shared.Common;


	internal class CSecuritySettingsConverterExchangeRulesPro1 : CSecuritySettingsConverter
	{
		CConversionTrace m_trace;

		public CSecuritySettingsConverterExchangeRulesPro1() : base(new CAssemblyResolver())
		{
		}

		public override RulesSecuritySettings Proceed(string strDatFilePath, CConversionTrace trace)
		{
			m_trace = trace;

			return DeserializeSettings(strDatFilePath).Convert();
		}

		public override bool CanConvert(string strDatFilePath)
		{
			try
			{
				if (!File.Exists(strDatFilePath))
					return false;

				return (DeserializeSettings(strDatFilePath) != null);
			}
			catch(Exception)
			{
			}

			return false;
		}

		private SettingsServer.Lib.CConfiguration DeserializeSettings(string strDatFilePath)
		{
			using (FileStream strm = new FileStream(strDatFilePath, FileMode.Open, FileAccess.Read))
			{
				// An empty file gives null, which CanConvert reports as not convertible.
				if (strm.Length <= 0)
					return null;

				// The streaming context marks the data as coming from a file.
				BinaryFormatter formatter = new BinaryFormatter(null, 
					new System.Runtime.Serialization.StreamingContext(System.Runtime.Serialization.StreamingContextStates.File, null) );

				formatter.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
				formatter.Binder = new global::Common.CSerializationLegacyVersionBinder();

				formatter.Deserialize(strm);
				formatter.Binder = new CSerializationLegacyBinder();

				return formatter.Deserialize(strm) as SettingsServer.Lib.CConfiguration;
			}
		}
	}
}
