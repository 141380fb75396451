/*
 * Runs the application's main window. It claims a single running instance, reads the configured
 * report packs and builds the menu bar from configuration. It fills six navigation panes (default,
 * custom, favorite, scheduled, options, help) with one root node per pack, and a pack's plug-ins
 * are loaded only when that pack is first chosen in the product combo box. Selecting a node sends
 * a request to the node's plug-in through frameworkComm, puts the resulting control into
 * panelPlugin, and builds a context toolbar and context menu from the plug-in's action
 * collections. Per-pack roots are kept in hashtables keyed by pack id, and the last selected node
 * of each pack and pane is kept in m_aRPSelectedNodes and m_aAllSelectedNodes, which pane changes,
 * the combo box and back/forward history all read and write. The m_bToolEvent and _HistoryChange
 * flags stop the chained selection events from re-running handlers or recording history while a
 * selection is being restored.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using reporterTORLETRA;
using CommInterface;
using GarreNo;
using TD.SandBar;
using TD.SandDock;

namespace Framework
{
	/// <summary>
	/// Only Main can create this form, because its constructor is private. The public and internal
	/// members (SetPanelControl, SetIPlugin, AddCustomNode, AddFavoriteNode, LoadNode,
	/// SetSelectedNode and the internal tree and pane fields) are the way other code can reach into
	/// the window to add nodes, hand over controls or read the current tree.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		#region SDI contants
		/// <summary>
		/// Pane indices. They are the second index of m_aRPSelectedNodes, the index into
		/// m_aAllSelectedNodes, and the values kept in m_iLastPaneSelected and
		/// HistoryEntry.PaneIndex. GetNavigationPane turns them back into panes, so they must stay
		/// 0 to 5 and below c_TotalPanes, which sizes those arrays.
		/// </summary>
		private const int c_DefaultTree = 0;
		private const int c_CustomTree = 1;
		private const int c_FavoritesTree = 2;
		private const int c_ScheduledTree = 3;
		private const int c_OptionsTree = 4;
		private const int c_HelpTree = 5;
		private const int c_TotalPanes = 6;
		/// <summary>
		/// UpdateHistory removes the oldest entry as soon as the list holds more than this many, so
		/// back and forward can span at most 30 selections.
		/// </summary>
		private const int c_MaxHistory = 30;
		/// <summary>
		/// Menu actions are lowercased before they are compared with this value, so an action
		/// written as "Show_RP" in the configuration matches as well.
		/// </summary>
		private const string c_ShowRP = "show_rp";
		#endregion

		/// <summary>
		/// Strings for the "General" module in the current pack language. ChangeLanguageRoutine
		/// replaces it, and code that reads labels calls SetModule("General") again before
		/// GetString.
		/// </summary>
		private reporterTORLETRA.ResStrings m_resStrings;
		/// <summary>
		/// Number of toolbar items created by the designer (back, forward, up, tools tree). It is
		/// read right after InitializeComponent. BuildContextToolbar removes items only from this
		/// index upward, so those four buttons stay.
		/// </summary>
		private int m_nDefaultBtnCnt;
		/// <summary>
		/// Number of toolbar images present once the tools are loaded. Images above this index
		/// belong to the current context toolbar and are removed whenever BuildContextToolbar
		/// rebuilds it.
		/// </summary>
		private int m_nDefaultImagesCnt;
		/// <summary>
		/// Plug-in handle handed in through SetIPlugin. LoadOptionsNode clears it after a page
		/// request, and when it is non-null that plug-in's ContextMenuActions are used instead of
		/// the single-item fallback menu.
		/// </summary>
		private IPlugin m_IPlugin;
		/// <summary>
		/// VersionInfo plug-in instance loaded first in InitializeCommonPlugins, so that the
		/// update-check thread can query it.
		/// </summary>
		private IPlugin m_ipluginVIStartup;
		/// <summary>
		/// Control handed in through SetPanelControl. After a node sends RequestBrowserPage (or a
		/// scheduled filter request), the load methods dock this control into panelPlugin,
		/// replacing whatever was shown there.
		/// </summary>
		private System.Windows.Forms.UserControl m_ctrlPanel;
		/// <summary>
		/// Plug-in behind the node most recently loaded by LoadNode. It stays null for
		/// string-tagged nodes such as pane roots and favorite folders.
		/// </summary>
		private FrameworkPlugin m_selectedPlugin;
		/// <summary>
		/// Maps each MenuItem of the context menu being shown to its ActionItem, so
		/// contextMenuClick can find the action from the sender. ShowContextMenu clears it before
		/// building each menu.
		/// </summary>
		private Hashtable m_contextMenuTable = new Hashtable();
		/// <summary>
		/// Set around each context-menu Show call so that a mouse-up or Apps key event raised while
		/// a menu is up does not open a second menu.
		/// </summary>
		private bool m_bContextMenuDisplayed = false;
		private FrameworkComm frameworkComm = new FrameworkComm();
		/// <summary>
		/// Re-entrancy guard shared by the tree handlers. An AfterSelect or MouseUp handler sets it
		/// while it loads a node, so the selection changes it causes do not run the handlers again.
		/// Back and forward set it so the combo handler does not reselect the last pane, and
		/// barReports_SelectedPaneChanged clears it.
		/// </summary>
		private bool m_bToolEvent = false;
		/// <summary>
		/// Menu items whose action is show_rp with a tool id and no parameters, collected by
		/// BuildMainMenu. CheckTheSelectedTool ticks the one matching the chosen pack, and
		/// SetToolImage gives it the pack's icon.
		/// </summary>
		private ArrayList _ToolsMenuItems = new ArrayList();
        /// <summary>
        /// Plug-in id and page key taken from the last non-plugin options node loaded.
        /// OptionsContextMenu_Handler uses them when its single menu item is clicked.
        /// </summary>
        private OptionsNodeDetails m_optNodeDetails = new OptionsNodeDetails();
		/// <summary>
		/// One entry per configured report pack, in the order given by Config.ReportPackIds, and
		/// index-aligned with the combo items. A leading ":" marks a pack whose trees are not built
		/// yet, for example ":abc" until LoadMainPlugin stores "abc". The combo handler and
		/// LoadAllProducts check that prefix to decide whether to load the pack.
		/// </summary>
		private string[] m_saMainPluginIds;
		/// <summary>
		/// Name of the tree that had focus when the tools tree window was hidden with its toolbar
		/// button ("default", "custom", ...). It is used to give that tree focus again when the
		/// window is reopened.
		/// </summary>
		private string lastSelectedPane = "";
		private string sSelectedPlugin = "";
		/// <summary>
		/// Language id of the current pack (for example "De"), mapped to a culture by
		/// GetCultureName. It drives the resource strings, the thread UI culture and the
		/// SetLanguageId requests sent to plug-ins.
		/// </summary>
		private string languageId = "en";
		/// <summary>
		/// Index of the pack that LoadReportPackThread must load. It is written just before that
		/// thread starts, and the modal dialog shown next blocks the caller until the thread closes
		/// it, so it is not overwritten while in use.
		/// </summary>
		private int m_iLoadRPIndex;
		/// <summary>
		/// Text of the "All products" combo item, or null when HideAllProducts leaves that item
		/// out. Handlers compare the selected item's text with it to tell that mode from a single
		/// pack.
		/// </summary>
		private string m_sAllProducts;

		/// <summary>Holds the new builds available</summary>
		internal ArrayList m_alNewBuildsAvailable;

		/// <summary>Set once the tools are loaded so the new builds dialog may be shown</summary>
		private bool m_bLoadNewBuildsAvailableDialog = false;

		/// <summary>Thread that checks for new builds on startup</summary>
		private Thread m_thCheckUpdates;

		/// <summary>Will hold a collection of all selected nodes by products</summary>
		private Hashtable m_hDefaultTreeNodes;
		/// <summary>
		/// These tables, with m_hDefaultTreeNodes, map a loaded pack id (without the ":" prefix) to
		/// that pack's root node for one pane. LoadMainPlugin and its Build methods fill them, and
		/// the combo handler or LoadAllProducts moves those roots into the pane trees.
		/// Hashtable.Add throws if a pack is added twice.
		/// </summary>
		private Hashtable m_hCustomTreeNodes;
		private Hashtable m_hFavoriteTreeNodes;
		private Hashtable m_hScheduledTreeNodes;
		private Hashtable m_hOptionsTreeNodes;
		private Hashtable m_hHelpTreeNodes;
		/// <summary>
		/// Last selected node per [pack index, pane index]. Pane changes restore the selection from
		/// here, and SetSelectedNode plus back/forward write to it.
		/// </summary>
		private TreeNode[,] m_aRPSelectedNodes;
		/// <summary>
		/// Last selected node per pane while "All products" is chosen, used in place of a pack row
		/// of m_aRPSelectedNodes.
		/// </summary>
		private TreeNode[] m_aAllSelectedNodes = new TreeNode[c_TotalPanes];
		/// <summary>
		/// Last pane shown for each combo item. It is sized for the pack count plus one, so the
		/// extra last slot belongs to the "All products" item, whose combo index equals the pack
		/// count.
		/// </summary>
		private int[] m_iLastPaneSelected;

		/// <summary>The load rp form instance.</summary>
		private LoadReportPackForm m_LoadReportPackForm;
		/// <summary>
		/// True while LoadMainPlugin runs. AddCustomNode and AddFavoriteNode then do not move the
		/// selection, and MainForm_FormClosing cancels the close.
		/// </summary>
		internal bool m_bLoadingInAction = false;

		#region standard toolbar variables
		/// <summary>
		/// Set by back and forward while they reapply a history entry, so the selection events this
		/// triggers are not recorded as new history.
		/// </summary>
		private bool _HistoryChange = false;
		/// <summary>
		/// HistoryEntry items in visit order. _HistoryPosition is the index of the current entry
		/// and is -1 while the list is empty.
		/// </summary>
		private ArrayList _History = new ArrayList();
		private int _HistoryPosition = -1;
		// image file names, in the order of imageListMain
		ArrayList	m_alImageNames	= new ArrayList();		
		#endregion

		/// <summary>
		/// Image list shared by all six trees and the menu bar. Plug-in icons and files loaded by
		/// GetImageIndex are appended to it, and node and menu ImageIndex values point into it, so
		/// images are never removed from it here.
		/// </summary>
		protected internal System.Windows.Forms.ImageList imageListMain;
		/// <summary>
		/// Holds the designer toolbar images followed by the images of the current context toolbar.
		/// </summary>
		private System.Windows.Forms.ImageList imageListToolbar;
		private System.Windows.Forms.StatusBarPanel statusBarPanel1;
		private System.Windows.Forms.StatusBarPanel statusBarPanel2;
		internal System.Windows.Forms.StatusBar statusBarMain;
		private System.Windows.Forms.Panel panelBase;
		public System.Windows.Forms.Panel panelPlugin;
		private TD.SandDock.SandDockManager sandDockManager;
		private TD.SandDock.DockContainer dockContainer;
		private TD.SandDock.DockableWindow dockableWindow;
		private TD.SandBar.SandBarManager sandBarManager;
		private TD.SandBar.ToolBarContainer leftSandBarDock;
		private TD.SandBar.ToolBarContainer rightSandBarDock;
		private TD.SandBar.ToolBarContainer bottomSandBarDock;
		private TD.SandBar.ToolBarContainer topSandBarDock;
		private TD.SandBar.MenuBar menuBar;
		private TD.SandBar.ToolBar toolBarMain;
		private TD.Eyefinder.HeaderControl hcProductSelection;
		private System.Windows.Forms.ComboBox cmbProductSelection;
		private TD.Eyefinder.NavigationPane paneHelp;
		private TD.Eyefinder.NavigationPane paneOptions;
		private TD.Eyefinder.NavigationPane paneScheduledReports;
		internal TD.Eyefinder.NavigationPane paneCustomReports;
		internal TD.Eyefinder.NavigationPane paneDefaultReports;
		private TD.Eyefinder.NavigationPane paneFavoriteReports;
		/// <summary>
		/// The default, custom or favorite tree currently in use. The shared MouseUp, KeyDown and
		/// AfterSelect handlers and LoadNode act on this field, not on the event sender.
		/// </summary>
		internal System.Windows.Forms.TreeView currentTreeView;
		private System.Windows.Forms.TreeView toolsTreeFavorite;
		internal System.Windows.Forms.TreeView toolsTreeDefault;
		internal System.Windows.Forms.TreeView toolsTreeCustom;
		private System.Windows.Forms.TreeView toolsTreeScheduled;
		private System.Windows.Forms.TreeView toolsTreeOptions;
		private System.Windows.Forms.TreeView toolsTreeHelp;
		internal TD.Eyefinder.NavigationBar barReports;
		private TD.SandBar.ButtonItem tbtnToolsTree;
		private TD.SandBar.ButtonItem tbtnUp;
		private TD.SandBar.ButtonItem tbtnForward;
		private TD.SandBar.ButtonItem tbtnBack;
		private System.Windows.Forms.Timer timerClearCRResources;

        private TreeNode lastRunReportId;
		private System.ComponentModel.IContainer components;
		#region constructor

		/// <summary>
		/// Main form constructor.
		/// </summary>
		/// <param name="sSelectedPluginId"></param>
		private MainForm(string sSelectedPluginId)
		{
			// Any failure other than a missing file is only logged, so the form can still open
			// with partly built trees and menus.
			try
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Selected plugin ID={0}", sSelectedPluginId);
				this.languageId = "";
				// The language comes from the chosen pack, or from the first configured pack when
				// no pack was named on the command line. The thread UI culture is set before
				// InitializeComponent, because ApplyResources reads the current UI culture when it
				// loads the localized texts.
				if (sSelectedPluginId!=null && sSelectedPluginId!="")
				{
					this.languageId = reporterTORLETRA.Config.GetReportPackLanguage(sSelectedPluginId);
					sSelectedPlugin = sSelectedPluginId;
				}
				else 
				{
					// With no id given, sSelectedPlugin stays null or empty. No pack id matches it
					// in LoadToolsConfiguration, so pack index 0 is loaded and selected.
					this.languageId = reporterTORLETRA.Config.GetReportPackLanguage(reporterTORLETRA.Config.ReportPackIds[0]);
					sSelectedPlugin = sSelectedPluginId;
				}
				System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo( GetCultureName(this.languageId));
                
				InitializeComponent();
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation,"InitializeComponent() invoked successfully.");

				m_resStrings	= new ResStrings(true, this.languageId);
				m_resStrings.SetModule("General");

				// Read right after InitializeComponent, while only the four designer buttons
				// exist, so this captures the count of fixed toolbar items.
				m_nDefaultBtnCnt	= toolBarMain.Items.Count;

				// Gives the communication object a reference back to this form before
				// LoadToolsConfiguration adds any plug-ins through it.
				frameworkComm.formMain = this;
				// Builds the menus, loads the common plug-ins, starts the update check, loads the
				// chosen pack and selects it in the combo box, which fills the trees.
				LoadToolsConfiguration(sSelectedPlugin);

				// Cleared after loading so the first user selection is not mistaken for a nested
				// event.
				m_bToolEvent = false;
				sSelectedPlugin = sSelectedPluginId;			
			}
			catch (FileNotFoundException fileNotFoundEx)
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, fileNotFoundEx.Message);
				// A missing file is rethrown with the same message so that Main can show it to the
				// user and exit, instead of opening a half-built window.
				throw new System.IO.FileNotFoundException(fileNotFoundEx.Message);
			}
			catch (Exception ex)
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
			}
		}
		#endregion
		#region Public interface
		/// <summary>
		/// Records a node as the selection of the default pane, both for the given pack and for
		/// "All products". If the id is not found, GetMainPluginIndex returns -1, the array write
		/// throws and the error is only logged, so neither slot changes.
		/// </summary>
		public void SetDefaultSelectedNode(TreeNode defaultNode, string sMainPluginId)
		{
			try
			{
				m_aRPSelectedNodes[GetMainPluginIndex(sMainPluginId), c_DefaultTree] = defaultNode;
				m_aAllSelectedNodes[c_DefaultTree] = defaultNode;
			}
			catch (Exception ex)
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
			}
		}
		/// <summary>
		/// Matches an entry with or without the ":" not-loaded prefix, so it works before and after
		/// a pack is loaded. For example "abc" finds ":abc" or "abc" and returns its index. It
		/// returns -1 when no pack matches.
		/// </summary>
		private int GetMainPluginIndex(string sMainPluginId)
		{
			string	sPluginId = ":" + sMainPluginId;
			for (int i = 0; i < m_saMainPluginIds.Length; i++)
			{
				if ((sPluginId.Equals(m_saMainPluginIds[i])) || (sMainPluginId.Equals(m_saMainPluginIds[i]))) return i;
			}
			return  -1;
		}
		/// <summary>
		/// Gets the image index. If we are on Default pane it won't use
		/// PluginImages object to save memory otherwise we keep searching for the
		/// association between sValue variable and its actual image file in 'Images' folder.
		/// </summary>
		/// <param name="pi"> Object containing a list of all images.</param>
		/// <param name="sValue">Test image name</param>
		/// <returns>If failed will return -1.</returns>
		public int GetImageIndex(PluginImages pi, string sValue)
		{
			// When pi is given, sValue is an image key that PluginImages turns into a file path;
			// otherwise sValue is already a path. m_alImageNames runs in parallel with
			// imageListMain, so a path's position in that list is its image index, and each file
			// is loaded once. On any failure, such as a missing file, -1 is returned and logged.
			try
			{
				if(pi!=null)
					sValue = pi.GetImageFile(sValue);
				if (!m_alImageNames.Contains(sValue))
				{
					// Backslashes are turned into the platform's directory separator, because
					// configured paths are built with "\\".
					Image img = Image.FromFile(sValue.Replace('\\', Path.DirectorySeparatorChar));
					// Plug-in icons are added to imageListMain without a name; their places are kept
					// empty here, so a name's position stays its image's index.
					while (m_alImageNames.Count < imageListMain.Images.Count) m_alImageNames.Add(null);
					// Worked case: imageListMain holds 3 images and the name list holds one entry.
					// Two null slots are added for the unnamed icons, the new path goes to slot 3
					// and its image to index 3, so 3 is returned.
					m_alImageNames.Add(sValue);
					imageListMain.Images.Add(img);
				}
  				// For a path seen before, this returns the slot from its first load.
  				return (m_alImageNames.IndexOf(sValue));
			}
			catch (Exception ex)
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
				return -1;
			}
		}		
		/// <summary>
		/// The stored control is shown in panelPlugin by the node-loading methods after they send
		/// their page request.
		/// </summary>
		public void SetPanelControl(UserControl panelControl)
		{
			m_ctrlPanel = panelControl;
		}
		public void SetIPlugin(IPlugin plugin)
		{
			m_IPlugin = plugin;
		}
		#endregion Public interface
		/// <summary>
		/// Turns a pane index back into its pane for history navigation and the combo handler. Any
		/// value outside 0 to 5 gives null.
		/// </summary>
		private TD.Eyefinder.NavigationPane GetNavigationPane(int iPaneIndex)
		{
			switch (iPaneIndex)
			{
				case c_DefaultTree:		return paneDefaultReports;
				case c_CustomTree:		return paneCustomReports;
				case c_FavoritesTree:	return paneFavoriteReports;
				case c_ScheduledTree:	return paneScheduledReports;
				case c_OptionsTree:		return paneOptions;
				case c_HelpTree:		return paneHelp;
				default:				return null;
			}
		}
		/// <summary>
		/// Suppresses redrawing of all six trees during bulk changes. Every caller pairs it with
		/// EndUpdateAllTrees in a finally block, so the trees repaint even after an error.
		/// </summary>
		private void BeginUpdateAllTrees()
		{
			toolsTreeDefault.BeginUpdate();
			toolsTreeCustom.BeginUpdate();
			toolsTreeFavorite.BeginUpdate();
			toolsTreeScheduled.BeginUpdate();
			toolsTreeOptions.BeginUpdate();
			toolsTreeHelp.BeginUpdate();
		}
		private void EndUpdateAllTrees()
		{
			toolsTreeDefault.EndUpdate();
			toolsTreeCustom.EndUpdate();
			toolsTreeFavorite.EndUpdate();
			toolsTreeScheduled.EndUpdate();
			toolsTreeOptions.EndUpdate();
			toolsTreeHelp.EndUpdate();
		}
		/// <summary>Maps a report pack language id to a culture name, "en" by default</summary>
		public static string GetCultureName(string id)
		{
			string sCulture = "en";
			// Matching is case-sensitive and covers only the listed ids, so "Fr" gives "fr" while
			// "fr" or an unknown id falls back to "en".
			switch (id)
			{
				case "De":	sCulture = "de";
					break;
				case "En":	sCulture = "en";
					break;
				case "Fr":	sCulture = "fr";
					break;
				case "Ja":	sCulture = "ja";
					break;
				case "Ru":	sCulture = "ru";
					break;
				case "It":	sCulture = "it";
					break;
				case "Es":	sCulture = "es";
					break;
			}
			return sCulture;
		}
		#region Form Members
		private void MainForm_Load(object sender, System.EventArgs e)
		{
		
		}
		/// <summary>
		/// components owns the image lists, the toolbar manager and the timer created in
		/// InitializeComponent, so disposing it releases them together with the form.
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

		/// <summary>
		/// Designer-generated layout. It builds the six panes (each holding one tree that uses
		/// imageListMain), the product combo box inside a dock window, the menu bar, the toolbar
		/// with its four fixed buttons, and the event wiring. Texts and sizes come from resources
		/// under the UI culture set beforehand. The favorites pane selected here is replaced by the
		/// default pane at the end of LoadToolsConfiguration.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.imageListMain = new System.Windows.Forms.ImageList(this.components);
            this.statusBarPanel1 = new System.Windows.Forms.StatusBarPanel();
            this.statusBarPanel2 = new System.Windows.Forms.StatusBarPanel();
            this.statusBarMain = new System.Windows.Forms.StatusBar();
            this.imageListToolbar = new System.Windows.Forms.ImageList(this.components);
            this.panelPlugin = new System.Windows.Forms.Panel();
            this.dockContainer = new TD.SandDock.DockContainer();
            this.dockableWindow = new TD.SandDock.DockableWindow();
            this.barReports = new TD.Eyefinder.NavigationBar();
            this.paneHelp = new TD.Eyefinder.NavigationPane();
            this.toolsTreeHelp = new System.Windows.Forms.TreeView();
            this.paneOptions = new TD.Eyefinder.NavigationPane();
            this.toolsTreeOptions = new System.Windows.Forms.TreeView();
            this.paneScheduledReports = new TD.Eyefinder.NavigationPane();
            this.toolsTreeScheduled = new System.Windows.Forms.TreeView();
            this.paneCustomReports = new TD.Eyefinder.NavigationPane();
            this.toolsTreeCustom = new System.Windows.Forms.TreeView();
            this.paneDefaultReports = new TD.Eyefinder.NavigationPane();
            this.toolsTreeDefault = new System.Windows.Forms.TreeView();
            this.paneFavoriteReports = new TD.Eyefinder.NavigationPane();
            this.toolsTreeFavorite = new System.Windows.Forms.TreeView();
            this.hcProductSelection = new TD.Eyefinder.HeaderControl();
            this.cmbProductSelection = new System.Windows.Forms.ComboBox();
            this.sandDockManager = new TD.SandDock.SandDockManager();
            this.panelBase = new System.Windows.Forms.Panel();
            this.sandBarManager = new TD.SandBar.SandBarManager(this.components);
            this.leftSandBarDock = new TD.SandBar.ToolBarContainer();
            this.rightSandBarDock = new TD.SandBar.ToolBarContainer();
            this.bottomSandBarDock = new TD.SandBar.ToolBarContainer();
            this.topSandBarDock = new TD.SandBar.ToolBarContainer();
            this.menuBar = new TD.SandBar.MenuBar();
            this.toolBarMain = new TD.SandBar.ToolBar();
            this.tbtnBack = new TD.SandBar.ButtonItem();
            this.tbtnForward = new TD.SandBar.ButtonItem();
            this.tbtnUp = new TD.SandBar.ButtonItem();
            this.tbtnToolsTree = new TD.SandBar.ButtonItem();
            this.timerClearCRResources = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel2)).BeginInit();
            this.dockContainer.SuspendLayout();
            this.dockableWindow.SuspendLayout();
            this.barReports.SuspendLayout();
            this.paneHelp.SuspendLayout();
            this.paneOptions.SuspendLayout();
            this.paneScheduledReports.SuspendLayout();
            this.paneCustomReports.SuspendLayout();
            this.paneDefaultReports.SuspendLayout();
            this.paneFavoriteReports.SuspendLayout();
            this.hcProductSelection.SuspendLayout();
            this.panelBase.SuspendLayout();
            this.topSandBarDock.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageListMain
            // 
            this.imageListMain.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            resources.ApplyResources(this.imageListMain, "imageListMain");
            this.imageListMain.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // statusBarPanel1
            // 
            resources.ApplyResources(this.statusBarPanel1, "statusBarPanel1");
            // 
            // statusBarPanel2
            // 
            this.statusBarPanel2.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            resources.ApplyResources(this.statusBarPanel2, "statusBarPanel2");
            // 
            // statusBarMain
            // 
            resources.ApplyResources(this.statusBarMain, "statusBarMain");
            this.statusBarMain.Name = "statusBarMain";
            this.statusBarMain.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.statusBarPanel1,
            this.statusBarPanel2});
            this.statusBarMain.ShowPanels = true;
            // 
            // imageListToolbar
            // 
            this.imageListToolbar.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            resources.ApplyResources(this.imageListToolbar, "imageListToolbar");
            this.imageListToolbar.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // panelPlugin
            // 
            this.panelPlugin.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.panelPlugin, "panelPlugin");
            this.panelPlugin.Name = "panelPlugin";
            // 
            // dockContainer
            // 
            this.dockContainer.ContentSize = 250;
            this.dockContainer.Controls.Add(this.dockableWindow);
            resources.ApplyResources(this.dockContainer, "dockContainer");
            this.dockContainer.LayoutSystem = new TD.SandDock.SplitLayoutSystem(new System.Drawing.SizeF(250F, 457F), System.Windows.Forms.Orientation.Horizontal, new TD.SandDock.LayoutSystemBase[] {
                        new TD.SandDock.ControlLayoutSystem(new System.Drawing.SizeF(250F, 457F), new TD.SandDock.DockControl[] {
                                this.dockableWindow}, this.dockableWindow)});
            this.dockContainer.Manager = this.sandDockManager;
            this.dockContainer.Name = "dockContainer";
            // 
            // dockableWindow
            // 
            resources.ApplyResources(this.dockableWindow, "dockableWindow");
            this.dockableWindow.AllowClose = false;
            this.dockableWindow.BorderStyle = TD.SandDock.Rendering.BorderStyle.FlatThin;
            this.dockableWindow.Controls.Add(this.barReports);
            this.dockableWindow.Controls.Add(this.hcProductSelection);
            this.dockableWindow.Guid = new System.Guid("245e9bc1-28fe-4e18-af22-ec9877d981f2");
            this.dockableWindow.Name = "dockableWindow";
            this.dockableWindow.ShowOptions = false;
            // 
            // barReports
            // 
            this.barReports.Controls.Add(this.paneHelp);
            this.barReports.Controls.Add(this.paneOptions);
            this.barReports.Controls.Add(this.paneScheduledReports);
            this.barReports.Controls.Add(this.paneCustomReports);
            this.barReports.Controls.Add(this.paneDefaultReports);
            this.barReports.Controls.Add(this.paneFavoriteReports);
            this.barReports.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.barReports, "barReports");
            this.barReports.DrawActionsButton = false;
            this.barReports.HeaderFont = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.barReports.Name = "barReports";
            this.barReports.PaneFont = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.barReports.SelectedPane = this.paneFavoriteReports;
            this.barReports.ShowPanes = 6;
            this.barReports.SelectedPaneChanged += new System.EventHandler(this.barReports_SelectedPaneChanged);
            // 
            // paneHelp
            // 
            this.paneHelp.Controls.Add(this.toolsTreeHelp);
            this.paneHelp.Cursor = System.Windows.Forms.Cursors.Default;
            this.paneHelp.LargeImage = ((System.Drawing.Image)(resources.GetObject("paneHelp.LargeImage")));
            resources.ApplyResources(this.paneHelp, "paneHelp");
            this.paneHelp.Name = "paneHelp";
            this.paneHelp.SmallImage = ((System.Drawing.Image)(resources.GetObject("paneHelp.SmallImage")));
            // 
            // toolsTreeHelp
            // 
            resources.ApplyResources(this.toolsTreeHelp, "toolsTreeHelp");
            this.toolsTreeHelp.ImageList = this.imageListMain;
            this.toolsTreeHelp.ItemHeight = 16;
            this.toolsTreeHelp.Name = "toolsTreeHelp";
            // 
            // paneOptions
            // 
            this.paneOptions.Controls.Add(this.toolsTreeOptions);
            this.paneOptions.Cursor = System.Windows.Forms.Cursors.Default;
            this.paneOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("paneOptions.LargeImage")));
            resources.ApplyResources(this.paneOptions, "paneOptions");
            this.paneOptions.Name = "paneOptions";
            this.paneOptions.SmallImage = ((System.Drawing.Image)(resources.GetObject("paneOptions.SmallImage")));
            // 
            // toolsTreeOptions
            // 
            resources.ApplyResources(this.toolsTreeOptions, "toolsTreeOptions");
            this.toolsTreeOptions.ImageList = this.imageListMain;
            this.toolsTreeOptions.ItemHeight = 18;
            this.toolsTreeOptions.Name = "toolsTreeOptions";
            this.toolsTreeOptions.KeyDown += new System.Windows.Forms.KeyEventHandler(this.toolsTreeOptions_KeyDown);
            // 
            // paneScheduledReports
            // 
            this.paneScheduledReports.Controls.Add(this.toolsTreeScheduled);
            this.paneScheduledReports.Cursor = System.Windows.Forms.Cursors.Default;
            this.paneScheduledReports.LargeImage = ((System.Drawing.Image)(resources.GetObject("paneScheduledReports.LargeImage")));
            resources.ApplyResources(this.paneScheduledReports, "paneScheduledReports");
            this.paneScheduledReports.Name = "paneScheduledReports";
            this.paneScheduledReports.SmallImage = ((System.Drawing.Image)(resources.GetObject("paneScheduledReports.SmallImage")));
            // 
            // toolsTreeScheduled
            // 
            resources.ApplyResources(this.toolsTreeScheduled, "toolsTreeScheduled");
            this.toolsTreeScheduled.ImageList = this.imageListMain;
            this.toolsTreeScheduled.ItemHeight = 16;
            this.toolsTreeScheduled.Name = "toolsTreeScheduled";
            // 
            // paneCustomReports
            // 
            this.paneCustomReports.Controls.Add(this.toolsTreeCustom);
            this.paneCustomReports.Cursor = System.Windows.Forms.Cursors.Default;
            this.paneCustomReports.LargeImage = ((System.Drawing.Image)(resources.GetObject("paneCustomReports.LargeImage")));
            resources.ApplyResources(this.paneCustomReports, "paneCustomReports");
            this.paneCustomReports.Name = "paneCustomReports";
            this.paneCustomReports.SmallImage = ((System.Drawing.Image)(resources.GetObject("paneCustomReports.SmallImage")));
            // 
            // toolsTreeCustom
            // 
            resources.ApplyResources(this.toolsTreeCustom, "toolsTreeCustom");
            this.toolsTreeCustom.ImageList = this.imageListMain;
            this.toolsTreeCustom.ItemHeight = 16;
            this.toolsTreeCustom.Name = "toolsTreeCustom";
            // 
            // paneDefaultReports
            // 
            this.paneDefaultReports.Controls.Add(this.toolsTreeDefault);
            this.paneDefaultReports.Cursor = System.Windows.Forms.Cursors.Default;
            this.paneDefaultReports.LargeImage = ((System.Drawing.Image)(resources.GetObject("paneDefaultReports.LargeImage")));
            resources.ApplyResources(this.paneDefaultReports, "paneDefaultReports");
            this.paneDefaultReports.Name = "paneDefaultReports";
            this.paneDefaultReports.SmallImage = ((System.Drawing.Image)(resources.GetObject("paneDefaultReports.SmallImage")));
            // 
            // toolsTreeDefault
            // 
            resources.ApplyResources(this.toolsTreeDefault, "toolsTreeDefault");
            this.toolsTreeDefault.ImageList = this.imageListMain;
            this.toolsTreeDefault.ItemHeight = 16;
            this.toolsTreeDefault.Name = "toolsTreeDefault";
            // 
            // paneFavoriteReports
            // 
            this.paneFavoriteReports.Controls.Add(this.toolsTreeFavorite);
            this.paneFavoriteReports.Cursor = System.Windows.Forms.Cursors.Default;
            this.paneFavoriteReports.LargeImage = ((System.Drawing.Image)(resources.GetObject("paneFavoriteReports.LargeImage")));
            resources.ApplyResources(this.paneFavoriteReports, "paneFavoriteReports");
            this.paneFavoriteReports.Name = "paneFavoriteReports";
            this.paneFavoriteReports.SmallImage = ((System.Drawing.Image)(resources.GetObject("paneFavoriteReports.SmallImage")));
            // 
            // toolsTreeFavorite
            // 
            resources.ApplyResources(this.toolsTreeFavorite, "toolsTreeFavorite");
            this.toolsTreeFavorite.ImageList = this.imageListMain;
            this.toolsTreeFavorite.ItemHeight = 16;
            this.toolsTreeFavorite.Name = "toolsTreeFavorite";
            // 
            // hcProductSelection
            // 
            this.hcProductSelection.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.hcProductSelection.Controls.Add(this.cmbProductSelection);
            resources.ApplyResources(this.hcProductSelection, "hcProductSelection");
            this.hcProductSelection.HeaderFont = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.hcProductSelection.Name = "hcProductSelection";
            // 
            // cmbProductSelection
            // 
            resources.ApplyResources(this.cmbProductSelection, "cmbProductSelection");
            this.cmbProductSelection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbProductSelection.Name = "cmbProductSelection";
            this.cmbProductSelection.SelectedIndexChanged += new System.EventHandler(this.cmbProductSelection_SelectedIndexChanged);
            // 
            // sandDockManager
            // 
            this.sandDockManager.DockSystemContainer = this.panelBase;
            this.sandDockManager.OwnerForm = this;
            // 
            // panelBase
            // 
            this.panelBase.BackColor = System.Drawing.SystemColors.ActiveBorder;
            this.panelBase.Controls.Add(this.panelPlugin);
            this.panelBase.Controls.Add(this.dockContainer);
            resources.ApplyResources(this.panelBase, "panelBase");
            this.panelBase.Name = "panelBase";
            // 
            // sandBarManager
            // 
            this.sandBarManager.EnableContextMenu = false;
            this.sandBarManager.OwnerForm = this;
            // 
            // leftSandBarDock
            // 
            resources.ApplyResources(this.leftSandBarDock, "leftSandBarDock");
            this.leftSandBarDock.Guid = new System.Guid("722c0a22-71d5-49c2-8339-3f5256d4ab31");
            this.leftSandBarDock.Manager = this.sandBarManager;
            this.leftSandBarDock.Name = "leftSandBarDock";
            // 
            // rightSandBarDock
            // 
            resources.ApplyResources(this.rightSandBarDock, "rightSandBarDock");
            this.rightSandBarDock.Guid = new System.Guid("7fedc5cf-e3d2-45f2-afcf-f322bc86cea0");
            this.rightSandBarDock.Manager = this.sandBarManager;
            this.rightSandBarDock.Name = "rightSandBarDock";
            // 
            // bottomSandBarDock
            // 
            resources.ApplyResources(this.bottomSandBarDock, "bottomSandBarDock");
            this.bottomSandBarDock.Guid = new System.Guid("34c053af-bc50-492e-a0cc-cdd8380c4eba");
            this.bottomSandBarDock.Manager = this.sandBarManager;
            this.bottomSandBarDock.Name = "bottomSandBarDock";
            // 
            // topSandBarDock
            // 
            this.topSandBarDock.Controls.Add(this.menuBar);
            this.topSandBarDock.Controls.Add(this.toolBarMain);
            resources.ApplyResources(this.topSandBarDock, "topSandBarDock");
            this.topSandBarDock.Guid = new System.Guid("7ad74d80-b77a-4866-9f70-31570de66169");
            this.topSandBarDock.Manager = this.sandBarManager;
            this.topSandBarDock.Name = "topSandBarDock";
            // 
            // menuBar
            // 
            this.menuBar.Guid = new System.Guid("d817738f-54c3-4a0a-b57b-ad075723dc28");
            this.menuBar.ImageList = this.imageListMain;
            resources.ApplyResources(this.menuBar, "menuBar");
            this.menuBar.Movable = false;
            this.menuBar.Name = "menuBar";
            this.menuBar.OwnerForm = this;
            this.menuBar.ShowMdiSystemMenu = false;
            // 
            // toolBarMain
            // 
            this.toolBarMain.AddRemoveButtonsVisible = false;
            this.toolBarMain.DockLine = 1;
            this.toolBarMain.Guid = new System.Guid("a419552a-f494-4369-bb16-e0ec72fd4483");
            this.toolBarMain.ImageList = this.imageListToolbar;
            this.toolBarMain.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
            this.tbtnBack,
            this.tbtnForward,
            this.tbtnUp,
            this.tbtnToolsTree});
            resources.ApplyResources(this.toolBarMain, "toolBarMain");
            this.toolBarMain.Movable = false;
            this.toolBarMain.Name = "toolBarMain";
            this.toolBarMain.ButtonClick += new TD.SandBar.ToolBar.ButtonClickEventHandler(this.toolBarMain_ButtonClick);
            // 
            // tbtnBack
            // 
            this.tbtnBack.Icon = ((System.Drawing.Icon)(resources.GetObject("tbtnBack.Icon")));
            this.tbtnBack.Tag = "tbtnBack";
            resources.ApplyResources(this.tbtnBack, "tbtnBack");
            this.tbtnBack.Activate += new System.EventHandler(this.tbtnBack_Activate);
            // 
            // tbtnForward
            // 
            this.tbtnForward.Icon = ((System.Drawing.Icon)(resources.GetObject("tbtnForward.Icon")));
            this.tbtnForward.Tag = "tbtnForward";
            resources.ApplyResources(this.tbtnForward, "tbtnForward");
            this.tbtnForward.Activate += new System.EventHandler(this.tbtnForward_Activate);
            // 
            // tbtnUp
            // 
            this.tbtnUp.Icon = ((System.Drawing.Icon)(resources.GetObject("tbtnUp.Icon")));
            this.tbtnUp.Tag = "tbtnUp";
            resources.ApplyResources(this.tbtnUp, "tbtnUp");
            this.tbtnUp.Activate += new System.EventHandler(this.tbtnUp_Activate);
            // 
            // tbtnToolsTree
            // 
            this.tbtnToolsTree.Icon = ((System.Drawing.Icon)(resources.GetObject("tbtnToolsTree.Icon")));
            this.tbtnToolsTree.Tag = "tbtnToolsTree";
            resources.ApplyResources(this.tbtnToolsTree, "tbtnToolsTree");
            this.tbtnToolsTree.Activate += new System.EventHandler(this.tbtnToolsTree_Activate);
            // 
            // timerClearCRResources
            // 
            this.timerClearCRResources.Interval = 60000;
            this.timerClearCRResources.Tick += new System.EventHandler(this.timerClearCRResources_Tick);
            // 
            // MainForm
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.panelBase);
            this.Controls.Add(this.statusBarMain);
            this.Controls.Add(this.leftSandBarDock);
            this.Controls.Add(this.rightSandBarDock);
            this.Controls.Add(this.bottomSandBarDock);
            this.Controls.Add(this.topSandBarDock);
            this.Name = "MainForm";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel2)).EndInit();
            this.dockContainer.ResumeLayout(false);
            this.dockableWindow.ResumeLayout(false);
            this.barReports.ResumeLayout(false);
            this.paneHelp.ResumeLayout(false);
            this.paneOptions.ResumeLayout(false);
            this.paneScheduledReports.ResumeLayout(false);
            this.paneCustomReports.ResumeLayout(false);
            this.paneDefaultReports.ResumeLayout(false);
            this.paneFavoriteReports.ResumeLayout(false);
            this.hcProductSelection.ResumeLayout(false);
            this.panelBase.ResumeLayout(false);
            this.topSandBarDock.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion Form Members

		/// <summary>
		/// Checks the compatibility for reportpacks.
		/// </summary>
		/// <returns></returns>
		private ArrayList CompatibilityChecker()
		{
			// Checks every configured pack and collects the ids that CheckCompatibilityRP rejects.
			// A dialog lists them only when there is at least one. For example, 1 incompatible
			// pack out of 3 shows the list with ShowWarning false, and 3 out of 3 sets it true.
			string[]	rpIds	= new string[reporterTORLETRA.Config.ReportPackIds.Length];

			reporterTORLETRA.Config.ReportPackIds.CopyTo(rpIds, 0);
			reporterTORLETRA.Framework	rcframework	= new reporterTORLETRA.Framework(reporterTORLETRA.Config.FrameConfigFile);

			ArrayList				alIncompatibleRPs	= new ArrayList();

			foreach(string productId in rpIds)
			{
				bool bCompatible=CheckCompatibilityRP(rcframework,productId);
				if(!bCompatible)
					alIncompatibleRPs.Add(productId);
			}
			if(alIncompatibleRPs.Count>0)
			{
				CompatibilityChecker compatibilitycheckers=new CompatibilityChecker();
				// ShowWarning is set only when every configured pack is incompatible.
				compatibilitycheckers.ShowWarning=(alIncompatibleRPs.Count== reporterTORLETRA.Config.ReportPackIds.Length);
				compatibilitycheckers.RpIdList=alIncompatibleRPs;
				compatibilitycheckers.ShowDialog();
			}
			
			return alIncompatibleRPs;
		}

		/// <summary>
		///  Checks the compatibility. Returns false if the main report pack assembly
		///  targets a 1.x runtime, true otherwise
		/// </summary>
		/// <param name="rcframework">Rcframework used to interact with the config xml file.</param>
		/// <param name="productId">The current product id.</param>
		/// <returns></returns>
		private bool CheckCompatibilityRP(reporterTORLETRA.Framework rcframework,string productId)
		{
			bool bCompatible=true;
			LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "<< Start checking the compatibility for report pack :"+productId);

			// The shared framework object is pointed at this pack's own configuration file before
			// the pack's tool is looked up in it.
			reporterTORLETRA.PluginConfig            pcRP			= new reporterTORLETRA.PluginConfig(productId);
			rcframework.SetXMLFileName(pcRP.PluginFramework);
			reporterTORLETRA.FxTool				toolCRMain		= rcframework.MainPlugin;
			reporterTORLETRA.FxTool				toolMain		= toolCRMain.FindTool(productId);			
			reporterTORLETRA.FxTool				treeToolMain	= toolMain.GetFirstChildTool();

			// Walks the pack's child tools up to the first one whose id starts with "app", which
			// is treated as the pack's main plug-in.
			while ((treeToolMain!=null) && (!treeToolMain.GetProperty("id").StartsWith("app")))
			{
				treeToolMain = treeToolMain.GetNextChildTool();
			}
			if(treeToolMain!=null)
			{
			string				dllFileMainPlugin	= treeToolMain.GetProperty("dll");
			string				sLibraryMainPlugin	= (pcRP.PluginFolder + "\\" + dllFileMainPlugin);
		
			// A reflection-only load reads the assembly's metadata without running its code. An
			// ImageRuntimeVersion starting with "v1." marks the pack as incompatible. Load errors
			// are not caught here and reach the caller.
			System.Reflection.Assembly assemblymainplugin=System.Reflection.Assembly.ReflectionOnlyLoadFrom(sLibraryMainPlugin);
			string strRuntimeVersion = assemblymainplugin.ImageRuntimeVersion;
			if(strRuntimeVersion.ToLower().StartsWith("v1."))
				bCompatible=false;
			}
			else
			{
				// A pack without an "app" child is treated as compatible and only logged as a
				// warning.
				bCompatible=true;
				LANDETROLog.LogEntry(LANDETROLogType.gfilogWarning, "Couldn't get the main report pack dll");
			}
			return bCompatible;
		}


		/// <summary>
		/// Loads the tools configuration.
		/// </summary>
		/// <param name="sSelectedPluginId"></param>
		private void LoadToolsConfiguration(string sSelectedPluginId)
		{
			LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "<< Loading tools...");
			
			// Reads the main framework configuration, which supplies the top-level menus and the
			// common plug-ins.
			reporterTORLETRA.Framework	    torletraFramework			= new reporterTORLETRA.Framework(reporterTORLETRA.Config.FrameConfigFile);
			reporterTORLETRA.FrameworkSettings settings				= new FrameworkSettings();

			// Restores the saved dock window size and visible pane count, or keeps the tools tree
			// window closed when it was closed at the last exit.
			if (settings.DockWindowShow)
			{
				dockContainer.Size = new Size(settings.DockWindowWidth+4, settings.DockWindowHeight+16);
				barReports.ShowPanes = settings.DockWindowShowPanes;
			}
			else dockableWindow.Close();
			// Trees stay frozen until the finally block, even if loading fails part way.
			BeginUpdateAllTrees();
			try
			{
				#region Load top level menus
				reporterTORLETRA.FxMenu topMenu = torletraFramework.MainMenu.GetFirstChildMenu();
				
				string strTrans = "";
				string strText  = "";
				ResStrings res = new ResStrings(true, this.languageId);
				res.SetModule("Translations");
				while (topMenu!=null)
				{
					// The caption is the translation of translationId when it exists and resolves,
					// otherwise the configured caption. The translation id is kept in Tag so
					// UpdateLanguageMainForm can translate the menu again after a language change.
					strTrans = topMenu.GetProperty("translationId");
					if (strTrans != null)
						strText = res.GetString(strTrans);
					else
						strText = topMenu.GetProperty("caption");
					if (strText == null)
						strText = topMenu.GetProperty("caption");
				   
					MenuBarItem mb = new MenuBarItem();
					mb.Text = strText;                  
					mb.Tag = strTrans;
					menuBar.Items.Add(mb);
					// Adds the configured sub-menus of this top menu, recursively.
					BuildMainMenu(topMenu, mb.Items);
					topMenu = torletraFramework.MainMenu.GetNextChildMenu();
				}
				#endregion

				// Loads VersionInfo and starts the update-check thread before any pack is loaded.
				// That thread then waits for m_bLoadNewBuildsAvailableDialog, which the finally
				// block sets.
				InitializeCommonPlugins(torletraFramework);

				m_saMainPluginIds		= new string[reporterTORLETRA.Config.ReportPackIds.Length];
				reporterTORLETRA.Config.ReportPackIds.CopyTo(m_saMainPluginIds, 0);
				int 				nProductIdCnt	= m_saMainPluginIds.Length;
				int 				iSelectedPluginId= 0;
				PluginConfig plconfig;
				// For each pack with a product name: add its combo item, mark it not loaded with
				// ":", and merge its own menus into the top-level menu with the same caption. The
				// pack whose id equals the requested one becomes the selected index; otherwise
				// index 0 is used.
				for (int i = 0; i < nProductIdCnt; i++)
				{
					if (sSelectedPluginId==m_saMainPluginIds[i]) iSelectedPluginId=i;
					plconfig			= new PluginConfig(m_saMainPluginIds[i]);
					if (plconfig.ProductName.Length > 0)
					{
						cmbProductSelection.Items.Add(plconfig.ProductName);
						m_saMainPluginIds[i] = ":" + m_saMainPluginIds[i];
						reporterTORLETRA.Framework rpFramework	= new reporterTORLETRA.Framework(plconfig.PluginFramework);
						topMenu					= rpFramework.MainMenu.GetFirstChildMenu();
						while (topMenu!=null)
						{
							string propertycaption=topMenu.GetProperty("caption");							
							foreach(MenuBarItem rootMenuItem in menuBar.Items)
							{
								// Captions are compared without leading or trailing spaces and
								// "&", so "&Tools " matches "Tools".
								if(rootMenuItem.Text.Trim(new char[]{' ','&'})==propertycaption.Trim(new char[]{' ','&'}))
								{
									bool bAlreadyMerged=false;
									// Compares the caption of the pack menu's first child with the
									// items already under the root menu. If it is already there,
									// for instance because two packs declare the same entries, the
									// pack menu is not merged again.
									for(int mm=0;mm<rootMenuItem.Items.Count;mm++)
									{
										string captionProp=topMenu.GetFirstChildMenu().GetProperty("caption").Trim(new char[]{' ','&'});
										if(rootMenuItem.Items[mm].Text.Trim(new char[]{' ','&'})==captionProp)
										{
											bAlreadyMerged=true;
											break;
										}
									}
									if(!bAlreadyMerged)
										BuildMainMenu(topMenu, rootMenuItem.Items);
								}
							}
							topMenu = rpFramework.MainMenu.GetNextChildMenu();
						}
					}
					else 
					{
						LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "Product name NOT found for <" + m_saMainPluginIds[i] + "> reportpack.");
					}
				}
				// Tables start empty and sized for the pack count. Only the selected pack is
				// loaded below; the others stay prefixed with ":" until first chosen.
				m_hDefaultTreeNodes				= new Hashtable(nProductIdCnt);
				m_hCustomTreeNodes				= new Hashtable(nProductIdCnt);
				m_hFavoriteTreeNodes			= new Hashtable(nProductIdCnt);
				m_hScheduledTreeNodes			= new Hashtable(nProductIdCnt);
				m_hOptionsTreeNodes				= new Hashtable(nProductIdCnt);
				m_hHelpTreeNodes				= new Hashtable(nProductIdCnt);
				m_aRPSelectedNodes				= new TreeNode[nProductIdCnt, c_TotalPanes];
				// The extra slot belongs to the "All products" combo item, whose index equals the
				// pack count.
				m_iLastPaneSelected				= new int[nProductIdCnt+1];

				LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "<< Loading selected ReportPack...");
				// The ":" prefix is removed only to look up the configuration; LoadMainPlugin
				// removes it from the array entry once the pack is loaded.
				plconfig						= new PluginConfig(m_saMainPluginIds[iSelectedPluginId].TrimStart(":".ToCharArray()));
				torletraFramework.SetXMLFileName(plconfig.PluginFramework);
				LoadMainPlugin(torletraFramework.MainPlugin, iSelectedPluginId);
				LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "...finished loading ReportPack >>");

				LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Registering common treeview event handlers...");
				// The default, custom and favorite trees share one set of handlers that act on
				// currentTreeView. The scheduled, options and help trees get their own handlers
				// below.
				RegisterTreeViewEvents(toolsTreeDefault);
				RegisterTreeViewEvents(toolsTreeCustom);
				RegisterTreeViewEvents(toolsTreeFavorite);
				RegisterTreeViewsEvents();							

				// "All products" is offered only when every pack uses the same language. It is
				// appended after the pack items, so its index equals the number of pack items.
				if (!HideAllProducts())
				{
					m_sAllProducts = m_resStrings.GetString("IDS_AllProducts");
					cmbProductSelection.Items.Add(m_sAllProducts);
				}

				// initialize selected nodes
				for (int i = 0; i < c_TotalPanes; i++) m_aAllSelectedNodes[i] = m_aRPSelectedNodes[iSelectedPluginId, i];
				// Changing the index raises cmbProductSelection_SelectedIndexChanged, which puts
				// the loaded pack's root nodes into the six trees.
				cmbProductSelection.SelectedIndex = iSelectedPluginId;

				// other standard toolbar settings
				m_nDefaultImagesCnt				= imageListToolbar.Images.Count;
				// Raises barReports_SelectedPaneChanged, which selects and loads the stored
				// default-pane node of the chosen pack.
				barReports.SelectedPane			= paneDefaultReports;

			}
			catch (Exception ex)
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
			}
			finally
			{
				EndUpdateAllTrees();
				// Set even after a failure, so the update thread can stop waiting and show its
				// dialog.
				m_bLoadNewBuildsAvailableDialog = true;
			}
			LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Finished loading tools >>");
		}
		private void RegisterTreeViewEvents(TreeView treeView)
		{
			treeView.MouseUp				+= new System.Windows.Forms.MouseEventHandler(currentTreeView_MouseUp);
			treeView.KeyDown				+= new System.Windows.Forms.KeyEventHandler(currentTreeView_KeyDown);
			treeView.AfterSelect			+= new System.Windows.Forms.TreeViewEventHandler(currentTreeView_AfterSelect);
		}
		/// <summary>
		/// Expands these three trees and wires their own handlers. Each fires only on its own tree,
		/// unlike the shared handlers above.
		/// </summary>
		private void RegisterTreeViewsEvents()
		{
			// Scheduled reports tree
			toolsTreeScheduled.ExpandAll();
			toolsTreeScheduled.MouseUp		+= new System.Windows.Forms.MouseEventHandler(this.toolsTreeScheduled_MouseUp);
			toolsTreeScheduled.AfterSelect	+= new TreeViewEventHandler(this.toolsTreeScheduled_AfterSelect);
			// Options tree
			toolsTreeOptions.ExpandAll();
			toolsTreeOptions.MouseUp		+= new System.Windows.Forms.MouseEventHandler(this.toolsTreeOptions_MouseUp);
			toolsTreeOptions.AfterSelect	+= new TreeViewEventHandler(this.toolsTreeOptions_AfterSelect);
			// Help tree
			toolsTreeHelp.ExpandAll();
			toolsTreeHelp.MouseUp			+= new System.Windows.Forms.MouseEventHandler(this.toolsTreeHelp_MouseUp);
			toolsTreeHelp.AfterSelect		+= new TreeViewEventHandler(this.toolsTreeHelp_AfterSelect);
		}
		
		/// <summary>Loads a common ReportPack in each tab tree control</summary>
		/// <param name="tool">Main plugin ReportPack that could be MDHP, MEFEM...</param>
		/// <param name="iSelectedPluginId">Product index, usually the 0 entry.</param>
		public void LoadMainPlugin(FxTool tool, int iSelectedPluginId)
		{
			try
			{
				// Raised for the whole load and cleared in finally, including on the early returns
				// below.
				m_bLoadingInAction = true;
				// The entry may still carry the ":" prefix; the trimmed id is what the
				// configuration, the plug-ins and the tables use.
				string 				sMainPluginId	    = m_saMainPluginIds[iSelectedPluginId];
				string 				sObjectId			= sMainPluginId.TrimStart(":".ToCharArray());
				FxTool 				toolMain			= tool.FindTool(sObjectId);
				PluginConfig	    pc					= new PluginConfig(sObjectId);
				string	            sPluginImagesFolder	= pc.ImagesFolder + "\\";
				// Resolves image keys such as "TREE_MAIN" to files under the pack's images folder,
				// through the pack's settings file.
				PluginImages		pi					= new PluginImages(pc.SettingsXMLFile, sPluginImagesFolder);


				string 				sVisible			= toolMain.GetProperty("visible");
				// A pack marked invisible returns before anything is built, so its entry keeps the
				// ":" prefix.
				if (sVisible != null && sVisible == "0") return;
				string 				sPluginName			= pc.ProductName;
				string 				sDLL				= toolMain.GetProperty("dll");

				if (sPluginName.Length == 0 || sDLL.Length == 0)
				{
					GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "Plugin name or DLL file is NOT specified.");
					return;
				}

				// The pack DLL path is relative to the home folder, unlike app plug-ins, whose
				// paths are relative to the pack folder.
				sDLL							= reporterTORLETRA.Config.HomeFolder + "\\" + sDLL;
				if (!System.IO.File.Exists(sDLL))
				{
					GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, "Plugin DLL file does not exist in current directory <{0}>.", System.IO.Directory.GetCurrentDirectory());
					// The pack's nodes are still built; the plugin entry is left out below.
				}
				// Root of the default pane for this pack. It starts with the pack's TREE_MAIN
				// image, which a plug-in icon can replace further down.
				TreeNode tNode					= new TreeNode(sPluginName);
				tNode.ImageIndex		= GetImageIndex(pi, "TREE_MAIN");
				tNode.SelectedImageIndex= tNode.ImageIndex;
				if (toolMain.GetProperty("expanded") == "1") tNode.Expand();
				// --- Support for Favorites and Custom Reports ----- /
				InitializeFavoritesAndCustomTrees(sObjectId, sPluginName, pi);
				BuildOptionsTree(sObjectId, sPluginName, pi);
				BuildHelpTree(sObjectId, sPluginName, pi);
				BuildScheduledReportsTree(sObjectId, sPluginName, pi);
				// Adds the pack's "app" plug-ins as child nodes of the default-pane root.
				LoadAppPlugins(toolMain, tNode.Nodes, sObjectId, pc);
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Adding new plugin id={0} dll={1}", sObjectId, sDLL);

				// Registers the pack plug-in and tags the root node with it, so LoadNode treats
				// the root as a plug-in node. The plug-in is told the current language.
				FrameworkPlugin	fPlugin			= frameworkComm.AddPlugin(sObjectId, sDLL, toolMain.GetProperty("parameters"));
				if (fPlugin != null)
				{
					fPlugin.HasMultipleInstances	= false;
					fPlugin.TreeNode				= tNode;
					tNode.Tag						= fPlugin;
					// select plugin language
					fPlugin.Instance.OnRequest(null, "SetLanguageId", languageId);
					if (fPlugin.Instance.Icon != null)
					{
						imageListMain.Images.Add(fPlugin.Instance.Icon);
						tNode.ImageIndex			= imageListMain.Images.Count-1;
						tNode.SelectedImageIndex	= tNode.ImageIndex;
						// The same icon is put on the pack's Tools menu entry.
						SetToolImage(sObjectId, tNode.ImageIndex);
					}
				}

				// add tree nodes to trees and set selected node
				m_saMainPluginIds[iSelectedPluginId] = sObjectId;
				m_hDefaultTreeNodes.Add(sObjectId, tNode);
				// A default-pane selection already set through SetDefaultSelectedNode while
				// loading is kept; otherwise the pack root is used. The other panes start at their
				// roots.
				if (m_aRPSelectedNodes[iSelectedPluginId,c_DefaultTree] == null) m_aRPSelectedNodes[iSelectedPluginId,c_DefaultTree] = (TreeNode) m_hDefaultTreeNodes[sObjectId];
				m_aRPSelectedNodes[iSelectedPluginId,c_CustomTree] = (TreeNode) m_hCustomTreeNodes[sObjectId];
				m_aRPSelectedNodes[iSelectedPluginId,c_FavoritesTree] = (TreeNode) m_hFavoriteTreeNodes[sObjectId];
				m_aRPSelectedNodes[iSelectedPluginId,c_ScheduledTree] = (TreeNode) m_hScheduledTreeNodes[sObjectId];
				m_aRPSelectedNodes[iSelectedPluginId,c_OptionsTree] = (TreeNode) m_hOptionsTreeNodes[sObjectId];
				m_aRPSelectedNodes[iSelectedPluginId,c_HelpTree] = (TreeNode) m_hHelpTreeNodes[sObjectId];
				m_iLastPaneSelected[iSelectedPluginId]  = c_DefaultTree;
			}
			catch (Exception ex)
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
			}
			finally
			{
				m_bLoadingInAction = false;
			}
		}
		
		/// <summary>
		/// Recursively adds one node per child tool whose id starts with "app". The walk stops at
		/// the first child with any other id, and children marked invisible are skipped. Each
		/// node's subtree is built before its own plug-in is registered.
		/// </summary>
		private void LoadAppPlugins(FxTool tool, TreeNodeCollection parentNodesCollection, string sMainPluginId, PluginConfig pc)
		{
			try
			{
				if (tool == null) return;
                System.Collections.ArrayList alNodesToExpand		= new System.Collections.ArrayList();
				for (FxTool treeTool = tool.GetFirstChildTool(); treeTool != null && treeTool.GetProperty("id").StartsWith("app"); treeTool = tool.GetNextChildTool()) {  
					string sVisible						= treeTool.GetProperty("visible");
					if (sVisible != null && sVisible == "0") continue;

					string sName						= treeTool.GetProperty("name");
					string strPluginId					= treeTool.GetProperty("id");
					// The DLL path is relative to the pack folder.
					string sDLL							= (pc.PluginFolder + "\\" + treeTool.GetProperty("dll"));

					if (sName.Length==0 || sDLL.Length==0 || !System.IO.File.Exists(sDLL)) return;
					// Add a treenode for each plugin
					TreeNode treeNode					= new TreeNode(sName);
					if (parentNodesCollection != null) parentNodesCollection.Add(treeNode);
                    // imageIndex here is a file name inside the pack's images folder, loaded and
                    // cached through GetImageIndex, not a numeric index.
                    string sImage						= treeTool.GetProperty("imageIndex");
					string sPluginImagesFolder			= pc.ImagesFolder + "\\";
					// Set icon
					if(sImage!="")
					{
						treeNode.ImageIndex					= GetImageIndex(null,sPluginImagesFolder+sImage);
						treeNode.SelectedImageIndex			= treeNode.ImageIndex;
					}
					string sExpanded					= treeTool.GetProperty("expanded");
					// Nodes are collected now and expanded after the loop.
					if (sExpanded=="1") alNodesToExpand.Add(treeNode);
					
					LoadAppPlugins(treeTool, treeNode.Nodes, sMainPluginId, pc);
					GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Adding new plugin id={0} dll={1}", strPluginId, sDLL);

					// Each node is tagged with its plug-in, so LoadNode and the context menu
					// handlers can reach it.
					FrameworkPlugin fPlugin				= frameworkComm.AddPlugin(strPluginId, sDLL, treeTool.GetProperty("parameters"));
					fPlugin.HasMultipleInstances		= false;
					fPlugin.TreeNode					= treeNode;
					treeNode.Tag						= fPlugin;
					if (fPlugin != null && fPlugin.Instance.Icon != null)
					{
						imageListMain.Images.Add(fPlugin.Instance.Icon);
						treeNode.ImageIndex					= imageListMain.Images.Count-1;
						treeNode.SelectedImageIndex			= treeNode.ImageIndex;
						SetToolImage(strPluginId, treeNode.ImageIndex);
					}
					// send common request to all plugins
					frameworkComm.SendRequest(null, strPluginId, "addSubNodes", false, sMainPluginId, sPluginImagesFolder);
				}
				// expand the treenodes from inside the foreach loop in order to be shown properly
				foreach (object oTreeNode in alNodesToExpand) ((TreeNode) oTreeNode).Expand();
			}
			catch (Exception ex)
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
			}
		}
		private void InitializeFavoritesAndCustomTrees(string sPluginId, string sPluginName, PluginImages pi)
		{
			// Both roots carry string tags of the form "packId:KEY". LoadNode splits such a tag
			// and sends RequestBrowserPage with KEY to the pack, for example
			// "abc:TREE_FAVORITE_DEFAULT" becomes a request to "abc" for "TREE_FAVORITE_DEFAULT".
			try
			{
				// Add nodes for [Favorites] tree
				TreeNode fav							= new TreeNode(sPluginName);
				fav.Tag									= sPluginId + ":TREE_FAVORITE_MAIN";
				fav.ImageIndex							= GetImageIndex(pi, "TREE_MAIN");
				fav.SelectedImageIndex					= fav.ImageIndex;
				TreeNode docs							= new TreeNode(m_resStrings.GetString("IDS_FavoriteDefault"));
				docs.Tag								= sPluginId + ":TREE_FAVORITE_DEFAULT";
				docs.ImageIndex							= GetImageIndex(pi, "TREE_FAVORITE_DEFAULT");
				docs.SelectedImageIndex					= docs.ImageIndex;
				// Child 0 is the default-reports folder and child 1 the custom-reports folder.
				// AddFavoriteNode and RemoveFavoriteNode rely on this order.
				fav.Nodes.Add(docs);
				TreeNode mreps							= new TreeNode(m_resStrings.GetString("IDS_FavoriteCustom"));
				mreps.Tag								= sPluginId + ":TREE_FAVORITE_CUSTOM";
				mreps.ImageIndex						= GetImageIndex(pi, "TREE_FAVORITE_CUSTOM");
				mreps.SelectedImageIndex				= mreps.ImageIndex;
				fav.Nodes.Add(mreps);
				m_hFavoriteTreeNodes.Add(sPluginId, fav);
				// Add nodes for [Custom Reports] tree
				TreeNode custommain						= new TreeNode(sPluginName);
				custommain.Tag							= sPluginId + ":TREE_CUSTOM_MAIN";
				// The custom root starts without children and reuses the favorites image; nodes
				// are added to it later through AddCustomNode.
				custommain.ImageIndex					= fav.ImageIndex;
				custommain.SelectedImageIndex			= fav.SelectedImageIndex;
				m_hCustomTreeNodes.Add(sPluginId, custommain);
			}
			catch (Exception ex)
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
			}
		}

		/// <summary>
		/// External plugins can add a node in the Custom tree category.
		/// </summary>
		/// <param name="node"></param>
		/// <param name="sMainPluginId"></param>
		public void AddCustomNode(TreeNode node, string sMainPluginId)
		{
			// Expands the pack's custom root after adding the node. Outside a pack load it also
			// selects the node, records it in the custom-pane slot and history for the current
			// combo item, and switches to the custom pane.
			try
			{
				TreeNode custommain				= (TreeNode)m_hCustomTreeNodes[sMainPluginId];
				custommain.Nodes.Add(node);
				custommain.ExpandAll();
				if (!m_bLoadingInAction)
				{
					SetSelectedNode(c_CustomTree, cmbProductSelection.SelectedIndex, node);
					currentTreeView			= toolsTreeCustom;
					currentTreeView.SelectedNode = node;
					barReports.SelectedPane = paneCustomReports;
				}
			}
			catch (Exception ex)
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
			}
		}
		/// <summary>Adds Favourites in the treeview.</summary>
		/// <param name="node">Storing treeview nodes.</param>
		/// <param name="bIsDefault">If true the node is added under the default reports folder, otherwise under the custom one.</param>
		/// <param name="sMainPluginId">RC's reportpack id i.e. mdhp,mefem.</param>
		public void AddFavoriteNode(TreeNode node, bool bIsDefault, string sMainPluginId)
		{
			// bIsDefault picks favorite folder 0 (default reports) or 1 (custom reports). Outside
			// a pack load the new node is selected and the favorites pane is shown.
			try
			{
				TreeNode fav				= (TreeNode) m_hFavoriteTreeNodes[sMainPluginId];
				if (bIsDefault) fav.Nodes[0].Nodes.Add(node);
				else fav.Nodes[1].Nodes.Add(node);
				fav.ExpandAll();
				if (!m_bLoadingInAction)
				{
					SetSelectedNode(c_FavoritesTree, cmbProductSelection.SelectedIndex, node);
					currentTreeView			= toolsTreeFavorite;
					currentTreeView.SelectedNode = node;
					barReports.SelectedPane = paneFavoriteReports;
				}
			}
			catch (Exception ex)
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
			}
		}
		/// <summary>Removes Favorite node from treeview</summary>
		/// <param name="node">Treeview node</param>
		/// <param name="bIsDefault">If true then remove from Default reports otherwise from Custom</param>
		/// <param name="sMainPluginId">RC's reportpack id i.e. mdhp,mefem, etc</param>
		public void RemoveFavoriteNode(TreeNode node, bool bIsDefault, string sMainPluginId)
		{
			// Removes the node from the same folder AddFavoriteNode used for the same bIsDefault
			// value.
			try
			{
				TreeNode fav				= (TreeNode)m_hFavoriteTreeNodes[sMainPluginId];
				if (bIsDefault) fav.Nodes[0].Nodes.Remove(node);
				else fav.Nodes[1].Nodes.Remove(node);
			}
			catch (Exception ex)
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
			}
		}
		/// <summary>
		/// Builds the options root with five children: data source, import/export, default
		/// scheduling, version info and licensing. The "packId:KEY" tags become page requests to
		/// the pack, while the "plugin:VersionInfo:packId" tag is sent to the VersionInfo plug-in
		/// instead.
		/// </summary>
		private void BuildOptionsTree(string sPluginId, string sPluginName, PluginImages pi)
		{
			try
			{
				TreeNode options			= new TreeNode(sPluginName);
				options.Tag					= sPluginId + ":TREE_OPTIONS_MAIN";
				options.ImageIndex			= GetImageIndex(pi, "TREE_MAIN");
				options.SelectedImageIndex	= options.ImageIndex;
                
				// Database Source
				TreeNode dbsource			= new TreeNode(m_resStrings.GetString("IDS_DBSource"));
				dbsource.Tag				= sPluginId + ":TREE_OPTIONS_DBSOURCE";
				// The general icons come from the shared general folder by path (pi is null),
				// while the pack-themed icons go through the pack's image keys.
				dbsource.ImageIndex			= GetImageIndex(null, reporterTORLETRA.Config.GeneralFolder + "\\dbsource16.ico");
				dbsource.SelectedImageIndex	= dbsource.ImageIndex;
				options.Nodes.Add(dbsource);
				// Import / Export
				TreeNode schildImportExport 	= new TreeNode(m_resStrings.GetString("IDS_TREE_OPTIONS_IMPEX"));
				schildImportExport.Tag			= sPluginId + ":TREE_OPTIONS_IMPEX";
				schildImportExport.ImageIndex	= GetImageIndex(null, reporterTORLETRA.Config.GeneralFolder + "\\import.ico");
				schildImportExport.SelectedImageIndex = schildImportExport.ImageIndex;
				options.Nodes.Add(schildImportExport);
				// Default scheduling options (the pack's main plug-in has this page and its action)
				TreeNode schildDefSched			= new TreeNode(m_resStrings.GetString("IDS_TREE_OPTIONS_DEFSCHED"));
				schildDefSched.Tag				= sPluginId + ":TREE_OPTIONS_DEFSCHED";
				schildDefSched.ImageIndex		= GetImageIndex(pi, "TREE_SCHEDULED_SCHEDULEDREPORT");
				schildDefSched.SelectedImageIndex = schildDefSched.ImageIndex;
				options.Nodes.Add(schildDefSched);

				// The version info caption comes from the main framework configuration: its
				// nameTranslationId when present, otherwise its name.
				reporterTORLETRA.Framework		torletraFramework	= new reporterTORLETRA.Framework(reporterTORLETRA.Config.FrameConfigFile);
				FxTool					toolVI	= torletraFramework.MainPlugin.FindTool("VersionInfo");
				string					strTrans= toolVI.GetProperty("nameTranslationId");
				string					strText = "";
				if (strTrans != null)
				{
					ResStrings res = new ResStrings(true, this.languageId);
					res.SetModule("Translations");
					strText	= res.GetString(strTrans);
				}
				else strText = toolVI.GetProperty("name");
				TreeNode viChild		= new TreeNode(strText);
				viChild.Tag				= "plugin:VersionInfo:" + sPluginId;
				viChild.ImageIndex		= GetImageIndex(pi, "TREE_OPTIONS_VERSIONINFO");
				viChild.SelectedImageIndex= viChild.ImageIndex;
				options.Nodes.Add(viChild);

				TreeNode lchild			= new TreeNode(m_resStrings.GetString("IDS_Licensing"));
				lchild.Tag				= sPluginId + ":TREE_OPTIONS_LICENSING";
				lchild.ImageIndex		= GetImageIndex(null, reporterTORLETRA.Config.GeneralFolder + "\\license.ico");
				lchild.SelectedImageIndex= lchild.ImageIndex;
				options.Nodes.Add(lchild);
				m_hOptionsTreeNodes.Add(sPluginId, options);
			}
			catch (Exception ex)
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
			}
		}
		private void toolsTreeOptions_AfterSelect(object sender, TreeViewEventArgs e)
		{
			try
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "-");
				// The guard stops the selection set inside LoadOptionsNode or SetSelectedNode from
				// running this handler again.
				if (m_bToolEvent) return;
				m_bToolEvent = true;
				LoadOptionsNode(e.Node, null, null);
				SetSelectedNode(c_OptionsTree, cmbProductSelection.SelectedIndex, e.Node);
				m_bToolEvent = false;
			}
			catch (Exception ex)
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
			}
		}
		private void toolsTreeOptions_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				// Reacts to any mouse button: the node under the pointer is selected and loaded,
				// and LoadOptionsNode shows a menu only for the right button.
				if (m_bToolEvent) return;
				m_bToolEvent = true;
				TreeNode tNode				= toolsTreeOptions.GetNodeAt(e.X, e.Y);
				if (tNode != null)
				{
					toolsTreeOptions.SelectedNode = tNode;
					SetSelectedNode(c_OptionsTree, cmbProductSelection.SelectedIndex, tNode);
					LoadOptionsNode(tNode, e, null);
				}
				m_bToolEvent = false;
			}
			catch (Exception ex)
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
			}
		}
		private void toolsTreeOptions_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Apps is the keyboard context-menu key. The selected node is loaded and its menu
			// opened next to the node.
			if (e.KeyCode.Equals(Keys.Apps))
			{
				try
				{
					if (m_bToolEvent) return;
					m_bToolEvent = true;
					TreeNode tNode			= null;
					if (toolsTreeOptions.SelectedNode != null) tNode = toolsTreeOptions.SelectedNode;
					if (tNode != null)
					{
						toolsTreeOptions.SelectedNode = tNode;
						SetSelectedNode(c_OptionsTree, cmbProductSelection.SelectedIndex, tNode);
						LoadOptionsNode(tNode, null, e);
					}
					m_bToolEvent = false;
				}
				catch (Exception ex)
				{
					GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
				}
			}
		}
		private void LoadOptionsNode(TreeNode tNode, System.Windows.Forms.MouseEventArgs e, System.Windows.Forms.KeyEventArgs keye)
		{
			try
			{
				// A "plugin:Name:packId" tag sends the IPlugin request to that plug-in with the
				// pack id. For example "plugin:VersionInfo:abc" splits into ["plugin",
				// "VersionInfo", "abc"].
				string sTag					= tNode.Tag.ToString();
				if (sTag.StartsWith("plugin"))
				{
					string[] sa				= sTag.Split(":".ToCharArray());
					frameworkComm.SendRequest(null, sa[1], "IPlugin", false, sa[2]);
				}
				else
				{
					// Other tags are "packId:KEY". They are saved for the context menu handler and
					// request the KEY page, and m_IPlugin is reset so the fallback menu is used
					// unless it is set again.
					string[] sa				= tNode.Tag.ToString().Split(":".ToCharArray());
					m_optNodeDetails.PluginId	= sa[0];
					m_optNodeDetails.NodeTag	= sa[1];
					frameworkComm.SendRequest(null, m_optNodeDetails.PluginId, "RequestBrowserPage", false, m_optNodeDetails.NodeTag);
					m_IPlugin				= null;
				}
				if (m_ctrlPanel != null)
				{
					m_ctrlPanel.Dock		= DockStyle.Fill;
					panelPlugin.Controls.Clear();
					panelPlugin.Controls.Add(m_ctrlPanel);
				}		
				toolsTreeOptions.Focus();
				// Options pages have no context toolbar, so only the fixed buttons remain.
				BuildContextToolbar(null);
				// display context menu
				if (e != null)
				{
					if (e.Button.Equals(MouseButtons.Right) && !m_bContextMenuDisplayed)
					{
						if (m_IPlugin != null)
						{
							m_bContextMenuDisplayed	= true;
							ShowContextMenu(e.X, e.Y, m_IPlugin.ContextMenuActions,
								toolsTreeOptions);
							m_bContextMenuDisplayed = false;
						}
						else
						{
							// Fallback menu with one item whose caption is the "IDS_" + KEY
							// resource, for example "IDS_TREE_OPTIONS_IMPEX". Root nodes get no
							// menu.
							ContextMenu cm			= new ContextMenu();
							if (tNode.Parent != null)
							{
								m_bContextMenuDisplayed	= true;
								m_resStrings.SetModule("General");
								cm.MenuItems.Add(new MenuItem(m_resStrings.GetString("IDS_" + m_optNodeDetails.NodeTag), 
									new System.EventHandler(OptionsContextMenu_Handler)));
								cm.Show(toolsTreeOptions, new Point(e.X, e.Y));
								m_bContextMenuDisplayed	= false;
							}
						}
					}
				}
				if (keye != null && keye.KeyCode.Equals(Keys.Apps) && !m_bContextMenuDisplayed)
				{
					if (m_IPlugin != null)
					{
						m_bContextMenuDisplayed	= true;
						// For the Apps key the menu is placed 8 pixels into the node and at its
						// vertical middle. For example, bounds from Top 40 to Bottom 56 give Y 48.
						ShowContextMenu(tNode.Bounds.Left+8, (tNode.Bounds.Bottom+tNode.Bounds.Top)/2, m_IPlugin.ContextMenuActions,
							toolsTreeOptions);
						m_bContextMenuDisplayed = false;
					}
					else
					{
						ContextMenu cm			= new ContextMenu();
						if (tNode.Parent != null)
						{
							m_bContextMenuDisplayed	= true;
							m_resStrings.SetModule("General");
							cm.MenuItems.Add(new MenuItem(m_resStrings.GetString("IDS_" + m_optNodeDetails.NodeTag), 
								new System.EventHandler(OptionsContextMenu_Handler)));
							cm.Show(toolsTreeOptions, new Point(tNode.Bounds.Left+8, (tNode.Bounds.Bottom+tNode.Bounds.Top)/2));
							m_bContextMenuDisplayed	= false;
						}
					}
				}
			}
			catch (Exception ex)
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
			}
		}
		private void OptionsContextMenu_Handler(object sender, System.EventArgs e)
		{
			try
			{
				if (sender != null)
				{
					// First sends KEY itself as the request name to the pack, then asks for the
					// KEY page again so the panel shows the refreshed page.
					frameworkComm.SendRequest(null, m_optNodeDetails.PluginId, m_optNodeDetails.NodeTag, false, null);
					frameworkComm.SendRequest(null, m_optNodeDetails.PluginId, "RequestBrowserPage", false, m_optNodeDetails.NodeTag);
					if (m_ctrlPanel != null)
					{
						m_ctrlPanel.Dock		= DockStyle.Fill;
						panelPlugin.Controls.Clear();
						panelPlugin.Controls.Add(m_ctrlPanel);
					}		
				}
			}
			catch (Exception ex)
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
			}
		}
		private void BuildHelpTree(string sPluginId, string sPluginName, PluginImages pi)
		{
			try
			{
				// The help root has a single quick reference child whose tag requests the
				// TREE_HELP_QUICKREF page from the pack.
				TreeNode help				= new TreeNode(sPluginName);
				help.Tag					= sPluginId + ":TREE_HELP_MAIN";
				help.ImageIndex				= GetImageIndex(pi, "TREE_MAIN");
				help.SelectedImageIndex		= help.ImageIndex;
				// Quick Reference Guide
				TreeNode qrchild				= new TreeNode(m_resStrings.GetString("IDS_QuickRefGuide"));
				qrchild.Tag						= sPluginId + ":TREE_HELP_QUICKREF";
				qrchild.ImageIndex				= GetImageIndex(pi, "TREE_HELP_QUICKREF");
				qrchild.SelectedImageIndex		= qrchild.ImageIndex;
				help.Nodes.Add(qrchild);
				m_hHelpTreeNodes.Add(sPluginId, help);
			}
			catch (Exception ex)
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
			}
		}
		private void LoadHelpNode(TreeNode node)
		{
			try
			{
				// Help tags are "packId:KEY" and become a RequestBrowserPage for KEY.
				string[] sa					= node.Tag.ToString().Split(":".ToCharArray());
				frameworkComm.SendRequest(null, sa[0], "RequestBrowserPage", false, sa[1]);

				if (m_ctrlPanel != null)
				{
					panelPlugin.Controls.Clear();
					panelPlugin.Controls.Add(m_ctrlPanel);
				}
				toolsTreeHelp.Focus();
				BuildContextToolbar(null);
			}
			catch (Exception ex)
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
			}
		}
		private void toolsTreeHelp_AfterSelect(object sender, TreeViewEventArgs e)
		{
			try
			{
				if (m_bToolEvent) return;
				m_bToolEvent = true;
				LoadHelpNode(e.Node);
				SetSelectedNode(c_HelpTree, cmbProductSelection.SelectedIndex, e.Node);
				m_bToolEvent = false;
			}
			catch (Exception ex)
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
			}
		}
		private void toolsTreeHelp_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				if (m_bToolEvent) return;

				// Only a right click is handled here; a left click selects the node, which raises
				// AfterSelect.
				if (e.Button == MouseButtons.Right)
				{
					m_bToolEvent				= true;
					TreeNode tNode				= toolsTreeHelp.GetNodeAt(e.X, e.Y);
					if (tNode != null)
					{
						toolsTreeHelp.SelectedNode = tNode;
						LoadHelpNode(tNode);
						SetSelectedNode(c_HelpTree, cmbProductSelection.SelectedIndex, tNode);
					}
					m_bToolEvent = false;
				}
			}
			catch (Exception ex)
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
			}
		}
		private void InitializeCommonPlugins(reporterTORLETRA.Framework torletraFramework)
		{
			// initialize the VersionInfo plugin
			m_ipluginVIStartup				= LoadPlugin(torletraFramework, "VersionInfo", null);
			// check for new updates
			m_thCheckUpdates				= new Thread(new ThreadStart(CheckForUpdatesOnStartup));
			m_thCheckUpdates.Name			= "CheckForUpdatesFrameworkThread";
			// The worker gets the same UI culture as the form, so any localized text it produces
			// uses the pack language.
			m_thCheckUpdates.CurrentUICulture = new System.Globalization.CultureInfo(GetCultureName(this.languageId));
			m_thCheckUpdates.Start();
			// load other plugins that are general for all products
			LoadPlugin(torletraFramework, "ScheduledReport", null);
			LoadPlugin(torletraFramework, "ScheduledActivity", null);
			LoadPlugin(torletraFramework, "ImportExport", null);
		}

		private void CheckForUpdatesOnStartup()
		{
			try
			{
				string[] rpIds					= new string[reporterTORLETRA.Config.ReportPackIds.Length];
				reporterTORLETRA.Config.ReportPackIds.CopyTo(rpIds, 0);
				// Asks VersionInfo to check all configured packs. A result of 0 means no newer
				// builds, and the thread ends without showing anything.
				int iReturn		= (int) m_ipluginVIStartup.OnRequest(null, "CheckOnStartup", rpIds);
				if (iReturn == 0)
				{
					GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "No newer builds found.");
					return;
				}

				// It also waits for the form's window, on whose thread the dialog is shown.
				while (!m_bLoadNewBuildsAvailableDialog || !this.IsHandleCreated) System.Threading.Thread.Sleep(100);
				// The dialog is built from m_alNewBuildsAvailable right after the
				// RequestBuildsAvailable call.
				System.Windows.Forms.Application.DoEvents();

				// get new builds from [Version Info] current thread execution
				m_ipluginVIStartup.OnRequest(null, "RequestBuildsAvailable");
				// The dialog's language comes from the pack selected at startup.
				AutoCheckStartupForm		dlgMsg					= new AutoCheckStartupForm(m_alNewBuildsAvailable, this.languageId);
				dlgMsg.LanguageId								= reporterTORLETRA.Config.GetReportPackLanguage(this.sSelectedPlugin);
				// The form and its modal dialog are handled on the form's thread, and this thread
				// waits until the dialog is closed. The main form stays disabled while the dialog
				// is open; the finally block enables it again however the dialog ends.
				EndInvoke(BeginInvoke(new MethodInvoker(delegate
				{
					try
					{
						this.Enabled							= false;
						if (dlgMsg.ShowDialog(this) == DialogResult.OK)
						{
							dlgMsg.Close();
						}
					}
					finally
					{
						this.Enabled							= true;
					}
				})));
			}
			catch (Exception ex)
            {
                GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
            }
		}

		/// <summary>
		/// Builds the Scheduled Reports Node
		/// </summary>
		/// <param name="sPluginId"></param>
		/// <param name="sPluginName"></param>
		private void BuildScheduledReportsTree(string sPluginId, string sPluginName, PluginImages pi)
		{
			try
			{
				// The scheduled root holds two plug-in nodes. Their "plugin:Name:packId" tags make
				// LoadScheduledNode ask the shared scheduled plug-in to filter by this pack.
				TreeNode sreport			= new TreeNode(sPluginName);
				sreport.Tag					= sPluginId + ":TREE_SCHEDULED_MAIN";
				sreport.ImageIndex			= GetImageIndex(pi, "TREE_MAIN");
				sreport.SelectedImageIndex	= sreport.ImageIndex;
				string					strTrans= "";
				string					strText = "";
				ResStrings res = new ResStrings(true, this.languageId);
				res.SetModule("Translations");
				reporterTORLETRA.Framework		torletraFramework	= new reporterTORLETRA.Framework(reporterTORLETRA.Config.FrameConfigFile);
				FxTool					toolSR;
				toolSR= torletraFramework.MainPlugin.FindTool("ScheduledReport");
				// The caption is the translation when it resolves, otherwise the tool's configured
				// name.
				strTrans = toolSR.GetProperty("nameTranslationId");
				strText = res.GetString(strTrans);
				if (strText == null)
					strText = toolSR.GetProperty("name");
				TreeNode schildScheduledReport	= new TreeNode(strText);
				schildScheduledReport.Tag		= "plugin:ScheduledReport" + ":" + sPluginId;
				schildScheduledReport.ImageIndex= GetImageIndex(pi, "TREE_SCHEDULED_SCHEDULEDREPORT");
				schildScheduledReport.SelectedImageIndex = schildScheduledReport.ImageIndex;
				sreport.Nodes.Add(schildScheduledReport);
				FxTool			toolSA;
				toolSA = torletraFramework.MainPlugin.FindTool("ScheduledActivity");
				strTrans = toolSA.GetProperty("nameTranslationId");
				strText = res.GetString(strTrans);
				if(strText == null)
					strText = toolSA.GetProperty("name");
			
				TreeNode schildScheduledAct		= new TreeNode(strText);
				schildScheduledAct.Tag			= "plugin:ScheduledActivity" + ":" + sPluginId;
				schildScheduledAct.ImageIndex	= GetImageIndex(pi, "TREE_SCHEDULED_SCHEDULEDACTIVITY");
				schildScheduledAct.SelectedImageIndex = schildScheduledAct.ImageIndex;
				sreport.Nodes.Add(schildScheduledAct);

				m_hScheduledTreeNodes.Add(sPluginId, sreport);
			}
			catch (Exception ex)
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
			}
		}
		private void toolsTreeScheduled_AfterSelect(object sender, TreeViewEventArgs e)
		{
			try
			{
				// The guard stops the selection set in SetSelectedNode from running this handler
				// again.
				if (m_bToolEvent) return;
				m_bToolEvent = true;
				LoadScheduledNode(e.Node);
				SetSelectedNode(c_ScheduledTree, cmbProductSelection.SelectedIndex, e.Node);
				m_bToolEvent = false;
			}
			catch (Exception ex)
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
			}
		}
		private void toolsTreeScheduled_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				if (m_bToolEvent) return;

				// Only a right click is handled here; a left click is covered by AfterSelect.
				if (e.Button == MouseButtons.Right)
				{
					m_bToolEvent				= true;
					TreeNode tNode				= toolsTreeScheduled.GetNodeAt(e.X, e.Y);
					if (tNode != null)
					{
						toolsTreeScheduled.SelectedNode = tNode;
						LoadScheduledNode(tNode);
						SetSelectedNode(c_ScheduledTree, cmbProductSelection.SelectedIndex, tNode);
					}
					m_bToolEvent = false;
				}
			}
			catch (Exception ex)
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
			}
		}
		public void LoadScheduledNode(TreeNode Node)
		{
			try
			{
				// A "plugin:Name:packId" tag sends SetFilterProductId with the pack id to that
				// plug-in; a "packId:KEY" tag requests the KEY page from the pack.
				string sTag					= Node.Tag.ToString();
				if (sTag.StartsWith("plugin"))
				{
					string[] sa				= sTag.Split(":".ToCharArray());
					frameworkComm.SendRequest(null, sa[1], "SetFilterProductId", false, sa[2]);
				}
				else
				{
					string[] sa				= Node.Tag.ToString().Split(":".ToCharArray());
					frameworkComm.SendRequest(null, sa[0], "RequestBrowserPage", false, sa[1]);
				}
				if (m_ctrlPanel != null)
				{
					m_ctrlPanel.Dock		= DockStyle.Fill;
					panelPlugin.Controls.Clear();
					panelPlugin.Controls.Add(m_ctrlPanel);
				}
				toolsTreeScheduled.Focus();
				BuildContextToolbar(null);
			}
			catch (Exception ex)
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
			}
		}

		/// <summary>Loads by default a PLUGIN</summary>
		/// <remarks>From terminal mode we could switch into another plugin</remarks>
		/// <param name="torletraFramework">Main framework interface.</param>
		/// <param name="sPluginId">Plugin name.</param>
		/// <param name="sInvokeMethod">Plugin's public method (including DB connection)</param>
		/// <param name="values">Generic values</param>
		/// <returns></returns>
		private IPlugin LoadPlugin(reporterTORLETRA.Framework torletraFramework, string sPluginId, string sInvokeMethod, params object[] values)
		{
			FxTool					toolMain;
			FrameworkPlugin			fPlugin;
			try
			{
				// The tool is looked up in the main framework configuration, and its dll value is
				// passed on unchanged, with no folder added in front.
				toolMain			= torletraFramework.MainPlugin.FindTool(sPluginId);
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Adding new plugin id={0} dll={1}", toolMain.GetProperty("id"), toolMain.GetProperty("dll"));
				if (toolMain.GetProperty("parameters") != "")
				{
					fPlugin			= frameworkComm.AddPlugin(toolMain.GetProperty("id"), toolMain.GetProperty("dll"), toolMain.GetProperty("parameters"));
				}
				else
				{
					fPlugin			= frameworkComm.AddPlugin(toolMain.GetProperty("id"), toolMain.GetProperty("dll"), "");
				}
				fPlugin.HasMultipleInstances		= false;
				
				// sInvokeMethod is an optional first request sent right after registration, with
				// values as its arguments.
				if (sInvokeMethod != null) fPlugin.Instance.OnRequest(null, sInvokeMethod, values);
				// Only these four shared plug-ins are told the language here. Pack plug-ins get it
				// in LoadMainPlugin, and UpdateLanguageMainForm resends it to these four after a
				// switch.
				if(sPluginId == "ScheduledActivity" || sPluginId == "ScheduledReport" || sPluginId == "VersionInfo" || sPluginId == "ImportExport")
				{
					fPlugin.Instance.OnRequest(null, "SetLanguageId", languageId);
				}
				// On any failure the error is logged and null is returned, so callers must allow
				// for a missing plug-in.
				return fPlugin.Instance;
			}
			catch (Exception ex)
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
				return null;
			}
		}
		/// <summary>Loads a plugin specifying a treenode</summary>
		/// <remarks>From terminal mode we could switch into another plugin</remarks>
		/// <param name="sPluginId">Plugin name.</param>
		/// <param name="sInvokeMethod">Plugin's public method (including DB connection)</param>
		/// <param name="values">Generic values</param>
		/// <returns></returns>
		private TreeNode LoadPluginWithTreeNode(string sPluginId, string sInvokeMethod, params object[] values)
		{
			try
			{
				reporterTORLETRA.Framework		torletraFrameworkLocal;
				FxTool			toolMain;
				FrameworkPlugin	fPlugin;
				TreeNode		tn;
				// Reads the tool from a framework object created with the default constructor.
				// Here imageIndex is a number into imageListMain, unlike the file name used in
				// LoadAppPlugins.
				torletraFrameworkLocal	= new reporterTORLETRA.Framework();
				toolMain			= torletraFrameworkLocal.MainPlugin.FindTool(sPluginId);
				tn					= new TreeNode(toolMain.GetProperty("name"));				
				if(toolMain.GetProperty("imageIndex")!="")
				{
					tn.ImageIndex   = int.Parse(toolMain.GetProperty("imageIndex"));
					tn.SelectedImageIndex=tn.ImageIndex;
				}
				
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Adding new plugin id={0} dll={1}", toolMain.GetProperty("id"), toolMain.GetProperty("dll"));
				if (toolMain.GetProperty("parameters") != "")
				{
					fPlugin			= frameworkComm.AddPlugin(toolMain.GetProperty("id"), toolMain.GetProperty("dll"), toolMain.GetProperty("parameters"));
				}
				else
				{
					fPlugin			= frameworkComm.AddPlugin(toolMain.GetProperty("id"), toolMain.GetProperty("dll"), "");
				}
				fPlugin.HasMultipleInstances		= false;
				fPlugin.TreeNode					= tn;
				if (sInvokeMethod != null) fPlugin.Instance.OnRequest(null, sInvokeMethod, values);
				tn.Tag						    = fPlugin;
				if (fPlugin != null && fPlugin.Instance.Icon != null)
				{
					imageListMain.Images.Add(fPlugin.Instance.Icon);
					tn.ImageIndex				= imageListMain.Images.Count-1;
					tn.SelectedImageIndex		= tn.ImageIndex;
					SetToolImage(toolMain.GetProperty("id"), tn.ImageIndex);
				}
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Finished loading {0} plugin >>", sPluginId);
				return tn;
			}
			catch (Exception ex)
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
				return null;
			}
		}
		/// <summary>
		/// Builds nodes for every child tool that has a name, dll and id, recursing into each. It
		/// returns the node of the last such child that has a "default" property; if that child has
		/// none, it returns whatever the recursion into that child returned.
		/// </summary>
		private TreeNode AddToolInTree(FxTool tool, TreeNodeCollection parentNodesCollection)
		{
			if (tool == null) return null;
			TreeNode toolNode						= null;
			ArrayList alNodesToExpand				= new ArrayList();
			for (FxTool treeTool = tool.GetFirstChildTool(); treeTool != null; treeTool = tool.GetNextChildTool())
			{
				// Pumps pending messages for each child, so the window keeps repainting during a
				// long build.
				System.Windows.Forms.Application.DoEvents();
				if (treeTool.GetProperty("name") != "" && treeTool.GetProperty("dll") != "" && treeTool.GetProperty("id") != "")
				{
					TreeNode treeNode				= new TreeNode(treeTool.GetProperty("name"));
					parentNodesCollection.Add(treeNode);
					if(treeTool.GetProperty("imageIndex")!="")
					{
						treeNode.ImageIndex				    = int.Parse(treeTool.GetProperty("imageIndex"));
						treeNode.SelectedImageIndex			= treeNode.ImageIndex;
					}
					bool bHasCustomSubNodes			= false;
					string sExpanded                = treeTool.GetProperty("expanded");
					if (sExpanded=="1") alNodesToExpand.Add(treeNode);
					// A single " " child makes the node show an expand sign before the plug-in
					// supplies its own sub-nodes. The same flag marks the plug-in as having
					// multiple instances.
					if (treeTool.GetProperty("hasCustomSubNodes") == "1")
					{
						bHasCustomSubNodes			= true;
						treeNode.Nodes.Add(" ");
					}
					toolNode						= AddToolInTree(treeTool, treeNode.Nodes);
					GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Adding new plugin id={0} dll={1}", treeTool.GetProperty("id"), treeTool.GetProperty("dll"));
					FrameworkPlugin fPlugin			= null;
					if (treeTool.GetProperty("parameters") != "")
					{
						fPlugin						= frameworkComm.AddPlugin(treeTool.GetProperty("id"), treeTool.GetProperty("dll"), treeTool.GetProperty("parameters"));
					}
					else
					{
						fPlugin						= frameworkComm.AddPlugin(treeTool.GetProperty("id"), treeTool.GetProperty("dll"), "");
					}
					fPlugin.HasMultipleInstances	    = bHasCustomSubNodes;
					fPlugin.TreeNode					= treeNode;
					treeNode.Tag						= fPlugin;
					if (fPlugin != null && fPlugin.Instance.Icon != null)
					{
						imageListMain.Images.Add(fPlugin.Instance.Icon);
						treeNode.ImageIndex				= imageListMain.Images.Count-1;
						treeNode.SelectedImageIndex		= treeNode.ImageIndex;
						SetToolImage(treeTool.GetProperty("id"), treeNode.ImageIndex);
					}
					if (treeTool.GetProperty("default") != "") toolNode = treeNode;
				}
			}
			// expand the treeViewNodes from inside the foreach loop in order to be shown properly
			foreach (TreeNode tn in alNodesToExpand) (tn).Expand();
			
			return toolNode;
		}
		/// <summary>
		/// Windows Forms and its common dialogs need the main thread in a single-threaded
		/// apartment.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			try
			{
				// --- Application Mutex ---- //
				using (System.Threading.Mutex AppMutex = new System.Threading.Mutex(false, @"Global\ReportCenterMutex.36")){
					GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Checking for other LANDETRO ReportCenter running instances...");
					if(!AppMutex.WaitOne(0, false)) return;
					// --- Application Mutex END --- // 

					// --- Support for .NET 1.1 ---- //
					if (!reporterTORLETRA.Config.IsSupportedRuntimeInstalled())
					{
						ResStrings res = new ResStrings();
						res.SetModule("General");
						MessageBox.Show(res.GetString("IDS_INSTALL_DOTNET11"), res.GetString("IDS_MsgBox_Title"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
						GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogWarning, "The .NET Framework 1.1 is not installed!");
						return;
					}
					// ----------------------- //
					// --- Support for ReportPacks ----- //
					if (reporterTORLETRA.Config.ReportPackIds == null)
					{
						ResStrings res = new ResStrings();
						res.SetModule("General");
						MessageBox.Show(res.GetString("IDS_NO_RPS"), res.GetString("IDS_MsgBox_Title"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
						GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogWarning, "No ReportPacks are installed!");
						return;
					}
					// --- support for command line arguments ---- //
					string strSelectPlugin			= null;
					if (args != null)
					{
						for (int i = 0; i < args.Length; i++)
						{
							// The switch is matched without regard to case, and its value is what
							// follows the first colon, trimmed. For example "/SELECT: abc "
							// selects "abc". Only the first such argument is used.
							if (args[i].ToLower().StartsWith("/select:"))
							{
								strSelectPlugin		= args[i].Substring(args[i].IndexOf(':')+1, args[i].Length - (args[i].IndexOf(':')+1)).Trim();
								break;
							}
						}
						// ----------------------------------------- //
					}
					// Visual styles must be enabled before any control is created, which is why
					// this runs before the form is constructed.
					Application.EnableVisualStyles();
					Application.DoEvents();
					Application.Run(new MainForm(strSelectPlugin));

				} // using mutex;
            }
			catch (FileNotFoundException fileNotFoundEx)
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, fileNotFoundEx.Message);
				MessageBox.Show(fileNotFoundEx.Message,"LANDETRO ReportCenter",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				Application.Exit();
			}
            catch (Exception ex)
            {
                GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
            }
            
		}
		private void currentTreeView_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				if (e.Button == MouseButtons.Right && !m_bContextMenuDisplayed)
				{

					// The hit test uses currentTreeView, set by the pane change, since all three
					// shared trees route here.
					TreeNode tNode				= currentTreeView.GetNodeAt(e.X, e.Y);
					if(tNode != null)
					{
						currentTreeView.SelectedNode= tNode;
						// display context menu
						if (tNode.Tag != null && !tNode.Tag.GetType().ToString().Equals("System.String"))
						{
							FrameworkPlugin fPlugin	= tNode.Tag as FrameworkPlugin;
							if (fPlugin.Instance != null)
							{
								m_bContextMenuDisplayed	= true;
								ShowContextMenu(
									e.X, e.Y, 
									fPlugin.Instance.ContextMenuActions,
									currentTreeView);
								m_bContextMenuDisplayed = false;
							}
						}
					}

				}
			}
			catch (Exception ex)
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
			}
		}
		private void currentTreeView_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			try
			{
				if (e.KeyCode.Equals(Keys.Apps) && !m_bContextMenuDisplayed && currentTreeView.SelectedNode != null)
				{
					TreeNode tNode				= currentTreeView.SelectedNode;
					if(tNode != null)
					{
						currentTreeView.SelectedNode= tNode;
						// display context menu
						if (tNode.Tag != null && !tNode.Tag.GetType().ToString().Equals("System.String"))
						{
							FrameworkPlugin fPlugin	= tNode.Tag as FrameworkPlugin;
							if (fPlugin.Instance != null)
							{
								m_bContextMenuDisplayed	= true;
								// Places the menu 8 pixels into the node and at its vertical
								// middle, the same placement the options tree uses.
								ShowContextMenu(
									tNode.Bounds.Left+8, 
									(tNode.Bounds.Top+tNode.Bounds.Bottom)/2,
									fPlugin.Instance.ContextMenuActions,
									currentTreeView);
								m_bContextMenuDisplayed = false;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
			}
		}
		private void currentTreeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			try
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "-");
				// The guard stops the selection set by LoadNode or SetSelectedNode from running
				// this handler again.
				if (m_bToolEvent) return;						
				m_bToolEvent				= true;
				LoadNode(e.Node);
				currentTreeView.SelectedNode= e.Node;
				// The node is recorded under the pane currently shown; any pane other than default
				// or custom counts as favorites.
				if (barReports.SelectedPane== paneDefaultReports)
					SetSelectedNode(c_DefaultTree, cmbProductSelection.SelectedIndex, e.Node);
				else if (barReports.SelectedPane== paneCustomReports)
					SetSelectedNode(c_CustomTree, cmbProductSelection.SelectedIndex, e.Node);
				else	SetSelectedNode(c_FavoritesTree, cmbProductSelection.SelectedIndex, e.Node);
				m_bToolEvent				= false;
			}
			catch (Exception ex)
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
			}
		}
		public void LoadNode(TreeNode Node)
		{
			try
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "-");
				// A null node throws here and is only logged, which leaves the panel and toolbar
				// unchanged.
				currentTreeView.Select();
				if (Node.Tag != null)
				{
					// A plug-in tag makes the plug-in's own control the page. A string tag of the
					// form "packId:KEY" requests that page from the pack and shows m_ctrlPanel
					// with no context toolbar.
					m_selectedPlugin	= Node.Tag as FrameworkPlugin;
					if (m_selectedPlugin != null)
					{
						// Tells the plug-in which item is being shown, using its own id.
						frameworkComm.SendRequest(null, m_selectedPlugin.PluginID, "SetItemId", false, m_selectedPlugin.PluginID);
					}
					else
					{
						string[] sa			= Node.Tag.ToString().Split(":".ToCharArray());
						frameworkComm.SendRequest(null, sa[0], "RequestBrowserPage", false, sa[1]);
						if (m_ctrlPanel != null)
						{
							panelPlugin.Controls.Clear();
							panelPlugin.Controls.Add(m_ctrlPanel);
						}		
						currentTreeView.Focus();
						BuildContextToolbar(null);
						return;
					}

					// Plug-ins are initialized lazily, on the first time their node is loaded, and
					// only once.
					if (!m_selectedPlugin.Initialized)
					{
						m_selectedPlugin.Instance.Initialize();
						m_selectedPlugin.Initialized = true;
					}
					UserControl control = m_selectedPlugin.Instance.PluginControl;

					if (control != null)
					{
						control.Dock	= DockStyle.Fill;
						panelPlugin.Controls.Clear();
						panelPlugin.Controls.Add(control);
					}
					currentTreeView.Focus();
					// The context toolbar is rebuilt from the plug-in's actions, replacing the
					// previous plug-in's buttons.
					BuildContextToolbar(m_selectedPlugin.Instance.ToolbarActions);
				}
			}
			catch (Exception ex)
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
			}
		}
		
		/// <summary>Renames node in a navigationpane</summary>
		/// <remarks>Warning: this method should be centralized using 'currentTreeView' instead</remarks>
		/// <param name="sNewNodeName">New node name</param>
		public void RenameNodeOnly(string sNewNodeName)
		{
			// Renames only while the custom pane is shown, and acts on the selected node of
			// currentTreeView.
			if (barReports.SelectedPane== paneCustomReports)
				currentTreeView.SelectedNode.Text = sNewNodeName;
		}
		private void SaveMainPluginTreeNodeState(FxTool tool, string sPluginId, TreeNode tNode, string sConfigFile)
		{
			try
			{
				// Writes the pack tool's "expanded" flag only when it differs from the node's
				// state, saving the file once per change, then does the same for the app plug-in
				// nodes.
				if (tool == null || tNode == null) return;
				FxTool tMain					= tool.FindTool(sPluginId);
				if (tNode.IsExpanded && tMain.GetProperty("expanded") != "1") 
				{
					tMain.SetProperty("expanded", "1");
					tMain.SaveConfig(sConfigFile);
				}
				else if (!tNode.IsExpanded && tMain.GetProperty("expanded") != "0")
				{
					tMain.SetProperty("expanded", "0");
					tMain.SaveConfig(sConfigFile);
				}
				SaveAppPluginTreeNodeState(tMain, tNode.Nodes, sConfigFile);
			}
			catch (Exception ex)
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
			}
		}
		private void SaveAppPluginTreeNodeState(FxTool tool, TreeNodeCollection tNodeColl, string sConfigFile)
		{
			try
			{
				if (tool == null || tNodeColl == null) return;
				int iIndex						= 0;
				// Walks the same visible "app" children in the same order LoadAppPlugins created
				// their nodes, so the counter pairs each tool with its node. The name check makes
				// sure a pair really matches before its flag is written.
				for (FxTool treeTool = tool.GetFirstChildTool(); treeTool != null && treeTool.GetProperty("id").StartsWith("app"); treeTool = tool.GetNextChildTool())
				{
					string sVisible				= treeTool.GetProperty("visible");
					if (sVisible != null && sVisible == "0") continue;
					TreeNode treeNode			= tNodeColl[iIndex++];
					SaveAppPluginTreeNodeState(treeTool, treeNode.Nodes, sConfigFile);
					if (treeTool.GetProperty("name").Equals(treeNode.Text))
					{
						if (treeNode.IsExpanded && treeTool.GetProperty("expanded") != "1") 
						{
							treeTool.SetProperty("expanded", "1");
							treeTool.SaveConfig(sConfigFile);
						}
						else if (!treeNode.IsExpanded && treeTool.GetProperty("expanded") != "0")
						{
							treeTool.SetProperty("expanded", "0");
							treeTool.SaveConfig(sConfigFile);
						}
					}
				}
			}
			catch (Exception ex)
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
			}
		}
		private void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
		}
		/// <summary>
		/// Recursively turns configured menus into menu items. The caption is the translation when
		/// it resolves, otherwise the configured caption. A MenuAction in Tag carries the action,
		/// tool id, parameters and translation id used by OnMenuAction and UpdateLanguageMainForm.
		/// </summary>
		private void BuildMainMenu(FxMenu menu, MenuItemBase.MenuItemCollection itemsCollection)
		{
			string strTrans = "";
			string strText = "";
			ResStrings res = new ResStrings(true, this.languageId);
			res.SetModule("Translations");
			for (FxMenu childMenu = menu.GetFirstChildMenu(); childMenu != null; childMenu=menu.GetNextChildMenu())
			{
				MenuButtonItem cm			= new MenuButtonItem();
				strTrans = childMenu.GetProperty("translationId");
				if (strTrans != null && strTrans != "")
				{
					strText = res.GetString(strTrans);
				}
				else
					strText = childMenu.GetProperty("caption");
				if (strText == null || strText == "")
					strText = childMenu.GetProperty("caption");

				cm.Text					= strText;
				
				cm.Activate				+= new EventHandler(OnMenuAction);
				if (childMenu.GetProperty("imageIndex") != "")
				{
					// Bad imageIndex or shortcut values are ignored and the item keeps its
					// defaults. Shortcut names are parsed without regard to case, for example
					// "ctrlo" gives Shortcut.CtrlO.
					try { cm.ImageIndex = int.Parse(childMenu.GetProperty("imageIndex")); } catch {}
				}
				if (childMenu.GetProperty("shortcut") != "")
				{
					try { cm.Shortcut =
							(System.Windows.Forms.Shortcut) Enum.Parse(typeof(System.Windows.Forms.Shortcut),
							childMenu.GetProperty("shortcut"), true); } catch {}
				}
				cm.BeginGroup			= (childMenu.GetProperty("beginGroup") == "1");
				MenuAction menuAction	= new MenuAction();
				menuAction.Action		= childMenu.GetProperty("action");
				menuAction.Parameters	= childMenu.GetProperty("parameters");
				menuAction.ToolId		= childMenu.GetProperty("toolId");
				menuAction.TranslationId= strTrans;
				// Only show_rp items with a tool id and no parameters are tracked for checking and
				// icons.
				if (menuAction.Action.ToLower() == c_ShowRP && menuAction.ToolId != "" && menuAction.Parameters == "") _ToolsMenuItems.Add(cm);
				cm.Tag					= menuAction;
				// An item whose tool id starts with "mainplugin" is added only when that id equals
				// a configured pack id, compared without case. Its children are still built,
				// recursively, either way.
				if (menuAction.ToolId.ToLower().StartsWith("mainplugin"))
				{
					bool bShowToolsMenu			= false;
					foreach (string reportPackId in reporterTORLETRA.Config.ReportPackIds)
					{
						if (reportPackId.ToLower() == menuAction.ToolId.ToLower())
							bShowToolsMenu		= true;
					}
					if (bShowToolsMenu) itemsCollection.Add(cm);
				}
				else itemsCollection.Add(cm);
				BuildMainMenu(childMenu, cm.Items);
			}
		}
		private void OnMenuAction(object sender, System.EventArgs e)
		{
			MenuAction				m		= ((MenuButtonItem) sender).Tag as MenuAction;
			if (m != null && m.Action != "")
			{
				ExecuteAction(m.Action, m.ToolId, m.Parameters);
			}
		}
		/// <summary>
		/// Actions are lowercased before dispatch, and unknown actions are ignored. show_rp
		/// switches the product combo to the pack (its change handler loads the pack if needed) and
		/// checks its menu item. "select" forwards the parameters to the tool. "execute" starts the
		/// parameters as a process and ignores failures. "actexit" closes the form.
		/// </summary>
		private void ExecuteAction(string action, string toolId, string parameters)
		{
			switch (action.ToLower())
			{
				case c_ShowRP:
					cmbProductSelection.SelectedIndex = GetMainPluginIndex(toolId);
					CheckTheSelectedTool(toolId);
					break;
				case "select":
					frameworkComm.SendRequest(null, toolId, "select", true, parameters);
					break;
				case "execute":
					if (parameters != "")
					{
						try
						{
							Process.Start(parameters);
						}
						catch {};
					}
					break;
				case "actexit":
					Close();
					break;
			}
		}
		/// <summary>
		/// Works like a radio group over the tracked Tools items: the item for the chosen tool is
		/// checked and all others unchecked. An empty id, used for "All products", unchecks them
		/// all.
		/// </summary>
		private void CheckTheSelectedTool(string selectedToolId)
		{
			foreach(object menuItem in _ToolsMenuItems)
			{
				if (menuItem != null)
				{
					MenuButtonItem				mbi		= menuItem as MenuButtonItem;
					if ((mbi.Tag as MenuAction).ToolId.ToLower() == selectedToolId.ToLower()) mbi.Checked = true;
					else mbi.Checked = false;
				}
			}
		}
		/// <summary>
		/// Gives every tracked Tools item whose tool id matches, compared without case, the icon a
		/// plug-in just added to imageListMain.
		/// </summary>
		private void SetToolImage(string toolId, int imageIndex)
		{
			foreach(object menuItem in _ToolsMenuItems)
			{
				if (menuItem != null && (menuItem as MenuButtonItem).Tag != null)
				{
					MenuButtonItem				mbi		= menuItem as MenuButtonItem;
					if ((mbi.Tag as MenuAction).ToolId.ToLower() == toolId.ToLower()) mbi.ImageIndex = imageIndex;
				}
			}
		}

		/// <summary>
		/// Adds one level of sub-items for an action's SubActions, putting a "-" separator before
		/// group starts and registering each item in m_contextMenuTable for the shared click
		/// handler.
		/// </summary>
		private void AddMenuItems(MenuItem menuItem, ActionsCollection menuConfiguration)
		{
			MenuItem subItem;
			foreach(ActionItem action in menuConfiguration)
			{
				if (action.StartsGroup) menuItem.MenuItems.Add("-");
				subItem				= menuItem.MenuItems.Add(action.Caption);
				subItem.DefaultItem	= action.Default;
				subItem.Checked		= action.Checked;
				subItem.Click		+= new EventHandler(this.contextMenuClick);
				m_contextMenuTable.Add(subItem, action);
			}
		}
		private void ShowContextMenu(int X, int Y, ActionsCollection menuConfiguration, TreeView treeView)
		{
			// A null or empty action collection shows no menu. The table is cleared first, so it
			// maps only the items of the menu about to be shown.
			if (menuConfiguration != null && menuConfiguration.Count > 0)
			{
				m_contextMenuTable.Clear();
				ContextMenu cm		    			= new ContextMenu();
				MenuItem subItem;
                foreach (ActionItem action in menuConfiguration)
                {
                    if (action.StartsGroup) cm.MenuItems.Add("-");
                    subItem				= cm.MenuItems.Add(action.Caption);
                    subItem.Click		+= new EventHandler(this.contextMenuClick);
                    subItem.DefaultItem	= action.Default;
                    subItem.Checked		= action.Checked;
                    subItem.Enabled		= action.Enabled;
                    m_contextMenuTable.Add(subItem, action);
                    AddMenuItems(subItem, action.SubActions);
                }
                cm.Show(treeView, new Point(X, Y));
			}
		}
		private void contextMenuClick(object sender, System.EventArgs e)
		{
			ActionItem					actionItem		= m_contextMenuTable[sender] as ActionItem;
			if (actionItem != null)
			{
				actionItem.DoAction();
			}
		}
		/// <summary>
		/// Handler for the action collection's OnUpdate event. The plug-in raises it and the
		/// context toolbar is rebuilt from the collection.
		/// </summary>
		public void UpdateToolbar(object sender)
		{
			BuildContextToolbar(sender as ActionsCollection);
		}
		private void BuildContextToolbar(ActionsCollection toolbarConfiguration)
		{
			// With no actions, only the context buttons are removed and the fixed buttons stay.
			// Their images are left in place until the next rebuild that has actions.
			if (toolbarConfiguration == null)
			{
				for (int i = toolBarMain.Items.Count-1; i >= m_nDefaultBtnCnt; i--)
					toolBarMain.Items.RemoveAt(i);
				return;
			}				

			toolBarMain.SuspendLayout();
			try
			{
				// Hook up to update event
				if (!toolbarConfiguration.HasUpdateHandle())
					toolbarConfiguration.OnUpdate += new EventOnUpdate(this.UpdateToolbar);
				for (int i = toolBarMain.Items.Count-1; i >= m_nDefaultBtnCnt; i--)
					toolBarMain.Items.RemoveAt(i);
				// Removes the previous context images so the image list does not grow. For
				// example, with 4 fixed images and 3 actions with images, the new buttons get
				// indices 4, 5 and 6.
				for (int i = imageListToolbar.Images.Count-1; i >= m_nDefaultImagesCnt; i--)
					imageListToolbar.Images.RemoveAt(i);
				if (toolbarConfiguration != null && toolbarConfiguration.Count > 0)
				{

					foreach (ActionItem action in toolbarConfiguration)
					{
						ButtonItem btn				= new ButtonItem();
						btn.ToolTipText				= action.Caption;
						btn.Tag						= action;
						btn.Enabled					= action.Enabled;
						if (action.ItemImage != null)
						{
							imageListToolbar.Images.Add(action.ItemImage);
							btn.ImageIndex			= imageListToolbar.Images.Count-1;
						}
						if (action.StartsGroup)
							btn.BeginGroup			= true;
						toolBarMain.Items.Add (btn);
					}
				}
			}
			finally 
			{
				toolBarMain.ResumeLayout();
			}
		}
		private void toolBarMain_ButtonClick(object sender, TD.SandBar.ToolBarItemEventArgs e)
		{
			try
			{
				// Context buttons carry their ActionItem in Tag, and clicking runs it; the fixed
				// buttons are handled by their own Activate handlers.
				if (e.Item.Tag != null && e.Item.Tag.ToString().Length > 0)
				{
					ActionItem action	= e.Item.Tag as ActionItem;
					action.DoAction();
				}
			}
			catch (Exception ex)
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
			}
		}

		/// <summary>Updates the standard toolbar only</summary>
		private void UpdateStandardToolbar()
		{
			try
			{
				// Up is enabled when the selected node of the shown pane's tree has a parent. Back
				// is enabled past the first entry, and forward before the last. For example, with
				// 3 entries at position 1 both are enabled.
				tbtnToolsTree.Checked				= dockableWindow.IsOpen;
				tbtnUp.Enabled						= !((barReports.SelectedPane.Controls[0] as TreeView).SelectedNode.Parent == null);
				tbtnBack.Enabled					= (_HistoryPosition > 0);
				tbtnForward.Enabled					= (_HistoryPosition != -1 && _HistoryPosition < _History.Count - 1);
			}
			catch (Exception ex)
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
			}
		}
		public bool SetSelectedNode(int iPaneIndex, int iComboIndex, TreeNode selectedNode)
		{
			try
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "-");
				// The combo item after the packs is "All products" (when offered). Selections made there go to
				// m_aAllSelectedNodes, and all others go to the pack's row of m_aRPSelectedNodes.
				// A combo index of -1 means the current combo selection.
				int iAllIndex			= m_saMainPluginIds.Length;
				if (iComboIndex == -1) iComboIndex					= cmbProductSelection.SelectedIndex;
				if (iComboIndex == iAllIndex) m_aAllSelectedNodes[iPaneIndex] 	=selectedNode;
				else m_aRPSelectedNodes[iComboIndex, iPaneIndex]				=selectedNode;

				HistoryEntry		he			= new HistoryEntry();
				he.ProductSelection				= iComboIndex;
				he.PaneIndex					= iPaneIndex;
				he.Node							= selectedNode;
				he.TreeIndex					= -1;
				// History is recorded only when the node's full path starts with a pack's combo
				// text, which is the caption of that pack's roots. For example "Pack A\Reports"
				// with combo item 0 "Pack A" gives TreeIndex 0. Otherwise false is returned and
				// nothing is recorded.
				for (int i = 0; i < iAllIndex; i++)
				{
					if (selectedNode.FullPath.StartsWith(cmbProductSelection.Items[i].ToString()))
					{
						he.TreeIndex			= i;
						UpdateHistory(he);
						UpdateStandardToolbar();
						return true;
					}
				}
				return false;
			}
			catch (Exception ex)
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
				return false;
			}
		}
		private void UpdateHistory(HistoryEntry he)
		{
			// Nothing is recorded while back or forward are reapplying an entry, and reselecting
			// the current entry adds no duplicate.
			if (_HistoryChange == true) return;
			if (_HistoryPosition > -1)
			{
				HistoryEntry curhe			= _History[_HistoryPosition] as HistoryEntry;
				if (curhe.TreeIndex == he.TreeIndex && curhe.PaneIndex == he.PaneIndex &&
					curhe.ProductSelection == he.ProductSelection && curhe.Node == he.Node)
					return;
			}
			// A new entry after going back discards the forward entries. For example, with 5
			// entries at position 2, entries 3 and 4 are removed and the new one becomes position
			// 3.
			if (_HistoryPosition == -1 || _HistoryPosition == _History.Count - 1)
				_HistoryPosition			= _History.Add(he);
			else
			{
				_History.RemoveRange(_HistoryPosition + 1, _History.Count - _HistoryPosition - 1);
				_HistoryPosition			= _History.Add(he);
			}

			// When the list reaches 31 entries the oldest is dropped and the position moves down
			// by one, so it still points at the same entry.
			if (_History.Count > c_MaxHistory)
			{
				_History.RemoveRange(0, 1);
				_HistoryPosition--;
			}
		}
		private void tbtnUp_Activate(object sender, System.EventArgs e)
		{
			// Moves the selection to the parent in whichever tree has focus. The tree's
			// AfterSelect then loads the parent and records it in history.
			if(currentTreeView.Focused && currentTreeView.SelectedNode.Parent!=null)
				currentTreeView.SelectedNode = currentTreeView.SelectedNode.Parent;
			else if (toolsTreeScheduled.Focused && toolsTreeScheduled.SelectedNode.Parent!=null)
	            toolsTreeScheduled.SelectedNode=toolsTreeScheduled.SelectedNode.Parent;
			else if (toolsTreeHelp.Focused && toolsTreeHelp.SelectedNode.Parent!=null)
				toolsTreeHelp.SelectedNode=toolsTreeHelp.SelectedNode.Parent;
			else if (toolsTreeOptions.Focused && toolsTreeOptions.SelectedNode.Parent!=null)
				toolsTreeOptions.SelectedNode=toolsTreeOptions.SelectedNode.Parent;
		}
		private void tbtnBack_Activate(object sender, System.EventArgs e)
		{
			try
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "-");
				// Reapplies the previous entry: its node goes back into the selection slot it came
				// from and its pane becomes the last pane of its combo item. m_bToolEvent stops
				// the combo handler from picking a pane itself, and the pane change then loads the
				// node. _HistoryChange stops the selection events raised meanwhile from adding
				// history.
				if (_HistoryPosition <= 0) return;

				_HistoryPosition--;
				_HistoryChange							= true;
				HistoryEntry historyEntry				= _History[_HistoryPosition] as HistoryEntry;
				if (historyEntry.ProductSelection == m_saMainPluginIds.Length)
					m_aAllSelectedNodes[historyEntry.PaneIndex] = historyEntry.Node;
				else m_aRPSelectedNodes[historyEntry.ProductSelection, historyEntry.PaneIndex] = historyEntry.Node;
				m_iLastPaneSelected[historyEntry.ProductSelection]    = historyEntry.PaneIndex;
				m_bToolEvent							= true;
				cmbProductSelection.SelectedIndex		= historyEntry.ProductSelection;
				barReports.SelectedPane					= GetNavigationPane(historyEntry.PaneIndex);
				_HistoryChange							= false;
			}
			catch (Exception ex)
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
			}
		}
		private void tbtnForward_Activate(object sender, System.EventArgs e)
		{
			try
			{
				// Mirrors tbtnBack_Activate in the forward direction and does nothing at the last
				// entry.
				if (_HistoryPosition == -1 || _HistoryPosition >= _History.Count - 1) return;
				_HistoryPosition++;
				_HistoryChange							= true;
				HistoryEntry historyEntry				= _History[_HistoryPosition] as HistoryEntry;
				if (historyEntry.ProductSelection == m_saMainPluginIds.Length)
					m_aAllSelectedNodes[historyEntry.PaneIndex] = historyEntry.Node;
				else m_aRPSelectedNodes[historyEntry.ProductSelection, historyEntry.PaneIndex] = historyEntry.Node;
				m_iLastPaneSelected[historyEntry.ProductSelection]    = historyEntry.PaneIndex;
				m_bToolEvent							= true;
				cmbProductSelection.SelectedIndex		= historyEntry.ProductSelection;
				barReports.SelectedPane					= GetNavigationPane(historyEntry.PaneIndex);
				_HistoryChange							= false;
			}
			catch (Exception ex)
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
			}
		}

		private void tbtnToolsTree_Activate(object sender, System.EventArgs e)
		{
			// Toggles the tools tree window. On hide, it remembers which tree had focus; on show,
			// it gives that tree focus again.
			tbtnToolsTree.Checked					= !tbtnToolsTree.Checked;
			if (tbtnToolsTree.Checked)
			{
				dockableWindow.Open					(WindowOpenMethod.OnScreenActivate);
				if (lastSelectedPane != "")
				{
					switch (lastSelectedPane)
					{
						case "default":					toolsTreeDefault.Focus();
							break;
						case "custom":					toolsTreeCustom.Focus();
							break;
						case "favorite":				toolsTreeFavorite.Focus();
							break;
						case "options":					toolsTreeOptions.Focus();
							break;
						case "scheduled":				toolsTreeScheduled.Focus();
							break;
						case "help":					toolsTreeHelp.Focus();
							break;
					}
					return;
				}
				
			}
			else
			{
				lastSelectedPane						= "";
				if (toolsTreeDefault.Visible && toolsTreeDefault.Focused) lastSelectedPane = "default";
				if (toolsTreeCustom.Visible && toolsTreeCustom.Focused) lastSelectedPane = "custom";
				if (toolsTreeFavorite.Visible && toolsTreeFavorite.Focused) lastSelectedPane = "favorite";
				if (toolsTreeOptions.Visible && toolsTreeOptions.Focused) lastSelectedPane = "options";
				if (toolsTreeScheduled.Visible && toolsTreeScheduled.Focused) lastSelectedPane = "scheduled";
				if (toolsTreeHelp.Visible && toolsTreeHelp.Focused) lastSelectedPane = "help";
				dockableWindow.Close				();
			}
		}
		private void cmbProductSelection_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "-");
				BeginUpdateAllTrees();

				// "All products" loads every pack not yet loaded and shows all their roots, with
				// no Tools item checked.
				if (cmbProductSelection.SelectedItem.ToString().Equals(m_sAllProducts))
				{
					LoadAllProducts();
					CheckTheSelectedTool("");
				}
				else
				{
					string repId;
					if (m_saMainPluginIds[cmbProductSelection.SelectedIndex].StartsWith(":"))
						repId = m_saMainPluginIds[cmbProductSelection.SelectedIndex].Substring(1);
					else
						repId = m_saMainPluginIds[cmbProductSelection.SelectedIndex];
					// Switching to a pack in another language first switches the whole UI to that
					// language.
					if (this.languageId != reporterTORLETRA.Config.GetReportPackLanguage(repId))
						ChangeLanguageRoutine(repId);
					// A pack not yet loaded is loaded by a background thread while a modal
					// progress dialog runs. The thread marshals LoadMainPlugin back to this
					// thread, where it runs inside the dialog's message loop, and then closes the
					// dialog, so ShowDialog returns only after the load.
					if (m_saMainPluginIds[cmbProductSelection.SelectedIndex].StartsWith(":"))
					{
						m_LoadReportPackForm		= new LoadReportPackForm();
						m_iLoadRPIndex				= cmbProductSelection.SelectedIndex;
						System.Threading.Thread         thLoadReportPack	= new System.Threading.Thread(new ThreadStart(this.LoadReportPackThread));
						thLoadReportPack.CurrentUICulture       =new System.Globalization.CultureInfo(GetCultureName(this.languageId));
						thLoadReportPack.Name		= "LoadReportPackThread";
						thLoadReportPack.IsBackground= true;
						thLoadReportPack.Start		();
						m_resStrings.SetModule("General");
						m_LoadReportPackForm.SetImageAndMessage(m_saMainPluginIds[cmbProductSelection.SelectedIndex], 
							m_resStrings.GetFormatedString("IDS_LoadReportPack", cmbProductSelection.SelectedItem.ToString()));
						m_LoadReportPackForm.ShowDialog();
					}
					string sSelectedPluginId		= m_saMainPluginIds[cmbProductSelection.SelectedIndex];
					CheckTheSelectedTool			(sSelectedPluginId);
					// Each tree is cleared before the chosen pack's root is added, since a node
					// can belong to only one tree at a time.
					toolsTreeDefault.Nodes.Clear	();
					toolsTreeDefault.Nodes.Add		((TreeNode) m_hDefaultTreeNodes[sSelectedPluginId]);
					toolsTreeCustom.Nodes.Clear		();
					toolsTreeCustom.Nodes.Add		((TreeNode) m_hCustomTreeNodes[sSelectedPluginId]);
					toolsTreeCustom.ExpandAll		();
					toolsTreeFavorite.Nodes.Clear	();
					toolsTreeFavorite.Nodes.Add		((TreeNode) m_hFavoriteTreeNodes[sSelectedPluginId]);
					toolsTreeFavorite.ExpandAll		();
					toolsTreeOptions.Nodes.Clear	();
					toolsTreeOptions.Nodes.Add		((TreeNode) m_hOptionsTreeNodes[sSelectedPluginId]);
					toolsTreeOptions.ExpandAll		();
					toolsTreeHelp.Nodes.Clear		();
					toolsTreeHelp.Nodes.Add			((TreeNode) m_hHelpTreeNodes[sSelectedPluginId]);
					toolsTreeHelp.ExpandAll			();
					toolsTreeScheduled.Nodes.Clear	();
					toolsTreeScheduled.Nodes.Add	((TreeNode) m_hScheduledTreeNodes[sSelectedPluginId]);
					toolsTreeScheduled.ExpandAll	();
					// The shared scheduled plug-ins are told to filter by the chosen pack.
					frameworkComm.SendRequest(null, "ScheduledReport", "SetFilterProductId", false, sSelectedPluginId);
					frameworkComm.SendRequest(null, "ScheduledActivity", "SetFilterProductId", false, sSelectedPluginId);
				}
				// Reopens the pane last used with this combo item, unless back or forward is
				// choosing the pane itself.
				if (!m_bToolEvent) barReports.SelectedPane = GetNavigationPane(m_iLastPaneSelected[cmbProductSelection.SelectedIndex]);
            }
			catch (Exception ex)
            {
                GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
            }
			finally
			{
				EndUpdateAllTrees();
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "<<Ready>>");
			}
		}
		private void ChangeLanguageRoutine(string repId)
		{
			// The order matters: the new language id first, then the resource strings and the
			// thread UI culture, so UpdateLanguageMainForm reloads texts in the new language.
			this.languageId							= reporterTORLETRA.Config.GetReportPackLanguage(repId);
			m_resStrings							= new reporterTORLETRA.ResStrings(true, this.languageId);
			m_resStrings.SetModule("General");
			Thread.CurrentThread.CurrentUICulture	= new System.Globalization.CultureInfo(GetCultureName(this.languageId));
			UpdateLanguageMainForm					();
		}
		private void UpdateLanguageMainForm()
		{
			// The shared plug-ins are told the new language, ScheduledReport and ScheduledActivity
			// through ResetLanguageId.
			frameworkComm.SendRequest(null, "VersionInfo", "SetLanguageId", false, languageId);
			frameworkComm.SendRequest(null, "ScheduledReport", "ResetLanguageId", false, languageId);
			frameworkComm.SendRequest(null, "ScheduledActivity", "ResetLanguageId", false, languageId);
			frameworkComm.SendRequest(null, "ImportExport", "SetLanguageId", false, languageId);
			
			System.Globalization.CultureInfo ci	= new System.Globalization.CultureInfo(GetCultureName(this.languageId));
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			reporterTORLETRA.ResStrings res				= new reporterTORLETRA.ResStrings(true, this.languageId);
			res.SetModule("Translations");
			// Top menus are translated again from the translation id kept in Tag, and their items
			// from each MenuAction. An item that fails is skipped.
			foreach (MenuBarItem m in menuBar.Items)
			{
				string s			= (string)m.Tag;
				m.Text				= res.GetString(s);
				foreach (object mm in m.Items)
				{	
					try
					{
						MenuAction map	= (MenuAction)((MenuButtonItem)mm).Tag;
						if (map.TranslationId != "")
							((MenuButtonItem)mm).Text = res.GetString(map.TranslationId);
						if (((MenuButtonItem)mm).HasChildren)
						{
							ChangeMenuItemText((MenuButtonItem)mm, res);
						}
					}
					catch (Exception)
					{}

				}
			}
	
			foreach (ToolbarItemBase item in toolBarMain.Items)
			{
				if (item.Tag != null && (item.Tag is string) && ((string)item.Tag) != "")
				{
					// Fixed buttons carry their resource name in Tag. For example "tbtnBack" reads
					// "tbtnBack.ToolTipText". Context buttons carry ActionItem tags and are
					// skipped.
					item.ToolTipText = resources.GetString(((string)item.Tag) + ".ToolTipText");
				}
			}

			// Reapplies the localized designer resources to every control on the form in the new
			// culture.
			ChangeControlText(this, ci, resources);
		}
		private void ChangeMenuItemText(MenuButtonItem menuButton, reporterTORLETRA.ResStrings strings)
		{
			if (menuButton.HasChildren)
			{
				MenuAction ma =
					((MenuAction)menuButton.Tag);
				if (ma.TranslationId != "")
					menuButton.Text = strings.GetString(ma.TranslationId);
				foreach (MenuButtonItem mm in menuButton.Items)
				{
					ChangeMenuItemText(mm, strings);
				}
			}
			else 
			{
				MenuAction ma = (MenuAction)menuButton.Tag;
				if (ma.TranslationId != "")
					menuButton.Text = strings.GetString(ma.TranslationId);
			}
		}

		/// <summary>Tells whether the 'All Products' entry must be left out of the drop down box, which is the case when the reportpacks use different languages</summary>
		/// <returns></returns>
		private bool HideAllProducts()
		{
			// Returns true as soon as one pack's language differs from the first pack's, compared
			// without case. For example, languages "De", "de" and "Fr" give true.
			bool bHide = false;
			string sLanguage = "";
			foreach (string rpID in reporterTORLETRA.Config.ReportPackIds)
			{
				if (sLanguage == "") sLanguage = reporterTORLETRA.Config.GetReportPackLanguage(rpID).ToLower();
				if (reporterTORLETRA.Config.GetReportPackLanguage(rpID).ToLower() != sLanguage)
				{bHide = true;break;}
			}
			return bHide;
		}

		private void ChangeControlText(System.Windows.Forms.Control parent, 
			System.Globalization.CultureInfo ci, System.ComponentModel.ComponentResourceManager resources)
		{
			// For a control with children, resources are applied to each child and the walk goes
			// down into it; a control without children gets its own resources applied.
			if (parent.HasChildren)
			{
				foreach (Control c in parent.Controls)
				{
					resources.ApplyResources(c, c.Name, ci);
					this.ChangeControlText(c, ci, resources);
				}
			}
			else
			{
				resources.ApplyResources(parent, parent.Name, ci);
			}
		}
		private void LoadReportPackThread()
		{
			try
			{
				reporterTORLETRA.Framework	    torletraFramework			= new reporterTORLETRA.Framework();
				// The entry still carries the ":" prefix, so ":abc" splits into ["", "abc"] and
				// index 1 is the pack id.
				string[]		sMainPluginIdArray		= m_saMainPluginIds[m_iLoadRPIndex].Split(":".ToCharArray());
				string          spluginId               =sMainPluginIdArray[1];
				PluginConfig    pluginConfigRep         = new PluginConfig(spluginId);
				torletraFramework.SetXMLFileName			(pluginConfigRep.PluginFramework);
				// The pack's nodes, images and plug-ins are made on the form's thread (in the
				// dialog's loop); this thread waits for them.
				EndInvoke(BeginInvoke(new MethodInvoker(delegate { LoadMainPlugin(torletraFramework.MainPlugin, m_iLoadRPIndex); })));
				// Closing the dialog ends the ShowDialog call that the combo handler or
				// LoadAllProducts is waiting in. The catch closes it too, so the UI is not left
				// blocked after a failure.
				m_LoadReportPackForm.Close				();
			}
			catch (Exception ex)
			{
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError,ex.Message);
				m_LoadReportPackForm.Close				();
			}
		}
		private void LoadAllProducts()
		{
			try
			{
				// The last combo item is "All products", so every index below it is a pack.
				int iAllIndex				= cmbProductSelection.Items.Count-1;
				for (int i = 0; i < iAllIndex; i++)
				{
					// Packs are loaded one at a time. Each ShowDialog blocks until its pack is
					// loaded, so m_iLoadRPIndex is not changed while a loading thread still reads
					// it.
					if (m_saMainPluginIds[i].StartsWith(":"))
					{
						m_LoadReportPackForm	= new LoadReportPackForm();
						m_iLoadRPIndex			= i;								
						 System.Threading.Thread         thLoadReportPack	= new System.Threading.Thread(new ThreadStart(this.LoadReportPackThread));
						thLoadReportPack.CurrentUICulture              =new System.Globalization.CultureInfo(GetCultureName(this.languageId));
						thLoadReportPack.Name	= "LoadReportPackThread";
						thLoadReportPack.IsBackground= true;
						thLoadReportPack.Start	();
						m_resStrings.SetModule	("General");
						m_LoadReportPackForm.SetImageAndMessage(m_saMainPluginIds[i], 
							m_resStrings.GetFormatedString("IDS_LoadReportPack", cmbProductSelection.Items[i].ToString()));
						m_LoadReportPackForm.ShowDialog();
					}
				}
				// All trees are cleared, then every pack's root is added to each tree, one after
				// another in combo order.
				toolsTreeDefault.Nodes.Clear();
				toolsTreeCustom.Nodes.Clear();
				toolsTreeFavorite.Nodes.Clear();
				toolsTreeOptions.Nodes.Clear();
				toolsTreeHelp.Nodes.Clear();
				toolsTreeScheduled.Nodes.Clear();
				for (int i = 0; i < iAllIndex; i++)
				{
					string sSelectedPluginId= m_saMainPluginIds[i];
                    
					toolsTreeDefault.Nodes.Add((TreeNode) m_hDefaultTreeNodes[sSelectedPluginId]);
					toolsTreeCustom.Nodes.Add((TreeNode) m_hCustomTreeNodes[sSelectedPluginId]);
					toolsTreeFavorite.Nodes.Add((TreeNode) m_hFavoriteTreeNodes[sSelectedPluginId]);
					toolsTreeOptions.Nodes.Add((TreeNode) m_hOptionsTreeNodes[sSelectedPluginId]);
					toolsTreeHelp.Nodes.Add((TreeNode) m_hHelpTreeNodes[sSelectedPluginId]);
					toolsTreeScheduled.Nodes.Add((TreeNode) m_hScheduledTreeNodes[sSelectedPluginId]);
				}
				toolsTreeCustom.ExpandAll		();
				toolsTreeFavorite.ExpandAll		();
				toolsTreeOptions.ExpandAll		();
				toolsTreeHelp.ExpandAll			();
				toolsTreeScheduled.ExpandAll	();
			}
			catch (Exception ex)
            {
                GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
            }
		}
		private void barReports_SelectedPaneChanged(object sender, System.EventArgs e)
		{
			try
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "-");
				// Clears the guard set by back/forward, so the selection set below can load its
				// node.
				if (m_bToolEvent == true) m_bToolEvent = false;
				TD.Eyefinder.NavigationBar			bar	= (TD.Eyefinder.NavigationBar) sender;
				TD.Eyefinder.NavigationPane			np	= bar.SelectedPane;

				if (np==paneDefaultReports)
				{
					currentTreeView						= toolsTreeDefault;
					// The pane's selection is restored from the "All products" slot or from the
					// current pack's row, then loaded into the panel. m_iLastPaneSelected is
					// indexed by combo index, so in "All products" mode this uses its extra last
					// slot.
					if (cmbProductSelection.SelectedItem.ToString().Equals(m_sAllProducts))
						currentTreeView.SelectedNode	= m_aAllSelectedNodes[c_DefaultTree];
					else currentTreeView.SelectedNode	= m_aRPSelectedNodes[cmbProductSelection.SelectedIndex, c_DefaultTree];
					m_iLastPaneSelected[cmbProductSelection.SelectedIndex]    = c_DefaultTree;
					LoadNode							(currentTreeView.SelectedNode);
				}
				else if (np==paneCustomReports)
				{
					currentTreeView						= toolsTreeCustom;
					if (cmbProductSelection.SelectedItem.ToString().Equals(m_sAllProducts))
						currentTreeView.SelectedNode	= m_aAllSelectedNodes[c_CustomTree];
					else currentTreeView.SelectedNode	= m_aRPSelectedNodes[cmbProductSelection.SelectedIndex, c_CustomTree];
					m_iLastPaneSelected[cmbProductSelection.SelectedIndex]    = c_CustomTree;
					LoadNode							(currentTreeView.SelectedNode);
				}
				else if (np==paneFavoriteReports)
				{
					currentTreeView						= toolsTreeFavorite;
					if (cmbProductSelection.SelectedItem.ToString().Equals(m_sAllProducts))
						currentTreeView.SelectedNode	= m_aAllSelectedNodes[c_FavoritesTree];
					else currentTreeView.SelectedNode	= m_aRPSelectedNodes[cmbProductSelection.SelectedIndex, c_FavoritesTree];
					m_iLastPaneSelected[cmbProductSelection.SelectedIndex]    = c_FavoritesTree;
					LoadNode							(currentTreeView.SelectedNode);
				}						
				else if (np==paneScheduledReports)
				{
					// Scheduled, options and help keep currentTreeView unchanged and load their
					// node through their own load method.
					if (cmbProductSelection.SelectedItem.ToString().Equals(m_sAllProducts))
						toolsTreeScheduled.SelectedNode		= m_aAllSelectedNodes[c_ScheduledTree];
					else toolsTreeScheduled.SelectedNode	= m_aRPSelectedNodes[cmbProductSelection.SelectedIndex, c_ScheduledTree];
					m_iLastPaneSelected[cmbProductSelection.SelectedIndex]    = c_ScheduledTree;
					LoadScheduledNode					(toolsTreeScheduled.SelectedNode);
				}
				else if (np==paneOptions)
				{
					if (cmbProductSelection.SelectedItem.ToString().Equals(m_sAllProducts))
						toolsTreeOptions.SelectedNode	= m_aAllSelectedNodes[c_OptionsTree];
					else toolsTreeOptions.SelectedNode	= m_aRPSelectedNodes[cmbProductSelection.SelectedIndex, c_OptionsTree];
					m_iLastPaneSelected[cmbProductSelection.SelectedIndex]    = c_OptionsTree;
					LoadOptionsNode						(toolsTreeOptions.SelectedNode, null, null);
				}
				else if (np==paneHelp)
				{
					if (cmbProductSelection.SelectedItem.ToString().Equals(m_sAllProducts))
						toolsTreeHelp.SelectedNode		= m_aAllSelectedNodes[c_HelpTree];
					else toolsTreeHelp.SelectedNode		= m_aRPSelectedNodes[cmbProductSelection.SelectedIndex, c_HelpTree];
					m_iLastPaneSelected[cmbProductSelection.SelectedIndex]    = c_HelpTree;
					LoadHelpNode						(toolsTreeHelp.SelectedNode);
				}
            }
			catch (Exception ex)
            {
                GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
            }
        }
		private void MainForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			try
			{
				// Closing is refused while a pack is loading, because the load runs in a nested
				// message loop on this thread.
				if (m_bLoadingInAction)
				{
					GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Cannot exit due to pending process...");
					e.Cancel					= true;
					return;
				}
				// The plug-in page is taken out of the panel before the plug-ins are closed.
				panelPlugin.Controls.Clear	();
				frameworkComm.ClosePlugins	();
				
				// save the node statuses
				IDictionaryEnumerator oEnum	= m_hDefaultTreeNodes.GetEnumerator();
				reporterTORLETRA.Framework torletraFrameworkLocal= new reporterTORLETRA.Framework();
				PluginConfig pluginConfigRep;
                GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Checking expanded/collapsed state of default reports...");
				
				string sRepId;
				TreeNode tn;
				while (oEnum.MoveNext())
				{
					sRepId								= oEnum.Key.ToString();
					tn									= (TreeNode) oEnum.Value;
					pluginConfigRep						= new PluginConfig(sRepId);
					torletraFrameworkLocal.SetXMLFileName	(pluginConfigRep.PluginFramework);
					SaveMainPluginTreeNodeState			(torletraFrameworkLocal.MainPlugin, sRepId, tn, pluginConfigRep.PluginFramework);
				}
                // Save dock window state

                GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Storing dock window settings...");
                FrameworkSettings			settings	= new FrameworkSettings();
				// The dock size and pane count are saved only while the window is open. When it is
				// closed, only that fact is stored, and the next start keeps the window closed.
				settings.DockWindowShow					= dockableWindow.IsOpen;
				if (dockableWindow.IsOpen)
				{
					settings.DockWindowWidth			= dockableWindow.Size.Width;
					settings.DockWindowHeight			= dockableWindow.Size.Height;
					settings.DockWindowShowPanes		= barReports.ShowPanes;
				}
				settings.SaveSettings					();
				LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Window settings stored");
                
				// Stopping thread [CheckForUpdatesFrameworkThread]
				if (m_thCheckUpdates != null && m_thCheckUpdates.IsAlive)
				{
                    GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Aborting <CheckForUpdatesFrameworkThread>...");
					// The update-check thread may still be waiting for the startup flag or on its
					// dialog. It is aborted and joined before the process exits.
					m_thCheckUpdates.Abort				();
                    
					m_thCheckUpdates.Join				();
					GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "The <CheckForUpdatesFrameworkThread> was exited.");
				}

				GC.Collect							();
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation,"Last line. Application closed.");
			}
			catch (Exception ex)
			{
				GarreNo.LANDETROLog.LogEntry(LANDETROLogType.gfilogError, ex.Message);
			}
		}

		private void timerClearCRResources_Tick(object sender, System.EventArgs e)
		{
			// Forces a full garbage collection on every tick of the timer, whose interval is 60000
			// ms.
			LANDETROLog.LogEntry			(LANDETROLogType.gfilogWarning, "Calling GC collect");
			GC.Collect				();
		}
	}
}
