/*
 * Shows scheduled reports from an XML settings file as list rows, optionally filtered by
 * application id, and lets the user enable, disable, delete, generate or edit them through a
 * context menu or keys. Enable, disable, delete and generate each start a foreground thread that
 * waits for a named global mutex behind a modal progress dialog. That thread then marshals
 * RunAction onto the form's thread, which reloads the list, runs the action chosen by menuType and
 * releases the mutex. m_Reports mirrors the rows, matched through the id in each row's Tag, and
 * shared flags make unforced reloads and selection handling return early while a menu or action is
 * active.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using System.Threading;
using ProgressDialog;
using reporterTORLETRA;
using CommInterface;
using GarreNo;

namespace ScheduleReport
{
	/// <summary>
	/// Summary description for ScheduleReport.
	/// </summary>
	public class ScheduleReportForm : System.Windows.Forms.UserControl
	{

		/// <summary>
		/// Stores the language id
		/// </summary>
		private string languageId = "en";

		/// <summary>
		/// Gets/sets the language id
		/// </summary>
		public string LanguageId
		{
			get
			{
				return languageId;
			}
			set
			{
				// Only used as the UI culture of the worker threads started by the action
				// handlers, so a value CultureInfo cannot parse makes those handlers log the error
				// and skip the action.
				languageId = value;
			}
		}

		/// <summary>
		/// Per-row state kept in m_Reports; it is a struct, so a changed copy has effect only once
		/// it is stored back into the list, as EnableReport and DisableReport do.
		/// </summary>
		private struct ListItem
		{
			public bool b_Enabled;
			public string str_ScheduledReportId;
			public string str_ParentId;
		}
		/// <summary>
		/// Path of the XML file behind every read and save in this control; each operation builds a
		/// new Framework on it.
		/// </summary>
		private string m_strConfigFile = Config.ScheduledReportsFile;
        private ColumnHeader columnHeaderApplication;
        private ColumnHeader columnHeaderReport;
        private ColumnHeader columnHeaderLastGenerated;
        private ColumnHeader columnHeaderNextDate;
        private ColumnHeader columnHeaderDescription;
        private ListView listViewReports;
        private ColumnHeader columnHeaderName;


		/// <summary>
		/// One ListItem per row shown, rebuilt by each reload. Rows are found here by comparing
		/// their Tag with str_ScheduledReportId, never by position, so sorting the list does not
		/// break the match.
		/// </summary>
		private System.Collections.ArrayList m_Reports = null;
		/// <summary>
		/// Raised by DeleteReport while it removes rows, so the selection handler ignores the
		/// change events those removals raise.
		/// </summary>
		private bool m_bDeleting;
		/// <summary>
		/// Re-entry guard for LoadScheduledReports; its finally clears it even when loading fails.
		/// </summary>
		private bool m_bLoadingReports = false;
		/// <summary>
		/// Progress dialog of the current action, created by the click handler and used by
		/// WorkerThread as its IProgressCallback.
		/// </summary>
		private LoadReportDialog m_LoadReportDialog;
		/// <summary>
		/// Reassigned by each Enable, Disable and Delete run.
		/// </summary>
		private Framework	framework =null;
		/// <summary>
		/// Lock object created by WorkerThread and released by RunAction; havingMutex records
		/// whether it is currently held.
		/// </summary>
		private MutexClass mut = null;
		private bool havingMutex = false;
		/// <summary>
		/// contextMenuOpened is true only during contextMenu.Show; subMenuOpened spans a menu
		/// action, from its click handler until the action's finally clears it.
		/// </summary>
		private bool contextMenuOpened = false;
		private bool subMenuOpened = false;
		/// <summary>
		/// Set by the click handler before the worker starts; RunAction switches on it with the
		/// values "Enable", "Disable", "Delete" and "Generate".
		/// </summary>
		private string menuType = "";
		/// <summary>
		/// Sender of the last confirmed delete click, passed on to the selection handler when
		/// DeleteReport finishes.
		/// </summary>
		object tempSender = "";
		/// <summary>
		/// Plugin object whose framework carries the RemoveFilter request in DeleteReport.
		/// </summary>
		private ScheduleReport m_schedReport = null;
		/// <summary>
		/// The plugin's link to the framework
		/// </summary>
		private CommInterface.IFramework m_Framework = null;

		/// <summary>
		/// hashtable to store relationship between context menu items and action items.
		/// </summary>
		private System.Collections.Hashtable m_contexMenuTable = new System.Collections.Hashtable();
		private System.Windows.Forms.ImageList imageList;
		private ColumnHeader columnHeaderIcon;
		private ContextMenu contextMenu;
		private MenuItem menuItemEnable;
		private MenuItem menuItemEnableAll;
		private MenuItem menuItemDisable;
		private MenuItem menuItemDisableAll;
		private MenuItem menuItemDelete;
		private MenuItem menuItemProperties;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Stores the sort column
		/// </summary>
		private int m_nSortColumn = -1;
		private MenuItem menuItemSeparator2;
		private MenuItem menuItemGoToParent;
		private MenuItem menuItemGenerate;
		private MenuItem menuItemSeparator1;
		private TD.Eyefinder.HeaderControl headerControl;
		/// <summary>
		/// Kept across reloads: a null or empty id passed to LoadScheduledReports leaves the
		/// previous filter in place, and an empty filter lists every report.
		/// </summary>
		private string m_sApplicationId; // filter - set only by frame


		/// <summary>
		/// Loads the list at construction, when no application filter is set yet, so every report
		/// appears until a filter arrives.
		/// </summary>
		public ScheduleReportForm(ScheduleReport p_schedReport)
		{
			InitializeComponent();
			m_nSortColumn = -1;
			m_schedReport = p_schedReport;
			m_bDeleting = false;

			LoadScheduledReports(null, false, false);
			listViewReports_SelectedIndexChanged(null, null);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScheduleReportForm));
            this.listViewReports = new System.Windows.Forms.ListView();
            this.columnHeaderIcon = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderName = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderReport = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderLastGenerated = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderNextDate = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderDescription = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderApplication = new System.Windows.Forms.ColumnHeader();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.contextMenu = new System.Windows.Forms.ContextMenu();
            this.menuItemGenerate = new System.Windows.Forms.MenuItem();
            this.menuItemSeparator1 = new System.Windows.Forms.MenuItem();
            this.menuItemEnable = new System.Windows.Forms.MenuItem();
            this.menuItemEnableAll = new System.Windows.Forms.MenuItem();
            this.menuItemDisable = new System.Windows.Forms.MenuItem();
            this.menuItemDisableAll = new System.Windows.Forms.MenuItem();
            this.menuItemDelete = new System.Windows.Forms.MenuItem();
            this.menuItemSeparator2 = new System.Windows.Forms.MenuItem();
            this.menuItemGoToParent = new System.Windows.Forms.MenuItem();
            this.menuItemProperties = new System.Windows.Forms.MenuItem();
            this.headerControl = new TD.Eyefinder.HeaderControl();
            this.headerControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // listViewReports
            // 
            this.listViewReports.AccessibleDescription = null;
            this.listViewReports.AccessibleName = null;
            resources.ApplyResources(this.listViewReports, "listViewReports");
            this.listViewReports.BackgroundImage = null;
            this.listViewReports.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderIcon,
            this.columnHeaderName,
            this.columnHeaderReport,
            this.columnHeaderLastGenerated,
            this.columnHeaderNextDate,
            this.columnHeaderDescription,
            this.columnHeaderApplication});
            this.listViewReports.Font = null;
            this.listViewReports.FullRowSelect = true;
            this.listViewReports.LargeImageList = this.imageList;
            this.listViewReports.Name = "listViewReports";
            this.listViewReports.SmallImageList = this.imageList;
            this.listViewReports.UseCompatibleStateImageBehavior = false;
            this.listViewReports.View = System.Windows.Forms.View.Details;
            this.listViewReports.SelectedIndexChanged += new System.EventHandler(this.listViewReports_SelectedIndexChanged);
            this.listViewReports.DoubleClick += new System.EventHandler(this.listViewReports_DoubleClick);
            this.listViewReports.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listViewReports_MouseUp);
            this.listViewReports.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listViewReports_ColumnClick);
            this.listViewReports.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listViewReports_KeyDown);
            // 
            // columnHeaderIcon
            // 
            resources.ApplyResources(this.columnHeaderIcon, "columnHeaderIcon");
            // 
            // columnHeaderName
            // 
            resources.ApplyResources(this.columnHeaderName, "columnHeaderName");
            // 
            // columnHeaderReport
            // 
            resources.ApplyResources(this.columnHeaderReport, "columnHeaderReport");
            // 
            // columnHeaderLastGenerated
            // 
            resources.ApplyResources(this.columnHeaderLastGenerated, "columnHeaderLastGenerated");
            // 
            // columnHeaderNextDate
            // 
            resources.ApplyResources(this.columnHeaderNextDate, "columnHeaderNextDate");
            // 
            // columnHeaderDescription
            // 
            resources.ApplyResources(this.columnHeaderDescription, "columnHeaderDescription");
            // 
            // columnHeaderApplication
            // 
            resources.ApplyResources(this.columnHeaderApplication, "columnHeaderApplication");
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "");
            this.imageList.Images.SetKeyName(1, "");
            this.imageList.Images.SetKeyName(2, "");
            this.imageList.Images.SetKeyName(3, "");
            this.imageList.Images.SetKeyName(4, "");
            this.imageList.Images.SetKeyName(5, "");
            this.imageList.Images.SetKeyName(6, "");
            this.imageList.Images.SetKeyName(7, "");
            this.imageList.Images.SetKeyName(8, "");
            this.imageList.Images.SetKeyName(9, "");
            this.imageList.Images.SetKeyName(10, "");
            // 
            // contextMenu
            // 
            this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemGenerate,
            this.menuItemSeparator1,
            this.menuItemEnable,
            this.menuItemEnableAll,
            this.menuItemDisable,
            this.menuItemDisableAll,
            this.menuItemDelete,
            this.menuItemSeparator2,
            this.menuItemGoToParent,
            this.menuItemProperties});
            resources.ApplyResources(this.contextMenu, "contextMenu");
            // 
            // menuItemGenerate
            // 
            resources.ApplyResources(this.menuItemGenerate, "menuItemGenerate");
            this.menuItemGenerate.Index = 0;
            this.menuItemGenerate.Click += new System.EventHandler(this.menuItemGenerate_Click);
            // 
            // menuItemSeparator1
            // 
            resources.ApplyResources(this.menuItemSeparator1, "menuItemSeparator1");
            this.menuItemSeparator1.Index = 1;
            // 
            // menuItemEnable
            // 
            resources.ApplyResources(this.menuItemEnable, "menuItemEnable");
            this.menuItemEnable.Index = 2;
            this.menuItemEnable.Click += new System.EventHandler(this.menuItemEnable_Click);
            // 
            // menuItemEnableAll
            // 
            resources.ApplyResources(this.menuItemEnableAll, "menuItemEnableAll");
            this.menuItemEnableAll.Index = 3;
            this.menuItemEnableAll.Click += new System.EventHandler(this.menuItemEnable_Click);
            // 
            // menuItemDisable
            // 
            resources.ApplyResources(this.menuItemDisable, "menuItemDisable");
            this.menuItemDisable.Index = 4;
            this.menuItemDisable.Click += new System.EventHandler(this.menuItemDisable_Click);
            // 
            // menuItemDisableAll
            // 
            resources.ApplyResources(this.menuItemDisableAll, "menuItemDisableAll");
            this.menuItemDisableAll.Index = 5;
            this.menuItemDisableAll.Click += new System.EventHandler(this.menuItemDisable_Click);
            // 
            // menuItemDelete
            // 
            resources.ApplyResources(this.menuItemDelete, "menuItemDelete");
            this.menuItemDelete.Index = 6;
            this.menuItemDelete.Click += new System.EventHandler(this.menuItemDelete_Click);
            // 
            // menuItemSeparator2
            // 
            resources.ApplyResources(this.menuItemSeparator2, "menuItemSeparator2");
            this.menuItemSeparator2.Index = 7;
            // 
            // menuItemGoToParent
            // 
            resources.ApplyResources(this.menuItemGoToParent, "menuItemGoToParent");
            this.menuItemGoToParent.Index = 8;
            this.menuItemGoToParent.Click += new System.EventHandler(this.menuItemGoToParent_Click);
            // 
            // menuItemProperties
            // 
            resources.ApplyResources(this.menuItemProperties, "menuItemProperties");
            this.menuItemProperties.Index = 9;
            this.menuItemProperties.Click += new System.EventHandler(this.menuItemProperties_Click);
            // 
            // headerControl
            // 
            this.headerControl.AccessibleDescription = null;
            this.headerControl.AccessibleName = null;
            resources.ApplyResources(this.headerControl, "headerControl");
            this.headerControl.BackColor = System.Drawing.Color.White;
            this.headerControl.BackgroundImage = null;
            this.headerControl.Controls.Add(this.listViewReports);
            this.headerControl.Font = null;
            this.headerControl.HeaderFont = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.headerControl.Name = "headerControl";
            // 
            // ScheduleReportForm
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Controls.Add(this.headerControl);
            this.Font = null;
            this.Name = "ScheduleReportForm";
            this.headerControl.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// Load report settings from the xml file into a list
		/// </summary>
		public void LoadScheduledReports(string sApplicationId, bool maintainExactSelection, bool forceLoad)
		{
			// A reload requested while another is running, or while a menu or action is active, is
			// dropped unless forceLoad is set; RunAction forces it because subMenuOpened is still
			// raised at that point.
			if (m_bLoadingReports || contextMenuOpened || subMenuOpened)
				if (!forceLoad)
					return;
			try
			{
				// The parameter is overridden, so selection is always saved and restored by report
				// id rather than by row index, and the index branches below are not taken.
				maintainExactSelection = true;
				m_bLoadingReports = true; 
				if (sApplicationId != null && sApplicationId.Length > 0) 
					m_sApplicationId = sApplicationId;

				if (m_Reports != null && m_Reports.Count > 0)
					m_Reports.Clear();

				int oItemCount = listViewReports.Items.Count;
				System.Collections.ArrayList oSelectedIndices = new ArrayList();
				// 1. Save slection ...
				if (!maintainExactSelection)
				{
					if (oItemCount > 0 && listViewReports.SelectedIndices.Count > 0){
						foreach (int oSelIdx in listViewReports.SelectedIndices)
							oSelectedIndices.Add(oSelIdx);
					}
				} else {
					// Save the Tag ids of the selected rows, for example "7" and "9".
					if (oItemCount > 0 && listViewReports.SelectedItems.Count > 0){
						foreach(ListViewItem LVI in listViewReports.SelectedItems)
							oSelectedIndices.Add(LVI.Tag.ToString());
					}

				}

				//2. Reset selection ...
				listViewReports.Items.Clear();
				// Each reload reads the file afresh through a new Framework instead of reusing an
				// earlier one.
				Framework fw = new Framework();
				fw.SetXMLFileName(m_strConfigFile);
				ScheduleSettings settings = fw.ScheduleReports;
				m_Reports = new System.Collections.ArrayList();
				int nCount = 0;
				// Walks every report in the file; only those matching the application filter
				// become rows, and each such row gets exactly one ListItem.
				for(bool bNext = settings.MoveFirstReport(); bNext; bNext = settings.MoveNextReport())
				{
					if (m_sApplicationId == null || m_sApplicationId.Length <= 0 
						|| m_sApplicationId == settings.GetProperty("applicationid"))
					{
							nCount ++;
							ListItem listItem;
							listItem.b_Enabled = System.Convert.ToBoolean(settings.GetProperty("enabled"));
							listItem.str_ScheduledReportId = settings.GetProperty("id");
							listItem.str_ParentId = settings.GetProperty("parentID");
							this.m_Reports.Add(listItem);
							
							// Image 0 marks an enabled report and image 1 a disabled one;
							// EnableReport and DisableReport switch between the same indices.
							int nImageIndex = 0;
							if (!listItem.b_Enabled)
								nImageIndex = 1;

							ListViewItem LVI = new ListViewItem("", nImageIndex);
							LVI.SubItems.Add(settings.GetProperty("name"));
							LVI.SubItems.Add(settings.GetProperty("reportname"));
							string strLastDate = settings.GetProperty("lastgenerated");
							CultureInfo culture;
							// Dates are stored as OLE Automation day counts written in en-US
							// number format, so the decimal point is always "." and a fraction of
							// .5 means noon of that day.
							culture = new CultureInfo("en-US", false);
							// An empty last-generated value gives an empty column; the "date"
							// value below is converted without this check, so an empty one throws
							// and ends the reload in the catch.
							if (strLastDate == null || strLastDate.Length == 0)
								LVI.SubItems.Add("");
							else
							{
								double dLastDate = System.Convert.ToDouble(strLastDate, culture.NumberFormat);
								LVI.SubItems.Add(System.DateTime.FromOADate(dLastDate).ToString(culture.NumberFormat));
							}
							double dDate = System.Convert.ToDouble(settings.GetProperty("date"),culture);
							LVI.SubItems.Add(System.DateTime.FromOADate(dDate).ToString(culture.NumberFormat));
							LVI.SubItems.Add(settings.GetProperty("description"));
							LVI.SubItems.Add(settings.GetProperty("applicationname"));
                            // The report id in Tag is the key every handler uses to find the row's
                            // ListItem.
                            LVI.Tag = settings.GetProperty("id");
                            listViewReports.Items.Add(LVI);

							// Warns once per row whose name or report name is empty, but the row
							// stays in the list.
							if (LVI.SubItems[1].Text == "" || LVI.SubItems[2].Text == "")
							{
								MessageBox.Show(Properties.Resources.messageEmptyItem);
							}
					}
				}
				//3. Try to restore with the last selection ...
				if (!maintainExactSelection)
				{
					if (oItemCount == listViewReports.Items.Count && oSelectedIndices != null) 
					{
						foreach(ListViewItem lvi in listViewReports.Items)
						{
							if (oSelectedIndices.Contains(lvi.Index)){
								lvi.Selected = true;
							}
						}
					}
				} else
				{
					// Reselect each row whose id was selected before, removing matched ids as it
					// goes; an id that no longer exists leaves its row unselected, which RunAction
					// checks.
					if (listViewReports.Items.Count > 0 && oSelectedIndices != null) 
					{
						foreach(ListViewItem lvi in listViewReports.Items)
						{
							if (oSelectedIndices.Contains(lvi.Tag.ToString())){
								lvi.Selected = true;
								oSelectedIndices.Remove(lvi.Tag.ToString());
							}
						}
					}	
				}
			}
			catch(Exception ex)
			{
				// A failure part way through keeps the rows added so far and only logs the
				// message.
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError,ex.Message);
			}
			finally
			{
				m_bLoadingReports = false;
			}
		}

		/// <summary>
		/// Method to store the framework
		/// </summary>
		/// <param name="framework"></param>
		public void SetFramework(IFramework framework)
		{
			// Must be called before Properties or Go to parent is used, since both send their
			// requests through this link.
			m_Framework = framework;
		}

		/// <summary>
		/// A right-click opens the menu only when at least one row is selected.
		/// </summary>
		private void listViewReports_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				if (listViewReports.SelectedItems.Count > 0)
				{
					ShowContextMenu(sender,e, null);
				}
			}
		}

		/// <summary>
		/// Show context menu
		/// </summary>
		private void ShowContextMenu(object sender, System.Windows.Forms.MouseEventArgs e, System.Windows.Forms.KeyEventArgs keye)
		{
			// Chooses which menu items to show from the selection, then shows the menu at the
			// mouse point or, for the menu key, beside the first selected row.
			bool bFound = false;
			int nIndex = 0;
			ListItem listItem = new ListItem();
			// One row: Enable or Disable plus Generate are shown according to its stored enabled
			// flag, along with Delete, Go to parent and Properties.
			if (listViewReports.SelectedItems.Count == 1)
			{
				menuItemEnableAll.Visible = false;
				menuItemDisableAll.Visible = false;
				menuItemDelete.Visible = true;
				menuItemSeparator2.Visible=true;
				menuItemGoToParent.Visible=true;
				menuItemProperties.Visible=true;

				foreach(ListItem items in m_Reports)
				{

					if (listViewReports.SelectedItems[0].Tag.ToString() == items.str_ScheduledReportId)
					{
						bFound = true;
						listItem = items;
						break;
					}
					nIndex ++;
				}
				// A row with no ListItem is logged and no menu is shown.
				if (!bFound)
				{
					LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "Unable to find scheduled report with id= {0} in the scheduled reports lists, count = {1}!",
						listViewReports.SelectedItems[0].Tag.ToString(), m_Reports.Count.ToString());
					return;
				}
				else
				{
					if (listItem.b_Enabled == false)
					{
						menuItemEnable.Visible = true;
						menuItemDisable.Visible = false;
						menuItemGenerate.Visible = false;
						menuItemSeparator1.Visible = false;
					}
					else
					{
						menuItemEnable.Visible = false;
						menuItemDisable.Visible = true;
						menuItemGenerate.Visible = true;
						menuItemSeparator1.Visible = true;
					}
				}
			}
			else if (listViewReports.SelectedItems.Count > 1)
			{
				// bEnabled stays true only if every selected report is enabled and bDisabled only
				// if every one is disabled; one enabled and one disabled clear both, so Enable all
				// and Disable all are both offered.
				bool bEnabled = true;
				bool bDisabled = true;
				for (int i = 0;i < listViewReports.SelectedItems.Count; i++)
				{
					bool bFound2 = false;
					int nIndex2 = 0;
					ListItem listItem2 = new ListItem();
					foreach(ListItem items2 in m_Reports)
					{

						if (listViewReports.SelectedItems[i].Tag.ToString() == items2.str_ScheduledReportId)
						{
							bFound2 = true;
							listItem2 = items2;
							break;
						}
						nIndex2 ++;
					}
					if (!bFound2)
					{
						LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "Unable to find scheduled report with id= {0} in the scheduled reports lists, count = {1}!",
							listViewReports.SelectedItems[i].Tag.ToString(), m_Reports.Count.ToString());

						return;
					}

					if (listItem2.b_Enabled)
						bDisabled = false;
					else
						bEnabled = false;
				}
				menuItemEnableAll.Enabled = !bEnabled;
				menuItemDisableAll.Enabled = !bDisabled;
				menuItemEnableAll.Visible = true;
				menuItemDisableAll.Visible = true;
				menuItemEnable.Visible = false;
				menuItemDisable.Visible = false;
				menuItemDelete.Visible = true;
				menuItemSeparator2.Visible=false;
				menuItemGoToParent.Visible=false;
				menuItemProperties.Visible=false;
				menuItemGenerate.Visible = false;
				menuItemSeparator1.Visible = false;
			}

			// The flag covers the Show call, so reloads and selection handling that happen while
			// the menu is up return early.
			contextMenuOpened = true;
			// Keyboard case: the menu appears 10 pixels in from the first selected row's left
			// edge, halfway down the row; with nothing selected it is not shown.
			if (e != null)
				contextMenu.Show(listViewReports, new System.Drawing.Point(e.X, e.Y));
			else if (listViewReports.SelectedItems.Count > 0)
				contextMenu.Show(listViewReports, new Point(listViewReports.SelectedItems[0].Bounds.Left+10, (listViewReports.SelectedItems[0].Bounds.Top+listViewReports.SelectedItems[0].Bounds.Bottom)/2));
			contextMenuOpened = false;
		}

		/// <summary>
		/// Rewrites the first selected row from the report the settings are positioned on, in the
		/// column order LoadScheduledReports uses: name, report name, last generated, next date,
		/// description, application name.
		/// </summary>
		private void SetListViewData(ScheduleSettings settings)
		{
            ListViewItem LVI = listViewReports.SelectedItems[0];
            LVI.SubItems[1].Text = settings.GetProperty("name");
            LVI.SubItems[2].Text = settings.GetProperty("reportname");
            string strLastDate = settings.GetProperty("lastgenerated");
			CultureInfo culture;
			culture = new CultureInfo("en-US", false);
			culture.NumberFormat.NumberDecimalSeparator = ".";
			if (strLastDate == null || strLastDate.Length == 0)
                LVI.SubItems[3].Text = "";
			else
			{
				double dLastDate = System.Convert.ToDouble(strLastDate, culture.NumberFormat);
                LVI.SubItems[3].Text = System.DateTime.FromOADate(dLastDate).ToString();
			}
			double dDate = System.Convert.ToDouble(settings.GetProperty("date"), culture.NumberFormat);
            LVI.SubItems[4].Text = System.DateTime.FromOADate(dDate).ToString();
            LVI.SubItems[5].Text = settings.GetProperty("description");
            LVI.SubItems[6].Text = settings.GetProperty("applicationname");
            LVI.Tag = settings.GetProperty("id");

			listViewReports.Refresh();
		}

		/// <summary>
		/// Runs the ActionItem stored for the clicked menu item in m_contexMenuTable; a sender with
		/// no entry does nothing.
		/// </summary>
		private void contextMenuClick(object sender, EventArgs e)
		{
			if (m_contexMenuTable[sender] != null)
			{
				(m_contexMenuTable[sender] as ActionItem).DoAction();
			}
		}

		/// <summary>
		/// Finds the first selected row's report and sends two requests addressed by its reportid:
		/// first SetItemId with that reportid, then EditScheduledReportSettings with the scheduled
		/// report's id.
		/// </summary>
		public void menuItemProperties_Click(object sender, System.EventArgs e)
		{
			try {
				subMenuOpened = true;
				// Throws when nothing is selected, and the catch logs it; the finally clears
				// subMenuOpened on every path.
				int nIdxOld = listViewReports.SelectedIndices[0];
				Framework fw = new Framework();
				fw.SetXMLFileName(m_strConfigFile);
				ScheduleSettings settings = fw.ScheduleReports;
				bool bFound = false;
				int nIndex = 0;
				ListItem listItem = new ListItem();
				foreach(ListItem items in m_Reports)
				{
					if (listViewReports.SelectedItems[0].Tag.ToString() == items.str_ScheduledReportId)
					{
						bFound = true;
						listItem = items;
						break;
					}
					nIndex ++;
				}
				if (!bFound)
				{
					LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "Unable to find scheduled report in the scheduled reports lists!");
					return;
				}
				else
				{
					if (settings.MoveToReport(listItem.str_ScheduledReportId))
					{
						string strReportId = settings.GetProperty("reportid");
						m_Framework.SendRequest(null, strReportId, "SetItemId", false, strReportId) ;
						m_Framework.SendRequest(null, strReportId, "EditScheduledReportSettings", false, ((ListItem)m_Reports[nIndex]).str_ScheduledReportId);
					}
				}
			} catch (Exception exx) {
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError,exx.Message);
			} finally {
				subMenuOpened = false;
			}
		}

		/// <summary>
		/// Starts the enable action; ShowDialog blocks this handler until the dialog closes, and
		/// WorkerThread ends the dialog through IProgressCallback.
		/// </summary>
		public void menuItemEnable_Click(object sender, System.EventArgs e)
		{
			subMenuOpened = true;
			menuType = "Enable";
			// The action runs once WorkerThread holds the lock. subMenuOpened stays set until that action's
			// finally clears it, which keeps outside reloads away meanwhile.
			m_LoadReportDialog = new LoadReportDialog(true);
			try
			{
				// Reset before each run so RunAction only releases a mutex that this run acquired.
				havingMutex = false;
				new MutexClass();


				// start a thread for syncronizing with the CRM server
				Thread thread= new Thread( new ThreadStart( WorkerThread ) );
				// The worker takes the control's language as its UI culture, so the resource texts
				// it sets on the dialog come in that language.
				thread.CurrentUICulture = new CultureInfo(languageId);
				// A foreground thread keeps the process alive while it waits for the mutex.
				thread.IsBackground = false;
				thread.Start();
			
				m_LoadReportDialog.ShowDialog();
			}
			catch(Exception ex)
			{
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError,ex.Message);
				subMenuOpened = false;
			}
		}

		// This thread syncronizes with the CRM server.
		private void WorkerThread()
		{
			// Runs on its own foreground thread while the modal progress dialog blocks the UI
			// thread. menuType, set by the click handler that started it, decides which action
			// RunAction runs once the shared lock is held.
			mut = new MutexClass();
			
			// The dialog is the progress sink; its handle must exist before texts are set, so the
			// loop pumps messages until ShowDialog on the form's thread has created it.
			IProgressCallback callback=m_LoadReportDialog;
			
			while(!m_LoadReportDialog.IsHandleCreated)            
				System.Windows.Forms.Application.DoEvents();

			callback.setWindowText(Properties.Resources.syncronizingStr);
			callback.SetText(Properties.Resources.syncronizingMessage);

			try
			{
				// start syncronization

				LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Attempting to create mutex." );

				// The mutex name is read from the framework settings entry GlobalMutex.
				FrameworkSettings settings = new FrameworkSettings("GlobalMutex");
				string strMutexName = settings.GetValue(0);

				// Any result but 1 aborts; the return still runs the finally, which ends the
				// dialog, but skips the Invoke below, so no action runs.
				if (mut.createMutex(false, strMutexName) != 1)// warning error adding mutex
				{
					LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Error or locked mutex" );
					subMenuOpened = false;
					return;	// wait for next round
				}

				// Busy pulsing while worker thread is undertaking syncronization
				for(int i=0; i<20; i++) //try for 20 seconds
				{
					callback.Increment(5);
					if (mut.waitMutex(1000, false) == true) //if sync is completed, exit 
					{
						havingMutex = true;
						callback.StepTo(100);
						// A short pause after the bar reaches 100, before the loop is left.
						System.Threading.Thread.Sleep(50); 
						break;
					}
				}

				// Timed out: the dialog is ended, the click's flag is cleared and no action runs.
				if (!havingMutex)
				{
					LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Aborting synchronization process ..." );
					callback.End();
					subMenuOpened = false;
					return;
				}
			
				LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Having mutex." );

				callback.SetText(Properties.Resources.syncronizingMessageEnd);
				callback.StepTo(100);
				callback.End();
			
				havingMutex = true;
				
			}
			catch(Exception ex) 
			{
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError,ex.ToString());
			}
			finally
			{
				if (callback != null)
					callback.End();
			}
			// The reload and the action change the list, so they run on the form's thread, which
			// paints it; only the wait for the mutex above runs on this one.
			Invoke(new MethodInvoker(RunAction));
		}

		/// <summary>
		/// Runs on the form's thread after the mutex wait: first a forced reload, so the selection
		/// reflects the reports now in the file, then the chosen action, then release of the mutex.
		/// </summary>
		private void RunAction()
		{
			LoadScheduledReports(null, true, true);//update
			// None of the selected reports is in the file after the reload: release the lock and
			// tell the user instead of acting.
			if (listViewReports.SelectedItems.Count == 0)
			{
				if (havingMutex == true)			// runs after worker thread, so release mutex ...
				{
					mut.releaseMutex();
					havingMutex = false;
					LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Released the mutex." );
				}
				subMenuOpened = false;
				MessageBox.Show(Properties.Resources.messageSchedRepRemove);
				return;
			}
			try{
				switch (menuType)
				{
		   			case "Enable":
		   				EnableReport();break;
		   			case "Disable":
		   				DisableReport();break;
		   			case "Delete":
		   				DeleteReport();break;
					case "Generate":
						GenerateReport();break;
		   			// An unknown menuType is only logged; the finally still releases the mutex.
		   			default: 
		   				LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "Incorrect operation id in Scheduler worker thread. Exiting.");
						subMenuOpened = false;
						return ;
		   		}
				if (havingMutex == true)			// runs after worker thread, so release mutex ...
				{
					mut.releaseMutex();
					havingMutex = false;
					LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Released the mutex." );
				}
			} 
			catch (Exception ex)
			{
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "An exception occurred. " + ex.Message);
				subMenuOpened = false;
			}
			finally
			{
				try{
					if (havingMutex == true)			// runs after worker thread, so release mutex ...
					{
						mut.releaseMutex();
						havingMutex = false;
						LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Released the mutex." );
					}
				}catch (Exception fex) {
					LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "An exception occurred. " + fex.Message);
				}
			}
				
		}

		/// <summary>
		/// Marks every selected report enabled in m_Reports, in the settings and by its icon, then
		/// saves the file once after the loop.
		/// </summary>
		private void EnableReport()
		{
			try {
				subMenuOpened = true;
				LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Enabling scheduled report.");
				framework = new Framework();
				framework.SetXMLFileName(m_strConfigFile);
				ScheduleSettings settings = framework.ScheduleReports;
				for (int k = 0; k < listViewReports.SelectedIndices.Count; k++) 
				{
					bool bFound = false;
					int nIndex = 0;
					ListItem listItem = new ListItem();
					// Linear search of m_Reports for the row's id; nIndex ends at the match
					// position so the updated copy can be written back.
					foreach(ListItem items in m_Reports)
					{
						if (listViewReports.SelectedItems[k].Tag.ToString() == items.str_ScheduledReportId)
						{
							bFound = true;
							listItem = items;
							break;
						}
						nIndex ++;
					}
					if (!bFound)
					{
						LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "EnableReport(): Unable to find scheduled report in the scheduled reports lists!");
						return;
					}
					else
					{
						listItem.b_Enabled = true;
						// ListItem is a struct, so without this assignment m_Reports would keep
						// the old flag and the context menu would still offer Enable.
						m_Reports[nIndex] = listItem;
						// If the id is not in the file the property is not written, but the row
						// and m_Reports still change.
						if (settings.MoveToReport(listItem.str_ScheduledReportId))
						{
							settings.SetProperty("enabled", true.ToString());
						}
						listViewReports.Items[listViewReports.SelectedIndices[k]].ImageIndex = 0;
						LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Enabled scheduled report: " + listItem.str_ScheduledReportId);
					}
				}
				settings.SaveConfigFile(m_strConfigFile);
			} 
			catch (Exception ex)
			{
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError,ex.Message);				
			}
			finally 
			{
				subMenuOpened = false;
			}
		}
					
		/// <summary>
		/// Same flow as the enable click, with menuType set to "Disable".
		/// </summary>
		public void menuItemDisable_Click(object sender, System.EventArgs e)
		{
			subMenuOpened = true;
			menuType = "Disable";
			m_LoadReportDialog = new LoadReportDialog(true);
			try
			{
				havingMutex = false;
				new MutexClass();


				// start a thread for syncronizing with the CRM server
				Thread thread= new Thread( new ThreadStart( WorkerThread) );
				thread.CurrentUICulture = new CultureInfo(languageId);
				thread.IsBackground = false;
				thread.Start();
			
				m_LoadReportDialog.ShowDialog();
			}
			catch(Exception ex)
			{
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError,ex.Message);
				subMenuOpened = false;
			}
		}

		/// <summary>
		/// Mirror of EnableReport: writes False, sets image 1 and saves once after the loop.
		/// </summary>
		private void DisableReport()
		{
			try {
				subMenuOpened = true;
				LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Disabling scheduled report.");
				framework = new Framework();
				framework.SetXMLFileName(m_strConfigFile);
				ScheduleSettings settings = framework.ScheduleReports;
				for (int k = 0; k < listViewReports.SelectedIndices.Count; k++) 
				{
					bool bFound = false;
					int nIndex = 0;
					ListItem listItem = new ListItem();
					foreach(ListItem items in m_Reports)
					{
						if (listViewReports.SelectedItems[k].Tag.ToString() == items.str_ScheduledReportId)
						{
							bFound = true;
							listItem = items;
							break;
						}
						nIndex ++;
					}
					if (!bFound)
					{
						LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "Unable to find scheduled report in the scheduled reports lists!");
						return;
					}
					else
					{
						listItem.b_Enabled = false;
						m_Reports[nIndex] = listItem;
						if (settings.MoveToReport(listItem.str_ScheduledReportId))
						{
							settings.SetProperty("enabled", false.ToString());
						}
						listViewReports.Items[listViewReports.SelectedIndices[k]].ImageIndex = 1;
						LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Disabled scheduled report: " + listItem.str_ScheduledReportId);
					}
				}
				settings.SaveConfigFile(m_strConfigFile);
			} 
			catch (Exception ex)
			{
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError,ex.Message);				
			}
			finally 
			{
				subMenuOpened = false;
			}
		}

		/// <summary>
		/// Makes the first selected report due now: writes the current time as its next date, saves
		/// the file and refreshes the row.
		/// </summary>
		public void GenerateReport()
		{
			try 
			{
				subMenuOpened = true;
				int nIdxOld = listViewReports.SelectedIndices[0];
				Framework fw = new Framework();
				fw.SetXMLFileName(m_strConfigFile);
				ScheduleSettings settings = fw.ScheduleReports;
				bool bFound = false;
				int nIndex = 0;
				ListItem listItem = new ListItem();
				foreach(ListItem items in m_Reports)
				{
					if (listViewReports.SelectedItems[0].Tag.ToString() == items.str_ScheduledReportId)
					{
						bFound = true;
						listItem = items;
						break;
					}
					nIndex ++;
				}
				if (!bFound)
				{
					LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "Unable to find scheduled report in the scheduled reports lists!");
					return;
				}
				else
				{
					if (settings.MoveToReport(listItem.str_ScheduledReportId))
					{
						CultureInfo culture = new CultureInfo("en-US", false);
						// The current time rebuilt without milliseconds, then stored as an OLE
						// Automation date in en-US format so LoadScheduledReports can read it
						// back.
						DateTime smallDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day,
							DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second, 0, culture.Calendar);
						settings.SetProperty("date", smallDate.ToOADate().ToString(culture));
						settings.SaveConfigFile(m_strConfigFile);
						SetListViewData(settings);
						LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Generating scheduled report now, " +
							"data updated successfully to xml file:" + m_strConfigFile);
						subMenuOpened = false;
					}
				}
			} 
			catch (Exception ex)
			{
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError,ex.Message);
			}
			finally
			{
				subMenuOpened = false;
			}
		}


		/// <summary>
		/// Asks for confirmation and, on Yes, runs the delete through WorkerThread like the other
		/// actions; on No it only clears the flag.
		/// </summary>
		public void menuItemDelete_Click(object sender, System.EventArgs e)
		{
			// Invoke confirmation form
			subMenuOpened = true;
			string strText = Properties.Resources.messageDeleteReport;
			// Several rows put their count into the plural message, so three rows give that text
			// formatted with 3; a single row puts its name column into the singular one.
			if (listViewReports.SelectedItems.Count > 1)
				strText = string.Format(Properties.Resources.messageDeleteReports, listViewReports.SelectedItems.Count);
			else if (listViewReports.SelectedItems.Count == 1)
				strText = string.Format(strText, listViewReports.SelectedItems[0].SubItems[1].Text);
			string strCaption = Properties.Resources.captionDeleteReport;	
			DialogResult response=MessageBox.Show(null,
				strText,
				strCaption,
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Question,
				MessageBoxDefaultButton.Button1);
			if (response == System.Windows.Forms.DialogResult.Yes)
			{
			// Kept for DeleteReport, which hands it to the selection handler when it is done.
			tempSender = sender;
			menuType = "Delete";
			m_LoadReportDialog = new LoadReportDialog(true);
			try
			{
				havingMutex = false;
				new MutexClass();


				// start a thread for syncronizing with the CRM server
				Thread thread= new Thread( new ThreadStart( WorkerThread ) );
				thread.CurrentUICulture = new CultureInfo(languageId);
				thread.IsBackground = false;
				thread.Start();

				m_LoadReportDialog.ShowDialog();
			}
			catch(Exception ex)
			{
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError,ex.Message);
				subMenuOpened = false;
			}
			}
			else
			{
				subMenuOpened = false;
			}
		}
		
		/// <summary>
		/// Removes every selected report from the framework's filters, the file, m_Reports and the
		/// list, then saves once. m_bDeleting silences the selection handler during the removals,
		/// and the handler is run once after they finish.
		/// </summary>
		private void DeleteReport()
		{


			subMenuOpened = true;
			LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Deleting scheduled report...");
			framework = new Framework();
			framework.SetXMLFileName(m_strConfigFile);
			ScheduleSettings settings = framework.ScheduleReports;
			m_bDeleting = true;
			try
			{
				LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Deleting a no. of {0} scheduled reports...", listViewReports.SelectedItems.Count.ToString());
				// Removing a row also drops it from the selection, so SelectedItems[0] moves to
				// the next selected row on each pass and the loop ends when none remain.
				while (listViewReports.SelectedIndices.Count > 0) 
				{
					LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Looking for scheduled id = {0}", listViewReports.SelectedItems[0].Tag.ToString());
					ListViewItem LVI = listViewReports.SelectedItems[0];
					bool bFound = false;
					int nIndex = 0;
					ListItem listItem = new ListItem();
					foreach(ListItem items in m_Reports)
					{
						if (listViewReports.SelectedItems[0].Tag.ToString() == items.str_ScheduledReportId)
						{
							bFound = true;
							listItem = items;
							break;
						}
						nIndex ++;
					}
					if (!bFound)
					{
						LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "Unable to find scheduled id = {0} report in the scheduled " +
							"reports lists!", listViewReports.SelectedItems[0].Tag.ToString());
						// A row with no ListItem is only removed from the view, so the loop can
						// move on.
						listViewReports.Items.Remove(LVI);
					}
					else
					{
						settings.MoveToReport(listItem.str_ScheduledReportId);
						// The RemoveFilter request, addressed to the report's category, carries
						// the report id and the scheduled id in that order and is sent before the
						// entry is removed from the settings.
						string[] s ={settings.GetProperty("reportid"),listItem.str_ScheduledReportId};
			
						((IPlugin)m_schedReport).Framework.SendRequest(m_schedReport,settings.GetProperty("categoryid"),"RemoveFilter",false, s);

						settings.RemoveReport(listItem.str_ScheduledReportId);
						// ArrayList.Remove compares the struct by value, removing the first entry
						// whose fields all match.
						m_Reports.Remove(listItem);
						listViewReports.Items.Remove(LVI);
						LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Deleted scheduled report id= {0}.", LVI.Tag.ToString());
					}
				} 
				settings.SaveConfigFile(m_strConfigFile);
			} 
			catch (Exception ex)
			{
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError,ex.Message);
				m_bDeleting = false;
			}
			finally
			{
				subMenuOpened = false;
			}
							// Cleared again after the finally, so this flag does not make the
							// selection handler below return early.
							m_bDeleting = false;
				listViewReports_SelectedIndexChanged(tempSender, null);
		}

		/// <summary>
		/// Appends a row for the last report in the file, which suits a report that has just been
		/// added there. The application filter is not applied, the last-generated column is left
		/// blank, and m_Reports must not be null.
		/// </summary>
		public void AddNewScheduledReport()
		{
			Framework fw = new Framework();
			fw.SetXMLFileName(m_strConfigFile);
			ScheduleSettings settings = fw.ScheduleReports;
			bool bMove = settings.MoveLastReport();
			if (bMove)
			{
				ListItem listItem = new ListItem();
				listItem.b_Enabled = System.Convert.ToBoolean(settings.GetProperty("enabled"));
				listItem.str_ScheduledReportId = settings.GetProperty("id");
				listItem.str_ParentId = settings.GetProperty("parentID");
				this.m_Reports.Add(listItem);
				ListViewItem LVI;
				if (listItem.b_Enabled)
					LVI = new ListViewItem("", 0);
				else
					LVI = new ListViewItem("", 1);
				LVI.SubItems.Add(settings.GetProperty("name"));
				LVI.SubItems.Add(settings.GetProperty("reportname"));
				LVI.SubItems.Add("");
				CultureInfo culture;
				culture = new CultureInfo("en-US", false);
				culture.NumberFormat.NumberDecimalSeparator = ".";
				double dDate = System.Convert.ToDouble(settings.GetProperty("date"),culture);
				LVI.SubItems.Add(System.DateTime.FromOADate(dDate).ToString());
				LVI.SubItems.Add(settings.GetProperty("description"));
				LVI.SubItems.Add(settings.GetProperty("applicationname"));
                LVI.Tag = listItem.str_ScheduledReportId;
                listViewReports.Items.Add(LVI);
				listViewReports.Refresh();
			}
		}

		/// <summary>
		/// Returns "True" or "False" as text for the first selected report; no selection or no
		/// matching ListItem gives "False".
		/// </summary>
		public string GetReportEnabled()
		{
			if (listViewReports.SelectedIndices.Count <= 0)
			{
				return false.ToString();
			}
			bool bFound = false;
			int nIndex = 0;
			ListItem listItem = new ListItem();
			foreach(ListItem items in m_Reports)
			{
				if (listViewReports.SelectedItems[0].Tag.ToString() == items.str_ScheduledReportId)
				{
					bFound = true;
					listItem = items;
					break;
				}
				nIndex ++;
			}
			if (!bFound)
			{
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "Unable to find scheduled report in the scheduled reports lists!");
				return false.ToString();
			}
			else
			{
				return listItem.b_Enabled.ToString();
			}
		}

		/// <summary>
		/// Ignored while deleting or while a menu or action is active. One or no selected rows need
		/// nothing; for several it only checks that each row has a ListItem and logs the first that
		/// does not.
		/// </summary>
		private void listViewReports_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (m_bDeleting || contextMenuOpened || subMenuOpened)
				return;

			int nCount = listViewReports.SelectedIndices.Count;
			switch(nCount)
			{
				case 0:
					break;
				case 1:
					break;
				default:
				{
					for (int j = 0; j < listViewReports.SelectedIndices.Count; j++) 
					{
						bool bFound = false;
						int nIndex = 0;
						ListItem listItem = new ListItem();
						foreach(ListItem items in m_Reports)
						{
							if (listViewReports.SelectedItems[j].Tag.ToString() == items.str_ScheduledReportId)
							{
								bFound = true;
								listItem = items;
								break;
							}
							nIndex ++;
						}
						if (!bFound)
						{
							LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "Unable to find scheduled report with id = {0} in the scheduled reports lists!",
								listViewReports.SelectedItems[j].Tag.ToString());
							return;
						}
					}
				}break;
			}
		}

		/// <summary>
		/// Unforced, so it does nothing while a load, menu or action is in progress.
		/// </summary>
		public void RefreshInfo()
		{
			LoadScheduledReports(null, false, false);
			listViewReports_SelectedIndexChanged(null, null);
		}

		/// <summary>
		/// These accessors report the shared busy flags to code outside the control.
		/// </summary>
		public bool isContextMenuOpened()
		{
			return contextMenuOpened;
		}

		public bool isSubMenuOpened()
		{
			return subMenuOpened;
		}

		public bool isHavingMutex()
		{
			return havingMutex;
		}
		
		/// <summary>
		/// A new column sorts ascending and a repeated click on the same column toggles, so
		/// clicking column 2 three times gives ascending, descending, ascending.
		/// </summary>
		private void listViewReports_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			if (e.Column != m_nSortColumn)
			{
				// Reset
				m_nSortColumn = e.Column;
				listViewReports.Sorting = SortOrder.Ascending;
			}
			else
			{
				if (listViewReports.Sorting == SortOrder.Ascending)
					listViewReports.Sorting = SortOrder.Descending;
				else
					listViewReports.Sorting = SortOrder.Ascending;
			}

			// ListViewItemComparer applies the sort; m_nSortColumn only remembers which column was
			// clicked last.
			ListViewItemComparer.SortList(listViewReports, e.Column, listViewReports.Sorting);
		}

		private void menuItemGenerateNow_Click(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Asks the main application to select the parent report of the first selected row; an
		/// empty parent id sends nothing.
		/// </summary>
		private void menuItemGoToParent_Click(object sender, System.EventArgs e)
		{
			try
			{
				subMenuOpened = true;
				int nIdxOld = listViewReports.SelectedIndices[0];
				bool bFound = false;
				int nIndex = 0;
				ListItem listItem = new ListItem();
				foreach(ListItem items in m_Reports)
				{
					if (listViewReports.SelectedItems[0].Tag.ToString() == items.str_ScheduledReportId)
					{
						bFound = true;
						listItem = items;
						break;
					}
					nIndex ++;
				}
				if (!bFound)
				{
					LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "Unable to find scheduled report in the scheduled reports lists!");
					return;
				}
				else
				{
					string strParentId = listItem.str_ParentId;
					if (strParentId.Length > 0)
					{
						m_Framework.SendRequest(null, "MainApp", "SelectScheduledParentReport", false, strParentId);
					}
				}
			}
			catch(Exception ex)
			{
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError,ex.Message);
			}
			finally
			{
				subMenuOpened = false;
			}
		}

		/// <summary>
		/// A double-click edits the report only when exactly one row is selected.
		/// </summary>
		private void listViewReports_DoubleClick(object sender, System.EventArgs e)
		{
			subMenuOpened = true;
			if (listViewReports.SelectedItems.Count == 1)
			{
				menuItemProperties_Click(sender, e);
			}
			subMenuOpened = false;
		}

		/// <summary>
		/// Ctrl+A selects all rows, Delete starts the delete confirmation and Return with one row
		/// opens properties, all with subMenuOpened raised, so the selection events from Ctrl+A are
		/// ignored.
		/// </summary>
		private void listViewReports_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			subMenuOpened = true;

			// select all shortcut key
			if (e.KeyCode == Keys.A && e.Modifiers == Keys.Control)
			{
				foreach(ListViewItem lvi in listViewReports.Items)
					lvi.Selected = true;
			}

			// delete shortcut key
			if (e.KeyCode == Keys.Delete)
			{
				menuItemDelete_Click(sender, e);
			}

			// Open Schedule Report Properties dialog
			if (e.KeyCode == Keys.Return && listViewReports.SelectedItems.Count == 1) 
			{
				menuItemProperties_Click(sender, e);
			}
			subMenuOpened = false;
			// The menu key is handled after the flag is cleared; ShowContextMenu raises
			// contextMenuOpened itself.
			if (e.KeyCode == Keys.Apps)
			{
				ShowContextMenu(sender, null, e);
			}
		}

		/// <summary>
		/// Generate acts on exactly one row; any other selection clears the flag without starting
		/// the worker.
		/// </summary>
		private void menuItemGenerate_Click(object sender, System.EventArgs e)
		{
			subMenuOpened = true;
			if (listViewReports.SelectedItems.Count == 1)
			{
				menuType = "Generate";
				m_LoadReportDialog = new LoadReportDialog(true);
				try
				{
					havingMutex = false;
					// start a thread for syncronizing with the CRM server
					Thread thread= new Thread( new ThreadStart( WorkerThread ) );
					thread.CurrentUICulture = new CultureInfo(languageId);
					thread.IsBackground = false;
					thread.Start();
			
					m_LoadReportDialog.ShowDialog();
				}
				catch(Exception ex)
				{
					LANDETROLog.LogEntry(LANDETROLogType.gfilogError,ex.Message);
					subMenuOpened = false;
				}
			}
			else
				subMenuOpened = false;
		}
	}
}
