/*
 * Keeps an ordered list of rule descriptions that marks a shared dirty indicator on every change
 * and attaches that indicator to the rules it receives. Serialization has two modes, chosen by the
 * streaming context. With CSerializationAdditionalData, each rule is written to its own rule.dat
 * in a directory named after the sanitized rule name and ID, beside the main data file, and only
 * the directory names go into the main stream. Otherwise all rules are stored inline. Remove and
 * Rename queue old directory names, and the next disk save deletes them unless a current rule
 * still uses them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ER.Shared.Settings;
using Common;
using SettingsConverter.ExchangeRulesPro1;
using System.Runtime.Serialization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Legacy
{
	[Serializable]
	public class CRuleDescContainer : List<CRuleDesc>,
		ISerializable,
		IDirtyIndicatorHost
	{
		/// <summary>
		/// Not serialized and not set by the deserialization constructor, so it is null after
		/// loading until an owner assigns DirtyIndicator; while it is null, changes mark nothing.
		/// </summary>
		[NonSerialized]
		private CDirtyIndicator		m_dirtyIndicator;

		/// <summary>
		/// Filled only by DeserializeFromDisk, mapping each loaded rule to the rule.dat path it
		/// came from; null otherwise.
		/// </summary>
		private Dictionary<CRuleDesc, string>	m_listRulesDataFilesPaths;
		/// <summary>
		/// Directory names in the form sanitizedName-ID, waiting to be deleted by the next
		/// SerializeToDisk; the initializer also runs for the deserialization constructor, so the
		/// list always exists.
		/// </summary>
		private List<string> m_rulesRemoved = new List<string>();

		public CRuleDescContainer()
		{
			m_dirtyIndicator = new CDirtyIndicator();
		}

		public CRuleDescContainer(CDirtyIndicator dirtyIndicator)
		{
			m_dirtyIndicator = dirtyIndicator;
		}
		/// <summary>
		/// Hides List.Add so every added rule shares the container's indicator; a null rule throws
		/// when its DirtyIndicator is set, before anything is added.
		/// </summary>
		public new void Add(CRuleDesc rule)
		{
			if (m_dirtyIndicator != null) m_dirtyIndicator.IsDirty = true;
			rule.DirtyIndicator = m_dirtyIndicator;
			base.Add(rule);
		}

		/// <summary>
		/// Attaches the indicator to each rule first, then adds them all; a null collection is
		/// ignored without marking dirty, while an empty one still marks dirty.
		/// </summary>
		public void AddRange(IEnumerable<CRuleDesc> collection)
		{
			if (collection == null)
				return;
			if (m_dirtyIndicator != null) m_dirtyIndicator.IsDirty = true;
			foreach (CRuleDesc rule in collection) rule.DirtyIndicator = m_dirtyIndicator;
			base.AddRange(collection);
		}

		/// <summary>
		/// Queues the rule's directory name before removing it, so the next disk save deletes that
		/// directory; a rule named Sales/EU with ID 7 queues Sales_EU-7. The name is queued even if
		/// the rule is not in the list.
		/// </summary>
		public new void Remove(CRuleDesc rule)
		{
			if (m_dirtyIndicator != null) m_dirtyIndicator.IsDirty = true;
			var ruleSanitizedName = RemoveInvalidPathCharsFromRuleName(rule.Name);
			m_rulesRemoved.Add($"{ruleSanitizedName}-{rule.ID}");
			base.Remove(rule);
		}

		/// <summary>
		/// Returns the first rule whose ID equals Id, or null when none does.
		/// </summary>
		public CRuleDesc Find(string Id)
		{
			return Find(r => r.ID == Id);
		}
		/// <summary>
		/// Returns a new array in list order, so later changes to the container do not alter it.
		/// </summary>
		public CRuleDesc[] GetAllItems()
		{
			CRuleDesc[] aAllItems = new CRuleDesc[Count];
			CopyTo(aAllItems, 0);
			return aAllItems;
		}

		/// <summary>
		/// Builds one CRuleStub per rule, in list order.
		/// </summary>
		public CRuleStub[] GetAllItemsStubs()
		{
			CRuleStub[] aAllItems = new CRuleStub[Count];
			for (int ii = 0; ii < Count; ii++)
			{
				aAllItems[ii] = new CRuleStub(this[ii]);
			}
			return aAllItems;
		}

		/// <summary>
		/// Any index outside 0..Count-1 makes this a no-op that leaves the dirty flag untouched;
		/// equal valid indexes still mark dirty.
		/// </summary>
		public void Swap(int iIndex1, int iIndex2)
		{
			if (iIndex1 < 0 || iIndex2 < 0 || iIndex1 >= Count || iIndex2 >= Count)
				return;
			if (m_dirtyIndicator != null) m_dirtyIndicator.IsDirty = true;
			CRuleDesc ruleTemp = this[iIndex1];
			CRuleDesc ruleSecond = this[iIndex2];
			this[iIndex1] = ruleSecond;
			this[iIndex2] = ruleTemp;
		}

		/// <summary>
		/// An out-of-range index is ignored without marking dirty.
		/// </summary>
		public void Replace(int iIndex, CRuleDesc ruleNew)
		{
			if (iIndex < 0 || iIndex >= Count)
				return;
			if (m_dirtyIndicator != null) m_dirtyIndicator.IsDirty = true;
			this[iIndex] = ruleNew;
		}

		#region Serialization

		/// <summary>
		/// Uses the same context test as GetObjectData: CSerializationAdditionalData means rules
		/// live in per-rule directories beside its DataFilePath, anything else means they are
		/// inline in info. In both paths rules go through Add while m_dirtyIndicator is still null,
		/// so loading marks nothing dirty.
		/// </summary>
		public CRuleDescContainer(SerializationInfo info, StreamingContext context)
		{
			var serializationData = context.Context as CSerializationAdditionalData;
			if (serializationData != null)
				DeserializeFromDisk(info, serializationData);
			else
				DeserializeFromBinaryData(info);
		}

		private void DeserializeFromBinaryData(SerializationInfo info)
		{
			// The version is read but not checked.
			info.GetInt32("version");
			long size = info.GetInt32("size");
			// Reads entries rule0 to rule(size-1); with size 2 it reads rule0 and rule1.
			for (long i = 0; i < size; i++)
			{
				CRuleDesc rule = info.GetValue(string.Format("rule{0}", i), typeof(CRuleDesc)) as CRuleDesc;
				Add(rule);
			}

		}

		/// <summary>
		/// Each entry of rulesDirs is resolved against the main file's directory; a missing
		/// directory, a missing rule.dat or an empty file is skipped without error, so that rule
		/// simply does not load.
		/// </summary>
		private void DeserializeFromDisk(SerializationInfo info, CSerializationAdditionalData serializationData)
		{
			m_listRulesDataFilesPaths = new Dictionary<CRuleDesc, string>();
			string basedir = Path.GetDirectoryName(serializationData.DataFilePath);
			info.GetInt32("version");
			//load directory list
			List<string> dirList = info.GetValue("rulesDirs", typeof(List<string>)) as List<string>;
			// Without a directory list no rules are loaded.
			if (dirList == null)
				return;
			//deserialize all rules
			foreach (string ruleDirRelativePath in dirList)
			{
				string ruleDirPath = Path.Combine(basedir, ruleDirRelativePath);
				if (!Directory.Exists(ruleDirPath))
					continue;
				string ruleDataFilePath = Path.Combine(ruleDirPath, "rule.dat");
				if (!File.Exists(ruleDataFilePath))
					continue;

				using (FileStream ruleFile = new FileStream(ruleDataFilePath, FileMode.Open, FileAccess.Read))
				{
					if (ruleFile.Length > 0)
					{
						// Each rule gets its own formatter whose context carries that rule.dat
						// path, so objects inside the rule see their own file; simple assembly
						// names plus CSerializationLegacyBinder govern how stored type names are
						// resolved.
						BinaryFormatter bf = new BinaryFormatter(null,
							new StreamingContext(StreamingContextStates.File, new CSerializationAdditionalData(ruleDataFilePath)));
						bf.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
						bf.Binder = new CSerializationLegacyBinder();
						//deserialize
						CRuleDesc newRule = bf.Deserialize(ruleFile) as CRuleDesc;
						Add(newRule);
						m_listRulesDataFilesPaths.Add(newRule, ruleDataFilePath);
					}
				}
			}
		}

		/// <summary>
		/// Picks disk or inline mode by the same context test as the deserialization constructor,
		/// so a stream must be read with the same kind of context it was written with.
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (context.Context is CSerializationAdditionalData serializationData)
				SerializeToDisk(info, serializationData);
			else SerializeToBinaryData(info);
		}
		private void SerializeToBinaryData(SerializationInfo info)
		{
			// Writes version 1, the count, then each rule as rule0, rule1 and so on in list order;
			// three rules give rule0 to rule2.
			long lVersion = 1;
			long size = Count;
			info.AddValue("version", lVersion);
			info.AddValue("size", size);
			int numRule = 0;
			foreach (var rule in this)
			{
				info.AddValue(string.Format("rule{0}", numRule++), rule, typeof(CRuleDesc));
			}
		}

		/// <summary>
		/// Works in phases: create or reuse one directory per rule, store the list of directory
		/// names in info, write each rule to its rule.dat, then delete the directories queued by
		/// Remove or Rename. All directories are made before any file is written, so a failure
		/// there stops the save before any rule.dat is touched.
		/// </summary>
		private void SerializeToDisk(SerializationInfo info, CSerializationAdditionalData serializationData)
		{
			string basedir = Path.GetDirectoryName(serializationData.DataFilePath);
			long lVersion = 1;

			info.AddValue("version", lVersion);

			Dictionary<CRuleDesc, string> listRulesDirs = new Dictionary<CRuleDesc, string>();
			List<string> listRelativeRulesDirs = new List<string>();
			//create directories for each rule
			foreach (var rule in this)
			{
				// A rule equal to one already seen makes listRulesDirs.Add throw, and any failure
				// in this block is rethrown with the rule's name, stopping the whole save.
				try
				{
					string ruleName = RemoveInvalidPathCharsFromRuleName(rule.Name);
					// The directory is basedir/name-ID; with name ' Sales/EU ' and ID 7 it is
					// Sales_EU-7, the same form that Remove and Rename queue.
					string ruleDataDir = Path.Combine(basedir, ruleName + "-" + rule.ID);
					if (!Directory.Exists(ruleDataDir))
						try
						{
							Directory.CreateDirectory(ruleDataDir);
						}
                        catch(Exception ex)
						{
							throw new Exception(string.Format("Failed to create directory '{0}'", basedir), ex);
						}

					//store rules directories paths
					listRulesDirs.Add(rule, ruleDataDir);
					//store relative paths to rules dirs into string list which will be saved into other data file
					string relativePath = Path.GetFileName(ruleDataDir);
					listRelativeRulesDirs.Add(relativePath);
				}
                catch (Exception ex)
				{
					throw new Exception(string.Format("Failed to save rule '{0}'.", rule.Name), ex);
				}
			}
			//save string list with relative paths to rules directories - it will need to deserialize rules
			info.AddValue("rulesDirs", listRelativeRulesDirs);

			//save rules to data files in rules directories
			foreach (CRuleDesc rule in listRulesDirs.Keys)
			{
				string strRulePath;
				listRulesDirs.TryGetValue(rule, out strRulePath);
				if (!string.IsNullOrEmpty(strRulePath))
				{
					string ruleDataFilePath = Path.Combine(strRulePath, "rule.dat");
					// FileMode.Create overwrites an existing rule.dat; the formatter's context
					// carries this path, as in DeserializeFromDisk.
					using (FileStream ruleFile = new FileStream(ruleDataFilePath, FileMode.Create, FileAccess.ReadWrite))
					{
						BinaryFormatter bf = new BinaryFormatter(null,
							new StreamingContext(StreamingContextStates.File, new CSerializationAdditionalData(ruleDataFilePath)));
						//serialize
						bf.Serialize(ruleFile, rule);
						ruleFile.Flush();
						ruleFile.Close();
					}
				}
			}

			//remove rules dirs
			foreach (var ruleDirName in m_rulesRemoved)
			{
				// A queued name that a current rule still uses is kept, compared
				// case-insensitively; renaming a rule away and back before saving leaves its
				// directory in place.
				if (listRelativeRulesDirs.Contains(ruleDirName, StringComparer.OrdinalIgnoreCase))
					continue;
				string ruleDataDir = Path.Combine(basedir, ruleDirName);
				// The delete is recursive and removes rule.dat and anything else in the directory.
				if (Directory.Exists(ruleDataDir))
					Directory.Delete(ruleDataDir, true);
			}

			// Clearing here means each queued directory is deleted at most once, and only by disk
			// saves; inline saves leave the queue as it is.
			m_rulesRemoved.Clear();
		}

		#endregion //Serialization

		#region IDirtyIndicatorHost Members

		/// <summary>
		/// The setter pushes the new indicator into every rule held now; rules added later get it
		/// through Add or AddRange.
		/// </summary>
		public CDirtyIndicator DirtyIndicator
		{
			get { return m_dirtyIndicator; }
			set
			{
				m_dirtyIndicator = value;
				foreach (CRuleDesc rule in this)
					rule.DirtyIndicator = m_dirtyIndicator;
			}
		}

		#endregion //IDirtyIndicatorHost Members

		#region Private helper methods

		/// <summary>
		/// Trims the name, then replaces each character the platform forbids in file names with an
		/// underscore, so 'Sales/EU ' becomes 'Sales_EU'. A null name throws. Different names can
		/// map to the same result.
		/// </summary>
		protected string RemoveInvalidPathCharsFromRuleName(string strName)
		{
			string strRuleFileName = strName.Trim();
			char[] invalidChars = System.IO.Path.GetInvalidFileNameChars();
			foreach (var invalidChar in invalidChars)
				strRuleFileName = strRuleFileName.Replace(invalidChar, '_');
			return strRuleFileName;
		}


		#endregion

		#region Implementation

		/// <summary>
		/// Queues the directory of the current name before renaming, so the next disk save writes
		/// the rule under the new name and drops the old directory; if both names sanitize to the
		/// same text, the Contains check in SerializeToDisk keeps the directory.
		/// </summary>
		public void Rename(CRuleDesc selectedRule, string ruleName)
		{
			var ruleSanitizedName = RemoveInvalidPathCharsFromRuleName(selectedRule.Name);
			m_rulesRemoved.Add($"{ruleSanitizedName}-{selectedRule.ID}");
			selectedRule.Name = ruleName;
		}

		/// <summary>
		/// Matches the exact runtime type only, so subclasses of T are left out; a null match
		/// accepts every such rule. Returns null, not an empty array, when nothing matches.
		/// </summary>
		public T[] GetItemsOfType<T>(Predicate<T> match) where T : class
		{
			List<T> aResList = new List<T>();
			foreach (CRuleDesc rule in this)
				if (rule.GetType() == typeof(T))
				{
					T tRule = rule as T;
					if (tRule != null)
						if (match == null || match(tRule))
							aResList.Add(tRule);
				}
			if (aResList.Count < 1)
				return null;
			T[] aResItems = new T[aResList.Count];
			aResList.CopyTo(aResItems);
			return aResItems;
		}

		#endregion //Implementation
	}
}
