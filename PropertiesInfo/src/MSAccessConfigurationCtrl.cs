/*
 * A Windows Forms user control for entering an Access database file path, either by typing it or
 * by picking an .mdb file in a dialog. Every change to the path box raises OnChange so the parent
 * can react. The path box is protected internal, so other code in the assembly can read the chosen
 * path.
 */
using System;
using System.Windows.Forms;
using reporterTORLETRA;
using System.Resources;

namespace PropertiesInfo
{
    /// <summary>
    /// Callback delegate
    /// </summary>
    public delegate void OnChangeDelegate();

    /// <summary>
    /// Summary description for MSAccessConfigurationCtrl.
    /// </summary>
    public class MSAccessConfigurationCtrl : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.Label lblDbPath;
        protected internal System.Windows.Forms.TextBox edDbPath;
        private System.Windows.Forms.Button btnBrowse;

		/// <summary>
		/// Holds the combined subscriber delegates. It stays null until the first handler is added.
		/// </summary>
		private OnChangeDelegate callback;	// callback
		// bind a method to an event that will be reported to subscribers (the parent)
		public event OnChangeDelegate OnChange
        {
            // Marking add and remove as Synchronized locks them, so two threads subscribing at the
            // same time cannot lose a handler in the delegate combine.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                callback += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                callback -= value;
            }
        }

		/// <summary>
		/// Defaults to "en" until a caller sets LanguageId.
		/// </summary>
		private String languageId = "en";
		/// <summary>
		/// Set and get the currently used language id
		/// </summary>
		public String LanguageId
		{
			get
			{
				return languageId;
			}
			set
			{
				languageId = value;
			}
		}
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public MSAccessConfigurationCtrl()
		{

			InitializeComponent();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MSAccessConfigurationCtrl));
            this.lblDbPath = new System.Windows.Forms.Label();
            this.edDbPath = new System.Windows.Forms.TextBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // lblDbPath
            //
            this.lblDbPath.AccessibleDescription = null;
            this.lblDbPath.AccessibleName = null;
            resources.ApplyResources(this.lblDbPath, "lblDbPath");
            this.lblDbPath.Font = null;
            this.lblDbPath.Name = "lblDbPath";
            //
            // edDbPath
            //
            this.edDbPath.AccessibleDescription = null;
            this.edDbPath.AccessibleName = null;
            resources.ApplyResources(this.edDbPath, "edDbPath");
            this.edDbPath.BackgroundImage = null;
            this.edDbPath.Font = null;
            this.edDbPath.Name = "edDbPath";
            this.edDbPath.TextChanged += new System.EventHandler(this.edDbPath_TextChanged);
            //
            // btnBrowse
            //
            this.btnBrowse.AccessibleDescription = null;
            this.btnBrowse.AccessibleName = null;
            resources.ApplyResources(this.btnBrowse, "btnBrowse");
            this.btnBrowse.BackgroundImage = null;
            this.btnBrowse.Font = null;
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            //
            // MSAccessConfigurationCtrl
            //
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.Color.Transparent;
            this.BackgroundImage = null;
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.edDbPath);
            this.Controls.Add(this.lblDbPath);
            this.Font = null;
            this.Name = "MSAccessConfigurationCtrl";
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.Title = Properties.Resources.titleMSAccess;
			ofd.Filter = "mdb files (*.mdb)|*.mdb|All files (*.*)|*.*";
			ofd.FilterIndex = 1;
			// The path changes only when the user confirms with OK. Setting Text fires
			// TextChanged, so browsing also raises OnChange.
			if(ofd.ShowDialog()== DialogResult.OK)
				edDbPath.Text = ofd.FileName;
		}

		/// <summary>
		/// DB path text changed.
		/// </summary>
		private void edDbPath_TextChanged(object sender, System.EventArgs e)
		{
			// With no subscribers the callback is null, and invoking it would throw a
			// NullReferenceException.
			if(callback != null)
				callback();
		}
	}
}
