// Stand-in for the maker's ER.Shared.AD library (not available): the legacy Active Directory descriptors that old settings streams hold.
using System;
using System.Collections.Generic;

namespace AD
{
	[Serializable]
	public class ADDistinguishedName
	{
		private string m_strDistinguishedName;

		public ADDistinguishedName(string strDistinguishedName)
		{
			m_strDistinguishedName = strDistinguishedName;
		}

		public string DistinguishedName
		{
			get { return m_strDistinguishedName; }
		}
	}

	[Serializable]
	public class ADPropertyName
	{
		public ADPropertyName(string strLdapName, string strDisplayName)
		{
			LdapName = strLdapName;
			DisplayName = strDisplayName;
		}

		public string LdapName { get; private set; }
		public string DisplayName { get; private set; }
	}

	[Serializable]
	public enum EnumComparsionType
	{
		Equal,
		ContainsValue,
		ContainsPattern
	}

	[Serializable]
	public class ADValueString
	{
		public ADValueString(string strValue)
		{
			Value = strValue;
		}

		public string Value { get; private set; }
	}

	[Serializable]
	public class ADPropertyCompareCriterion
	{
		public EnumComparsionType ComparsionType { get; set; }
		public ADPropertyName PropertyName { get; set; }
		public ADValueString PropertyValue { get; set; }
	}

	[Serializable]
	public class ADPropertyCompareCriteria : List<ADPropertyCompareCriterion>
	{
		public bool AndCondition { get; set; }
	}
}
