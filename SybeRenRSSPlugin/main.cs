/*
 * Implements the host's plugin interface for an RSS reader. Load stores the host, names the plugin
 * after the assembly version and calls Init. Init restores url and enabled from the current user's
 * registry key and builds a tab page with a description box, a news list and a Reload button.
 * Reload fetches the feed through the shared RSSReader and lists each item's title and link;
 * selecting a row shows that item's description. SaveSettings writes both settings back to the
 * same key.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PluginBaseMobile;
using Microsoft.Win32;
using System.Resources;
using System.Drawing;
using System.Globalization;

namespace SybeRenRSSPlugin
{
    public class main : IPluginBase
    {
        private List<IPluginBase> plugins;
        private IApplicationBase app;
        private TextBox textBoxFeed;
        private ListView listViewNews;
        private Button buttonReload;
        string url;
        bool enabled;
        TabPage tabPage;
        string name;

        /// <summary>
        /// One reader per plugin instance; the Url setter keeps its Url in step, and the list view
        /// rows mirror its Items by index.
        /// </summary>
        RSSReader rss = new RSSReader();

        CultureInfo culture = CultureInfo.CurrentCulture;
        ResourceManager rm = new ResourceManager("SybeRenRSSPlugin.Language", typeof(main).Assembly);


        public string Url
        {
            get
            {
                return url;
            }
            // Also forwards to the reader, so a Url change takes effect on the next Reload without
            // further calls.
            set
            {
                url = value;
                rss.Url = url;
            }
        }
        #region IPluginBase Members

        public void Load(IApplicationBase app)
        {
            this.app = app;
            Name = "RSS Reader " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            Init();
        }

        public void PluginsLoaded(List<IPluginBase> plugins)
        {
            this.plugins = plugins;
        }

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }
        /// <summary>
        /// Each read builds a new form bound to this plugin.
        /// </summary>
        public Form ConfigForm
        {
            get
            {
                return new FormRAPTRSSPluginConfig(this);
            }
        }

        public TabPage TabPage
        {
            get { return tabPage; }
            set { tabPage = value; }
        }

        public string Name
        {
            get { return name; }
            private set { name = value; }
        }
        /// <summary>
        /// Both optional hooks do nothing and return null.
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
            // Opened writable and created when missing, so the reads below always have a key to
            // work on.
            RegistryKey regRapt = Registry.CurrentUser.OpenSubKey("Software\\SybeRenRSSReader", true);
            if (regRapt == null)
            {
                regRapt = Registry.CurrentUser.CreateSubKey("Software\\SybeRenRSSReader");
            }

            if (regRapt.GetValue("url") != null)
            {
                Url = regRapt.GetValue("url").ToString();
            }
            else
            {
                Url = "";
            }


            // SaveSettings stores this with bool.ToString, so it reads back as True or False;
            // bool.Parse throws on any other text. A missing value defaults to enabled.
            if (regRapt.GetValue("enabled") != null)
            {
                Enabled = bool.Parse(regRapt.GetValue("enabled").ToString());
            }
            else
            {
                Enabled = true;
            }
            regRapt.Close();

            // The page and its controls only exist after Load has run Init, so TabPage is null
            // before that. Controls are sized against a 200 by 200 page and anchored to stretch
            // with it.
            TabPage = new TabPage();
            TabPage.Text = "RSS";
            TabPage.Width = 200;
            TabPage.Height = 200;
            TabPage.BackColor = Color.Black;

            textBoxFeed = new TextBox();
            textBoxFeed.Multiline = true;
            textBoxFeed.ScrollBars = ScrollBars.Vertical;
            textBoxFeed.ReadOnly = true;
            textBoxFeed.Top = 0;
            textBoxFeed.Left = 0;
            textBoxFeed.Width = TabPage.Width;
            textBoxFeed.Height = 50;
            textBoxFeed.BackColor = Color.White;
            textBoxFeed.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            TabPage.Controls.Add(textBoxFeed);

            buttonReload = new Button();
            buttonReload.Text = rm.GetString("Reload", culture);
            buttonReload.Width = TabPage.Width;
            buttonReload.Height = 20;
            buttonReload.Top = TabPage.Height - buttonReload.Height;
            buttonReload.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
            buttonReload.Click += new EventHandler(buttonReload_click);
            TabPage.Controls.Add(buttonReload);

            listViewNews = new ListView();
            listViewNews.View = View.Details;
            listViewNews.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom | AnchorStyles.Top;
            listViewNews.Width = TabPage.Width;
            // With the sizes above, the list is 200 − 50 − 20 − 10 = 120 high and starts at 55, so
            // it ends at 175, leaving a 5 pixel gap above the button at 200 − 20 = 180.
            listViewNews.Height = TabPage.Height - textBoxFeed.Height - buttonReload.Height - 10;
            listViewNews.Top = textBoxFeed.Height + 5;
            listViewNews.FullRowSelect = true;
            listViewNews.SelectedIndexChanged += new EventHandler(listViewNewsItem_click);
            ColumnHeader head = new ColumnHeader();
            head.Text = rm.GetString("Title", culture);
            head.Width = 100;
            listViewNews.Columns.Add(head);
            head = new ColumnHeader();
            head.Text = "Link";
            head.Width = 100;
            listViewNews.Columns.Add(head);
            TabPage.Controls.Add(listViewNews);
        }
        public void SaveSettings()
        {

            RegistryKey regRapt = Registry.CurrentUser.OpenSubKey("Software\\SybeRenRSSReader", true);
            if (regRapt == null)
            {
                regRapt = Registry.CurrentUser.CreateSubKey("Software\\SybeRenRSSReader");
            }

            regRapt.SetValue("enabled", Enabled.ToString());
            regRapt.SetValue("url", Url);
            regRapt.Close();
        }
        public void buttonReload_click(object sender, EventArgs e)
        {

            try
            {
                Cursor.Current = Cursors.WaitCursor;
                rss.Reload();
                // Rows are cleared only after Reload succeeds. Row i is built from rss.Items[i],
                // which listViewNewsItem_click relies on to map a selected row back to its item.
                listViewNews.Items.Clear();
                ListViewItem item;
                for (int i = 0; i < rss.Items.Count; i++)
                {
                    item = new ListViewItem();
                    // An item without a title or link element throws here; the catch then clears
                    // whatever rows were already added.
                    item.Text = rss.Items[i]["title"].InnerText;
                    item.SubItems.Add(rss.Items[i]["link"].InnerText);
                    listViewNews.Items.Add(item);
                }
            }
            catch
            {
                // When the failure comes from Reload, rss.Items is already empty, so clearing the
                // rows keeps both lists the same length.
                MessageBox.Show(rm.GetString("ErrorRssReading", culture) + "!", rm.GetString("Error", culture), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                textBoxFeed.Text = "";
                listViewNews.Items.Clear();
            }
            finally 
            {
                // Restored in finally so the wait cursor is reset after an error too.
                Cursor.Current = Cursors.Default;
            }
        }
        public void listViewNewsItem_click(object sender, EventArgs e)
        {
            // The event can arrive with no row selected, so the count check guards the index
            // lookup.
            if (listViewNews.SelectedIndices.Count > 0)
            {
                textBoxFeed.Text = rss.Items[listViewNews.SelectedIndices[0]]["description"].InnerText;
            }
        }
    }
}
