/*
 * Converts one settings path given on the command line: converters are tried in a fixed order, and
 * only the first whose CanConvert accepts the path runs. It prints each trace entry and then a
 * count summary. Exit code 2 means the argument count is wrong, 1 means no converter accepted the
 * path or nothing was converted, and 0 means success.
 */
using System;
using C2Common.LogFile;
using SettingsConverter.Common;
using SettingsConverter.ExchangeRulesPro1;

namespace ConvertSettings
{
	/// <summary>
	/// Does the settings conversion tool's part: asks each converter whether it takes the path, runs the first that does
	/// and shows the trace and what came back.
	/// </summary>
	class Program
	{
		/// <summary>
		/// Passed to Proceed so converter log messages reach the console, prefixed [info] or
		/// [error].
		/// </summary>
		class CConsoleLog : IC2LogFile2
		{
			public void LogInfoMessage(string strMessage)
			{
				Console.WriteLine("[info] " + strMessage);
			}

			public void LogException(Exception exception)
			{
				Console.WriteLine("[error] " + exception);
			}

			public void LogException(Exception exception, string strMessage)
			{
				Console.WriteLine("[error] " + strMessage + ": " + exception);
			}
		}

		static int Main(string[] args)
		{
			if (args.Length != 1)
			{
				Console.Error.WriteLine("usage: ConvertSettings.exe <ExchangeRules.dat | archive.c2saf | export.erd>");
				return 2;
			}

			// The Erd converter is asked first, so it handles any path that both converters
			// accept.
			CSettingsConverter[] converters = { new CSettingsConverterExchangeRulesPro1Erd(), new CSettingsConverterExchangeRulesPro1() };
			foreach (var converter in converters)
			{
				if (!converter.CanConvert(args[0]))
					continue;

				Console.WriteLine("Converter: " + converter.GetType().Name);
				var trace = new CConversionTrace();
				CConversionResult result = converter.Proceed(args[0], trace, new CConsoleLog());
				// Trace entries are printed before the null check, so they still show when nothing
				// was converted.
				foreach (var item in trace)
					Console.WriteLine("{0}\t{1}\t{2}", item.Name, item.State, item.Message);
				if (result == null)
				{
					Console.WriteLine("Nothing converted.");
					return 1;
				}
				// Missing phrases, security settings or allowed users are printed as 0.
				Console.WriteLine("Rules: {0}, phrase lists: {1}, access rights entries: {2}",
					result.EngineSettings.Rules.Count,
					result.Phrases == null ? 0 : result.Phrases.Count,
					result.SecuritySettings == null || result.SecuritySettings.AllowedUsers == null ? 0 : result.SecuritySettings.AllowedUsers.Count);
				return 0;
			}

			Console.Error.WriteLine("No converter accepts " + args[0]);
			return 1;
		}
	}
}
