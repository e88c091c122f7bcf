/*
 * Fetches an RSS document from Url and keeps three views of it: the root rss node, its channel
 * node, and the channel's item nodes, sorted by pubDate. Reload goes down one level at a time,
 * from the document to rss, then channel, then item, matching direct children by exact name. On
 * any failure it clears all three views, throws a generic exception and always closes the reader
 * it opened.
 */
using System;
using System.Xml;
using System.Globalization;
using System.Collections.Generic;

namespace RAPTDesktopRSSPlugin
{
    public class RSSReader
    {
        /// <summary>
        /// Kept as a field so the finally block can close it.
        /// </summary>
        XmlTextReader rssReader;
        XmlDocument rssDoc;

        /// <summary>
        /// Feed URL
        /// </summary>
        private string url;
        public string Url
        {
            get { return url; }
            set { url = value; }
        }

        /// <summary>
        /// Rss Node
        /// </summary>
        private XmlNode rss;
        public XmlNode Rss
        {
            get { return rss; }
            set { rss = value; }
        }

        /// <summary>
        /// Channel node
        /// </summary>
        private XmlNode channel;
        public XmlNode Channel
        {
            get { return channel; }
            set { channel = value; }
        }

        /// <summary>
        /// Items node
        /// </summary>
        private List<XmlNode> items;
        public List<XmlNode> Items
        {
            get { return items; }
            set { items = value; }
        }

        /// <summary>
        /// Initializing
        /// </summary>
        public RSSReader()
        {
            // Starts empty so callers can read Items.Count before the first Reload.
            Items = new List<XmlNode>();
        }

        /// <summary>
        /// Reload nodes information
        /// </summary>
        public void Reload()
        {
            try
            {
                // XmlTextReader resolves the string as a URI, so both web addresses and file paths
                // load.
                rssReader = new XmlTextReader(Url);
                // A DOCTYPE declaration is skipped rather than processed, so feeds that declare
                // one still load.
                rssReader.DtdProcessing = DtdProcessing.Ignore;
                rssDoc = new XmlDocument();

                rssDoc.Load(rssReader);
                // Cleared before searching, so values from an earlier load cannot survive; with no
                // rss element, Rss stays null and the next loop throws.
                Rss = null;
                Channel = null;

                // Collected in a local list and published to the property only after sorting
                // succeeds.
                List<XmlNode> Items = new List<XmlNode>();

                for (int i = 0; i < rssDoc.ChildNodes.Count; i++)
                {
                    // If several children match, the last one wins; the same holds for channel.
                    if (rssDoc.ChildNodes[i].Name == "rss")
                    {
                        Rss = rssDoc.ChildNodes[i];
                    }
                }

                for (int i = 0; i < Rss.ChildNodes.Count; i++)
                {
                    if (Rss.ChildNodes[i].Name == "channel")
                    {
                        Channel = Rss.ChildNodes[i];
                    }
                }

                for (int i = 0; i < Channel.ChildNodes.Count; i++)
                {
                    if (Channel.ChildNodes[i].Name == "item")
                    {
                        Items.Add(Channel.ChildNodes[i]);
                    }
                }

                // Newest first, because y is compared to x. The pubDate is read in the invariant
                // culture, as feeds write it; an item without a parsable pubDate throws and fails
                // the whole reload.
                Items.Sort( (x,y) => { return DateTime.Parse(y["pubDate"].InnerText, CultureInfo.InvariantCulture).CompareTo(DateTime.Parse(x["pubDate"].InnerText, CultureInfo.InvariantCulture)); } );

                this.Items = Items;
            }
            catch
            {
                // The state is reset so callers never see a half-loaded feed; the original
                // exception is replaced by a generic one.
                Rss = null;

                Channel = null;

                Items = new List<XmlNode>();

                throw new Exception("Error in reading rss");
            }
            finally
            {
                if (rssReader != null)
                    rssReader.Close();
            }
        }
    }
}
