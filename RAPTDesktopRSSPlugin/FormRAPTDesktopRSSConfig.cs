using System;
using System.Windows.Forms;
using System.Resources;
using System.Globalization;

namespace RAPTDesktopRSSPlugin
{
    /// <summary>
    /// Settings window that edits the feed address of the plug-in instance passed in.
    /// </summary>
    public partial class FormRAPTDesktopRSSConfig : Form
    {
        CultureInfo culture = CultureInfo.CurrentCulture;

        private ResourceManager rm;
        private main plugin;

        public FormRAPTDesktopRSSConfig(main plugin)
        {
            InitializeComponent();

            this.plugin = plugin;
            textBoxUrl.Text = plugin.Url;

            adjustCulture();
        }

        private void adjustCulture()
        {
            rm = new ResourceManager("RAPTDesktopRSSPlugin.Language", typeof(FormRAPTDesktopRSSConfig).Assembly);

            this.Text = rm.GetString("RSS", culture);
            labelUrl.Text = rm.GetString("Url", culture) + ": ";
            buttonSave.Text = rm.GetString("Save", culture);
            buttonCancel.Text = rm.GetString("Cancel", culture);
        }

        private void buttonSave_Click(object sender, EventArgs e)
        {
            // Only the address in memory changes, and an open reader uses it on its next reload.
            // Writing it for the user is left to SaveSettings.
            plugin.Url = textBoxUrl.Text;
            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
