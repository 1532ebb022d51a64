// Stand-in for the maker's SettingsServer.Lib and ExchangeRulesLib libraries (not available): the settings server's access rights configuration.
using System;
using System.Collections.Generic;
using AD;

namespace SettingsServer.Lib
{
	public interface ISecurityDesc
	{
	}

	[Serializable]
	public class CRuleAccessRights
	{
		public bool CanDelete { get; set; }
		public bool CanEdit { get; set; }
		public bool Visible { get; set; }
	}

	[Serializable]
	public class CRuleAccessRightsContainer
	{
		private Dictionary<string, CRuleAccessRights> m_data = new Dictionary<string, CRuleAccessRights>();

		public void Add(string strRuleName, CRuleAccessRights rights)
		{
			m_data[strRuleName] = rights;
		}
	}

	[Serializable]
	public class CSecurityDescUser : ISecurityDesc
	{
		public ADDistinguishedName DistinguishedName { get; set; }
		public CRuleAccessRightsContainer AdvancedRights { get; } = new CRuleAccessRightsContainer();
	}

	[Serializable]
	public class CSecurityDescGroup : ISecurityDesc
	{
		public ADDistinguishedName DistinguishedName { get; set; }
		public CRuleAccessRightsContainer AdvancedRights { get; } = new CRuleAccessRightsContainer();
	}

	[Serializable]
	public class CSecurityDescExternalUser : ISecurityDesc
	{
		public string UserName { get; set; }
		public string UserPassword { get; set; }
		public CRuleAccessRightsContainer AdvancedRights { get; } = new CRuleAccessRightsContainer();
	}

	[Serializable]
	public class CAllowedUsersContainer : List<ISecurityDesc>
	{
	}

	[Serializable]
	public class CConfiguration
	{
		public CAllowedUsersContainer AllowedUsers { get; } = new CAllowedUsersContainer();
	}
}

namespace ExchangeRulesLib
{
	[Serializable]
	public class CSettingsArchiving
	{
	}
}
