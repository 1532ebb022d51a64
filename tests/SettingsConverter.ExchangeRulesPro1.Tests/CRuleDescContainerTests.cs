/*
 * Tests CRuleDescContainer, the ordered list of rules that the converter reads. Load and
 * SaveAndLoad are also used by the other test classes to round-trip objects through
 * CSettingsFolder.WriteObjects, using the same streaming context for both write and read.
 */
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using ER.Shared.Settings;
using Legacy;
using Xunit;

namespace SettingsConverter.ExchangeRulesPro1.Tests
{
	public class CRuleDescContainerTests
	{
		/// <summary>
		/// Reads what CSettingsFolder.WriteObjects wrote, as the converter does (legacy binder, same context).
		/// </summary>
		public static T Load<T>(string strPath, StreamingContext context)
		{
			using (var stream = File.OpenRead(strPath))
				return (T)new BinaryFormatter(null, context) { Binder = new CSerializationLegacyBinder() }.Deserialize(stream);
		}

		/// <summary>
		/// When bToDisk is true, the context carries strPath, so rule data is written into folders
		/// beside that file. When it is false, the empty context writes everything into the stream
		/// alone.
		/// </summary>
		public static T SaveAndLoad<T>(string strPath, bool bToDisk, T graph)
		{
			var context = bToDisk ? CSettingsFolder.FileContext(strPath) : new StreamingContext();
			CSettingsFolder.WriteObjects(strPath, context, graph);
			return Load<T>(strPath, context);
		}

		[Fact]
		public void EditsSavesToRulesFolderAndStreamAndLoadsBack()
		{
			using (var folder = new CSettingsFolder())
			{
				var container = new CRuleDescContainer();
				CRuleDesc ann = CSettingsFolder.Rule("Ann/Bob"), block = CSettingsFolder.Rule("Block"), gone = CSettingsFolder.Rule("Gone"), copy = CSettingsFolder.Rule("Copy");
				container.Add(ann);
				container.Add(block);
				container.Add(gone);
				// Swap(0, 2) makes the order Gone, Block, Ann/Bob. Swap(0, 3) is out of range, and
				// the next assert shows it leaves the order as it is.
				container.Swap(0, 2);
				container.Swap(0, 3);
				Assert.Equal(new[] { "Gone", "Block", "Ann/Bob" }, container.Select(rule => rule.Name));
				Assert.Same(block, container.Find(block.ID));
				Assert.Equal(new[] { gone.ID, block.ID, ann.ID }, container.GetAllItemsStubs().Select(stub => stub.ID));
				Assert.Same(ann, Assert.Single(container.GetItemsOfType<CRuleDesc>(rule => rule.Name.StartsWith("Ann"))));
				// When nothing matches, GetItemsOfType returns null, not an empty sequence.
				Assert.Null(container.GetItemsOfType<CRuleDesc>(rule => rule.Name == "None"));

				string strRules = Path.GetDirectoryName(folder.RulesDatPath);
				CSettingsFolder.WriteObjects(folder.RulesDatPath, CSettingsFolder.FileContext(folder.RulesDatPath), container);
				// The slash in the rule name becomes an underscore in the folder name, and each
				// rule folder holds a rule.dat.
				Assert.True(File.Exists(Path.Combine(strRules, "Ann_Bob-" + ann.ID, "rule.dat")));
				Assert.True(Directory.Exists(Path.Combine(strRules, "Gone-" + gone.ID)));

				container.Remove(gone);
				container.Rename(block, "Blocked");
				// Replace(1, copy) puts Copy where Ann/Bob was. Replace(2, copy) is out of range
				// after the removal, and the later asserts show it has no effect.
				container.Replace(1, copy);
				container.Replace(2, copy);
				var loaded = SaveAndLoad(folder.RulesDatPath, true, container);
				// Saving again deletes the folder of the removed rule. It also deletes the old
				// folder of the renamed rule, whose name no longer matches.
				Assert.False(Directory.Exists(Path.Combine(strRules, "Gone-" + gone.ID)));
				Assert.False(Directory.Exists(Path.Combine(strRules, "Block-" + block.ID)));
				Assert.Equal(new[] { "Blocked", "Copy" }, loaded.Select(rule => rule.Name));
				Assert.Equal(new[] { block.ID, copy.ID }, loaded.Select(rule => rule.ID));

				var streamed = SaveAndLoad(Path.Combine(folder.Root, "rules.bin"), false, loaded);
				Assert.Equal(new[] { "Blocked", "Copy" }, streamed.GetAllItems().Select(rule => rule.Name));
				Assert.Equal(copy.ID, streamed.Find(copy.ID).ID);
			}
		}

		[Fact]
		public void SettingsContainerHandsOutTheDirtyIndicatorItKeeps()
		{
			Assert.False(new CSettingsContainer().DirtyIndicator.IsDirty);
		}
	}
}
