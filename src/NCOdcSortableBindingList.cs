/*
 * Lets a grid bound to this list sort its rows by a column's property. ApplySortCore sorts the
 * underlying items in place with the default comparer and records the property and direction that
 * the sort core properties report back. It then raises a Reset so the grid redraws every row.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Melbelor.Tools.VOS.OdxConverter.UI
{
	/// <summary>
	/// A binding list that a bound grid can sort by the property behind a column.
	/// </summary>
	public class NCOdcSortableBindingList<T> : BindingList<T>
	{
		private bool m_isSorted;
		private PropertyDescriptor m_sortProperty;
		private ListSortDirection m_sortDirection;

		protected override bool SupportsSortingCore => true;

		protected override bool IsSortedCore => m_isSorted;

		protected override PropertyDescriptor SortPropertyCore => m_sortProperty;

		protected override ListSortDirection SortDirectionCore => m_sortDirection;

		protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
		{
			// Multiplying every comparison by -1 reverses the order for a descending sort.
			int sign = direction == ListSortDirection.Ascending ? 1 : -1;
			((List<T>)Items).Sort((x, y) => sign * Comparer.Default.Compare(prop.GetValue(x), prop.GetValue(y)));
			m_sortProperty = prop;
			m_sortDirection = direction;
			m_isSorted = true;
			OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
		}
	}
}
