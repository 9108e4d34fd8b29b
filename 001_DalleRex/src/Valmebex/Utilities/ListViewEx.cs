using System;
using System.Collections;
using System.Windows.Forms;
using System.Data;

namespace Valmebex.Utilities
{
	/// <summary>
	/// Derived ListView control to provide column sorting, clipboard 
	/// copy and Data Set population feature.
	/// </summary>
	public class ListViewEx : ListView
	{
		public ListViewEx()
		{
			this.ColumnClick += new ColumnClickEventHandler(this.ListViewEx_ColumnClick);
			
		}

		public void CopyToClipboard()
		{
			CopyToClipboard(this);
		}

		public static void CopyToClipboard(ListView lstView)
		{
			string strItem;
			string strClipboard = "";
			bool blnHeader = true;
			//
			// Extracting Column Headers
			//
			foreach(ColumnHeader col in lstView.Columns)
			{
				if(!blnHeader)
					strClipboard += "\t";
				strClipboard += col.Text;
				blnHeader = false;
			}
			strClipboard += "\n";
			//
			// Extracting Items
			//
			foreach(ListViewItem lviListViewItem in lstView.Items)
			{
				int i = 1;
				foreach(ListViewItem.ListViewSubItem lvsiItem in lviListViewItem.SubItems)
				{
					strItem = lvsiItem.Text;
					if(i > 1)
						strClipboard += "\t";
					if(lstView is ListViewEx)
						(lstView as ListViewEx).IsDateColumn(i);
					strClipboard += lvsiItem.Text;
					i++;
				}
				strClipboard += "\n";
			}

			//
			// Copy to Clipboard
			//
			Clipboard.SetDataObject(strClipboard);	
		}

		/// <summary>
		/// Determines is a column has a data type of DataTime
		/// </summary>
		/// <param name="iColumn"></param>
		/// <returns></returns>
		public bool IsDateColumn(int iColumn)
		{
			return (DateColumns != null && Array.IndexOf(DateColumns, iColumn) >= 0);
		}

		public class ListViewItemComparer : IComparer 
		{
			public readonly int Column;
			public readonly bool DateSort = false;
			public readonly bool Ascending = true;

			/// <summary>
			/// Is initialized with the first column and text sorting
			/// </summary>
			public ListViewItemComparer() : this(0, true, false)
			{             
			}
			/// <summary>
			/// Is initialized with sort column and sort order
			/// </summary>
			public ListViewItemComparer(int iColumn, bool bAscending, bool bDateSort) 
			{
				Column = iColumn;
				Ascending = bAscending;
				DateSort = bDateSort;
			}

			/// <summary>
			/// This method called by the Sort() method of the ListView control
			/// and used to determine the order of two items.
			/// </summary>
			/// <param name="x">First ListViewItem to compare for order</param>
			/// <param name="y">Second ListViewItem to compare for order</param>
			/// <returns>-1 equal or less than, 0 equal, 1 if greater than</returns>
			public int Compare(object x, object y) 
			{
				int iRet = 0;
				if(DateSort)
				{
					DateTime d1 = DateTime.Parse((x as ListViewItem).SubItems[Column].Text);
					DateTime d2 = DateTime.Parse((y as ListViewItem).SubItems[Column].Text);
					iRet = DateTime.Compare(d1, d2);
				}
				else
					iRet = String.Compare((x as ListViewItem).SubItems[Column].Text, 
						(y as ListViewItem).SubItems[Column].Text);
				if(!Ascending)
					iRet *= -1;
				return iRet;
			}
		}
		public int[] DateColumns;
		public void Sort(int iColumn, bool bAscending)
		{
			// Set the ListViewItemSorter property to a new ListViewItemComparer 
			// object. Setting this property immediately sorts the 
			// ListView using the ListViewItemComparer object.
			this.ListViewItemSorter = new ListViewItemComparer(iColumn, bAscending, IsDateColumn(iColumn));
		}

		/// <summary>
		/// Click event for ListViewEx default event. Handles sorting on click.
		/// Supports text and date strings
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ListViewEx_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			// Determine if clicked column is already the column that is being sorted.
			bool bAscending = true;
			if ( this.ListViewItemSorter != null && 
				(this.ListViewItemSorter as ListViewItemComparer).Column == e.Column )
			{
				// Reverse the current sort direction for this column.
				bAscending = ! (this.ListViewItemSorter as ListViewItemComparer).Ascending;
			}
			this.ListViewItemSorter = new ListViewItemComparer(e.Column, bAscending, 
				IsDateColumn(e.Column));
		}
		/// <summary>
		/// Populates Items and Columns from a DataSet. Clears out the current
		/// Columns and rebuilds them from the Data Set provided; the rows are
		/// added to the current Items.
		/// 
		/// Note: This method only works with Tabled DataSets - no nested data sets!
		/// </summary>
		/// <param name="dsData">A Tabled DataSet with one or more Rows of data. Top Level only.</param>
		/// <param name="arDataItems">Array of business objects that match the rows. The array must 
		/// be in the same order as the number of rows in the DataSet, so the rows can be associated
		/// to the objects by position.</param>
		public void PopulateFromDataSet(DataSet dsData, ArrayList arDataItems)
		{
			// *** ignore the top level column headers
			Columns.Clear();

			DataTable dtList = dsData.Tables[0];

			// *** the number of items must match the rows in the DataSet
			int lnI = 0;

			// *** Create an actual row (List view item) for each row in the DataSet
			foreach (DataRow Row in dtList.Rows)
			{
				// *** Create an array to hold all row values
				string[] lvItems = new string[dtList.Columns.Count];
				
				// *** put all column data items into the array in Display order
				for (int loi = 0; loi < dtList.Columns.Count; loi++)
            lvItems[loi] = Row[loi].ToString();

				// *** Create a new ListView item from the array and add to the control
				ListViewItem Item = 
					this.Items.Add(new ListViewItem(lvItems));

				// *** Store the first column value separately to allow easy text access
				Item.Text = Row[0].ToString();

				// *** Assign the business object to the Tag - matched by array position
				Item.Tag = arDataItems[lnI++];
			}

			// *** create columns in Success list view
			foreach (DataColumn Column in dtList.Columns)
			{
				HorizontalAlignment Align = HorizontalAlignment.Right;
				string Type = Column.DataType.ToString().ToUpper();
				if (Type.IndexOf("STRING") >= 0 || Type.IndexOf("DATETIME") >= 0)
					Align = HorizontalAlignment.Left;
				else if (Type.IndexOf("BOOL") >= 0)
					Align = HorizontalAlignment.Center;
				Columns.Add(Column.ColumnName,100,Align);
			}       
		}

	}
}
