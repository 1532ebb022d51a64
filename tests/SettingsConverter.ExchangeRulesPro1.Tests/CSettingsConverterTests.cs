/*
 * Tests the Exchange Rules Pro 1 converters from end to end. Legacy rules, phrases and server
 * access rights are written with CSettingsFolder as a settings folder, a zip archive of that
 * folder, or a single ERD export. Each is run through the matching converter's CanConvert and
 * Proceed, and the resulting engine settings, phrases, security settings and CConversionTrace are
 * checked. Other tests check refusal of wrong files and whether a failing rule or access-rights
 * entry stops the rest.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using AD;
using ER.Shared.Settings.Conditions;
using ER.Shared.Settings.Conditions.UserFilters;
using Legacy.Version26.Security;
using Settings.Phrases;
using SettingsConverter.Common;
using SettingsServer.Lib;
using Xunit;

namespace SettingsConverter.ExchangeRulesPro1.Tests
{
	public class CSettingsConverterTests
	{
		/// <summary>
		/// Two rules, both given to Rule by name. The first has a sender condition with an
		/// internal-user filter and a compress action with threshold 2048. The second has only a
		/// block action. The advanced and sent-items settings are set away from their defaults, so
		/// AssertConverted can tell they were carried over.
		/// </summary>
		static Legacy.CSettings TwoRulesSettings()
		{
			var settings = new Legacy.CSettings();
			var sender = new CRuleConditionSenderIs();
			sender.Filters.Add(new CUserFilterInternalUser());
			var compress = new Legacy.CRuleActionCompressAttachments { CompressionTreshold = 2048 };
			settings.Rules.Add(CSettingsFolder.Rule("Compress: internal", sender, compress));
			settings.Rules.Add(CSettingsFolder.Rule("Block", new Settings.Actions.CRuleActionBlockMessage()));
			settings.AdvancedSettings.SplitMessages = true;
			settings.SettingsSentItemsUpdate.Scope = Legacy.EnumSiuUsersScope.UpdateExceptUsers;
			settings.SettingsSentItemsUpdate.Filters.Add(new ADDistinguishedName("CN=Ann,DC=example,DC=com"));
			settings.SettingsSentItemsUpdate.SaveAllCopiesOfMessage = true;
			settings.SettingsSentItemsUpdate.ReplaceOutlookCopyOfMessage = false;
			return settings;
		}

		static CPhrasesDatabase Phrases()
		{
			var container = new CPhrasesContainer { Name = "Swearing", ContainsOffensiveLanguage = true };
			container.Add(new CPhrase("darn"));
			container.Add(new CPhrase("heck"));
			return new CPhrasesDatabase { container };
		}

		static CConfiguration ServerSettings()
		{
			var configuration = new CConfiguration();
			var user = new CSecurityDescUser { DistinguishedName = new ADDistinguishedName("CN=Ann,DC=example,DC=com") };
			// Advanced rights are keyed by rule name, which must match a rule in TwoRulesSettings
			// for AssertAccessRights to find it after conversion.
			user.AdvancedRights.Add("Block", new CRuleAccessRights { CanEdit = true, Visible = true });
			configuration.AllowedUsers.Add(user);
			configuration.AllowedUsers.Add(new CSecurityDescGroup { DistinguishedName = new ADDistinguishedName("CN=Admins,DC=example,DC=com") });
			var external = new CSecurityDescExternalUser { UserName = "bob", UserPassword = "secret" };
			external.AdvancedRights.Add("Compress: internal", new CRuleAccessRights { CanDelete = true });
			configuration.AllowedUsers.Add(external);
			return configuration;
		}

		/// <summary>
		/// Expected mapping: the sender condition with its internal-user filter becomes one
		/// FilterUserInternal on the rule's Filters. UpdateExceptUsers becomes ExceptSelected, and
		/// the distinguished names pass through as strings. The trace needs an entry for each rule
		/// name with the given state, which is Success unless the caller passes otherwise.
		/// </summary>
		static void AssertConverted(CConversionResult result, CConversionTrace trace, EnumConversionResultState ruleState = EnumConversionResultState.Success)
		{
			Assert.Equal(new[] { "Compress: internal", "Block" }, result.EngineSettings.Rules.Select(rule => rule.Name));
			var compress = Assert.IsType<Settings.Actions.ActionCompressAttachments>(result.EngineSettings.Rules[0].Actions.Single());
			Assert.Equal(2048, compress.CompressionTreshold);
			Assert.IsType<ER.Shared.Settings.Filters.FilterUserInternal>(result.EngineSettings.Rules[0].Filters.Single());
			Assert.IsType<Settings.Actions.ActionBlockMessage>(result.EngineSettings.Rules[1].Actions.Single());

			Assert.True(result.AdvancedSettings.SplitMessages);
			Assert.Equal(Legacy.Version29.SentItemsUpdate.EnumSiuUsersScope.ExceptSelected, result.SentItemsUpdaterSettings.UsersScope);
			Assert.Equal(new[] { "CN=Ann,DC=example,DC=com" }, result.SentItemsUpdaterSettings.FilterUsers);
			Assert.True(result.SentItemsUpdaterSettings.CreateAllCopies);
			Assert.False(result.SentItemsUpdaterSettings.ReplaceOutlookCopy);

			var phrases = Assert.Single(result.Phrases);
			Assert.Equal("Swearing", phrases.Name);
			Assert.True(phrases.ContainsOffensiveLanguage);
			Assert.Equal(new[] { "darn", "heck" }, phrases.Select(phrase => phrase.Text));

			Assert.Contains(trace, item => item.Name == "Compress: internal" && item.State == ruleState);
			Assert.Contains(trace, item => item.Name == "Block" && item.State == ruleState);
		}

		/// <summary>
		/// The three allowed entries keep their order: user, group, external user. Rights set on a
		/// CRuleAccessRights come through on CustomRulesRights with the same rule name, and flags
		/// never set stay false, so CanDelete is false for the user.
		/// </summary>
		static void AssertAccessRights(CConversionResult result)
		{
			Assert.True(result.SecuritySettings.SecurityEnabled);
			Assert.Equal(3, result.SecuritySettings.AllowedUsers.Count);
			var user = Assert.IsType<SecurityDescUser>(result.SecuritySettings.AllowedUsers[0]);
			Assert.Equal("LDAP://CN=Ann,DC=example,DC=com", user.Entry.Path);
			var userRights = Assert.Single(user.Rights.CustomRulesRights);
			Assert.Equal("Block", userRights.RuleName);
			Assert.True(userRights.CanEdit && userRights.Visible && !userRights.CanDelete);
			Assert.Equal("LDAP://CN=Admins,DC=example,DC=com", Assert.IsType<SecurityDescGroup>(result.SecuritySettings.AllowedUsers[1]).Entry.Path);
			var external = Assert.IsType<SecurityDescExternalUser>(result.SecuritySettings.AllowedUsers[2]);
			Assert.Equal("bob", external.UserName);
			Assert.True(Assert.Single(external.Rights.CustomRulesRights).CanDelete);
		}

		/// <summary>
		/// A settings folder (or its archive) as the ER Pro 1 converter takes it, converted and checked.
		/// </summary>
		static void AssertConvertsFolder(string strPath)
		{
			var converter = new CSettingsConverterExchangeRulesPro1();
			Assert.True(converter.CanConvert(strPath));
			var trace = new CConversionTrace();
			var result = converter.Proceed(strPath, trace, new CListLog());
			AssertConverted(result, trace);
			AssertAccessRights(result);
		}

		/// <summary>
		/// Phrases and server settings go in the settings root, beside the Rules folder. Only the
		/// path of Rules/ExchangeRules.dat is returned, and the converter is expected to find the
		/// other files from it.
		/// </summary>
		static string WriteFolder(CSettingsFolder folder)
		{
			folder.WritePhrases(Phrases());
			folder.WriteServerSettings(ServerSettings());
			return folder.WriteSettings(TwoRulesSettings());
		}

		[Fact]
		public void ConvertsSettingsFolder()
		{
			using (var folder = new CSettingsFolder())
				AssertConvertsFolder(WriteFolder(folder));
		}

		[Fact]
		public void ConvertsC2safArchive()
		{
			using (var folder = new CSettingsFolder())
			{
				WriteFolder(folder);
				// GetTempFileName creates the file, and ZipFile.CreateFromDirectory fails on an
				// existing destination, so it is deleted first. The zip is built outside the root
				// so it does not include itself. The archive path is also cleared first, because
				// File.Move fails if the target exists, as it can when ERPRO1_SETTINGS_DIR keeps
				// the folder between runs.
				string strZip = Path.GetTempFileName(), strArchive = Path.Combine(folder.Root, "settings.c2saf");
				File.Delete(strZip);
				File.Delete(strArchive);
				ZipFile.CreateFromDirectory(folder.Root, strZip);
				File.Move(strZip, strArchive);
				AssertConvertsFolder(strArchive);
			}
		}

		[Fact]
		public void ConvertsErdExport()
		{
			using (var folder = new CSettingsFolder())
			{
				string strPath = folder.WriteErd(TwoRulesSettings(), Phrases());
				var converter = new CSettingsConverterExchangeRulesPro1Erd();
				Assert.True(converter.CanConvert(strPath));
				var trace = new CConversionTrace();
				var result = converter.Proceed(strPath, trace, new CListLog());
				// An ERD export reports each rule as Converted rather than Success. WriteErd
				// writes no server settings, so there are no security settings to convert.
				AssertConverted(result, trace, EnumConversionResultState.Converted);
				Assert.Null(result.SecuritySettings);
			}
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void PhrasesConverterTakesOnlyItsOwnFormat(bool bErd)
		{
			using (var folder = new CSettingsFolder())
			{
				string strDat = folder.WritePhrases(Phrases()), strErd = folder.WriteErd(new Legacy.CSettings(), Phrases());
				CPhrasesConverter converter = bErd ? new CPhrasesConverterExchangeRulesPro1Erd() : (CPhrasesConverter)new CPhrasesConverterExchangeRulesPro1();
				// Each phrases converter must refuse the other format's file and accept its own.
				// Between them, the two rows cover both directions.
				Assert.False(converter.CanConvert(bErd ? strDat : strErd));
				Assert.True(converter.CanConvert(bErd ? strErd : strDat));
				var phrases = Assert.Single(converter.Proceed(bErd ? strErd : strDat, new CConversionTrace(), new CListLog()));
				Assert.Equal(new[] { "darn", "heck" }, phrases.Select(phrase => phrase.Text));
			}
		}

		[Theory]
		[InlineData(0, null)]
		[InlineData(1, null)]
		[InlineData(4, null)]
		[InlineData(1, "{00000000-0000-0000-0000-000000000000}")]
		public void RefusesMissingFileVersionOutOfRangeAndWrongSignature(int iVersion, string strSignature)
		{
			using (var folder = new CSettingsFolder())
			{
				// Version 0 means a path that is never written. Versions 1 and 4 are written as
				// the settings version, while WriteSettings uses 3 by default. The last row writes
				// an ERD under a signature other than ErdSignature. Both converters must refuse
				// every case.
				string strPath = strSignature != null ? folder.WriteErd(TwoRulesSettings(), Phrases(), strSignature)
					: iVersion == 0 ? Path.Combine(folder.Root, "none.dat") : folder.WriteSettings(TwoRulesSettings(), iVersion);
				Assert.False(new CSettingsConverterExchangeRulesPro1().CanConvert(strPath));
				Assert.False(new CSettingsConverterExchangeRulesPro1Erd().CanConvert(strPath));
			}
		}

		[Fact]
		public void RuleThatFailsIsTracedAndOthersConvert()
		{
			var settings = TwoRulesSettings();
			// The cast gives the attachment action a FilesSource the converter rejects. The rule
			// is inserted first, to show that the rules after it still convert.
			settings.Rules.Insert(0, CSettingsFolder.Rule("Attach", new Settings.Actions.CRuleActionAddAttachment { FilesSource = (Settings.Actions.CRuleActionAddAttachment.EnumFilesSource)7 }));
			using (var folder = new CSettingsFolder())
			{
				var trace = new CConversionTrace();
				var log = new CListLog();
				var result = new CSettingsConverterExchangeRulesPro1().Proceed(folder.WriteSettings(settings), trace, log);
				Assert.Equal(new[] { "Compress: internal", "Block" }, result.EngineSettings.Rules.Select(rule => rule.Name));
				// The failed rule is left out of the result but appears in the trace as an Error
				// with the exception message, and the same message goes to the log.
				Assert.Contains(trace, item => item.Name == "Attach" && item.State == EnumConversionResultState.Error && item.Message == "Not supported enum value");
				Assert.Contains("Not supported enum value", log.Messages);
			}
		}

		/// <summary>
		/// A security entry type the converter does not know. It is marked Serializable only so
		/// that BinaryFormatter can write it into the server settings file.
		/// </summary>
		[Serializable]
		class CUnknownSecurityDesc : SettingsServer.Lib.ISecurityDesc
		{
		}

		[Fact]
		public void AccessRightsThatFailAreTracedAndTheRestConverts()
		{
			var configuration = ServerSettings();
			configuration.AllowedUsers.Add(new CUnknownSecurityDesc());
			using (var folder = new CSettingsFolder())
			{
				folder.WritePhrases(Phrases());
				folder.WriteServerSettings(configuration);
				var trace = new CConversionTrace();
				var log = new CListLog();
				var result = new CSettingsConverterExchangeRulesPro1().Proceed(folder.WriteSettings(TwoRulesSettings()), trace, log);
				AssertConverted(result, trace);
				// One unknown entry drops the whole access-rights result, not only that entry. The
				// rules and phrases still convert, and one Error trace entry covers the access
				// rights.
				Assert.Null(result.SecuritySettings);
				Assert.Contains(trace, item => item.Name == "Rules access rights settings" && item.State == EnumConversionResultState.Error);
				Assert.Contains(log.Messages, message => message.StartsWith("Access rights converting error"));
			}
		}

		[Fact]
		public void EmptyFileConvertsToNothing()
		{
			using (var folder = new CSettingsFolder())
			{
				File.WriteAllBytes(folder.RulesDatPath, new byte[0]);
				// A zero-byte settings file makes both converters return null rather than an empty
				// result.
				Assert.Null(new CSettingsConverterExchangeRulesPro1().Proceed(folder.RulesDatPath, new CConversionTrace(), new CListLog()));
				Assert.Null(new CSettingsConverterExchangeRulesPro1Erd().Proceed(folder.RulesDatPath, new CConversionTrace(), new CListLog()));
			}
		}
	}
}
