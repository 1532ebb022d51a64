/*
 * Turns rule condition descriptions into Filter objects for the settings model. Proceed clears the
 * shared m_result list and hands the condition to a dispatcher, which calls the ProceedInner
 * overload registered for that condition type. Each overload appends to m_result, and Proceed
 * returns that list. Alternatives are written as filters separated by FilterOr entries, mostly
 * through AddFilterWithOr. Filters placed side by side without a separator are what an AND group
 * produces. Because m_result is reset on every Proceed, nested groups are converted by a separate
 * factory instance.
 */
using C2Common.AD;
using C2Common.Extensions;
using EVVEREL.Patterns;
using ER.Shared.Settings.Conditions;
using ER.Shared.Settings.Conditions.UserFilters;
using ER.Shared.Settings.Filters;
using ER.Shared.Settings.Phrases;
using SettingsConverter.ExchangeRulesPro1.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SettingsConverter.ExchangeRulesPro1
{
	internal class CFilterFactory
	{
		#region fields

		/// <summary>
		/// Output of the current Proceed call, replaced by a new list at its start. A Proceed call
		/// made on this instance while another is still running would replace the list the first
		/// call is filling.
		/// </summary>
		private List<Filter> m_result;

		/// <summary>
		/// Multi-dispatcher
		/// </summary>
		private MethodsContainer m_multimethods = new MethodsContainer();

		#endregion

		#region constructor

		/// <summary>
		/// Registers one ProceedInner overload for each supported condition type. The generic
		/// argument names the condition type that the overload handles.
		/// </summary>
		public CFilterFactory()
		{
			this.m_multimethods.Add<Settings.Conditions.CRuleConditionMessageDirection>(this.ProceedInner);
			this.m_multimethods.Add<Settings.Conditions.CRuleConditionMessageType>(this.ProceedInner);
			this.m_multimethods.Add<CRuleConditionRecipientIs>(this.ProceedInner);
			this.m_multimethods.Add<CRuleConditionSenderIs>(this.ProceedInner);
			this.m_multimethods.Add<CRuleConditionFindKeywords>(this.ProceedInner);
			this.m_multimethods.Add<ER.Shared.Settings.CRuleConditionsGroup>(this.ProceedInner);
			this.m_multimethods.Add<Settings.Conditions.CRuleConditionAttachments>(this.ProceedInner);
			this.m_multimethods.Add<Settings.Conditions.CRuleConditionFindContent>(this.ProceedInner);
		}

		#endregion

		#region CFilterFactory custom methods

		/// <summary>
		/// Each ProceedInner overload adds at most one entry, so the returned list is empty or
		/// holds a single filter. Alternatives come back already wrapped in a FilterCollection.
		/// </summary>
		public IEnumerable<Filter> Proceed(ER.Shared.Settings.IRuleConditionDesc condition)
		{
			this.m_result = new List<Filter>();

			/* process */
			this.m_multimethods.Invoke(condition);

			return this.m_result;
		}

		/// <summary>
		/// Converts the attachment type, file name list and size description through Convert
		/// extension methods into one FilterAttachments. This always adds exactly one filter.
		/// </summary>
		private void ProceedInner(Settings.Conditions.CRuleConditionAttachments condition)
		{
			var filter = new Settings.Filters.FilterAttachments();
			filter.AtachmentFilterType = condition.AtachmentFilterType.Convert();
			filter.FilenameCollection = condition.FilenameCollection.Convert();
			filter.SizeDesc = condition.SizeDesc.Convert();

			this.m_result.Add(filter);
		}

		/// <summary>
		/// Builds one keyword filter per search location for each keyword and joins the keywords
		/// with Or into a single collection.
		/// </summary>
		private void ProceedInner(CRuleConditionFindKeywords condition)
		{
			FilterCollection result = new FilterCollection();
			foreach (CKeywordDesc keywordDesc in condition.Conditions)
			{
				var innerResult = new FilterCollection();

				/* FilterFindKeyword */
				Settings.Filters.FilterFindKeyword filterFindKeywordSubject = null;
				// A SearchLocation of zero is treated like both flags set, so a keyword with no
				// location is searched in both subject and body.
				if ((keywordDesc.SearchLocation & EnumTextSearchLocation.Subject) > 0 || keywordDesc.SearchLocation == 0)
				{
					filterFindKeywordSubject = new Settings.Filters.FilterFindKeyword();
					Settings.Filters.FilterFindKeyword.Keyword keyword = new Settings.Filters.FilterFindKeyword.Keyword();
					keyword.RemoveFromMessage = condition.RemoveFoundPhrasesFromMessage;
					keyword.Value = keywordDesc.Keyword;
					filterFindKeywordSubject.Keywords = new Settings.Filters.FilterFindKeyword.Keyword[] { keyword };
					filterFindKeywordSubject.Location = Settings.Phrases.EnumTextSearchLocation.Subject;
				}

				Settings.Filters.FilterFindKeyword filterFindKeywordBody = null;
				if ((keywordDesc.SearchLocation & EnumTextSearchLocation.Body) > 0 || keywordDesc.SearchLocation == 0)
				{
					filterFindKeywordBody = new Settings.Filters.FilterFindKeyword();
					Settings.Filters.FilterFindKeyword.Keyword keyword = new Settings.Filters.FilterFindKeyword.Keyword();
					keyword.RemoveFromMessage = condition.RemoveFoundPhrasesFromMessage;
					keyword.Value = keywordDesc.Keyword;
					filterFindKeywordBody.Keywords = new Settings.Filters.FilterFindKeyword.Keyword[] { keyword };
					filterFindKeywordBody.Location = Settings.Phrases.EnumTextSearchLocation.Body;
				}

				// When both locations apply, the sequence subject, body, Or, subject, Or, body is
				// built and joined to the other keywords as one nested entry. A single location
				// adds its filter directly.
				if (filterFindKeywordSubject != null && filterFindKeywordBody != null)
				{
					innerResult.Add(filterFindKeywordSubject);
					innerResult.Add(filterFindKeywordBody);
					innerResult.Add(new FilterOr());
					innerResult.Add(filterFindKeywordSubject);
					innerResult.Add(new FilterOr());
					innerResult.Add(filterFindKeywordBody);
					this.AddFilterWithOr(result, innerResult);
				}
				else if (filterFindKeywordSubject != null)
				{
					this.AddFilterWithOr(result, filterFindKeywordSubject);
				}
				else if (filterFindKeywordBody != null)
				{
					this.AddFilterWithOr(result, filterFindKeywordBody);
				}
			}

			/* add to result */
			if (result.Count > 2)
			{
				// Counts here are always odd, because AddFilterWithOr pairs every Or with a
				// following filter. Two or more keywords give at least three entries (filter, Or,
				// filter), so the collection is kept whole. A single keyword gives count 1, and
				// its filter is added unwrapped.
				this.m_result.Add(result);
			}
			else if (result.Count > 0)
			{
				this.m_result.Add(result[0]);
			}
		}

		/// <summary>
		/// Each active category becomes one FilterFindContent per location, and categories are
		/// separated by Or. Inactive categories are skipped.
		/// </summary>
		private void ProceedInner(Settings.Conditions.CRuleConditionFindContent condition)
		{
			foreach (Settings.Phrases.CContentCategoryDesc item in condition.Conditions.Values)
			{
				if (item.Active)
				{
					// m_result holds only this condition's filters here because Proceed cleared
					// it, so an Or is placed only between categories.
					if (this.m_result.Count > 0)
						this.m_result.Add(new FilterOr());
					Settings.Phrases.ContentCategoryDesc category = item.Convert();
					Settings.Phrases.EnumTextSearchLocation location = item.SearchLocation.Convert();

					bool subject = (location & Settings.Phrases.EnumTextSearchLocation.Subject) > 0;
					bool body = (location & Settings.Phrases.EnumTextSearchLocation.Body) > 0;

					// A category searched in both subject and body is split into two filters
					// joined by Or. Example: two active categories, the first in both locations
					// and the second in one, give subject, Or, body, Or, second, which is five
					// entries.
					if (subject && body)
					{
						var filterFindContent = new Settings.Filters.FilterFindContent();
						filterFindContent.Categories.Add(category);
						filterFindContent.Location = Settings.Phrases.EnumTextSearchLocation.Subject;
						this.m_result.Add(filterFindContent);
						this.m_result.Add(new FilterOr());
						var filterFindContent2 = new Settings.Filters.FilterFindContent();
						filterFindContent2.Categories.Add(category);
						filterFindContent2.Location = Settings.Phrases.EnumTextSearchLocation.Body;
						this.m_result.Add(filterFindContent2);
					}
					else
					{
						var filterFindContent = new Settings.Filters.FilterFindContent();
						filterFindContent.Categories.Add(item.Convert());
						filterFindContent.Location = location;
						this.m_result.Add(filterFindContent);
					}
				}
			}

			// Several entries are replaced by one FilterCollection, so the caller still receives a
			// single filter. A lone filter stays unwrapped.
			if (this.m_result.Count > 1)
				this.m_result = new List<Filter> { new FilterCollection(this.m_result.ToArray()) };
		}

		/// <summary>
		/// Builds one Or-separated list of scope filters for the sender. Filters that
		/// CreateScopeFilter cannot map come back null and are left out.
		/// </summary>
		private void ProceedInner(CRuleConditionSenderIs condition)
		{
			bool isFirstFilter = true;
			List<Filter> innerResult = new List<Filter>();

			foreach (IUserFilter filter in condition.Filters)
			{
				// isFirstFilter turns false only after a non-null filter has been added, so no Or
				// goes in front of the first mapped filter.
				if (!isFirstFilter)
				{
					innerResult.Add(new FilterOr());
				}
				Filter userFilter = this.CreateScopeFilter(EnumPersonType.Sender, filter);
				if (userFilter != null)
				{
					innerResult.Add(userFilter);
					if (isFirstFilter)
					{
						isFirstFilter = false;
					}
				}
			}

			// Two or more entries are wrapped in one FilterCollection. Zero or one entry is copied
			// as it is.
			if (innerResult.Count > 1)
			{
				this.m_result.Add(new FilterCollection(innerResult.ToArray()));
			}
			else
			{
				this.m_result.AddRange(innerResult);
			}
		}

		/// <summary>
		/// Same steps as the sender handler, with EnumPersonType.Recipient set on every filter.
		/// </summary>
		private void ProceedInner(CRuleConditionRecipientIs condition)
		{
			bool isFirstFilter = true;
			List<Filter> innerResult = new List<Filter>();

			foreach (IUserFilter filter in condition.Filters)
			{
				if (!isFirstFilter)
				{
					innerResult.Add(new FilterOr());
				}
				Filter userFilter = this.CreateScopeFilter(EnumPersonType.Recipient, filter);
				if (userFilter != null)
				{
					innerResult.Add(userFilter);
					if (isFirstFilter)
					{
						isFirstFilter = false;
					}
				}
			}

			if (innerResult.Count > 1)
			{
				this.m_result.Add(new FilterCollection(innerResult.ToArray()));
			}
			else
			{
				this.m_result.AddRange(innerResult);
			}
		}

		/// <summary>
		/// Maps one user filter to a filter for the given person type by testing its concrete type
		/// in order. The first matching type wins, and an unrecognised type gives null.
		/// </summary>
		private Filter CreateScopeFilter(EnumPersonType personType, IUserFilter userFilter)
		{
			if (userFilter is CUserFilterSmtpAddress)
			{
				CUserFilterSmtpAddress smtp = (CUserFilterSmtpAddress)userFilter;
				FilterUserSmtpAddress smtpFilter = new FilterUserSmtpAddress();
				// The addresses are copied into a new array sized from the source count.
				string[] addresses = new string[smtp.Addresses.Count];
				smtp.Addresses.CopyTo(addresses, 0);
				smtpFilter.Addresses = addresses;
				smtpFilter.PersonType = personType;
				smtpFilter.UseMainAddressOnly = smtp.UseMainAddressOnly;
				return smtpFilter;
			}

			if (userFilter is CUserFilterAdGroup)
			{
				CUserFilterAdGroup adGroup = (CUserFilterAdGroup)userFilter;
				FilterUserIsMemberOfGroup serverFilter = new FilterUserIsMemberOfGroup();
				serverFilter.DistinguishedName = new CDistinguishedName(adGroup.GroupDistinguishedName.Value());
				serverFilter.PersonType = personType;
				return serverFilter;
			}

			if (userFilter is CUserFilterAdProperty)
			{
				CUserFilterAdProperty adProperty = (CUserFilterAdProperty)userFilter;
				FilterCollection serverFilter = new FilterCollection();
				// Each criterion becomes a FilterUserAdProperty. With AndCondition the filters sit
				// side by side; otherwise they are separated by Or. The collection is returned
				// even when there are no criteria.
				foreach (ADPropertyCompareCriterion item in adProperty.Criteria.Convert())
				{
					var innerServerFilter = new FilterUserAdProperty();
					innerServerFilter.PersonType = personType;
					innerServerFilter.Criterion = item;

					if (adProperty.Criteria.AndCondition)
					{
						serverFilter.Add(innerServerFilter);
					}
					else
					{
						this.AddFilterWithOr(serverFilter, innerServerFilter);
					}
				}
				return serverFilter;
			}

			if (userFilter is CUserFilterAdUser)
			{
				CUserFilterAdUser adUser = (CUserFilterAdUser)userFilter;
				FilterUserIsAdUser serverFilter = new FilterUserIsAdUser();
				serverFilter.DistinguishedName = new CDistinguishedName(adUser.DistinguishedName.Value());
				serverFilter.PersonType = personType;
				return serverFilter;
			}

			if (userFilter is CUserFilterOrganizationalUnit)
			{
				CUserFilterOrganizationalUnit organizationalUnit = (CUserFilterOrganizationalUnit)userFilter;
				FilterUserOrganizationalUnit serverFilter = new FilterUserOrganizationalUnit();
				serverFilter.DistinguishedName = new CDistinguishedName(organizationalUnit.DistinguishedName.Value());
				serverFilter.PersonType = personType;
				return serverFilter;
			}

			if (userFilter is CUserFilterInternalUser)
			{
				FilterUserInternal serverFilter = new FilterUserInternal();
				serverFilter.PersonType = personType;
				return serverFilter;
			}

			if (userFilter is CUserFilterExternalUser)
			{
				var serverFilter = new FilterUserExternal();
				serverFilter.PersonType = personType;
				return serverFilter;
			}

			if (userFilter is CUserFilterDisabledInAD)
			{
				var serverFilter = new FilterUserDisabled();
				serverFilter.PersonType = personType;
				return serverFilter;
			}

			// A user who does not exist in AD gets the same FilterUserExternal as an external
			// user.
			if (userFilter is CUserFilterNotExistingInAD)
			{
				var serverFilter = new FilterUserExternal();
				serverFilter.PersonType = personType;
				return serverFilter;
			}

			return null;
		}

		/// <summary>
		/// Maps each set direction flag to a FilterMessageDirection, joined by Or: internal to
		/// Internal, outgoing to External and incoming to Inbound.
		/// </summary>
		private void ProceedInner(Settings.Conditions.CRuleConditionMessageDirection condition)
		{
			FilterCollection filterCollection = new FilterCollection();

			if (condition.IsInternalMessage)
			{
				Settings.Filters.FilterMessageDirection filter = new Settings.Filters.FilterMessageDirection();
				filter.Value = Settings.Filters.EnumMessageDirection.Internal;
				this.AddFilterWithOr(filterCollection, filter);
			}

			if (condition.IsOutgoingMessage)
			{
				Settings.Filters.FilterMessageDirection filter = new Settings.Filters.FilterMessageDirection();
				filter.Value = Settings.Filters.EnumMessageDirection.External;
				this.AddFilterWithOr(filterCollection, filter);
			}

			if (condition.IsIncomingMessage)
			{
				Settings.Filters.FilterMessageDirection filter = new Settings.Filters.FilterMessageDirection();
				filter.Value = Settings.Filters.EnumMessageDirection.Inbound;
				this.AddFilterWithOr(filterCollection, filter);
			}

			// No flag set adds nothing, and one flag adds its filter unwrapped. For example,
			// internal and incoming give Internal, Or, Inbound inside one collection.
			if (filterCollection.Count == 0)
			{
				return;
			}
			else if (filterCollection.Count == 1)
			{
				this.m_result.Add(filterCollection.First());
			}
			else
			{
				this.m_result.Add(filterCollection);
			}
		}

		/// <summary>
		/// Converts each member condition with a separate factory, because calling Proceed on this
		/// instance would reset m_result mid-run. With AndMode the filters sit side by side;
		/// otherwise they are joined by Or.
		/// </summary>
		private void ProceedInner(ER.Shared.Settings.CRuleConditionsGroup conditionsGroup)
		{
			FilterCollection result = new FilterCollection();
			var filterFactory = new CFilterFactory();
			foreach (ER.Shared.Settings.IRuleConditionDesc item in conditionsGroup)
			{
				foreach (Filter filter in filterFactory.Proceed(item))
				{
					if (conditionsGroup.AndMode)
					{
						result.Add(filter);
					}
					else
					{
						this.AddFilterWithOr(result, filter);
					}
				}
			}

			// The group is always added as one FilterCollection, even when no member produced a
			// filter.
			this.m_result.Add(result);
		}

		/// <summary>
		/// Each set flag becomes a FilterMessageType, joined by Or: Plain to Text, RTF to Rtf, HTML
		/// to Html and MHTML to MHtml. Zero, one or several results are handled as for message
		/// direction.
		/// </summary>
		private void ProceedInner(Settings.Conditions.CRuleConditionMessageType condition)
		{
			FilterCollection filterCollection = new FilterCollection();

			if ((condition.MessageType & Settings.Conditions.EnumMessageType.Plain) > 0)
			{
				Settings.Filters.FilterMessageType filter = new Settings.Filters.FilterMessageType();
				filter.MessageType = global::Common.EnumMessageType.Text;
				this.AddFilterWithOr(filterCollection, filter);
			}
			if ((condition.MessageType & Settings.Conditions.EnumMessageType.RTF) > 0)
			{
				Settings.Filters.FilterMessageType filter = new Settings.Filters.FilterMessageType();
				filter.MessageType = global::Common.EnumMessageType.Rtf;
				this.AddFilterWithOr(filterCollection, filter);
			}
			if ((condition.MessageType & Settings.Conditions.EnumMessageType.HTML) > 0)
			{
				Settings.Filters.FilterMessageType filter = new Settings.Filters.FilterMessageType();
				filter.MessageType = global::Common.EnumMessageType.Html;
				this.AddFilterWithOr(filterCollection, filter);
			}
			if ((condition.MessageType & Settings.Conditions.EnumMessageType.MHTML) > 0)
			{
				Settings.Filters.FilterMessageType filter = new Settings.Filters.FilterMessageType();
				filter.MessageType = global::Common.EnumMessageType.MHtml;
				this.AddFilterWithOr(filterCollection, filter);
			}

			if (filterCollection.Count == 0)
			{
				return;
			}
			else if (filterCollection.Count == 1)
			{
				this.m_result.Add(filterCollection.First());
			}
			else
			{
				this.m_result.Add(filterCollection);
			}
		}

		/// <summary>
		/// Appends the filter as the next alternative, with an Or in front of it unless the
		/// collection is empty. Collections built this way hold filter, Or, filter and so on, with
		/// an odd count.
		/// </summary>
		private void AddFilterWithOr(FilterCollection collection, Filter filter)
		{
			if (collection.Count > 0)
			{
				collection.Add(new FilterOr());
			}
			collection.Add(filter);
		}

		#endregion
	}
}
