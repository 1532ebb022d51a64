using System.Linq;
using AD;
using ER.Shared.Settings;
using ER.Shared.Settings.Conditions;
using ER.Shared.Settings.Conditions.UserFilters;
using ER.Shared.Settings.Filters;
using ER.Shared.Settings.Phrases;
using Settings.Conditions;
using Settings.Filters;
using Settings.Phrases;
using Xunit;
using RemoveAttachments = Settings.Actions.RemoveAttachments;
using LocationOld = ER.Shared.Settings.Phrases.EnumTextSearchLocation;

namespace SettingsConverter.ExchangeRulesPro1.Tests
{
	/// <summary>
	/// Checks that CFiltersConverter turns legacy rule conditions into engine filters. Results are
	/// compared as text built by Show, so a filter kind Show does not know appears only as its type
	/// name.
	/// </summary>
	public class CFiltersConverterTests
	{
		#region helpers

		/// <summary>
		/// The filters as text: a collection in brackets, "or" for FilterOr, each filter by its kind and values.
		/// </summary>
		static string Show(Filter filter)
		{
			switch (filter)
			{
				// A nested collection shows in parentheses, so the expected strings reveal where a
				// condition or group became its own sub-collection.
				case FilterCollection collection: return "(" + ShowAll(collection) + ")";
				// FilterOr is its own item between operands. Items side by side with no "or"
				// between them are joined by AND, as in "dir:Inbound (type:Text ...)".
				case FilterOr _: return "or";
				case FilterUserSmtpAddress smtp: return smtp.PersonType + ":smtp" + (smtp.UseMainAddressOnly ? "!" : "") + string.Join(",", smtp.Addresses);
				case FilterUserIsMemberOfGroup group: return group.PersonType + ":group " + group.DistinguishedName.Value;
				case FilterUserIsAdUser user: return user.PersonType + ":user " + user.DistinguishedName.Value;
				case FilterUserOrganizationalUnit unit: return unit.PersonType + ":ou " + unit.DistinguishedName.Value;
				case FilterUserAdProperty property: return property.PersonType + ":" + property.Criterion.PropertyName.LdapName + " " + property.Criterion.ComparsionType + " " + property.Criterion.PropertyValue;
				// Drops the 10-character "FilterUser" prefix, so only the rest of the type name
				// shows after the person type.
				case FilterUser user: return user.PersonType + ":" + user.GetType().Name.Substring(10);
				case FilterMessageDirection direction: return "dir:" + direction.Value;
				case FilterMessageType type: return "type:" + type.MessageType;
				case FilterFindKeyword keyword: return Where(keyword.Location) + ":" + string.Join(",", keyword.Keywords.Select(item => item.Value + (item.RemoveFromMessage ? "!" : "")));
				// Each filename collection shows as Name=patterns, and collections are separated
				// by ";". The two size bounds follow, then what the sizes apply to.
				case FilterAttachments attachments: return "att:" + attachments.AtachmentFilterType + " " + string.Join(";", attachments.FilenameCollection.Select(names => names.Name + "=" + string.Join(",", names)))
					+ " " + Show(attachments.SizeDesc.From) + "-" + Show(attachments.SizeDesc.To) + " " + attachments.SizeDesc.WhatToCheck;
				case FilterFindContent content: return Where(content.Location) + ":" + string.Join(",", content.Categories.Select(item => item.CategoryName + ">=" + item.MinimalScore));
				// An unhandled filter still shows up as its type name, so the comparison fails
				// visibly instead of the filter vanishing.
				default: return filter.GetType().Name;
			}
		}

		static string Show(Settings.Filters.Attachments.AttachmentsSizeDesc.SizeDesc size)
		{
			// For example, 2 MegaBytes that is not enabled shows as "2MegaBytes(off)".
			return size.Size + size.Unit.ToString() + (size.Enabled ? "" : "(off)");
		}

		// Body, which Mono names Message (its alias)
		static string Where(Settings.Phrases.EnumTextSearchLocation location)
		{
			return location == Settings.Phrases.EnumTextSearchLocation.Body ? "Body" : location.ToString();
		}

		static string ShowAll(System.Collections.Generic.IEnumerable<Filter> filters)
		{
			return string.Join(" ", filters.Select(Show));
		}

		/// <summary>
		/// Builds a top-level container in the given mode and returns the converter's output as
		/// text.
		/// </summary>
		static string Convert(bool bAndMode, params IRuleConditionDesc[] conditions)
		{
			var container = new CRuleConditionsContainer { AndMode = bAndMode };
			container.AddRange(conditions);
			return ShowAll(new CFiltersConverter().Proceed(container));
		}

		static CRuleConditionSenderIs Sender(params IUserFilter[] filters)
		{
			var sender = new CRuleConditionSenderIs();
			sender.Filters.AddRange(filters);
			return sender;
		}

		static CRuleConditionFindKeywords Keywords(bool bRemove, params CKeywordDesc[] keywords)
		{
			var condition = new CRuleConditionFindKeywords { RemoveFoundPhrasesFromMessage = bRemove };
			condition.Conditions.AddRange(keywords);
			return condition;
		}

		static CRuleConditionAttachments Attachments(CRuleConditionAttachments.EnumAttachmentFilter type)
		{
			// Only the lower bound is enabled and it has no unit set. So the expected text is
			// "10KiloBytes-2MegaBytes(off)": the lower bound shows in KiloBytes, and the upper
			// bound shows as off.
			var condition = new CRuleConditionAttachments { AtachmentFilterType = type, SizeDesc = { SizeAtLeast = 10, SizeAtLeastEnable = true, SizeAtMost = 2,
				SizeAtMostPrefix = RemoveAttachments.CAttachmentsSizeDesc.EnumAttachmentSizePrefix.MegaBytes, WhatToCheck = RemoveAttachments.CAttachmentsSizeDesc.EnumWhatToCheck.Together } };
			condition.FilenameCollection.Add(new RemoveAttachments.CAttachmentsFilenamesCollection { Name = "Programs" });
			condition.FilenameCollection[0].AddRange(new[] { "*.exe", "*.bat" });
			return condition;
		}

		#endregion

		[Fact]
		public void ConvertRuleTurnsConditionsIntoFilters()
		{
			var smtp = new CUserFilterSmtpAddress { UseMainAddressOnly = true };
			smtp.Addresses.Add("ann@example.com");
			var rule = CSettingsFolder.Rule("Filtered",
				new CRuleConditionMessageDirection { IsInternalMessage = true, IsOutgoingMessage = true },
				Sender(smtp, new CUserFilterAdGroup { GroupDistinguishedName = new ADDistinguishedName("CN=Staff") }),
				new CRuleConditionMessageType { MessageType = Settings.Conditions.EnumMessageType.HTML },
				Keywords(false, new CKeywordDesc { Keyword = "offer", SearchLocation = LocationOld.Subject }),
				Attachments(CRuleConditionAttachments.EnumAttachmentFilter.Restricted),
				new Settings.Actions.CRuleActionBlockMessage());
			var settings = new Legacy.CSettings();
			settings.Rules.Add(rule);

			using (var folder = new CSettingsFolder())
			{
				var result = new CSettingsConverterExchangeRulesPro1().Proceed(folder.WriteSettings(settings), new SettingsConverter.Common.CConversionTrace(), new CListLog());
				// Internal plus outgoing turn into an OR'd pair of directions, and the two sender
				// filters are OR'd in one collection. The block action adds no filter.
				Assert.Equal("(dir:Internal or dir:External) (Sender:smtp!ann@example.com or Sender:group CN=Staff) type:Html Subject:offer att:Restricted Programs=*.exe,*.bat 10KiloBytes-2MegaBytes(off) Together",
					ShowAll(result.EngineSettings.Rules.Single().Filters));
			}
		}

		/// <summary>
		/// The outer mode decides whether an "or" separates dir from the group. The group's own
		/// mode decides the same inside its parentheses. The recipient's two user filters are OR'd
		/// in every case.
		/// </summary>
		[Theory]
		[InlineData(true, true, "dir:Inbound (type:Text (Recipient:Internal or Recipient:External))")]
		[InlineData(true, false, "dir:Inbound (type:Text or (Recipient:Internal or Recipient:External))")]
		[InlineData(false, true, "dir:Inbound or (type:Text (Recipient:Internal or Recipient:External))")]
		public void ConditionsAndGroupsJoinByTheirMode(bool bAndMode, bool bGroupAndMode, string strExpected)
		{
			var recipient = new CRuleConditionRecipientIs();
			recipient.Filters.Add(new CUserFilterInternalUser());
			recipient.Filters.Add(new CUserFilterExternalUser());
			var group = new CRuleConditionsGroup { AndMode = bGroupAndMode };
			group.Add(new CRuleConditionMessageType { MessageType = Settings.Conditions.EnumMessageType.Plain });
			group.Add(recipient);
			Assert.Equal(strExpected, Convert(bAndMode, new CRuleConditionMessageDirection { IsIncomingMessage = true }, group));
		}

		[Fact]
		public void EachUserFilterBecomesItsFilter()
		{
			var smtp = new CUserFilterSmtpAddress();
			smtp.Addresses.AddRange(new[] { "a@x.com", "b@x.com" });
			ADPropertyCompareCriterion Criterion(string strName, AD.EnumComparsionType type, string strValue) =>
				new ADPropertyCompareCriterion { PropertyName = new ADPropertyName(strName, strName), ComparsionType = type, PropertyValue = new ADValueString(strValue) };
			var and = new ADPropertyCompareCriteria { Criterion("department", AD.EnumComparsionType.Equal, "Sales"), Criterion("title", AD.EnumComparsionType.ContainsValue, "Head") };
			and.AndCondition = true;
			var or = new ADPropertyCompareCriteria { Criterion("l", AD.EnumComparsionType.ContainsPattern, "Ber*"), Criterion("co", AD.EnumComparsionType.Equal, "DE") };
			var recipient = new CRuleConditionRecipientIs();
			recipient.Filters.Add(new CUserFilterExternalUser());

			// CUserFilterNotExistingInAD also shows as Sender:External. Criteria with AndCondition
			// become a collection with no "or", and the others are OR'd. A recipient with a single
			// filter is not wrapped in parentheses.
			Assert.Equal("(Sender:smtpa@x.com,b@x.com or Sender:group CN=G or Sender:user CN=U or Sender:ou OU=Sales"
				+ " or (Sender:department Equal Sales Sender:title ContainsValue Head) or (Sender:l ContainsPattern Ber* or Sender:co Equal DE)"
				+ " or Sender:Internal or Sender:External or Sender:Disabled or Sender:External) Recipient:External",
				Convert(true,
					Sender(smtp, new CUserFilterAdGroup { GroupDistinguishedName = new ADDistinguishedName("CN=G") },
						new CUserFilterAdUser { DistinguishedName = new ADDistinguishedName("CN=U") },
						new CUserFilterOrganizationalUnit { DistinguishedName = new ADDistinguishedName("OU=Sales") },
						new CUserFilterAdProperty { Criteria = and }, new CUserFilterAdProperty { Criteria = or },
						new CUserFilterInternalUser(), new CUserFilterExternalUser(), new CUserFilterDisabledInAD(), new CUserFilterNotExistingInAD()),
					recipient));
		}

		/// <summary>
		/// All and Unknown both become "Subject and Body", or Subject alone, or Body alone. The "!"
		/// comes from removing found phrases, which is on here.
		/// </summary>
		[Theory]
		[InlineData(LocationOld.Subject, "Subject:win!")]
		[InlineData(LocationOld.Body, "Body:win!")]
		[InlineData(LocationOld.All, "Subject:win! Body:win! or Subject:win! or Body:win!")]
		[InlineData(LocationOld.Unknown, "Subject:win! Body:win! or Subject:win! or Body:win!")]
		public void KeywordIsSearchedWhereItsLocationSays(LocationOld location, string strExpected)
		{
			Assert.Equal(strExpected, Convert(true, Keywords(true, new CKeywordDesc { Keyword = "win", SearchLocation = location })));
		}

		[Fact]
		public void KeywordsJoinByOr()
		{
			Assert.Equal("Subject:a or Body:b", Convert(true, Keywords(false,
				new CKeywordDesc { Keyword = "a", SearchLocation = LocationOld.Subject }, new CKeywordDesc { Keyword = "b", SearchLocation = LocationOld.Body })));
			// A keywords condition with no keywords produces no filter at all.
			Assert.Equal("", Convert(true, Keywords(false)));
		}

		/// <summary>
		/// Each set flag becomes one filter, and several flags are OR'd in a collection. With no
		/// flags set on either condition, nothing is produced.
		/// </summary>
		[Theory]
		[InlineData(Settings.Conditions.EnumMessageType.Plain | Settings.Conditions.EnumMessageType.MHTML, true, true, false, "(type:Text or type:MHtml) (dir:Internal or dir:External)")]
		[InlineData(Settings.Conditions.EnumMessageType.RTF | Settings.Conditions.EnumMessageType.HTML, false, false, true, "(type:Rtf or type:Html) dir:Inbound")]
		[InlineData((Settings.Conditions.EnumMessageType)0, false, false, false, "")]
		public void MessageTypeAndDirectionFlagsJoinByOr(Settings.Conditions.EnumMessageType type, bool bInternal, bool bOutgoing, bool bIncoming, string strExpected)
		{
			Assert.Equal(strExpected, Convert(true, new CRuleConditionMessageType { MessageType = type },
				new CRuleConditionMessageDirection { IsInternalMessage = bInternal, IsOutgoingMessage = bOutgoing, IsIncomingMessage = bIncoming }));
		}

		[Theory]
		[InlineData(CRuleConditionAttachments.EnumAttachmentFilter.Allowed)]
		[InlineData(CRuleConditionAttachments.EnumAttachmentFilter.AllowedNoEmbedded)]
		[InlineData(CRuleConditionAttachments.EnumAttachmentFilter.Restricted)]
		[InlineData(CRuleConditionAttachments.EnumAttachmentFilter.RestrictedNoEmbedded)]
		public void AttachmentsConditionKeepsTypeNamesAndSize(CRuleConditionAttachments.EnumAttachmentFilter type)
		{
			// The attachment filter type is carried through unchanged for every value, and the
			// name and size parts stay the same.
			Assert.Equal("att:" + type + " Programs=*.exe,*.bat 10KiloBytes-2MegaBytes(off) Together", Convert(true, Attachments(type)));
		}

		[Fact]
		public void ActiveContentCategoriesBecomeFindContentFilters()
		{
			var condition = new CRuleConditionFindContent();
			// Spam is searched in All, so it expands to a Subject and a Body filter. The inactive
			// "Off" category is dropped, and all remaining categories are OR'd in one collection.
			condition.Conditions.Add(new CContentCategoryDesc { Active = true, CategoryName = "Spam", MinimalScore = 5, SearchLocation = LocationOld.All });
			condition.Conditions.Add(new CContentCategoryDesc { Active = false, CategoryName = "Off", MinimalScore = 1, SearchLocation = LocationOld.All });
			condition.Conditions.Add(new CContentCategoryDesc { Active = true, CategoryName = "Ads", MinimalScore = 3, SearchLocation = LocationOld.Body });

			var inbound = new CRuleConditionMessageDirection { IsIncomingMessage = true };
			Assert.Equal("dir:Inbound (Subject:Spam>=5 or Body:Spam>=5 or Body:Ads>=3)", Convert(true, inbound, condition));
			// no active category: no filter, and no OR left after the one before
			Assert.Equal("dir:Inbound", Convert(false, inbound, new CRuleConditionFindContent()));
		}
	}
}
