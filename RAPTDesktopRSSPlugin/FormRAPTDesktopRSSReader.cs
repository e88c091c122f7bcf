/*
 * Hosts a window that reads one RSS feed and shows it. The form keeps one RSSReader for its whole
 * lifetime; the constructor gives it the URL and fills every caption from a resource set. The
 * reload button makes the reader fetch the feed, then fills the channel labels and one list row
 * per item. Clicking a row shows that item's description. Rows are indexed in step with the
 * reader's item list.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using System.Reflection;
using System.Resources;
using System.Globalization;

namespace RAPTDesktopRSSPlugin
{
    public partial class FormRAPTDesktopRSSReader : Form
    {
        CultureInfo culture = CultureInfo.CurrentCulture;

        private ResourceManager rm;
        /// <summary>
        /// One reader per form, so Items still match the list rows between reloads.
        /// </summary>
        RSSReader rss = new RSSReader();

        public FormRAPTDesktopRSSReader(string url)
        {
            InitializeComponent();

            // Only stores the URL; nothing is fetched until the reload button is clicked.
            rss.Url = url;

            adjustCulture();
        }

        private void adjustCulture()
        {
            // Looks up resources under the base name "RAPTDesktopRSSPlugin.Language" in this
            // form's assembly, for the culture captured when the form was built.
            rm = new ResourceManager("RAPTDesktopRSSPlugin.Language", typeof(FormRAPTDesktopRSSReader).Assembly);

            labelMessage.Text = rm.GetString("Message", culture);
            labelNews.Text = rm.GetString("News", culture);
            columnHeaderTitle.Text = rm.GetString("Title", culture);
            buttonReload.Text = rm.GetString("Reload", culture);
            this.Text = rm.GetString("RSS", culture);
            labelTitle.Text = rm.GetString("Title", culture) + ": ";
            labelLanguage.Text = rm.GetString("Lang", culture) + ": ";
            labelDescription.Text = rm.GetString("Description", culture) + ": ";
            labelLink.Text = "Link :";
        }

        private void FormRAPTDesktopRSSReader_Resize(object sender, EventArgs e)
        {
            // Splits the list width evenly after removing 20 pixels; a 654-pixel list gives (654 -
            // 20) / 2 = 317 for each column.
            columnHeaderTitle.Width = (listViewNews.Width - 20) / 2;
            columnHeaderLink.Width = (listViewNews.Width - 20) / 2;
        }

        private void FormRAPTDesktopRSSReader_Shown(object sender, EventArgs e)
        {
            // Same split as in Resize, applied when the form first appears.
            columnHeaderTitle.Width = (listViewNews.Width - 20) / 2;
            columnHeaderLink.Width = (listViewNews.Width - 20) / 2;
        }

        private void buttonReload_Click(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;

                // Throws if the feed cannot be read or parsed; the catch below handles that.
                rss.Reload();

                // A channel without one of these child elements makes the indexer return null, so
                // InnerText throws and the catch resets the form.
                labelTitle.Text = rm.GetString("Title", culture) + ": " + rss.Channel["title"].InnerText;
                labelLanguage.Text = rm.GetString("Lang", culture) + ": " + rss.Channel["language"].InnerText;
                labelDescription.Text = rm.GetString("Description", culture) + ": " + rss.Channel["description"].InnerText;
                labelLink.Text = "Link :" + rss.Channel["link"].InnerText;

                listViewNews.Items.Clear();

                // Row i is built from rss.Items[i], so list indices map directly onto the reader's
                // item list.
                for (int i = 0; i < rss.Items.Count; i++)
                {
                    ListViewItem item = new ListViewItem();
                    item.Text = rss.Items[i]["title"].InnerText;
                    item.SubItems.Add(rss.Items[i]["link"].InnerText);

                    listViewNews.Items.Add(item);
                }
            }
            catch
            {
                // Any failure lands here: the message box is shown and the labels, text box and
                // list are reset to their empty state.
                MessageBox.Show(rm.GetString("ErrorRssReading", culture) + "!", rm.GetString("Error", culture), MessageBoxButtons.OK, MessageBoxIcon.Error);

                labelTitle.Text = rm.GetString("Title", culture) + ": ";
                labelLanguage.Text = rm.GetString("Lang", culture) + ": ";
                labelDescription.Text = rm.GetString("Description", culture) + ": ";
                labelLink.Text = "Link :";
                textBoxFeed.Text = "";
                listViewNews.Items.Clear();
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        private void listViewNews_MouseClick(object sender, MouseEventArgs e)
        {
            if (listViewNews.SelectedItems.Count > 0)
                textBoxFeed.Text = rss.Items[listViewNews.SelectedIndices[0]]["description"].InnerText;
        }

        public void UpdateUrl(string url)
        {
            // The new URL is used from the next reload; what is on screen stays until then.
            rss.Url = url;
        }
    }
}
