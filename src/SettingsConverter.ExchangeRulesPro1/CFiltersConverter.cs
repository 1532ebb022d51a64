/*
 * Turns a container of rule conditions into one flat FilterCollection. Each condition is converted
 * by the shared CFilterFactory and its filters are appended in order. In OR mode a FilterOr
 * separator goes between conditions. A second pass then unwraps nested FilterCollections through
 * the recursive RemoveUnnecessaryFilterCollection, keeping a group only when it still holds
 * several filters and sits among other entries.
 */
using ER.Shared.Settings;
using ER.Shared.Settings.Filters;
using System.Collections.Generic;
using System.Linq;

namespace SettingsConverter.ExchangeRulesPro1
{
	public class CFiltersConverter
	{
		public FilterCollection Proceed(CRuleConditionsContainer conditions)
		{
			FilterCollection result = new FilterCollection();
			// No conditions gives an empty collection, and this check also keeps Last() below from
			// throwing on an empty sequence.
			if( conditions.Count == 0 )
				return result;

			IRuleConditionDesc lastCondition = conditions.Last();
			

			foreach( var condDesc in conditions )
			{
				var resultFilter = m_filterFactory.Proceed( condDesc );
				if( resultFilter == null || resultFilter.Count() == 0 )
					continue;

				foreach( var filt in resultFilter )
				{
					result.Add( filt );
				}


				if( !conditions.AndMode && condDesc != lastCondition )
					result.Add( new FilterOr() );
			}
			// When the last condition yields no filters, the separator added after the condition
			// before it is left trailing, so that one trailing FilterOr is dropped here.
			if( result.Count > 0 && result.Last() is FilterOr )
				result.Filters.RemoveAt( result.Count - 1 );

			var resultWithFilterCollection = new FilterCollection();

			foreach( var filter in result )
			{
				List<Filter> filt = new List<Filter>();
				FilterCollection actualFilterCollection = new FilterCollection();
				
	
				if( filter is FilterCollection )
				{
					actualFilterCollection = (FilterCollection)filter;

					filt = RemoveUnnecessaryFilterCollection( actualFilterCollection );
					actualFilterCollection.Filters.Clear();
					actualFilterCollection.Filters.AddRange( filt );

				
					// Example: a first-pass result of [FC{A,B}, Or, C] keeps FC{A,B} as a group,
					// while a lone FC{A,B} is spliced in as A, B and a lone FC{A} as A.
					if( actualFilterCollection.Filters.Count > 1 && result.Count > 1)
						resultWithFilterCollection.Add( actualFilterCollection );
					else
						foreach (Filter filt2 in filt)
						{
							resultWithFilterCollection.Add( filt2 );
						}

				}

				else
					resultWithFilterCollection.Add( filter );
			}

			return resultWithFilterCollection;
		}

		private List<Filter> RemoveUnnecessaryFilterCollection( FilterCollection actualFilterCollection)
		{
			// Stays true only when every direct child is a FilterCollection. Empty nested
			// collections are dropped, and one-element ones are replaced by that element.
			bool OneValue = true;
			List<Filter> filt = new List<Filter>();
			List<Filter> resultFilter = new List<Filter>();


			for (int i = 0; i < actualFilterCollection.Filters.Count; i++)
			{	
				if ( actualFilterCollection.Filters[i] is FilterCollection )
				{
					FilterCollection actualFilterCollections = (FilterCollection)actualFilterCollection.Filters[i];
					filt = RemoveUnnecessaryFilterCollection( actualFilterCollections );
					if (filt.Count == 0 )
						continue;
					resultFilter.Add( filt.Count > 1 ? new FilterCollection( filt.ToArray() ) : filt[0] );
				}
				else 
				{
					OneValue = false;
					resultFilter.Add( actualFilterCollection.Filters[i] );
				}
			}
			if ( OneValue == true )
			{
				actualFilterCollection.Filters.Clear();
				actualFilterCollection.Filters.AddRange( resultFilter );
				return resultFilter;
			}
			return resultFilter;
		}


		CFilterFactory m_filterFactory = new CFilterFactory();
	}
}
