// Example: the mobile host's part for the RSS and GPS speed plug-ins and no more. The
// real host program is not part of this code; this window with its tabs is its IApplicationBase,
// and the GPS receiver stand-in replays the track file named on the command line.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GpsModule;
using Observer;
using PluginBaseMobile;

namespace MobileHost
{
    public class HostForm : Form, IApplicationBase
    {
        public readonly List<IPluginBase> Plugins = new List<IPluginBase> { new SybeRenRSSPlugin.main(), new TalnoRix.main() };
        public readonly TabControl Tabs = new TabControl { Dock = DockStyle.Fill };
        readonly GpsReceiver gps;

        public HostForm(GpsReceiver gps)
        {
            this.gps = gps;
            Text = "Mobile host";
            Width = 260;
            Height = 340;
            Controls.Add(Tabs);
            Menu = new MainMenu();
            MenuItem settings = Menu.MenuItems.Add("Settings");

            foreach (IPluginBase plugin in Plugins)
                plugin.Load(this);
            foreach (IPluginBase plugin in Plugins)
            {
                plugin.PluginsLoaded(Plugins);
                Tabs.TabPages.Add(plugin.TabPage);
                IPluginBase configured = plugin;
                if (plugin.ConfigForm != null)
                    settings.MenuItems.Add(plugin.TabPage.Text, (sender, e) => configured.ConfigForm.Show());
            }
            FormClosed += (sender, e) => Plugins.ForEach(plugin => plugin.SaveSettings());
        }

        public void AddGpsObserver(IObserver observer)
        {
            gps.AddObserver(observer);
        }

        [STAThread]
        static void Main(string[] args)
        {
            GpsReceiver gps = new GpsReceiver(args[0]);
            HostForm host = new HostForm(gps);
            host.Shown += (sender, e) => gps.Start();
            Application.Run(host);
        }
    }
}
