#region "Using"
using System;
using System.Data;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Drawing;
using System.Runtime.InteropServices;

using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;

using CommInterface;
using GarreNo;
using reporterTORLETRA;
#endregion

namespace GeneralInfo 
{


	/// <summary>
	/// Host-facing plugin that holds the templates folder and a single control, created lazily and
	/// shared by every Generate* call.
	/// </summary>
	public class GeneralInfoPlugin : FrameworkPlugin, IPlugin
	{
		/// <summary>
		/// Stays null until the host reads PluginControl or GenerateReportsPage runs; the other
		/// forwarding methods depend on one of those having happened first.
		/// </summary>
		private GeneralInfoPluginControl _PluginControl = null;
		/// <summary>
		/// Root folder for static pages and stylesheets; every path is built by appending a
		/// "\\name" segment to it.
		/// </summary>
		private string				     m_sTemplatesPath;

		UserControl IPlugin.PluginControl // implement the interface member
		{
			get
			{
				// Lazy creation, so every later read of PluginControl returns the same instance.
				if (_PluginControl == null) {
					_PluginControl = new GeneralInfoPluginControl(this, m_sTemplatesPath);
				} //if
				return _PluginControl;
			} //get
		} //PluginControl

		/// <summary>
		/// Nothing is set up here; all state comes from the constructor.
		/// </summary>
		void IPlugin.Initialize()
		{
		}


		public GeneralInfoPlugin(string sTemplatesPath)
		{
			m_sTemplatesPath = sTemplatesPath;
		} //GeneralInfoPlugin

		/// <summary>
		/// The body is empty, so both arguments are ignored.
		/// </summary>
		public void SetXMLFileName(String sXMLFileName, String sXMLHelper)
		{

		}
		//---preview handling

		public void GenerateGenericPage(string sTag)
		{
			// There is no null check, so the control must already exist through PluginControl or
			// GenerateReportsPage, otherwise this throws NullReferenceException.
			_PluginControl.GenerateGenericPage(sTag);

		}

		public void GenerateReportsPage(string sPluginId, string sXmlFile, string sXmlHelper, string sMainPluginId)
		{
			try{ 
				// Creates the control here too, so a reports page can be produced before the host
				// ever asks for PluginControl.
				if (_PluginControl == null) {
					_PluginControl = new GeneralInfoPluginControl(this, m_sTemplatesPath);
				} //if
            // Looks up the main plugin's configuration, whose PluginFramework value becomes the
            // sXmlPluginFramework file the category branch loads.
            PluginConfig oPluginConfig = new PluginConfig(sMainPluginId);
				_PluginControl.GenerateReportsPage(sPluginId, sXmlFile, sXmlHelper, oPluginConfig.PluginFramework);
			}
			catch(Exception e)
			{
				// Any failure is logged by message only and swallowed, so the browser keeps
				// showing whatever page it had.
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError, e.Message);
			}
		}
		public void GenerateOptionsPage(string sMainPluginId, string sTag, params object[] list)
		{
			
			// When no control exists yet, the request is dropped without any message.
			if (_PluginControl != null) 
			{
				_PluginControl.GenerateOptionsPage(sMainPluginId, sTag, list);
			} //if
		}

		public void GenerateScheduledHelpPage(string sTag)
		{
			if (_PluginControl != null) 
			{
				_PluginControl.GenerateScheduledHelpPage(sTag);
			} //if
		}
		public void SetPluginId(String p_strPluginId)
		{
			// A leading "fav" is stripped, so "fav123" is stored as "123"; any other id is stored
			// unchanged.
			if(p_strPluginId.StartsWith("fav"))
				this._PluginId = p_strPluginId.Remove(0,3);
			else
				this._PluginId = p_strPluginId;
		}//SetPluginId
	} //GeneralInfoPlugin

	/// <summary>
	/// UserControl wrapping a WebBrowser; each Generate* method either writes HTML by transform or
	/// picks a static page, then navigates to it.
	/// </summary>
	public class GeneralInfoPluginControl : System.Windows.Forms.UserControl
	{

		/// <summary>
		/// Kept so link clicks can be sent back through the host framework as Select requests.
		/// </summary>
		private CommInterface.IPlugin  pluginInterface;
		private string				   m_sTemplatesPath;
		/// <summary>
		/// The only child control, created in InitializeComponent and used for every page this
		/// control shows.
		/// </summary>
		private System.Windows.Forms.WebBrowser webBrowser;
		
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#region "---Interface members"
		public GeneralInfoPluginControl(CommInterface.IPlugin plugin, string sTemplatesPath)
		{
			pluginInterface = plugin;


			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			m_sTemplatesPath = sTemplatesPath;

		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				} //if
			} //if
			base.Dispose( disposing );
		}
		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GeneralInfoPluginControl));
			this.webBrowser = new System.Windows.Forms.WebBrowser();
			this.SuspendLayout();
			// 
			// webBrowser
			// 
			this.webBrowser.AccessibleDescription = null;
			this.webBrowser.AccessibleName = null;
			resources.ApplyResources(this.webBrowser, "webBrowser");
			this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
			this.webBrowser.Name = "webBrowser";
			this.webBrowser.Url = new System.Uri("", System.UriKind.Relative);
			this.webBrowser.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.webBrowser_Navigating);
			// 
			// GeneralInfoPluginControl
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.Controls.Add(this.webBrowser);
			this.Font = null;
			this.Name = "GeneralInfoPluginControl";
			this.Load += new System.EventHandler(this.GeneralInfoPluginControl_Load);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.GeneralInfoPluginControl_KeyDown);
			this.ResumeLayout(false);

		}
		#endregion
		private void GeneralInfoPluginControl_Load(object sender, EventArgs e)
		{
		} //PluginControl_Load
		//---
		public void GenerateReportsPage(string sPluginId, string sXmlFile, string sXmlHelper, string sXmlPluginFramework)
		{
			// Three cases are chosen by which inputs are non-null: a helper file gives the custom
			// report page, otherwise a data file gives the category or report page, otherwise the
			// static root page is shown.
			try
			{
				if(sXmlHelper != null)
				{
					// Reads the helper file to find the filter for sPluginId, which supplies the
					// parent id plus the custom report's name and description as stylesheet
					// parameters.
					Framework FR = new Framework();
					FR.SetXMLFileName(sXmlHelper);

					FilterFramework FF = FR.LNSSData;
					FF.MoveToTool(sPluginId);
					Filter myFilter = FF.FindFilter(sPluginId);
					string sPluginIdParent = FF.GetParentID();

					string sCustomReportName = myFilter.GetProperty("name", false);
					string sCustomReportDescription = myFilter.GetProperty("description", false);
            
					XPathDocument doc = new XPathDocument(sXmlFile);
					// Written with FileMode.Create, so the previous output is replaced on every
					// call before the browser shows it.
					string sTargetFile = m_sTemplatesPath + "\\ReportInfo.html";

					XslCompiledTransform xslFile = new XslCompiledTransform();
					// XsltSettings(true, false) turns the document() function on and embedded
					// script off; the null resolver means imports and includes in the stylesheet
					// are not resolved.
					xslFile.Load(m_sTemplatesPath + "\\reportInfo.xsl", new XsltSettings(true, false), null);
					
					XsltArgumentList argList = new XsltArgumentList();
					// The parent id found in the helper file, not sPluginId itself, is passed as
					// pluginId.
					argList.AddParam("pluginId", "", sPluginIdParent);

					argList.AddParam("customReportName", "", sCustomReportName);
					argList.AddParam("customReportDescription", "", sCustomReportDescription);

					using (FileStream myFileStream = new FileStream(sTargetFile, FileMode.Create))
					{
						xslFile.Transform(sXmlFile, argList, myFileStream);
						myFileStream.Close();
					}
					webBrowser.Navigate(m_sTemplatesPath + "\\ReportInfo.html");
				}//if
				else if(sXmlFile != null) 
				{
					string sTargetFile;
					string sTransformInFile;
					string sMainPageFile;
					XsltArgumentList argList = new XsltArgumentList();
					bool bDeleteTempFile = false;
					// Ids starting with "app" are treated as categories whose subcategories get
					// listed; any other id is treated as a report with an empty custom name and
					// description.
					if(sPluginId.StartsWith("app")) 
					{
						sTargetFile = m_sTemplatesPath + "\\DefaultCategory.html";
						sTransformInFile = m_sTemplatesPath + "\\pluginConfig.xsl";
						argList.AddParam("PluginId", "", sPluginId);
						
						// The browser is sent to this page afterwards, not to the
						// DefaultCategory.html that the transform writes.
						sMainPageFile = m_sTemplatesPath + "\\DefaultCategory_main.html";
						XmlDocument parsedXmlFile = new XmlDocument();
						XmlDocument outData = new XmlDocument();

						//Load the Config file
						parsedXmlFile.Load(sXmlPluginFramework);

						//Get Nodes only if the selected node contains only subcategories
						XmlNodeList toolList;
						// Finds the children of the tool with this id, but only when that tool
						// sits at least three tool levels below ToolsTree:
						// ToolsTree/tool/tool/tool[@id] matches, ToolsTree/tool/tool[@id] does
						// not.
						toolList = parsedXmlFile.SelectNodes("Configuration/ToolsTree/tool/tool//tool[@id='" + sPluginId + "']/tool");
						string tempXMLFileName = Config.TempFolder + "\\tempCategoriesSample.xml";

                        // When the category has no child tools, no temporary file is built and
                        // sXmlFile is transformed as given.
                        if (toolList.Count > 0)
						{
							//Create a temporal file which contains the subcategories

                            if (File.Exists(tempXMLFileName))
							{
                                // Deleted first so the writer starts from a fresh file.
                                File.Delete(tempXMLFileName);
							}
							// Writes only the declaration and an open Configuration element; Close
							// ends that element, so the file loads back as an empty Configuration
							// root.
							XmlTextWriter outXML = new XmlTextWriter(tempXMLFileName, System.Text.Encoding.UTF8);
							outXML.Formatting = Formatting.Indented;
							//Write the root element
							outXML.WriteProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");
							outXML.WriteStartElement("Configuration");
							outXML.Close();
                            outData.Load(tempXMLFileName);

							// Adds ToolsTree under Configuration, then moves root onto ToolsTree
							// so every tool below is appended beneath it.
							XmlElement root = (XmlElement) outData.SelectSingleNode("Configuration");
							root.AppendChild(outData.CreateElement("ToolsTree"));
							root = (XmlElement) outData.SelectSingleNode("Configuration/ToolsTree");
							
							XmlNode mainPluginSubNode;
							foreach(XmlNode productNode in toolList) 
							{
								// A shallow import copies the subcategory element and its
								// attributes but not its children; the added parentId attribute
								// ties each copy to the selected category.
								mainPluginSubNode = outData.ImportNode(productNode,false);
							    XmlAttribute xa = outData.CreateAttribute("parentId");
							    xa.Value = sPluginId;
							    mainPluginSubNode.Attributes.Append(xa);
							    root.AppendChild(mainPluginSubNode);
							} //foreach 

							// parsedXmlFile is reused to load the report data, and each top-level
							// tool already marked with this parentId is copied in full after the
							// subcategories.
							parsedXmlFile.Load(sXmlFile);
							toolList = parsedXmlFile.SelectNodes("Configuration/ToolsTree/tool[@parentId='" + sPluginId + "']");
							foreach(XmlNode productNode in toolList) 
							{
							    root.AppendChild(outData.ImportNode(productNode,true));
							} //foreach 

							// Saved to the temporary path, which then replaces sXmlFile as the
							// transform input.
							outData.Save(tempXMLFileName);

                            bDeleteTempFile = true;

						} //if
						if(bDeleteTempFile) 
						{
                            sXmlFile = tempXMLFileName;
						} //if

					} //if
					else 
					{	
						sTargetFile = m_sTemplatesPath + "\\ReportInfo.html";
						sTransformInFile = m_sTemplatesPath + "\\reportInfo.xsl";
						argList.AddParam("pluginId", "", sPluginId);
						argList.AddParam("customReportName", "", "");
						argList.AddParam("customReportDescription", "", "");
						sMainPageFile = m_sTemplatesPath + "\\ReportInfo.html";
					} //else

					//load the document
					XPathDocument doc = new XPathDocument(sXmlFile);
					
					XslCompiledTransform xslFile = new XslCompiledTransform();

					// Same settings as the custom report branch, with document() allowed and
					// script off.
					xslFile.Load(sTransformInFile, new XsltSettings(true, false), null);
					using (FileStream myFileStream = new FileStream(sTargetFile, FileMode.Create))
					{
						xslFile.Transform(doc, argList, myFileStream);
						myFileStream.Close();
					}

					// Only the temporary file built above is deleted; a caller-supplied sXmlFile
					// is never removed.
					if(bDeleteTempFile) 
					{
						File.Delete(sXmlFile);
					} //if

					webBrowser.Navigate(sMainPageFile);
				} //else if
				else 
				{
					// With neither a helper file nor a data file, a static root page is shown
					// without any transform.
					webBrowser.Navigate(m_sTemplatesPath + "\\DefaultRoot_main.html");
				} //else
			} //try
			catch(Exception e)
			{
				LANDETROLog.LogEntry(LANDETROLogType.gfilogError, e.Message);
			}
            
            
		} //GenerateReportsPage

		public void GenerateGenericPage(string sTag)
		{
			string sFileName = "";

			// Maps a tree tag to a static page; an unknown tag leaves sFileName empty, so the
			// browser is pointed at the templates folder path itself.
			switch (sTag) 
			{
				case "TREE_FAVORITE_MAIN":
					sFileName = "\\FavoriteRoot_main.html";
					break;

				case "TREE_FAVORITE_DEFAULT":
					sFileName = "\\FavoriteDefault_main.html";
					break;

				case "TREE_FAVORITE_CUSTOM":
					sFileName = "\\FavoriteCustom_main.html";
					break;

				case "TREE_CUSTOM_MAIN":
					sFileName = "\\CustomRoot_main.html";
					break;
			} //switch  
			webBrowser.Navigate(m_sTemplatesPath + sFileName);
		}//GenerateGenericPage

		/// <summary>
		/// Builds an options summary page by running the report pack's OptionsInfo.xsl over an
		/// empty Root element, passing branding and localized strings as parameters. The tag picks
		/// the branch, tests run in order, and an unmatched tag does nothing. The IMPEX test uses
		/// EndsWith after three StartsWith tests, so "TREE_OPTIONS_DBSOURCE_IMPEX" takes the
		/// database branch.
		/// </summary>
		public void GenerateOptionsPage(string sMainPluginId, string sTag, params object[] list)
		{ 
			string sXmlData			= "";
            
			string sPackTemplatesFolder   = "";


			//reporterCRM Objects
            RepBranding Brand = new RepBranding(sMainPluginId);
            PluginConfig oPluginConfig = new PluginConfig(sMainPluginId);
            // Strings come in the report pack language of sMainPluginId; each branch calls
            // SetModule with its own module name before reading any of them.
            ResStrings oResStrings = new ResStrings(true, Config.GetReportPackLanguage(sMainPluginId));

            // The branches that transform write OptionsInfo.html into this pack folder, not into
            // m_sTemplatesPath.
            sPackTemplatesFolder = oPluginConfig.TemplatesFolder;

			if(sTag.StartsWith("TREE_OPTIONS_DBSOURCE"))
			{
				oResStrings.SetModule("database");

				sXmlData = "<Root></Root>";
				//build a temporary document
				XmlDocument docTemp = new XmlDocument();
					
				docTemp.LoadXml(sXmlData);
				//create memory stream from string
				StringReader stream = new StringReader( "<Root></Root>" );
				// The transform in this branch reads from this reader over the literal empty Root
				// element.
				XmlTextReader reader = new XmlTextReader(stream);
					
				//the file the transform writes
				string sTargetFile = sPackTemplatesFolder + "\\OptionsInfo.html";
				XslCompiledTransform xslFile = new XslCompiledTransform();
				//select correct xml-xslt files
				xslFile.Load(sPackTemplatesFolder + "\\OptionsInfo.xsl");
               													
				XsltArgumentList argList = new XsltArgumentList();

				//add params
				argList.AddParam("PageTitle", "", oResStrings.GetString("IDS_DbSourceSelection"));
				argList.AddParam("ProductName", "", Brand.GetPluginProperty("ProductNameLong"));
				argList.AddParam("CopyrightString", "", Brand.GetPluginProperty("Copyright"));
                // list[0] is the database type, looked up as the resource "IDS_" + value; list[1]
                // is the path, appended as is. A list shorter than two elements throws
                // IndexOutOfRangeException.
                argList.AddParam("Info1", "", oResStrings.GetString("IDS_DbType") + oResStrings.GetString("IDS_" + list[0].ToString()));
                argList.AddParam("Info2", "", oResStrings.GetString("IDS_DbPath") + list[1].ToString());
                argList.AddParam("Info3", "", "");
				argList.AddParam("FootNote", "", oResStrings.GetString("IDS_FootNote")); 

				//transform
				using (FileStream myFileStream = new FileStream(sTargetFile, FileMode.Create))
				{
					xslFile.Transform(reader, argList, myFileStream);
					//close file stream
					myFileStream.Close();
				}
				//navigate browser to local file
				webBrowser.Navigate(sPackTemplatesFolder + "\\OptionsInfo_main.html");

			}
			else if(sTag.StartsWith("TREE_OPTIONS_LICENSING"))
			{
				oResStrings.SetModule("licensing");
				
				sXmlData = "<Root></Root>";
				//build a temporary document
				XmlDocument docTemp = new XmlDocument();
					
				docTemp.LoadXml(sXmlData);
				//the file the transform writes
				string sTargetFile = sPackTemplatesFolder + "\\OptionsInfo.html";
				XslCompiledTransform xslFile = new XslCompiledTransform();
				//select correct xml-xslt files
				xslFile.Load(sPackTemplatesFolder + "\\OptionsInfo.xsl");
               													
				XsltArgumentList argList = new XsltArgumentList();

				//add params
				argList.AddParam("PageTitle", "", oResStrings.GetString("IDS_Licensing"));
				argList.AddParam("ProductName", "", Brand.GetPluginProperty("ProductNameLong"));
				argList.AddParam("CopyrightString", "", Brand.GetPluginProperty("Copyright"));

				// list[1] is the key status and list[0] the key. The two evaluation cases also
				// read list[2] and list[3] into IDS_EvalVersionDays. An unknown status adds no
				// Info parameters.
				switch (list[1].ToString()) 
				{
					case "KEYSTAT_LICENSED":
						argList.AddParam("Info1", "", oResStrings.GetString("IDS_ProdStatus") 
							+ oResStrings.GetString("IDS_LicensedVersion"));
						argList.AddParam("Info2", "", oResStrings.GetFormatedString("IDS_LicenseKey",list[0].ToString()));
						break;

					case "KEYSTAT_INVALID":
						argList.AddParam("Info1", "", oResStrings.GetString("IDS_ProdStatus") 
							+ oResStrings.GetString("IDS_InvalidKey"));
						argList.AddParam("Info2", "", oResStrings.GetFormatedString("IDS_LicenseKey",list[0].ToString()));
						break;

					case "KEYSTAT_EVAL":
						argList.AddParam("Info1", "", oResStrings.GetString("IDS_ProdStatus") 
							+ oResStrings.GetString("IDS_EvalVersion"));
						argList.AddParam("Info2", "", oResStrings.GetString("IDS_EvalStatus") 
							+ oResStrings.GetFormatedString("IDS_EvalVersionDays",list[2].ToString(),list[3].ToString()));
						argList.AddParam("Info3", "", oResStrings.GetFormatedString("IDS_LicenseKey",list[0].ToString()));
						break;

					case "KEYSTAT_EVALEXPIRED":
						argList.AddParam("Info1", "", oResStrings.GetString("IDS_ProdStatus") 
							+ oResStrings.GetString("IDS_LicenseExp"));
						
						argList.AddParam("Info2", "", oResStrings.GetString("IDS_EvalStatus") 
							+ oResStrings.GetFormatedString("IDS_EvalVersionDays",list[2].ToString(),list[3].ToString()));
						argList.AddParam("Info3", "", oResStrings.GetFormatedString("IDS_LicenseKey",list[0].ToString()));
						break;

					case "KEYSTAT_FREEWARE":
						argList.AddParam("Info1", "", oResStrings.GetString("IDS_ProdStatus") 
							+ oResStrings.GetString("IDS_FreewareVersion"));
						argList.AddParam("Info2", "", oResStrings.GetFormatedString("IDS_LicenseKey",list[0].ToString()));
						break;
				} //switch

				argList.AddParam("FootNote", "", oResStrings.GetString("IDS_FootNote")); 

				//transform
				using (FileStream myFileStream = new FileStream(sTargetFile, FileMode.Create))
				{
					xslFile.Transform(docTemp, argList, myFileStream);
					//close file stream
					myFileStream.Close();
				}
				//navigate browser to local file
				webBrowser.Navigate(m_sTemplatesPath + "\\OptionsInfo_main.html");

			}
			else if(sTag.StartsWith("TREE_OPTIONS_DEFSCHED"))
			{
				// This page and the import/export page below pass only fixed localized strings, so
				// their list arguments are never read.
				oResStrings.SetModule("defscheduling");
				sXmlData = "<Root></Root>";
				//build a temporary document
				XmlDocument docTemp = new XmlDocument();
					
				docTemp.LoadXml(sXmlData);
				//the file the transform writes
				string sTargetFile = sPackTemplatesFolder + "\\OptionsInfo.html";
				XslCompiledTransform xslFile = new XslCompiledTransform();
				//select correct xml-xslt files
				xslFile.Load(sPackTemplatesFolder + "\\OptionsInfo.xsl");
               													
				XsltArgumentList argList = new XsltArgumentList();

				//add params
				argList.AddParam("PageTitle", "", oResStrings.GetString("IDS_DefSchedOptions"));
				argList.AddParam("ProductName", "", Brand.GetPluginProperty("ProductNameLong"));
				argList.AddParam("CopyrightString", "", Brand.GetPluginProperty("Copyright"));
				argList.AddParam("Info1", "", oResStrings.GetString("IDS_EmailOptions"));
				argList.AddParam("Info2", "", oResStrings.GetString("IDS_FolderOptions"));
				argList.AddParam("Info3", "", oResStrings.GetString("IDS_DefaultSettings"));
				argList.AddParam("FootNote", "", oResStrings.GetString("IDS_FootNote")); 

				//transform
				using (FileStream myFileStream = new FileStream(sTargetFile, FileMode.Create))
				{
					xslFile.Transform(docTemp, argList, myFileStream);
					//close file stream
					myFileStream.Close();
				}
				//navigate browser to local file
				webBrowser.Navigate(sPackTemplatesFolder + "\\OptionsInfo_main.html");
			}
			else if(sTag.EndsWith("IMPEX"))
			{
				oResStrings.SetModule("impex");
				sXmlData = "<Root></Root>";
				//build a temporary document
				XmlDocument docTemp = new XmlDocument();
					
				docTemp.LoadXml(sXmlData);
				//the file the transform writes
				string sTargetFile = sPackTemplatesFolder + "\\OptionsInfo.html";
				XslCompiledTransform xslFile = new XslCompiledTransform();
				//select correct xml-xslt files
				xslFile.Load(sPackTemplatesFolder + "\\OptionsInfo.xsl");
               													
				XsltArgumentList argList = new XsltArgumentList();

				//add params
				argList.AddParam("PageTitle", "", oResStrings.GetString("IDS_PageText"));
				argList.AddParam("ProductName", "", Brand.GetPluginProperty("ProductNameLong"));
				argList.AddParam("CopyrightString", "", Brand.GetPluginProperty("Copyright"));
				// Info1 and Info3 are passed as empty strings, so only Info2 carries the
				// description.
				argList.AddParam("Info1", "", "");
				argList.AddParam("Info2", "", oResStrings.GetString("IDS_Description"));
				argList.AddParam("Info3", "", "");
				argList.AddParam("FootNote", "", oResStrings.GetString("IDS_FootNote")); 

				//transform
				using (FileStream myFileStream = new FileStream(sTargetFile, FileMode.Create))
				{
					xslFile.Transform(docTemp, argList, myFileStream);
					//close file stream
					myFileStream.Close();
				}
				//navigate browser to local file
				webBrowser.Navigate(sPackTemplatesFolder + "\\OptionsInfo_main.html");
			}
			else if(sTag.StartsWith("TREE_OPTIONS_MAIN"))
			{
				// The options root needs no transform; a static page is shown.
				webBrowser.Navigate(m_sTemplatesPath + "\\OptionsRoot_main.html");

			} //else if
			
		}//GenerateOptionsPage

		//---schedule and help pages
		public void GenerateScheduledHelpPage(string sTag)
		{
			// Tags are matched by prefix; an unmatched tag leaves the browser on its current page.
			if(sTag.StartsWith("TREE_SCHEDULED_MAIN"))
			{
                webBrowser.Navigate(m_sTemplatesPath + "\\ScheduledRoot_main.html");
			}
			else if(sTag.StartsWith("TREE_HELP_MAIN"))
			{
				webBrowser.Navigate(m_sTemplatesPath + "\\HelpRoot_main.html");
			}
			else if(sTag.StartsWith("TREE_HELP_QUICKREF"))
			{
				webBrowser.Navigate(m_sTemplatesPath + "\\QuickRefGuide_main.html");
			}
            
		}//GenerateScheduledHelpPage
		//---

		
		private void GeneralInfoPluginControl_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Key presses are only logged.
			LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "GeneralInfoPluginControl_KeyDown() invoked");
		} //GeneralInfoPluginControl_KeyDown

		private void webBrowser_Navigating(object sender, System.Windows.Forms.WebBrowserNavigatingEventArgs e)
		{

            LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation,e.Url.ToString());
            e.Cancel =false;

            string sLinkPrefix = "http://link_id_";
            string sRes = "res://";
            string sUrl = e.Url.ToString();
            string sCustomPage = "DefaultCategory.html#";

            // Strip the URL prefix from "res" scheme
            if (sUrl.StartsWith(sRes))
            {
                // IndexOf returns -1 when there is no '#', and then the URL is kept whole.
                int index = sUrl.IndexOf("#");
                if (index > 0)
                    sUrl = sUrl.Substring(index + 1);
            }
            if (sUrl.Contains(sCustomPage))
            {
                int index = sUrl.IndexOf(sCustomPage);
                sUrl = sUrl.Substring(index + sCustomPage.Length);
                LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "Url : " + sUrl);
            }


            sUrl = sUrl.Trim();
            if (sUrl.ToLower().StartsWith(sLinkPrefix.ToLower()))
            {
                if (sUrl.EndsWith("/"))
                    sUrl = sUrl.Substring(0, sUrl.Length - 1);

                string url = sUrl.Trim().ToLower();

                LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, url);
                if (url.StartsWith(sLinkPrefix))
                {
                    LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "zzz");
                    // Replace removes every occurrence of the prefix, not only the leading one.
                    url = url.Replace(sLinkPrefix, "");
                    LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, url);

                    // The Select request goes out through the plugin's framework, and the browser
                    // still carries on with the navigation itself.
                    pluginInterface.Framework.SendRequest(pluginInterface, url.Replace(sLinkPrefix, ""), "Select", true);
                    LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation, "zzz1");    
                }

            }


           
		} //webBrowser_Navigating
	};//GeneralInfoPluginControl

	/// <summary>
	/// Receives tool selections through IToolChange and forwards each one to the framework as a
	/// Select request, the same request a clicked link produces.
	/// </summary>
	public class WebEventHandler : IToolChange
	{
		

		/// <summary>
		/// The plugin whose Framework carries the requests and which is passed as their sender.
		/// </summary>
		private IPlugin plugin;
		public WebEventHandler(IPlugin plugin)
		{
			this.plugin = plugin;
		}
		public void OnToolSelected(string itemSelected) 
		{
			LANDETROLog.LogEntry(LANDETROLogType.gfilogInformation,"Selecting " + itemSelected);

			plugin.Framework.SendRequest(plugin, itemSelected, "Select", true);
		} //OnToolSelected

	};//WebEventHandler

	/// <summary>
	/// Declared as an IDispatch interface, so COM or script callers reach OnToolSelected by late
	/// binding.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IToolChange
	{
		void OnToolSelected(string item);
	}
}//namespace
