/*
 * Checks that Rss2HTML turns an RSS 2.0 feed into one HTML page that starts with an empty head,
 * the spot ShowPage fills with theme CSS, and holds a link and a date line per item.
 */
using JRss;
using Xunit;

namespace LorlaDor.Tests
{
    public class JRssParserTests
    {
        [Fact]
        public void NewsHtmlHoldsEachItemWithDateCutBeforeTime()
        {
            // The items cover plain titles, entities in a title and a link, which must stay
            // escaped in the output, and an item with no pubDate.
            var feed = "<?xml version=\"1.0\"?><rss version=\"2.0\"><channel><title>News</title>"
                + "<item><title>Patch 11.1 guides</title><link>https://guides.test/patch</link><pubDate>Tue, 08 Dec 2026 12:40:59 +0000</pubDate></item>"
                + "<item><title>Classic leveling</title><link>https://guides.test/classic</link><pubDate>Mon, 07 Dec 2026 09:05:00 +0000</pubDate></item>"
                + "<item><title>Tips &amp; &lt;Mythic+&gt; routes</title><link>https://guides.test/?p=3&amp;lang=en</link><pubDate>Sun, 06 Dec 2026 10:00:00 +0000</pubDate></item>"
                + "<item><title>Undated</title><link>https://guides.test/undated</link></item>"
                + "</channel></rss>";

            var html = JRssParser.Rss2HTML(feed);

            Assert.StartsWith("<html><head></head><body>", html);
            Assert.Contains("href=\"https://guides.test/patch\"", html);
            Assert.Contains(">Patch 11.1 guides</a>", html);
            Assert.Contains("<div class='date'>Tue, 08 Dec 2026 </div>", html);
            Assert.Contains("href=\"https://guides.test/classic\"", html);
            Assert.Contains(">Classic leveling</a>", html);
            Assert.Contains("<div class='date'>Mon, 07 Dec 2026 </div>", html);
            // Only the text before the time is kept, with a trailing space, so the hour never
            // reaches the page.
            Assert.DoesNotContain("09:05", html);
            Assert.Contains("href=\"https://guides.test/?p=3&amp;lang=en\"", html);
            Assert.Contains(">Tips &amp; &lt;Mythic+&gt; routes</a>", html);
            // An item with no pubDate still gets a date div, holding a single space.
            Assert.Contains(">Undated</a></div><div class='date'> </div>", html);
        }
    }
}
