/*
 * Shows a GPS-derived speed and a running average on a tab page of the host application, as a
 * plugin that also observes GPS updates. Load stores the host, sets the name and calls Init. Init
 * reads the enabled flag from the current user's registry, subscribes to the host's GPS updates
 * when enabled, and builds the tab page, two labels, a reset button and a one-second timer. Each
 * GPS update is passed to the tab page's UI thread, where the speed is computed from the distance
 * and time since the previous fix. The timer samples that speed into a list whose average is
 * displayed, and the reset button clears the list.
 */
using PluginBaseMobile;
using System.Collections.Generic;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using GpsModule;
using Microsoft.Win32;
using Observer;
using System.Globalization;
using System.Resources;
using System.Linq;

namespace TalnoRix
{
    public class main : IPluginBase, IObserver
    {
        private List<IPluginBase> plugins;

        private IApplicationBase app;
        private Button buttonReset;
        private Timer timer;
        private Label labelSpeed;
        private Label labelAvg;
        /// <summary>
        /// Latest computed speed as a whole number. It keeps its value between fixes, so timer_Tick
        /// keeps sampling it every second until a new fix changes it.
        /// </summary>
        private int speed;
        private GpsPosition lastPosition;
        private bool _enabled;
        private TabPage _tabPage;
        private string _name;
        /// <summary>
        /// Gets one entry per timer tick while speed is positive, so the average weights each speed
        /// by how many seconds it was current.
        /// </summary>
        private List<int> speeds = new List<int>();
        private CultureInfo culture = CultureInfo.CurrentCulture;
        private ResourceManager rm = new ResourceManager("TalnoRix.Language", typeof(main).Assembly);

        public void Load(IApplicationBase app)
        {
            this.app = app;
            // The name ends with the full assembly version string.
            this.Name = "Gps speed " + Assembly.GetExecutingAssembly().GetName().Version;
            this.Init();
        }

        public void PluginsLoaded(List<IPluginBase> plugins)
        {
            this.plugins = plugins;
        }

        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }
        public System.Windows.Forms.Form ConfigForm
        {
            get { return null; }
        }
        public System.Windows.Forms.TabPage TabPage
        {
            get { return _tabPage; }
            set { _tabPage = value; }
        }
        public string Name
        {
            get { return _name; }
            private set { _name = value; }
        }

        public object OptMethod1(object[] param)
        {
            return null;
        }

        public object OptMethod2(object[] param)
        {
            return null;
        }

        private void Init()
        {            
            // The key is opened writable and created when missing. A stored "enabled" value must
            // parse as a bool or bool.Parse throws. A missing value means enabled.
            RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"Software\SybeRenGpsSpeed",
                    true);
            if(rk == null)
                rk = Registry.CurrentUser.CreateSubKey(@"Software\SybeRenGpsSpeed");

            if (rk.GetValue("enabled") != null)
                this.Enabled = bool.Parse(rk.GetValue("enabled").ToString());
            else
                this.Enabled = true;
            rk.Close();

            // The Enabled setter only stores the flag, so this is the one place where the plugin
            // subscribes to GPS updates.
            if (Enabled)
                app.AddGpsObserver(this);

            TabPage = new TabPage();
            TabPage.Text = rm.GetString("Speed", culture);
            TabPage.Width = 200;
            TabPage.Height = 200;
            TabPage.BackColor = Color.Black;

            labelSpeed = new Label();
            labelSpeed.Top = 1;
            labelSpeed.Left = 1;
            labelSpeed.Width = TabPage.Width - 2;
            labelSpeed.Height = 50;
            labelSpeed.Font = new Font(FontFamily.GenericSansSerif, 24, FontStyle.Bold);
            labelSpeed.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            labelSpeed.BackColor = Color.Black;
            labelSpeed.ForeColor = Color.White;
            labelSpeed.TextAlign = ContentAlignment.TopRight;
            TabPage.Controls.Add(labelSpeed);
            labelAvg = new Label();
            labelAvg.Top = labelSpeed.Bottom + 5;
            labelAvg.Left = 1;
            labelAvg.Width = TabPage.Width - 2;
            labelAvg.Height = 30;
            labelAvg.Font = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Bold);
            labelAvg.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            labelAvg.BackColor = Color.Black;
            labelAvg.ForeColor = Color.White;
            labelAvg.TextAlign = ContentAlignment.TopRight;
            TabPage.Controls.Add(labelAvg);
            buttonReset = new Button();
            buttonReset.Text = "Reset";
            buttonReset.Width = TabPage.Width;
            buttonReset.Height = 40;
            // Top 160 puts the button flush with the bottom of the 200-pixel page, and the anchor
            // keeps it there on resize.
            buttonReset.Top = TabPage.Height - buttonReset.Height;
            buttonReset.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            buttonReset.Click += new EventHandler(buttonReset_click);
            TabPage.Controls.Add(buttonReset);
            // A Windows Forms timer raises Tick on the UI thread, so timer_Tick,
            // SetSpeedAndPosition and the reset handler all touch speed and speeds on one thread.
            timer = new Timer();
            timer.Interval = 1000;
            timer.Enabled = true;
            timer.Tick += new EventHandler(timer_Tick);
        }

        public void SaveSettings()
        {
            RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"Software\SybeRenGpsSpeed",
                    true);
            if (rk == null)
                rk = Registry.CurrentUser.CreateSubKey(@"Software\SybeRenGpsSpeed");
            rk.SetValue("enabled", Enabled.ToString());
            rk.Close();
        }

        public void buttonReset_click(Object sender, EventArgs e)
        {
            // Only the samples are cleared. The speed field keeps its last value, so the next tick
            // adds it again if it is positive.
            speeds = new List<int>();
            labelAvg.Text = rm.GetString("Avarage", culture)  + ": 0 km/h";

        }

        public void update(IObservable gps, object[] args)
        {
            if (args[0] != null)
            {
                // A fix with latitude or longitude exactly zero is dropped and never becomes
                // lastPosition. Only args[0] is read, and it must be a GpsPosition.
                if (((GpsPosition)args[0]).Latitude != 0 && ((GpsPosition)args[0]).Longitude != 0)
                {
                    // BeginInvoke queues the update on the thread that owns the tab page and
                    // returns at once, so the GPS caller does not wait for the labels.
                    TabPage.BeginInvoke(new SetSpeeds(SetSpeedAndPosition), new object[] {(GpsPosition)args[0]});
                }
            }
        }

        private delegate void SetSpeeds(GpsPosition position);

        private void SetSpeedAndPosition(GpsPosition position)
        {
            // A fix with no time passed since the last one gives no speed.
            if (this.lastPosition != null && position.Time > this.lastPosition.Time)
            {
                // Distance in the 'K' unit divided by elapsed hours gives the speed. For example,
                // 0.5 over 30 seconds (0.008333 h) gives 60, shown in yellow.
                double length = distance(this.lastPosition.Latitude, this.lastPosition.Longitude, position.Latitude, position.Longitude, 'K');
                TimeSpan difference = position.Time - this.lastPosition.Time;
                double time = difference.TotalHours;

                // Math.Round rounds halves to even, so 52.5 becomes 52.
                this.speed = (int)Math.Round(length / time);

                labelSpeed.Text = speed.ToString() + " km/h";

                // Colour bands: up to 50 is white, 51 to 90 yellow, 91 to 130 orange, and above
                // 130 red.
                if (speed > 50 && speed <= 90)
                    labelSpeed.ForeColor = Color.Yellow;
                else if (speed > 90 && speed <= 130)
                    labelSpeed.ForeColor = Color.Orange;
                else if (speed > 130)
                    labelSpeed.ForeColor = Color.Red;
                else
                    labelSpeed.ForeColor = Color.White;
            }
            // Runs on every fix, including the first, so the first fix only seeds lastPosition and
            // shows no speed.
            this.lastPosition = position;
        }

        /// <summary>
        /// Uses the spherical law of cosines on inputs in degrees. The angle between the points is
        /// turned back into degrees and scaled by fixed factors. 'K' and 'N' apply one more factor,
        /// and any other unit returns the value before that step.
        /// </summary>
        private double distance(double lat1, double lon1, double lat2, double lon2, char unit)
        {
            double theta = lon1 - lon2;
            double dist = Math.Sin(deg2rad(lat1)) * Math.Sin(deg2rad(lat2)) + Math.Cos(deg2rad(lat1)) * Math.Cos(deg2rad(lat2)) * Math.Cos(deg2rad(theta));
            // Rounding can push dist slightly above 1 for identical or very close points; the clamp
            // keeps Acos from returning NaN.
            dist = Math.Acos(Math.Max(-1.0, Math.Min(1.0, dist)));
            dist = rad2deg(dist);
            dist = dist * 60 * 1.1515;
            if (unit == 'K')
            {
                dist = dist * 1.609344;
            }
            else if (unit == 'N')
            {
                dist = dist * 0.8684;
            }
            return (dist);
        }
        private static double deg2rad(double deg)
        {
            return (deg * Math.PI / 180.0);
        }
        private static double rad2deg(double rad)
        {
            return (rad / Math.PI * 180.0);
        }

        private int avg()
        {
            int sum = 0;
            if (speeds.Count > 0)
            {
                foreach (int item in speeds)
                {
                    sum += item;
                }
                // Example: samples 50, 55 and 56 sum to 161, and 161 / 3 = 53.67 rounds to 54. An
                // empty list returns 0.
                return (int)Math.Round((double)sum / speeds.Count);
            }
            return 0;
        }

        /// <summary>
        /// Returns the largest sample. The result is 0 for an empty list, because the search starts
        /// from 0.
        /// </summary>
        private int max()
        {
            int max = 0;
            foreach (int item in speeds)
            {
                if (item > max)
                    max = item;
            }
            return max;
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // A zero speed adds no sample, including before any speed has been computed, so
            // standing still does not pull the average down.
            if (speed > 0)
            {
                speeds.Add(speed);
                labelAvg.Text = rm.GetString("Avarage", culture) + ": " + avg().ToString() + " km/h";
            }
        }
    }
}
