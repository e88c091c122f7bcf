/*
 * Edits the RSS plugin's feed URL in a small dialog. The constructor fills the text box from the
 * plugin's Url. Save writes the text back and closes, and Cancel closes without changes. Menu
 * captions come from the plugin's Language resources in the current culture.
 */
using System;
using System.Windows.Forms;
using PluginBaseMobile;
using System.Resources;
using System.Drawing;
using System.Globalization;

namespace SybeRenRSSPlugin
{
    public class FormRAPTRSSPluginConfig : System.Windows.Forms.Form
    {
        private System.Windows.Forms.MainMenu mainMenu;
        private System.Windows.Forms.MenuItem menuItemSave;
        private System.Windows.Forms.MenuItem menuItemClose;
        private System.Windows.Forms.TextBox textBoxUrl;
        private System.Windows.Forms.Label labelUrl;
        private main plugin;
        private System.Resources.ResourceManager rm;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu = new System.Windows.Forms.MainMenu();
            this.menuItemSave = new System.Windows.Forms.MenuItem();
            this.menuItemClose = new System.Windows.Forms.MenuItem();
            this.textBoxUrl = new System.Windows.Forms.TextBox();
            this.labelUrl = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // mainMenu
            // 
            this.mainMenu.MenuItems.Add(this.menuItemSave);
            this.mainMenu.MenuItems.Add(this.menuItemClose);
            // 
            // menuItemSave
            // 
            this.menuItemSave.Text = "Save";
            this.menuItemSave.Click += new System.EventHandler(this.menuItemSave_Click);
            // 
            // menuItemClose
            // 
            this.menuItemClose.Text = "Cancel";
            this.menuItemClose.Click += new System.EventHandler(this.menuItemClose_Click);
            // 
            // textBoxUrl
            // 
            this.textBoxUrl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxUrl.Location = new System.Drawing.Point(3, 36);
            this.textBoxUrl.Name = "textBoxUrl";
            this.textBoxUrl.Size = new System.Drawing.Size(234, 21);
            this.textBoxUrl.TabIndex = 0;
            // 
            // labelUrl
            // 
            this.labelUrl.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.labelUrl.Location = new System.Drawing.Point(4, 10);
            this.labelUrl.Name = "labelUrl";
            this.labelUrl.Size = new System.Drawing.Size(100, 20);
            this.labelUrl.Text = "URL:";
            // 
            // FormRAPTRSSPluginConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.WindowFrame;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.labelUrl);
            this.Controls.Add(this.textBoxUrl);
            this.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.Menu = this.mainMenu;
            this.Name = "FormRAPTRSSPluginConfig";
            this.Text = "FormRAPTRSSPluginConfig";
            this.ResumeLayout(false);

        }

        #endregion
    
        private System.ComponentModel.IContainer components = null;
        private CultureInfo culture = CultureInfo.CurrentCulture;

        /// <summary>
        /// The argument must be the RSS plugin's main class; any other IPluginBase implementation
        /// makes the cast throw InvalidCastException.
        /// </summary>
        public FormRAPTRSSPluginConfig(IPluginBase plugin)
        {
            InitializeComponent();
            // Must run after InitializeComponent, because it overwrites captions on menu items
            // that method creates; culture is already set, since field initializers run before the
            // constructor body.
            adjustCulture();
            this.plugin = (main)plugin;
            this.textBoxUrl.Text = this.plugin.Url;
        }

        private void menuItemSave_Click(object sender, EventArgs e)
        {
            // Assigning Url also passes the value on to the plugin's RSSReader; nothing is written
            // to the registry here.
            plugin.Url = textBoxUrl.Text;
            Close();
        }

        private void adjustCulture()
        {
            rm = new ResourceManager("SybeRenRSSPlugin.Language", typeof(FormRAPTRSSPluginConfig).Assembly);
            menuItemSave.Text = rm.GetString("Save", culture);
            menuItemClose.Text = rm.GetString("Close", culture);
            Text = "RSS";
        }

        private void menuItemClose_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
