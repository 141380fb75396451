/*
 * Hosts plug-ins for the main form: it loads plug-in assemblies, keeps one list of plug-in entries
 * with their tree nodes, and routes requests between plug-ins and the form. AddPlugin creates each
 * IPlugin type in an assembly, hands it this object and initializes it. The plug-ins then call
 * back AddSubnodes and AddFavoriteNode to register extra entries that reuse the sender's instance
 * under their own ids and tree nodes. SendRequest either handles a "MainApp" method on formMain or
 * forwards the call to the entry found by id. m_htSubnodeParents lets RefreshSubnodes drop those
 * sub-nodes and ask each plug-in to add them again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Framework
{
	public class FrameworkComm : CommInterface.IFramework
	{
		/// <summary>
		/// Set by the owner before any callback that touches the UI, since most methods here
		/// dereference it.
		/// </summary>
		public  MainForm					formMain;
		/// <summary>
		/// Holds the top-level plug-ins as well as the sub-node and favourite entries, which are
		/// looked up by PluginID, so several entries can point at one Instance.
		/// </summary>
		private FrameworkPlugins			frameworkPlugins = new FrameworkPlugins();
		/// <summary>
		/// Read only through Repository; it is filled in the constructor with a single entry.
		/// </summary>
		private System.Collections.Hashtable m_Repository;
		/// <summary>Pack id of each plug-in that added sub-nodes, by the plug-in's id, so they can be loaded again.</summary>
		private Hashtable m_htSubnodeParents = new Hashtable();

		public FrameworkComm()
		{
			m_Repository = new Hashtable(1);

			//framework settings
			reporterTORLETRA.FrameworkSettings frameworkSettings = new reporterTORLETRA.FrameworkSettings();
			// Hashtable.Add throws on a duplicate key, so this key may be added only this once.
			m_Repository.Add("EnableCaching", frameworkSettings.EnableCaching);
		}

		#region IFramework Members

		public FrameworkPlugins Plugins
		{
			get{ return frameworkPlugins;}
			set{ frameworkPlugins = value;}
		}

		/// <summary>
		/// Entries made by AddSubnodes and AddFavoriteNode are marked Initialized and point at the
		/// sender's instance, so they reach Dispose here as well.
		/// </summary>
		public void ClosePlugins()
		{
			GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogInformation, ">>", new object[]{});

			foreach(FrameworkPlugin framework_plugin in frameworkPlugins)
			{
				if(framework_plugin.Initialized)
					framework_plugin.Instance.Dispose();
				framework_plugin.Instance = null;
			}

			// The list is emptied only after the loop has finished with every entry.
			frameworkPlugins.Clear();

			GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogInformation, "<<", new object[]{});
		}

		/// <summary>
		/// Returns the last IPlugin entry created, or null when the file is missing or no type
		/// qualifies. Load and Initialize errors are not caught here and reach the caller.
		/// </summary>
		public FrameworkPlugin AddPlugin(string PluginID, string FileName, string Parameters)
		{
			//assemby is located in the same folder where framework assemblies and exe are located
			String strPath = reporterTORLETRA.Config.HomeFolder + "\\" + FileName;
			GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogInformation, "File Name:" + strPath, new object[] { });
			// A relative FileName is checked against the working directory first; for example,
			// "Reports.dll" missing there is tried as HomeFolder\Reports.dll.
			if (System.IO.File.Exists(FileName) == false)
			{
				if (System.IO.File.Exists(strPath)==false)
				{
					GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogError, "File {0} does not exist!", new object[]{FileName});
					return null;
				}
				// The resolved path replaces FileName, so PluginFileName and the error log hold
				// the path that was loaded.
				FileName = strPath;
			}

			GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogInformation, ">>", new object[]{});

			FrameworkPlugin newPlugin = null;

			//load assembly from file
			//(with "\\" left in the path, Mono looks for the native libraries it imports in the
			//folder above the assembly's own)
			System.Reflection.Assembly plugin_assembly = System.Reflection.Assembly.LoadFrom(FileName.Replace('\\', System.IO.Path.DirectorySeparatorChar));
			bool bComponentLoaded = false;
			//loop through assembly types and look for the IPlugin interface implementation
			foreach(Type type in plugin_assembly.GetTypes())
			{
				//if found the IPLugin Interface then this is the plugin entry point
				if(type.IsPublic && !type.IsAbstract)
				{
					// The interface name is matched ignoring case.
					Type IPluginInterface = type.GetInterface("CommInterface.IPlugin", true);
					if(IPluginInterface != null)
					{
						FrameworkPlugin plugin = new FrameworkPlugin();
			
						plugin.PluginID = PluginID;
						plugin.PluginFileName = FileName;
						// CreateInstance needs a public parameterless constructor.
						plugin.Instance = (CommInterface.IPlugin)Activator.CreateInstance(plugin_assembly.GetType(type.ToString()));
						bComponentLoaded = true;
						//initialize plugin
						plugin.Instance.Framework = this;
						plugin.Instance.PluginID = plugin.PluginID;
						plugin.Instance.Parameters = Parameters;
						plugin.Instance.Initialize();
						plugin.Initialized = true;

						// The entry is listed only after Initialize has returned.
						frameworkPlugins.Add(plugin);
						// If an assembly has several qualifying types, each is added under the
						// same PluginID and the last one is returned.
						newPlugin = plugin;
						plugin = null;
					}
					IPluginInterface = null;
				}
			}
			plugin_assembly = null;

			if (bComponentLoaded == false)
				GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogError, "Failed to load the pluginId {0} pluginPath {1} parameters {2} ", new object[]{PluginID, FileName, Parameters});
		
			GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogInformation, "<<", new object[]{});
			
			return newPlugin;
		}

		/// <summary>
		/// Does nothing when parentId is not in the list. The new entry shares the sender's
		/// instance but has its own id and node, so later requests to pluginId reach the sender.
		/// </summary>
		public void AddSubnodes(CommInterface.IPlugin sender, string parentId, string sMainPluginId, string pluginName, string pluginId, string sIconPath,string sSelectedIconPath,bool IsFavorite, bool IsDefault)
		{
			try
			{
				FrameworkPlugin plugin = frameworkPlugins.Find(parentId);
				if(plugin != null)
				{
					plugin.HasMultipleInstances = true;
					// Keyed by the sender's id; a later call from the same sender overwrites its
					// main plug-in id.
					m_htSubnodeParents[sender.PluginID] = sMainPluginId;
					
					TreeNode tn = new TreeNode(pluginName);

					//Do caching for each plugin instance
					FrameworkPlugin newPlugin = new FrameworkPlugin();
			
					newPlugin.Initialized = true;
					newPlugin.Instance = sender;
					if (newPlugin.Instance.PluginControl != null)
						newPlugin.Instance.PluginControl.Dock = DockStyle.Fill;
					newPlugin.PluginID = pluginId;
					newPlugin.TreeNode = tn;
					newPlugin.HasMultipleInstances = true;

					//set plugin images
					if(sIconPath != null && sIconPath.Length > 0)
					{
						// The selected image falls back to the normal one when no selected icon is
						// given.
						tn.ImageIndex = this.formMain.GetImageIndex(null,sIconPath);
						if(sSelectedIconPath != null && sSelectedIconPath.Length > 0)
							tn.SelectedImageIndex = this.formMain.GetImageIndex(null,sSelectedIconPath);
						else
							tn.SelectedImageIndex = tn.ImageIndex;
					}

					frameworkPlugins.Add(newPlugin);
					
					// The Tag links the node back to its entry; RenameNode reads the parent node's
					// Tag this way.
					tn.Tag = newPlugin;

					// Put Filters from Folders(Plugin) under 'MyReportFilters' in the Custom View Tab.
					if (pluginId.StartsWith("filter") == true)
						formMain.AddCustomNode(tn, sMainPluginId);
					else
						plugin.TreeNode.Nodes.Add(tn);

					// The favourite gets the id "fav" + pluginId, for example "rep12" becomes
					// "favrep12", which AddFavoriteNode then files as a report favourite.
					if(IsFavorite)
						AddFavoriteNode(sender,pluginName,"fav"+ pluginId,sIconPath,sSelectedIconPath, sMainPluginId);
					if(IsDefault)
						formMain.SetDefaultSelectedNode(tn, sMainPluginId);
				}
			}
			catch(Exception e)
			{
				// Errors are logged and swallowed, so entries added before the failing step stay
				// in the list.
				GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogError, e.Message, new object[]{} );
			}
		}

		/// <summary>
		/// Drops the report, custom report and favourite nodes the plug-ins added, and has each of
		/// those plug-ins add them again from its (imported) files.
		/// </summary>
		private void RefreshSubnodes()
		{
			// A copy is walked because entries are removed from the list inside the loop.
			foreach(FrameworkPlugin subnode in new ArrayList(frameworkPlugins))
			{
				// Top-level entries have the same id as their instance; a differing id marks an
				// entry added for a plug-in recorded in m_htSubnodeParents, which covers its
				// sub-nodes and favourites.
				if(subnode.Instance != null && subnode.Instance.PluginID != subnode.PluginID && m_htSubnodeParents.ContainsKey(subnode.Instance.PluginID))
				{
					subnode.TreeNode.Remove();
					frameworkPlugins.Remove(subnode);
				}
			}
			// A copy is walked because the "addSubNodes" request makes plug-ins call AddSubnodes,
			// which writes to m_htSubnodeParents.
			foreach(DictionaryEntry parent in new Hashtable(m_htSubnodeParents))
				SendRequest(null, (string)parent.Key, "addSubNodes", false, parent.Value, new reporterTORLETRA.PluginConfig((string)parent.Value).ImagesFolder + "\\");
		}

		/// <summary>
		/// An id starting with "favrep" goes to the report favourites, any other id to the custom
		/// ones.
		/// </summary>
		public void AddFavoriteNode(CommInterface.IPlugin sender, string pluginName, string pluginId, string sIconPath,string sSelectedIconPath, string sMainPluginId)
		{
			try
			{
				TreeNode tn = new TreeNode(pluginName);

				//cached Plugin
				FrameworkPlugin newPlugin = new FrameworkPlugin();
			
				newPlugin.Initialized = true;
				newPlugin.Instance = sender;
				newPlugin.PluginID = pluginId;
				newPlugin.TreeNode = tn;
				newPlugin.HasMultipleInstances = false;
				//set plugin images
				if(sIconPath != null && sIconPath.Length > 0)
				{
					tn.ImageIndex = this.formMain.GetImageIndex(null,sIconPath);
					if(sSelectedIconPath != null && sSelectedIconPath.Length > 0)
						tn.SelectedImageIndex = this.formMain.GetImageIndex(null,sSelectedIconPath);
					else
						tn.SelectedImageIndex = tn.ImageIndex;
				}

				frameworkPlugins.Add(newPlugin);
				
				tn.Tag = newPlugin;

				formMain.AddFavoriteNode(tn,pluginId.StartsWith("favrep"), sMainPluginId);
			}
			catch(Exception e)
			{
				GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogError, e.Message, new object[]{} );
			}
		}

		/// <summary>
		/// Does nothing when no entry has sPluginId; otherwise the node leaves the form and the
		/// entry leaves the list.
		/// </summary>
		private void RemoveFavoriteNode(string sPluginId, string sMainPluginId)
		{
			FrameworkPlugin plugin = frameworkPlugins.Find(sPluginId);
			if(plugin != null)
			{
				if(!sPluginId.StartsWith("favrep"))
					formMain.RemoveFavoriteNode(plugin.TreeNode, false, sMainPluginId);
				else
					formMain.RemoveFavoriteNode(plugin.TreeNode, true, sMainPluginId);
				
				frameworkPlugins.Remove(plugin);
			}
		}

		/// <summary>
		/// Returns 0 after a "MainApp" request, an unknown recipient or a recipient without
		/// instance; 1 for "IPlugin" and "SetFilterProductId"; the plug-in's own result otherwise;
		/// -1 on any exception, including a null recipient or list items of the wrong type.
		/// </summary>
		public int SendRequest(CommInterface.IPlugin sender, string recipient, string method, bool bringToFront, params object[] list)
		{
			try
			{
				if(recipient.Equals("MainApp"))
				{
					//handle one cases
					switch(method)
					{
                        case "RefreshNode":
							// Refresh the current node.
							this.formMain.LoadNode(formMain.currentTreeView.SelectedNode);
							break;
						// Paired with "RefreshNodeAfter": the panel stays hidden and the loading
						// flag set until that request reloads the node.
						case "RefreshNodeBefore":
							formMain.m_bLoadingInAction = true;
                            formMain.panelPlugin.Visible = false;
							break;
						case "RefreshNodeAfter": // Refresh the current node.
							this.formMain.LoadNode(formMain.currentTreeView.SelectedNode);
							formMain.panelPlugin.Visible = true;
							formMain.m_bLoadingInAction = false;
							break;
						// Each BeginUpdate needs a matching EndUpdate request, or the tree stops
						// repainting.
						case "BeginUpdate":
							this.formMain.currentTreeView.BeginUpdate();
							break;
						case "EndUpdate":
							this.formMain.currentTreeView.EndUpdate();
							break;
						case "BeginUpdateDefault":
							this.formMain.toolsTreeDefault.BeginUpdate();
							break;
						case "EndUpdateDefault":
							this.formMain.toolsTreeDefault.EndUpdate();
							break;
						case "ReplyBrowserPage":
							this.formMain.SetPanelControl((UserControl)list[0]);
							break;
						case "AddFavoriteReport":
							// list must hold the sender and five strings in this order; other
							// types fail the cast and give -1.
							this.AddFavoriteNode((CommInterface.IPlugin) list[0], (string) list[1], (string) list[2], (string) list[3], (string) list[4], (string) list[5] );
							break;
						case "RemoveFavoriteReport":
							this.RemoveFavoriteNode(list[0].ToString(), list[1].ToString());
							break;
						case "RenameNodeOnly":
							this.formMain.RenameNodeOnly(list[0].ToString());
							break;
						case "SelectScheduledParentReport":
						{
							// For example "favrep7" becomes "rep7", so a favourite selects the
							// report node it was made from.
							string pId = list[0].ToString();
							//remove fav prefix
							if(pId.StartsWith("fav"))
								pId = pId.Remove(0,3);

							// Get the current node.
							FrameworkPlugin currPlugin = this.frameworkPlugins.Find(pId);
							if( (currPlugin != null) && (currPlugin.Instance != null) )
							{
								// Ids starting with "rep" live in the default reports tree, pane
								// 0; all others in the custom tree, pane 1.
								if(pId.StartsWith("rep"))
								{
									this.formMain.SetSelectedNode( 0, -1, currPlugin.TreeNode );
									this.formMain.currentTreeView = this.formMain.toolsTreeDefault;
									this.formMain.currentTreeView.SelectedNode = currPlugin.TreeNode;
									this.formMain.barReports.SelectedPane = this.formMain.paneDefaultReports;
								}
								else
								{
									this.formMain.SetSelectedNode( 1, -1, currPlugin.TreeNode );
									this.formMain.currentTreeView = this.formMain.toolsTreeCustom;
									this.formMain.currentTreeView.SelectedNode = currPlugin.TreeNode;
									this.formMain.barReports.SelectedPane = this.formMain.paneCustomReports;
								}
							}
							break;
						}
						// Sent from the import's worker thread once settings were imported.
						case "RefreshImportedNodes":
							// BeginInvoke runs the refresh on the form's UI thread and returns
							// before it is done.
							formMain.BeginInvoke(new MethodInvoker(RefreshSubnodes));
							break;
						case "ReplyBuildsAvailable":
							formMain.m_alNewBuildsAvailable = (ArrayList) list[0];
							break;
					}
				}
				else
				{
					//check if plugin is already loaded!
					FrameworkPlugin lPlugin = frameworkPlugins.Find(recipient);
					if(lPlugin != null && lPlugin.Instance != null)
					{
						if(bringToFront)
						{
							TreeNode tn = lPlugin.TreeNode;
							if(tn != null)
							{
								// The node's pane is shown first, which makes its tree the current one.
								if(tn.TreeView.Parent is TD.Eyefinder.NavigationPane)
									formMain.barReports.SelectedPane = (TD.Eyefinder.NavigationPane)tn.TreeView.Parent;
								formMain.currentTreeView.SelectedNode = tn;
							}
						}

						// Send a message to the plugin.
						CommInterface.IPlugin plugin_interface = lPlugin.Instance;

						switch(method)
						{
							// The plug-in's control is shown and 1 returned regardless of what
							// OnRequest returned.
							case "IPlugin":
								plugin_interface.OnRequest(sender, method, list);
								formMain.SetPanelControl(plugin_interface.PluginControl);
								formMain.SetIPlugin(plugin_interface);
								return 1;
							case "SetFilterProductId":
								plugin_interface.OnRequest(sender, method, list);
								formMain.SetPanelControl(plugin_interface.PluginControl);
								return 1;
							default:
								 return plugin_interface.OnRequest(sender, method, list);
						}
					}
				}

				return 0;
			}
			catch(Exception e)
			{
				GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogError, "On requesting method <{0}>: {1}", new object[]{method, e.Message});
				return -1;
			}
		}

		public void SetStatuBarText(CommInterface.IPlugin sender, int nPanelIndex, string status)
		{
			// Only panels 0 and 1 are written; any other index is ignored.
			if(nPanelIndex >= 0 && nPanelIndex < 2)
				formMain.statusBarMain.Panels[nPanelIndex].Text = status;
		}

		public void RenameNode(string pluginId, string newName)
		{
			FrameworkPlugin plugin = frameworkPlugins.Find(pluginId);
			if(plugin != null)
			{
				plugin.TreeNode.Text = newName;
				// For Filter Nodes, change also the name of plugin id accordingly. Necessary for removing favorites that are renamed.
				if (pluginId.StartsWith("filterPlugIn") == true)
				{
					TreeNode ndParentNode = plugin.TreeNode.Parent;
					string sParentNodeId = (ndParentNode.Tag as FrameworkPlugin).PluginID;
					plugin.PluginID = "filterPlugIn" + sParentNodeId + newName;
				}
			}
		}

		public void DeleteNode(string pluginId)
		{
			FrameworkPlugin plugin = frameworkPlugins.Find(pluginId);
			if(plugin != null)
			{
				// The instance is not disposed, since other entries may share it.
				plugin.TreeNode.Remove();
				frameworkPlugins.Remove(plugin);
			}
		}

		public object Repository(string sObjectId)
		{
			try
			{
				// A missing key is logged and gives null; a null key makes Contains throw, which
				// is caught and also gives null.
				if(m_Repository.Contains(sObjectId))
					return m_Repository[sObjectId];
				else
					GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogError, "Object <{0}> not found in repository.", new object[]{sObjectId});
				return null;
			}
			catch(Exception exc)
			{
				GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.gfilogError,exc.Message, new object[]{});
				return null;
			}
		}
	
		#endregion
		}
}
