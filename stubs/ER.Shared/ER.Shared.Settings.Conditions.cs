// Stand-in for the maker's ER.Shared.Settings conditions, user filters, filters and phrases libraries (not available).
using System;
using System.Collections;
using System.Collections.Generic;
using AD;
using C2Common.AD;
using C2Common.Extensions;

namespace ER.Shared.Settings.Conditions
{
	using ER.Shared.Settings.Conditions.UserFilters;
	using ER.Shared.Settings.Phrases;

	[Serializable]
	public class CRuleConditionSenderIs : IRuleConditionDesc
	{
		public CUserFiltersCollection Filters { get; } = new CUserFiltersCollection();
	}

	[Serializable]
	public class CRuleConditionRecipientIs : IRuleConditionDesc
	{
		public CUserFiltersCollection Filters { get; } = new CUserFiltersCollection();
	}

	[Serializable]
	public class CRuleConditionFindKeywords : IRuleConditionDesc
	{
		public CKeywordDescContainer Conditions { get; } = new CKeywordDescContainer();
		public bool RemoveFoundPhrasesFromMessage { get; set; }
	}
}

namespace ER.Shared.Settings.Conditions.UserFilters
{
	public interface IUserFilter
	{
	}

	[Serializable]
	public class CUserFiltersCollection : List<IUserFilter>
	{
	}

	[Serializable]
	public class CUserFilterSmtpAddress : IUserFilter
	{
		public List<string> Addresses { get; } = new List<string>();
		public bool UseMainAddressOnly { get; set; }
	}

	[Serializable]
	public class CUserFilterSmtpAddressRecipients : IUserFilter
	{
	}

	[Serializable]
	public class CUserFilterAdGroup : IUserFilter
	{
		public ADDistinguishedName GroupDistinguishedName { get; set; }
	}

	[Serializable]
	public class CUserFilterAdProperty : IUserFilter
	{
		public AD.ADPropertyCompareCriteria Criteria { get; set; }
	}

	[Serializable]
	public class CUserFilterAdUser : IUserFilter
	{
		public ADDistinguishedName DistinguishedName { get; set; }
	}

	[Serializable]
	public class CUserFilterOrganizationalUnit : IUserFilter
	{
		public ADDistinguishedName DistinguishedName { get; set; }
	}

	[Serializable]
	public class CUserFilterInternalUser : IUserFilter
	{
	}

	[Serializable]
	public class CUserFilterExternalUser : IUserFilter
	{
	}

	[Serializable]
	public class CUserFilterDisabledInAD : IUserFilter
	{
	}

	[Serializable]
	public class CUserFilterNotExistingInAD : IUserFilter
	{
	}
}

namespace ER.Shared.Settings.Filters
{
	public abstract class Filter
	{
	}

	public class FilterOr : Filter
	{
	}

	public class FilterCollection : Filter, IEnumerable<Filter>
	{
		public FilterCollection()
		{
		}

		public FilterCollection(Filter[] filters)
		{
			Filters.AddRange(filters);
		}

		public List<Filter> Filters { get; } = new List<Filter>();

		public int Count
		{
			get { return Filters.Count; }
		}

		public Filter this[int iIndex]
		{
			get { return Filters[iIndex]; }
		}

		public void Add(Filter filter)
		{
			Filters.Add(filter);
		}

		public IEnumerator<Filter> GetEnumerator()
		{
			return Filters.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public abstract class FilterUser : Filter
	{
		public EnumPersonType PersonType { get; set; }
	}

	public class FilterUserSmtpAddress : FilterUser
	{
		public string[] Addresses { get; set; }
		public bool UseMainAddressOnly { get; set; }
	}

	public class FilterUserIsMemberOfGroup : FilterUser
	{
		public CDistinguishedName DistinguishedName { get; set; }
	}

	public class FilterUserIsAdUser : FilterUser
	{
		public CDistinguishedName DistinguishedName { get; set; }
	}

	public class FilterUserOrganizationalUnit : FilterUser
	{
		public CDistinguishedName DistinguishedName { get; set; }
	}

	public class FilterUserAdProperty : FilterUser
	{
		public C2Common.AD.ADPropertyCompareCriterion Criterion { get; set; }
	}

	public class FilterUserInternal : FilterUser
	{
	}

	public class FilterUserExternal : FilterUser
	{
	}

	public class FilterUserDisabled : FilterUser
	{
	}
}

namespace ER.Shared.Settings.Phrases
{
	[Serializable]
	[Flags]
	public enum EnumTextSearchLocation
	{
		Unknown = 0,
		Subject = 1,
		Message = 2,
		Body = Message,
		All = Subject | Message
	}

	[Serializable]
	public class CKeywordDesc
	{
		public string Keyword { get; set; }
		public EnumTextSearchLocation SearchLocation { get; set; }
	}

	[Serializable]
	public class CKeywordDescContainer : List<CKeywordDesc>
	{
	}
}

namespace ER.Shared.Settings.Conversion
{
	public class Phrase
	{
		public string Text { get; set; }
	}
}
