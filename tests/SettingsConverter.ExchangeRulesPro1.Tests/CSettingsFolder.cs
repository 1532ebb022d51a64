using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using C2Common.LogFile;
using Common;
using ER.Shared.Settings;

namespace SettingsConverter.ExchangeRulesPro1.Tests
{
	/// <summary>
	/// Writes ER Pro 1 settings as the product saved them (shared/DESIGN.md), with src's own Legacy classes, in a temporary folder.
	/// </summary>
	public class CSettingsFolder : IDisposable
	{
		public const string ErdSignature = "{A833E87E-6258-4b50-9581-B95CD5C8C6FA}";

		/// <summary>
		/// Under ERPRO1_SETTINGS_DIR, when it is set, the folder is kept for the example to convert.
		/// </summary>
		public CSettingsFolder([CallerMemberName] string strTestName = null)
		{
			// When ERPRO1_SETTINGS_DIR is set, Dispose keeps the folder. Its name is the test
			// name, so a later run of the same test writes into the same folder.
			m_strKeepDir = Environment.GetEnvironmentVariable("ERPRO1_SETTINGS_DIR");
			Root = string.IsNullOrEmpty(m_strKeepDir)
				? Path.Combine(Path.GetTempPath(), "erpro1-" + Guid.NewGuid().ToString("N"))
				: Path.Combine(m_strKeepDir, strTestName);
			// RulesDatPath lies in Rules, and FileContext writes rule folders beside it, so Rules
			// must exist before any write.
			Directory.CreateDirectory(Path.Combine(Root, "Rules"));
		}

		private string m_strKeepDir;

		public string Root { get; private set; }

		public string RulesDatPath
		{
			get { return Path.Combine(Root, "Rules", "ExchangeRules.dat"); }
		}

		/// <summary>
		/// Rules/ExchangeRules.dat: [CSettingsVersion][Legacy.CSettings], rules and templates beside it.
		/// </summary>
		public string WriteSettings(Legacy.CSettings settings, int iVersion = 3)
		{
			// The version object comes first and the settings second. Readers deserialize them in
			// that order.
			WriteObjects(RulesDatPath, FileContext(RulesDatPath), new CSettingsVersion(iVersion), settings);
			return RulesDatPath;
		}

		public string WritePhrases(Settings.Phrases.CPhrasesDatabase phrases, int iVersion = 1)
		{
			string strPath = Path.Combine(Root, "ExchangeRulesPhrases.dat");
			WriteObjects(strPath, FileContext(strPath), new CSettingsVersion(iVersion), phrases);
			return strPath;
		}

		public string WriteServerSettings(SettingsServer.Lib.CConfiguration configuration)
		{
			string strPath = Path.Combine(Root, "ExchangeRulesSettingsServer.dat");
			WriteObjects(strPath, new StreamingContext(StreamingContextStates.File, null), new CSettingsVersion(1), configuration);
			return strPath;
		}

		/// <summary>
		/// An ERD export: [signature][version][Legacy.CSettings][CPhrasesDatabase], rules and templates inline.
		/// </summary>
		public string WriteErd(Legacy.CSettings settings, Settings.Phrases.CPhrasesDatabase phrases, string strSignature = ErdSignature)
		{
			string strPath = Path.Combine(Root, "export.erd");
			WriteObjects(strPath, new StreamingContext(), strSignature, new CSettingsVersion(1), settings, phrases);
			return strPath;
		}

		public static void WriteObjects(string strPath, StreamingContext context, params object[] objects)
		{
			using (var stream = new FileStream(strPath, FileMode.Create))
			{
				// The surrogate is registered for this context only. SurrogateSelector matches on
				// both type and context, so the formatter must get the same context.
				var surrogates = new SurrogateSelector();
				surrogates.AddSurrogate(typeof(Legacy.CSettingsAdvanced), context, new CSettingsAdvancedSurrogate());
				var formatter = new BinaryFormatter(surrogates, context);
				// The objects are written back to back into one stream, and a reader has to take
				// them out in the same order.
				foreach (var graph in objects)
					formatter.Serialize(stream, graph);
			}
		}

		public static StreamingContext FileContext(string strPath)
		{
			return new StreamingContext(StreamingContextStates.File, new CSerializationAdditionalData(strPath));
		}

		public static CRuleDesc Rule(string strName, params object[] items)
		{
			var rule = new CRuleDesc { Name = strName };
			foreach (var item in items)
			{
				// Anything that is not an action is cast to a condition, so an argument of any
				// other type throws InvalidCastException.
				if (item is IRuleActionDesc action)
					rule.Actions.Add(action);
				else
					rule.Conditions.Add((IRuleConditionDesc)item);
			}
			return rule;
		}

		public void Dispose()
		{
			if (!string.IsNullOrEmpty(m_strKeepDir))
				return;
			// Only IOException is swallowed, so a file still held open does not fail the test.
			// Other exceptions propagate.
			try { Directory.Delete(Root, true); }
			catch (IOException) { }
		}
	}

	/// <summary>
	/// Writes the advanced settings as the old product did (an auto-property), which src's class only reads.
	/// </summary>
	class CSettingsAdvancedSurrogate : ISerializationSurrogate
	{
		public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
		{
			// This is the member name the old product's stream carries for SplitMessages, and
			// src's class reads it by that name.
			info.AddValue("<SplitMessages>k__BackingField", ((Legacy.CSettingsAdvanced)obj).SplitMessages);
		}

		public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
		{
			// Only used for writing. Load deserializes without this selector.
			return obj;
		}
	}

	/// <summary>
	/// The log that the host hands in: keeps what it is told.
	/// </summary>
	public class CListLog : IC2LogFile2
	{
		public List<string> Messages { get; } = new List<string>();

		public void LogInfoMessage(string strMessage) { Messages.Add(strMessage); }
		public void LogException(Exception exception) { Messages.Add(exception.Message); }
		/// <summary>
		/// The ": " join lets the tests match the caller's message with StartsWith.
		/// </summary>
		public void LogException(Exception exception, string strMessage) { Messages.Add(strMessage + ": " + exception.Message); }
	}
}
