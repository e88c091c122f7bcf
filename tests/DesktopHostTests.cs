/*
 * Drives the RSS plug-in inside HostForm. The constructor shows the host so the plug-in's toolbar
 * buttons exist, each test clicks them and reads the reader's controls by name through Gui, and
 * Dispose closes the host. OpenReader sets the plug-in's Url before clicking and takes the single
 * MDI child as the reader. Reading and error paths are checked through the labels, list and text
 * box the reader fills. Message boxes are closed automatically and their captions collected so no
 * test blocks on a dialog.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DesktopHost;
using RAPTDesktopRSSPlugin;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The desktop RSS plug-in in the example host.
    /// </summary>
    public class DesktopHostTests : IDisposable
    {
        readonly HostForm host = new HostForm();

        public DesktopHostTests()
        {
            host.Show();
            // DoEvents lets the shown form handle its pending messages before any click is made.
            Application.DoEvents();
        }

        public void Dispose()
        {
            // Closing the host is what stores the plug-in settings, as
            // SavedSettingsAreRestoredByTheNextLoad shows by loading a fresh plug-in afterwards.
            host.Close();
        }

        FormRAPTDesktopRSSReader OpenReader(string url)
        {
            host.Plugin.Url = url;
            host.Plugin.ToolStripButton.PerformClick();
            Application.DoEvents();
            // Single fails if the click opened no window or more than one MDI child.
            return (FormRAPTDesktopRSSReader)host.MdiChildren.Single();
        }

        [Fact]
        public void LoadNamesThePluginAndPutsItsButtonOnTheToolbar()
        {
            // The plug-in name carries the version of the assembly that holds main.
            Assert.Equal("RSS Reader " + typeof(main).Assembly.GetName().Version, host.Plugin.Name);
            ToolStripButton button = host.Plugin.ToolStripButton;
            // The plug-in's button is the first toolbar item; Items[1], used by the config tests,
            // opens the settings window.
            Assert.Same(button, host.ToolStrip.Items[0]);
            Assert.Equal("&RSS", button.Text);
            Assert.NotNull(button.Image);
        }

        [Fact]
        public void TheButtonOpensTheReaderOnceAndFocusesItAfterwards()
        {
            FormRAPTDesktopRSSReader reader = OpenReader(Gui.Feed);
            Assert.Same(host, reader.MdiParent);
            Form other = new Form { MdiParent = host };
            other.Show();
            other.Focus();
            Application.DoEvents();
            Assert.False(reader.Focused);

            // A second click must not open another reader: the count stays at two (the reader and
            // the other form), and focus moves back to the reader.
            host.Plugin.ToolStripButton.PerformClick();
            Application.DoEvents();
            Assert.Equal(2, host.MdiChildren.Length);
            Assert.True(reader.Focused);
        }

        [Fact]
        public void ReloadShowsTheChannelAndItsItemsNewestFirst()
        {
            FormRAPTDesktopRSSReader reader = OpenReader(Gui.Feed);
            // The pubDates are English whatever the user's culture.
            Assert.Empty(Gui.ClosingMessageBoxes(() => Gui.InCulture("th-TH", () => Gui.Click(reader, "buttonReload"))));

            // Each label puts its caption before the value; the Link label has the colon after a
            // space.
            Assert.Equal("Title: Fleet news", Gui.Find(reader, "labelTitle").Text);
            Assert.Equal("Language: en", Gui.Find(reader, "labelLanguage").Text);
            Assert.Equal("Description: News for the drivers", Gui.Find(reader, "labelDescription").Text);
            Assert.Equal("Link :http://127.0.0.1/news", Gui.Find(reader, "labelLink").Text);
            ListView news = (ListView)Gui.Find(reader, "listViewNews");
            // Items are listed newest first, so the third news item heads the list.
            Assert.Equal(new[] { "New buses arrive", "Winter tyres", "Road works on route 6" }, news.Items.Cast<ListViewItem>().Select(i => i.Text));
            // The second column of a row holds the item's link.
            Assert.Equal("http://127.0.0.1/news/3", news.Items[0].SubItems[1].Text);
        }

        [Fact]
        public void ClickingANewsRowShowsItsDescription()
        {
            FormRAPTDesktopRSSReader reader = OpenReader(Gui.Feed);
            Gui.Click(reader, "buttonReload");

            Gui.ClickRow((ListView)Gui.Find(reader, "listViewNews"), 1);
            // Row 1 is the second newest item, and its description fills the text box.
            Assert.Equal("Fit winter tyres by November.", Gui.Find(reader, "textBoxFeed").Text);
        }

        [Fact]
        public void TheConfigWindowSetsTheAddressAnOpenReaderUsesAndCancelLeavesIt()
        {
            // The reader opens on the missing file so that only the address set in the config
            // window can make the later reload succeed.
            FormRAPTDesktopRSSReader reader = OpenReader(Gui.Missing);
            host.ToolStrip.Items[1].PerformClick();
            FormRAPTDesktopRSSConfig config = Gui.Open<FormRAPTDesktopRSSConfig>();
            Assert.Equal(Gui.Missing, Gui.Find(config, "textBoxUrl").Text);
            Gui.Find(config, "textBoxUrl").Text = Gui.Feed;
            Gui.Click(config, "buttonSave");
            Assert.Equal(Gui.Feed, host.Plugin.Url);
            // Save stores the new address in the plug-in and hides the config window.
            Assert.False(config.Visible);

            // Reload reads the plug-in's current Url, so the already open reader picks up the
            // saved address without reopening and lists three items.
            Assert.Empty(Gui.ClosingMessageBoxes(() => Gui.Click(reader, "buttonReload")));
            Assert.Equal(3, ((ListView)Gui.Find(reader, "listViewNews")).Items.Count);

            host.ToolStrip.Items[1].PerformClick();
            config = Gui.Open<FormRAPTDesktopRSSConfig>();
            Gui.Find(config, "textBoxUrl").Text = Gui.Missing;
            // Cancel discards the edited text and leaves the saved address unchanged.
            Gui.Click(config, "buttonCancel");
            Assert.Equal(Gui.Feed, host.Plugin.Url);
        }

        [Fact]
        public void SavedSettingsAreRestoredByTheNextLoad()
        {
            host.Plugin.Url = "http://127.0.0.1:8080/saved.xml";
            host.Plugin.Enabled = false;
            host.Close();

            main plugin = new main();
            plugin.Load(host);
            Assert.Equal("http://127.0.0.1:8080/saved.xml", plugin.Url);
            Assert.False(plugin.Enabled);
            // Enabled is set back to true and saved, so later loads find the plug-in enabled.
            plugin.Enabled = true;
            plugin.SaveSettings();
        }

        [Theory]
        [InlineData("missing.xml")]
        [InlineData("notrss.xml")]
        public void AFeedThatCannotBeReadShowsTheErrorBoxAndClearsTheWindow(string file)
        {
            // A good feed is loaded and a row selected first, so the test can see that every field
            // is cleared by the failed read.
            FormRAPTDesktopRSSReader reader = OpenReader(Gui.Feed);
            Gui.Click(reader, "buttonReload");
            Gui.ClickRow((ListView)Gui.Find(reader, "listViewNews"), 0);
            host.Plugin.Url = Gui.Data(file);

            // A failed read shows exactly one box, captioned Error, for both a missing file and a
            // file that is not RSS.
            Assert.Equal(new[] { "Error" }, Gui.ClosingMessageBoxes(() => Gui.Click(reader, "buttonReload")));
            Assert.Equal("Title: ", Gui.Find(reader, "labelTitle").Text);
            Assert.Equal("Link :", Gui.Find(reader, "labelLink").Text);
            Assert.Equal("", Gui.Find(reader, "textBoxFeed").Text);
            Assert.Empty(((ListView)Gui.Find(reader, "listViewNews")).Items);
        }
    }
}
