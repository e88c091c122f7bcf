/*
 * Loads an RSS document from Url and exposes the root rss element, its channel, and the channel's
 * item elements sorted newest first. Callers set Url, call Reload, then read Items. The
 * constructor makes Items an empty list rather than null before the first load. Reload either
 * replaces all three results together or, on any failure, resets them to null and an empty list
 * and throws.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;
using System.Windows.Forms;

namespace SybeRenRSSPlugin
{
    public class RSSReader
    {
                //Variables

                string url;

                /// <summary>
                /// Kept as a field so the finally block in Reload can close it; each call replaces
                /// it with a new reader.
                /// </summary>
                XmlTextReader rssReader = null;

                XmlNode rss = null;

                XmlNode channel = null;

                List<XmlNode> items;

                XmlDocument rssDoc;
                //Properties
                public string Url
                {
                    set { url = value; }
                    get { return url; }
                }
                public XmlNode Rss
                {
                    set { rss = value; }
                    get { return rss; }
                }
                public XmlNode Channel
                {
                    set { channel = value; }
                    get { return channel; }
                }
                public List<XmlNode> Items
                {
                    set { items = value; }
                    get { return items; }
                }

                /// <summary>
                /// Starting with an empty list lets callers loop over Items before any Reload
                /// without a null check.
                /// </summary>
                public RSSReader()
                {
                    Items = new List<XmlNode>();
                }

                //Methods

                public void Reload()
                {
                    try
                    {
                        rssReader = new XmlTextReader(Url);
                        // Clearing the resolvers on both reader and document stops them from
                        // fetching external DTDs or entities referenced by the feed.
                        rssReader.XmlResolver = null;
                        rssDoc = new XmlDocument();
                        rssDoc.XmlResolver = null;
                        rssDoc.Load(rssReader);
                        // Reset before the search so a feed lacking rss or channel cannot leave
                        // nodes from the previous load in place.
                        Rss = null;
                        Channel = null;

                        // Items are collected into a local list and published only at the end, so
                        // a failure midway never leaves a partial list in Items.
                        List<XmlNode> tempList = new List<XmlNode>();

                        // If several children match, the last one wins. If none match, Rss stays
                        // null and the next loop throws.
                        for (int i = 0; i < rssDoc.ChildNodes.Count; i++)
                        {
                            if (rssDoc.ChildNodes[i].Name == "rss")
                            {
                                Rss = rssDoc.ChildNodes[i];
                            }
                        }


                        // Only direct children named exactly channel are checked. As with rss, the
                        // last match wins, and no match leaves Channel null, which makes the item
                        // loop throw.
                        for (int i = 0; i < Rss.ChildNodes.Count; i++)
                        {
                            if (Rss.ChildNodes[i].Name == "channel")
                            {
                                Channel = Rss.ChildNodes[i];
                            }
                        }



                        // Only item elements directly under the channel are taken, in document
                        // order, before sorting.
                        for (int i = 0; i < Channel.ChildNodes.Count; i++)
                        {
                            if (Channel.ChildNodes[i].Name == "item")
                            {
                                tempList.Add(Channel.ChildNodes[i]);
                            }
                        }

                        // Sorts descending by comparing y to x, so an item dated the 3rd comes
                        // before one dated the 1st. Every item needs a pubDate that DateTime.Parse
                        // accepts in the invariant culture. Otherwise the sort throws and the
                        // catch below handles it.
                        tempList.Sort(delegate(XmlNode x, XmlNode y)
                        {
                            return DateTime.Parse(y["pubDate"].InnerText, CultureInfo.InvariantCulture).CompareTo(DateTime.Parse(x["pubDate"].InnerText, CultureInfo.InvariantCulture));
                        });

                        Items = tempList;
                    }
                    catch
                    {
                        // Any exception from loading, searching or sorting ends here; the cause is
                        // dropped and replaced with a generic message after the public state is
                        // emptied.
                        Rss = null;
                        Channel = null;
                        Items = new List<XmlNode>();
                        throw new Exception("Error in reading rss");
                    }
                    finally
                    {
                        // Runs on success and failure so the stream behind the reader is released
                        // either way.
                        if (rssReader != null)
                            rssReader.Close();
                    }
                }
    }
}
