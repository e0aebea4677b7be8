/*
 * Turns RSS XML text into a list of items, each a dictionary with Title, Link and PubDate strings,
 * and renders that list as a simple HTML page of links and dates. ParseRss reads only item
 * elements that are direct children of channel elements under the document root. Rss2HTML calls it
 * and HTML-encodes every field before inserting it into the page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Documents;
using System.Xml;

namespace JRss
{
    public class JRssParser
    {
        public static List<Dictionary<string, string>> ParseRss(string rssText)
        {
            List<Dictionary<string, string>> newList=new List<Dictionary<string, string>>();

            var stringReader = new System.IO.StringReader(rssText);
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver set, loading does not fetch external resources such as DTDs that
            // the feed refers to.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(stringReader);

            foreach (XmlNode xNode in xmlDoc.DocumentElement.ChildNodes)
            {
                if (xNode.Name != "channel") continue;
                foreach (XmlNode item in xNode.ChildNodes)
                {
                    if (item.Name != "item") continue;

                    XmlNode titleNode = item["title"];
                    XmlNode linkNode = item["link"];
                    XmlElement pubDateNode = item["pubDate"];

                    Dictionary<string, string> newDic=new Dictionary<string, string>();
                    // Missing child elements yield empty strings, so every dictionary holds all
                    // three keys.
                    newDic["Title"] = titleNode?.InnerText ?? "";
                    newDic["Link"] = linkNode?.InnerText ?? "";
                    var date = pubDateNode?.InnerText ?? "";
                    // For 'Tue, 10 Jun 2003 04:00:00 GMT' the regex removes everything from the
                    // first colon on, leaving 'Tue, 10 Jun 2003 04'. Remove then drops the two
                    // hour digits, and Trim below gives 'Tue, 10 Jun 2003'.
                    if (date.Contains(":")) {
                        date = Regex.Replace(date, @"\:.*?$", "");
                        date = date.Remove(date.Length - 2, 2);  // Remove last two characters
                    }
                    

                    newDic["PubDate"] = date.Trim();
                    newList.Add(newDic);
                }
            }

            return newList;
        }

        public static string Rss2HTML(string rssText)
        {

            string html = @"<html><head></head><body>";
            

            var list=ParseRss(rssText);

            foreach (var item in list)
            {
                // The onclick handler returns the negation of window.open's result, so the link is
                // not followed in the current page when a new window opens.
                html += "<div><a class='link' href=\"" + WebUtility.HtmlEncode(item["Link"]) + "\" onclick=\"return !window.open( this.href );\">" + WebUtility.HtmlEncode(item["Title"]) + "</a></div>" +
                        "<div class='date'>"+WebUtility.HtmlEncode(item["PubDate"])+" </div>";
                
               
                Regex.Replace(html, "[0-9]:40:59 +0000", "");
            }

            html +=  @"</body></html>";

            return html;
        }
    }
}
