using System;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace ScheduleReport
{
	/// <summary>
	/// Implements IComparer
	/// </summary>
	internal class ListViewItemComparer : IComparer
	{
		//Holds the column to be sorted
		private int m_nColumn;
		
		// Column sort order
		private SortOrder order;

		[DllImport("USER32.DLL", EntryPoint = "SendMessage")]
		public static extern IntPtr SendMessage(IntPtr hwnd,int msg, IntPtr wParam, IntPtr lParam);
		
		/// <summary>
		/// Constructor
		/// </summary>
		public ListViewItemComparer()
		{
			m_nColumn = 0;
			order = SortOrder.Ascending;
		}
		
		/// <summary>
		/// Constructor with specified column
		/// </summary>
		/// <param name="p_nColumn"></param>
		public ListViewItemComparer(int p_nColumn, SortOrder order)
		{
			m_nColumn = p_nColumn;
			this.order = order;
		}

		#region IComparer Members

		public int Compare(object x, object y) 
		{
			int result;
			try 
			{
				// Each cell is first parsed as a date; if either cell in the pair fails to parse,
				// the catch falls back to plain text comparison, so a column mixing dates and text
				// is ordered partly by each rule.
				DateTime xDateTime = DateTime.Parse(((ListViewItem)x).SubItems[m_nColumn].Text);
				DateTime yDateTime = DateTime.Parse(((ListViewItem)y).SubItems[m_nColumn].Text);

				result = DateTime.Compare(xDateTime, yDateTime);
			}
			catch 
			{
				// Culture-sensitive text comparison; it is used only when date parsing throws.
				result = String.Compare(((ListViewItem)x).SubItems[m_nColumn].Text, ((ListViewItem)y).SubItems[m_nColumn].Text);
			}
			// Negating turns ascending order into descending, so the comparer only has to be
			// written for ascending order.
			if(order == SortOrder.Descending)
				result *= -1;
				
			return result;
		}

		#endregion

		public static void SetHeaderImageList(System.Windows.Forms.ListView lv, ImageList il) 
		{
			int HDM_SETIMAGELIST = 0x1200 + 8;
			// LVM_GETHEADER (0x1000 + 31) returns the handle of the list view's header control,
			// and the header messages that follow are sent to that handle.
			IntPtr hWHeader = SendMessage(lv.Handle, 0x1000 + 31, new IntPtr(0), new IntPtr(0));

			//Direct the attached image list into the listview header
			SendMessage(hWHeader, HDM_SETIMAGELIST, new IntPtr(0), il.Handle);
		}
		
		public static unsafe void SetHeaderImage(ColumnHeader ch, int imageIndex) 
		{
			int HDM_SETITEM = 0x1200 + 4;			

			IntPtr hWHeader = SendMessage(ch.ListView.Handle, 0x1000 + 31, new IntPtr(0), new IntPtr(0));

			uint HDI_FORMAT = 0x0004;
			uint HDI_IMAGE = 0x0020;

			int HDF_LEFT = 0;
			int HDF_BITMAP_ON_RIGHT = 0x1000;
			int HDF_STRING = 0x4000;
			int HDF_IMAGE = 0x0800;

			HDITEM hditem = new HDITEM();
			// Only the format and image fields are marked valid, so the column's text and width
			// stay as they are.
			hditem.mask = HDI_FORMAT | HDI_IMAGE;
			hditem.fmt = HDF_LEFT | HDF_IMAGE | HDF_STRING | HDF_BITMAP_ON_RIGHT;
			hditem.iImage = imageIndex;

			// The address of a stack local is passed as the pointer, which is why the method is
			// unsafe; the call is synchronous, so the struct is still alive while the header reads
			// it.
			SendMessage(hWHeader, HDM_SETITEM, new IntPtr(ch.Index), new IntPtr(&hditem));

		}

		/// <summary>
		/// Sort the specified ListView
		/// </summary>
		/// <param name="lv">ListView</param>
		/// <param name="columnIdx">Column index</param>
		/// <param name="order">Sorting order</param>
		public static void SortList(ListView lv, int columnIdx, SortOrder order) 
		{
			//Display sort indicator in Header Column
			int maxColumn = lv.Columns.Count;
			// Remove the old sort indicator
			for(int i = 0; i < maxColumn; i++)
			{
				// Every column first gets image 10, clearing any previous arrow before the new one
				// is drawn.
				ListViewItemComparer.SetHeaderImage(lv.Columns[i], 10); 
			}
			// Set the column number that is to be sorted

			lv.ListViewItemSorter = new ListViewItemComparer(columnIdx, order);

			// Perform sort with these new sort options
			lv.Sort();

			// Image 8 is the up arrow and image 9 the down arrow, taken from the header image
			// list.
			if(order == SortOrder.Ascending) 
			{			
				// Set the sort indicator for the column clicked	
				ListViewItemComparer.SetHeaderImage(lv.Columns[columnIdx], 8); //up arrow

			}
			else 
			{			
				ListViewItemComparer.SetHeaderImage(lv.Columns[columnIdx], 9); //down arrow
			}	
		}
	}
}
