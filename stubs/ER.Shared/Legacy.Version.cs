// Stand-in for the maker's Legacy.Version26 / Legacy.Version29 settings libraries (not available): access rights and sent items updater settings of the new product. They keep what they are given and contact no directory server.
using System;
using System.Collections.Generic;
using System.DirectoryServices;

namespace Legacy.Version26.Security
{
	public interface ISecurityDesc
	{
	}

	public class RuleAccessRights
	{
		public RuleAccessRights(string strRuleName)
		{
			RuleName = strRuleName;
		}

		public string RuleName { get; private set; }
		public bool CanDelete { get; set; }
		public bool CanEdit { get; set; }
		public bool Visible { get; set; }
		public bool Inherit { get; set; }
	}

	public class UserAccessRights
	{
		public bool CanManageSecurity { get; set; }
		public List<RuleAccessRights> CustomRulesRights { get; } = new List<RuleAccessRights>();
	}

	public class SecurityDescUser : ISecurityDesc
	{
		public SecurityDescUser(DirectoryEntry entry)
		{
			Entry = entry;
		}

		public DirectoryEntry Entry { get; private set; }
		public UserAccessRights Rights { get; set; }
	}

	public class SecurityDescGroup : ISecurityDesc
	{
		public SecurityDescGroup(DirectoryEntry entry)
		{
			Entry = entry;
		}

		public DirectoryEntry Entry { get; private set; }
		public UserAccessRights Rights { get; set; }
	}

	public class SecurityDescExternalUser : ISecurityDesc
	{
		public SecurityDescExternalUser(string strUserName, string strPassword)
		{
			UserName = strUserName;
			Password = strPassword;
		}

		public string UserName { get; private set; }
		public string Password { get; private set; }
		public UserAccessRights Rights { get; set; }
	}

	public class SecurityDescList : List<ISecurityDesc>
	{
	}

	public class RulesSecuritySettings
	{
		public SecurityDescList AllowedUsers { get; set; }
		public bool SecurityEnabled { get; set; }
	}
}

namespace Legacy.Version29.SentItemsUpdate
{
	public enum EnumSiuUsersScope
	{
		All,
		Selected,
		ExceptSelected
	}

	public class SentItemsUpdaterSettings
	{
		public bool ServiceActive { get; set; }
		public string[] FilterUsers { get; set; }
		public bool ReplaceOutlookCopy { get; set; }
		public bool CreateAllCopies { get; set; }
		public EnumSiuUsersScope UsersScope { get; set; }
	}
}
