/*
 * Checks the host form's two plug-ins on screen: the RSS tab's listing, error handling, config
 * window and registry settings, and the speed tab's readout, colour bands, average and enabled
 * setting. Each test gets a fresh host with the RSS plug-in at index 0 and the speed plug-in at
 * index 1, shown and pumped before use. Most speed tests skip the receiver and hand fixes straight
 * to the plug-in's update. Dispose closes the host, which also writes both plug-ins' settings to
 * the current user's registry, so a test that changes a setting must restore it.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GpsModule;
using Microsoft.Win32;
using MobileHost;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The mobile RSS and GPS speed plug-ins in the example host.
    /// </summary>
    public class MobileHostTests : IDisposable
    {
        /// <summary>
        /// One kilometre of northward movement in degrees of latitude; moving this far between
        /// fixes one minute apart reads as 60 km/h in the tests below.
        /// </summary>
        const double DegreesPerKm = 1 / 111.18944;
        /// <summary>
        /// Base time for hand-made fixes; Fix adds its minute argument to it.
        /// </summary>
        static readonly DateTime Start = new DateTime(2026, 5, 4, 8, 0, 0);
        /// <summary>
        /// The example track's first two fixes, so that a replay is over soon after a test.
        /// </summary>
        static readonly string Track = Path.GetTempFileName();

        static MobileHostTests()
        {
            // Keeps only the first two lines of the example track.
            File.WriteAllLines(Track, File.ReadAllLines(Gui.Track).Take(2));
        }

        /// <summary>
        /// Not started here, so it sends no fixes unless a test calls Start.
        /// </summary>
        readonly GpsReceiver gps = new GpsReceiver(Track);
        readonly HostForm host;
        readonly SybeRenRSSPlugin.main rss;
        readonly TalnoRix.main speed;

        public MobileHostTests()
        {
            // The host is shown and its events pumped before any test touches the plug-ins'
            // controls.
            host = new HostForm(gps);
            rss = (SybeRenRSSPlugin.main)host.Plugins[0];
            speed = (TalnoRix.main)host.Plugins[1];
            host.Show();
            Application.DoEvents();
        }

        public void Dispose()
        {
            // Closing saves each plug-in's settings, as the registry tests rely on.
            host.Close();
        }

        Label SpeedLabel
        {
            // Takes the first label on the speed tab as the current speed and the last label as
            // the average, so it depends on the order of the tab's controls.
            get { return speed.TabPage.Controls.OfType<Label>().First(); }
        }

        Label AverageLabel
        {
            get { return speed.TabPage.Controls.OfType<Label>().Last(); }
        }

        Button Reload
        {
            get { return rss.TabPage.Controls.OfType<Button>().Single(); }
        }

        ListView News
        {
            get { return rss.TabPage.Controls.OfType<ListView>().Single(); }
        }

        /// <summary>
        /// Reports a fix to the speed plug-in as the receiver does.
        /// </summary>
        void Fix(double latitude, double longitude, int minute)
        {
            // Hands a single GpsPosition to update with the receiver as sender, without starting
            // the receiver; DoEvents then runs any pending UI work before the caller's asserts.
            speed.update(gps, new object[] { new GpsPosition { Latitude = latitude, Longitude = longitude, Time = Start.AddMinutes(minute) } });
            Application.DoEvents();
        }

        [Fact]
        public void TheRssTabListsItemsNewestFirstAndShowsTheSelectedOnesDescription()
        {
            // The tab order follows the plug-in order.
            Assert.Equal(new[] { "RSS", "Speed" }, host.Tabs.TabPages.Cast<TabPage>().Select(p => p.Text));
            rss.Url = Gui.Feed;
            // The pubDates are English whatever the user's culture.
            Assert.Empty(Gui.ClosingMessageBoxes(() => Gui.InCulture("th-TH", () => Reload.PerformClick())));

            // The third item's selection must fill the tab's only text box with that item's
            // description.
            Assert.Equal(new[] { "New buses arrive", "Winter tyres", "Road works on route 6" }, News.Items.Cast<ListViewItem>().Select(i => i.Text));
            News.Items[2].Selected = true;
            Assert.Equal("Expect delays near Szekszard.", rss.TabPage.Controls.OfType<TextBox>().Single().Text);
        }

        [Theory]
        [InlineData("missing.xml")]
        [InlineData("notrss.xml")]
        public void ABadFeedShowsTheErrorBoxAndClearsTheTab(string file)
        {
            // A good feed is loaded and an item selected first, so the asserts show that the bad
            // feed clears both the list and the description box.
            rss.Url = Gui.Feed;
            Reload.PerformClick();
            News.Items[0].Selected = true;
            rss.Url = Gui.Data(file);

            // Expects exactly one message box, reported as "Error".
            Assert.Equal(new[] { "Error" }, Gui.ClosingMessageBoxes(() => Reload.PerformClick()));
            Assert.Empty(News.Items);
            Assert.Equal("", rss.TabPage.Controls.OfType<TextBox>().Single().Text);
        }

        [Fact]
        public void TheRssConfigWindowSavesTheAddressAndCloseLeavesIt()
        {
            // Starts from a different address, so the config window visibly shows the plug-in's
            // current Url.
            rss.Url = Gui.Missing;
            // The settings entry is the only item under the first top-level menu.
            MenuItem settings = host.Menu.MenuItems[0].MenuItems.Cast<MenuItem>().Single();
            settings.PerformClick();
            SybeRenRSSPlugin.FormRAPTRSSPluginConfig config = Gui.Open<SybeRenRSSPlugin.FormRAPTRSSPluginConfig>();
            TextBox address = config.Controls.OfType<TextBox>().Single();
            Assert.Equal(Gui.Missing, address.Text);
            Assert.Equal(new[] { "Save", "Close" }, config.Menu.MenuItems.Cast<MenuItem>().Select(i => i.Text));
            address.Text = Gui.Feed;
            // Save copies the text box into Url and hides the window.
            config.Menu.MenuItems[0].PerformClick();
            Assert.Equal(Gui.Feed, rss.Url);
            Assert.False(config.Visible);

            settings.PerformClick();
            config = Gui.Open<SybeRenRSSPlugin.FormRAPTRSSPluginConfig>();
            config.Controls.OfType<TextBox>().Single().Text = Gui.Missing;
            // Close drops the edited text, so Url keeps the saved feed and a reload still yields
            // its three items.
            config.Menu.MenuItems[1].PerformClick();
            Assert.Equal(Gui.Feed, rss.Url);
            Reload.PerformClick();
            Assert.Equal(3, News.Items.Count);
        }

        [Fact]
        public void RssSettingsAreWrittenToTheRegistryAndLoadedBack()
        {
            rss.Url = "http://127.0.0.1:8080/mobile.xml";
            rss.Enabled = false;
            host.Close();

            // Both settings are stored as strings, enabled as "False".
            RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\SybeRenRSSReader");
            Assert.Equal("http://127.0.0.1:8080/mobile.xml", key.GetValue("url"));
            Assert.Equal("False", key.GetValue("enabled"));
            SybeRenRSSPlugin.main loaded = new SybeRenRSSPlugin.main();
            loaded.Load(host);
            Assert.Equal("http://127.0.0.1:8080/mobile.xml", loaded.Url);
            Assert.False(loaded.Enabled);
            // Re-enables and saves so later hosts start with the RSS plug-in enabled.
            loaded.Enabled = true;
            loaded.SaveSettings();
        }

        [Fact]
        public void TheReceiversFixesShowTheSpeed()
        {
            gps.Start();

            // With the two-fix track, replay gives 60 km/h, which falls in the yellow band of the
            // next tests.
            Assert.True(Gui.Wait(() => SpeedLabel.Text == "60 km/h", 5));
            Assert.Equal(Color.Yellow, SpeedLabel.ForeColor);
        }

        [Fact]
        public void TheFirstFixShowsNoSpeedAndFixesAtZeroAreIgnored()
        {
            // With no earlier fix there is no speed, so the label stays empty.
            Fix(46, 18, 0);
            Assert.Equal("", SpeedLabel.Text);
            // Fixes with latitude or longitude 0 are ignored; the speed is measured from (46, 18)
            // at minute 0, giving one kilometre in one minute, 60 km/h.
            Fix(0, 18.5, 1);
            Fix(46.5, 0, 1);
            Fix(46 + DegreesPerKm, 18, 1);
            Assert.Equal("60 km/h", SpeedLabel.Text);
        }

        [Fact]
        public void StandingStillShowsZeroAndAFixWithNoTimePassedShowsNoNewSpeed()
        {
            Fix(46.21, 18, 0);
            Fix(46.21, 18, 1);
            Assert.Equal("0 km/h", SpeedLabel.Text);
            // A fix at the same minute as the last one gives no speed, so the label keeps 0 km/h.
            Fix(46.21 + DegreesPerKm, 18, 1);
            Assert.Equal("0 km/h", SpeedLabel.Text);
        }

        [Fact]
        public void TheColourBandsChangeAbove50And90And130()
        {
            double latitude = 46;
            Fix(latitude, 18, 0);
            int[] speeds = { 50, 51, 90, 91, 130, 131 };
            Color[] colours = { Color.White, Color.Yellow, Color.Yellow, Color.Orange, Color.Orange, Color.Red };
            for (int i = 0; i < speeds.Length; i++)
            {
                // Each step covers speed/60 km in one minute: 51 gives 0.85 km, shown as 51 km/h.
                // Up to 50 is white, 51 to 90 yellow, 91 to 130 orange, above 130 red.
                latitude += speeds[i] / 60.0 * DegreesPerKm;
                Fix(latitude, 18, i + 1);
                Assert.Equal(speeds[i] + " km/h", SpeedLabel.Text);
                Assert.Equal(colours[i], SpeedLabel.ForeColor);
            }
        }

        [Fact]
        public void TheAverageIsSampledEverySecondAndResetClearsIt()
        {
            Fix(46, 18, 0);
            Fix(46 + DegreesPerKm, 18, 1);
            Assert.True(Gui.Wait(() => AverageLabel.Text == "Average: 60 km/h", 3));
            // 1.5 km in the next minute sets the current speed to 90 km/h.
            Fix(46 + 2.5 * DegreesPerKm, 18, 2);

            host.Tabs.SelectedTab = speed.TabPage;
            speed.TabPage.Controls.OfType<Button>().Single().PerformClick();
            // Reset clears the average at once; later samples then come only from the current 90
            // km/h.
            Assert.Equal("Average: 0 km/h", AverageLabel.Text);
            Assert.True(Gui.Wait(() => AverageLabel.Text == "Average: 90 km/h", 3));
        }

        [Fact]
        public void WithEnabledSavedFalseTheSpeedPluginIsNoObserver()
        {
            speed.Enabled = false;
            host.Close();
            Assert.Equal("False", Registry.CurrentUser.OpenSubKey(@"Software\SybeRenGpsSpeed").GetValue("enabled"));
            try
            {
                // A new receiver and host read the saved enabled "False" when built, so the
                // plug-in is never attached and its label stays empty.
                GpsReceiver receiver = new GpsReceiver(Track);
                using (HostForm disabled = new HostForm(receiver))
                {
                    disabled.Show();
                    receiver.Start();
                    Label label = ((TalnoRix.main)disabled.Plugins[1]).TabPage.Controls.OfType<Label>().First();
                    Assert.False(Gui.Wait(() => label.Text != "", 1.5));
                }
            }
            finally
            {
                // Restores the setting even when an assert fails, so later tests' speed plug-ins
                // receive fixes.
                Registry.CurrentUser.OpenSubKey(@"Software\SybeRenGpsSpeed", true).SetValue("enabled", "True");
            }
        }
    }
}
