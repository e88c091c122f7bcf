using System.Collections.Generic;
using PluginBase;
using System.Windows.Forms;
using RAPTDesktopRSSPlugin.Properties;

namespace RAPTDesktopRSSPlugin
{
    /// <summary>
    /// Plugin entry point for the host. The host calls Load, which copies the stored settings into
    /// Enabled and Url, sets the display name and builds the toolbar button. Clicking that button
    /// opens a reader form as an MDI child of app.Form, or focuses the reader form that is already
    /// open. Setting Url passes the new address on to that form. SaveSettings writes Url and
    /// Enabled back to the per-user PluginConfig.
    /// </summary>
    public class main : IPluginBase
    {
        private List<IPluginBase> plugins;
        private IApplicationBase app;

        private string url;

        public string Url
        {
            get { return url; }
            set
            {
                // Passing the address on keeps an open reader in step with the configured URL;
                // before any form is opened, only the field is set.
                url = value;
                if (form != null)
                    form.UpdateUrl(value);
            }
        }

        /// <summary>
        /// Set only when the toolbar button opens a new reader; the Url setter uses it.
        /// </summary>
        private FormRAPTDesktopRSSReader form;

        #region IPluginBase Members

        /// <summary>
        /// Settings are user-scoped and persist between runs through ApplicationSettingsBase.
        /// </summary>
        private PluginConfig config = new PluginConfig(); //Gets/Sets plugin settings    

        public void Load(IApplicationBase app)
        {
            // app must be stored before any click, because the click handler and IsOpen use
            // app.Form.
            this.app = app;
            Enabled = config.Enabled;
            Url = config.Url;

            Name = "RSS Reader " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

            Init();
        }

        public void PluginsLoaded(List<IPluginBase> plugins)
        {
            this.plugins = plugins;
        }

        private bool enabled;
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        /// <summary>
        /// Builds a new config form on each read, passing this plugin to it.
        /// </summary>
        public Form ConfigForm
        {
            get
            {
                return new FormRAPTDesktopRSSConfig(this);                
            }
        }

        private ToolStripButton toolStripButton;
        public ToolStripButton ToolStripButton
        {
            get { return toolStripButton; }
            set { toolStripButton = value; }
        }

        private string name;
        public string Name
        {
            get { return name; }
            private set { name = value; }
        }

        /// <summary>
        /// Both optional methods are part of the interface and return null here.
        /// </summary>
        public object OptMethod1(object[] param)
        {
            return null;
        }

        public object OptMethod2(object[] param)
        {
            return null;
        }

        #endregion

        private void Init()
        {
            // The ampersand makes R the button's access key.
            ToolStripButton = new ToolStripButton("&RSS");
            ToolStripButton.TextImageRelation = TextImageRelation.ImageAboveText;
            ToolStripButton.Image = Resources.rss;
            ToolStripButton.AutoSize = false;
            ToolStripButton.Width = 80;
            ToolStripButton.Height = 65;
            ToolStripButton.Click += new System.EventHandler(toolStripButton_click);    
        }

        void toolStripButton_click(object sender, System.EventArgs e)
        {
            // This first instance is used only for its Name in IsOpen.
            FormRAPTDesktopRSSReader frm = new FormRAPTDesktopRSSReader(Url);

            if (!IsOpen(frm))
            {
                // The stored form is the one actually shown; the Url setter targets it.
                form = frm = new FormRAPTDesktopRSSReader(Url);
                frm.MdiParent = app.Form;
                frm.Show();
            }
        }

        private bool IsOpen(Form form)
        {
            // Compares by Name; every reader form has the same Name from InitializeComponent, so
            // any open reader counts as a match.
            Form[] children = app.Form.MdiChildren;
            for (int i = 0; i < children.Length; i++)
            {
                if (children[i].Name == form.Name)
                {
                    // Brings the existing reader forward instead of opening a second one.
                    app.Form.MdiChildren[i].Focus();
                    return true;
                }                
            }

            return false;
        }

        /// <summary>
        /// Save settings
        /// </summary>
        public void SaveSettings()
        {
            // Copies the current values into the settings object before Save writes them.
            config.Url = Url;

            config.Enabled = Enabled;
            config.Save(); //save plugin settings
        }

        ///Plugin settings scheme
        class PluginConfig : System.Configuration.ApplicationSettingsBase
        {
            /// <summary>
            /// Defaults apply until the first Save stores a user value.
            /// </summary>
            [System.Configuration.UserScopedSetting()]
            [System.Configuration.DefaultSettingValue("true")]
            public bool Enabled
            {
                get
                {
                    return ((bool)(this["Enabled"]));
                }
                set
                {
                    this["Enabled"] = value;
                }
            }

            [System.Configuration.UserScopedSetting()]
            [System.Configuration.DefaultSettingValue("")]
            public string Url
            {
                get
                {
                    return ((string)(this["Url"]));
                }
                set
                {
                    this["Url"] = value;
                }
            }
        }
    }
}
