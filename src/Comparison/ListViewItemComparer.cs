/*
 * Orders ListView items by the text of one subitem column, numerically when both texts parse as
 * doubles and by String.Compare otherwise, then returns that result, its negation or 0 according
 * to the sort order.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace Evberen.XO.Utility.Comparison
{
	/// <summary>
	/// Comparer-Methode für einzelne Spalten in ListViews.
	/// </summary>
	public class ListViewItemComparer : IComparer
	{
		private int col;
		private SortOrder sortOrder;

		/// <summary>
		/// Constructor.
		/// </summary>
		public ListViewItemComparer
			()
		{
			// sortOrder keeps its default of SortOrder.None, so Compare returns 0 until SortOrder
			// is set.
			col = 0;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="column"></param>
		/// <param name="sortOrder"></param>
		public ListViewItemComparer
			(int column, SortOrder sortOrder)
		{
			col = column;
			this.sortOrder = sortOrder;
		}

		/// <summary>
		/// SortOrder.
		/// </summary>
		public SortOrder SortOrder
		{
			get
			{
				return sortOrder;
			}
			set
			{
				sortOrder = value;
			}
		}

		/// <summary>
		/// Sortierung.
		/// </summary>
		public int Column
		{
			get
			{
				return col;
			}
			set
			{
				col = value;
			}
		}

		/// <summary>
		/// Implementierung der IComparer-Schnittstelle.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <returns></returns>
		public int Compare
			(Object x, Object y)
		{
			if ( sortOrder == SortOrder.None )
			{
				return 0;
			}

			// col must be a valid subitem index in both items.
			string compX = ((ListViewItem)x).SubItems[col].Text;
			string compY = ((ListViewItem)y).SubItems[col].Text;
			
			int compResult = 0;

			try
			{
				// Parsing uses the current culture; "10" vs "9" gives 1, while "10" vs "n/a" fails
				// to parse and falls back to a text comparison.
				double valX = Double.Parse(compX);
				double valY = Double.Parse(compY);

				if ( valX == valY )
				{
					compResult = 0;
				}
				else if ( valX < valY )
				{
					compResult = -1;
				}
				else
				{
					compResult = 1;
				}
			}
			catch ( Exception )
			{
				compResult = String.Compare(compX, compY);
			}

			switch ( sortOrder )
			{
				case SortOrder.Ascending:
					return compResult;
				// Descending negates the result, so 1 becomes -1.
				case SortOrder.Descending:
					return (-compResult);
				default:
					return 0;
			}
		}
	}
}
