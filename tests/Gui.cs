using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Tests
{
    static class Gui
    {
        public static readonly string Feed = Data("feed.xml");
        public static readonly string Track = Data("track.txt");
        public static readonly string Missing = Data("missing.xml");

        /// <summary>
        /// The full path of a file in the tests' data folder.
        /// </summary>
        public static string Data(string file)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", file);
        }

        /// <summary>
        /// Runs action under the named current culture.
        /// </summary>
        public static void InCulture(string name, Action action)
        {
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(name);
            try
            {
                action();
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// Runs action and closes every message box it shows; gives back their captions.
        /// </summary>
        public static List<string> ClosingMessageBoxes(Action action)
        {
            List<string> captions = new List<string>();
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name.Contains("MessageBox")).ToList())
                    {
                        captions.Add(box.Text);
                        box.Close();
                    }
                };
                timer.Start();
                action();
            }
            return captions;
        }

        /// <summary>
        /// Lets the window work until condition holds or the seconds are up.
        /// </summary>
        public static bool Wait(Func<bool> condition, double seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            return condition();
        }

        public static T Open<T>() where T : Form
        {
            return Application.OpenForms.OfType<T>().Last();
        }

        public static Control Find(Control parent, string name)
        {
            return parent.Controls.Find(name, true).Single();
        }

        public static void Click(Control parent, string name)
        {
            ((Button)Find(parent, name)).PerformClick();
        }

        /// <summary>
        /// A click on the row, as the mouse gives it.
        /// </summary>
        public static void ClickRow(ListView list, int row)
        {
            list.Items[row].Selected = true;
            typeof(Control).GetMethod("OnMouseClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(list, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
        }
    }
}
