// Example: the desktop host's part for the RSS plug-in and no more. The real host program is
// not part of this code; this window is its MDI parent and IApplicationBase.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PluginBase;

namespace DesktopHost
{
    public class HostForm : Form, IApplicationBase
    {
        public readonly RAPTDesktopRSSPlugin.main Plugin = new RAPTDesktopRSSPlugin.main();
        public readonly ToolStrip ToolStrip = new ToolStrip();

        public HostForm()
        {
            Text = "Desktop host";
            IsMdiContainer = true;
            Width = 900;
            Height = 700;
            Controls.Add(ToolStrip);

            Plugin.Load(this);
            Plugin.PluginsLoaded(new List<IPluginBase> { Plugin });
            ToolStrip.Items.Add(Plugin.ToolStripButton);
            ToolStrip.Items.Add(new ToolStripButton("Settings", null, (sender, e) => Plugin.ConfigForm.Show(this)));
            FormClosed += (sender, e) => Plugin.SaveSettings();
        }

        public Form Form
        {
            get { return this; }
        }

        [STAThread]
        static void Main()
        {
            Application.Run(new HostForm());
        }
    }
}
