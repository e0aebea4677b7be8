/*
 * Exercises JHttp against a local HttpListener: each test starts a LoopbackServer whose handler
 * writes a fixed body, calls GetPage, GetPagePOST or DownloadFileAsync on its URL, and checks the
 * decoded text, the form fields the server read back or, for downloads, the saved file and
 * progress reports.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using JWebProtocols;
using Xunit;

namespace LorlaDor.Tests
{
    public class JHttpTests
    {
        static void Respond(HttpListenerContext context, string contentType, byte[] body)
        {
            // The content type is set before the body is written, since the headers go out with
            // the first bytes.
            context.Response.ContentType = contentType;
            context.Response.OutputStream.Write(body, 0, body.Length);
        }

        static NameValueCollection ReadForm(HttpListenerRequest request)
        {
            // The request body is parsed as a URL-encoded form, so fields come back decoded, such
            // as a password containing an apostrophe.
            return System.Web.HttpUtility.ParseQueryString(new StreamReader(request.InputStream).ReadToEnd());
        }

        [Fact]
        public void VersionLineAndChangelogComeFromGetPage()
        {
            // The first line holds pipe-separated versions and the rest is the changelog:
            // versions[1] is v1.5.1, which clearVersion must turn into 1.5.1, and splitting with a
            // limit of 2 keeps the changelog's own newlines.
            var page = "a|v1.5.1|v2.0.3|v1.1\nFixed quests\nNew guides";
            using (var server = new LoopbackServer(c => Respond(c, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(page))))
            {
                var result = JHttp.GetPage(server.Url);

                Assert.True(result.Success);
                var versions = result.Value1.Split('\n')[0].Split('|');
                Assert.Equal("1.5.1", StateModel.clearVersion(versions[1]));
                Assert.Equal("2.0.3", StateModel.clearVersion(versions[2]));
                Assert.Equal("Fixed quests\nNew guides", result.Value1.Split(new char[] { '\n' }, 2)[1]);
            }
        }

        [Fact]
        public void GetPageOnClosedPortFailsWithIssue()
        {
            // FreePort releases the port before returning, so nothing listens there; the test only
            // asks for failure and a non-blank Issues text.
            var result = JHttp.GetPage("http://127.0.0.1:" + LoopbackServer.FreePort() + "/", 3000);

            Assert.False(result.Success);
            Assert.NotEqual("", result.Issues.Trim());
        }

        [Fact]
        public void GetPageDecodesCharsetFromHeaderOrPage()
        {
            var latin1 = Encoding.GetEncoding("iso-8859-1").GetBytes("Café");
            var page = "<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\"></head><body>Zażółć</body></html>";
            // Three charset sources: the Content-Type header with Latin-1 bytes, whose é is not
            // valid UTF-8; a meta http-equiv tag with no charset in the header; and a quoted meta
            // charset attribute made by Replace.
            using (var fromHeader = new LoopbackServer(c => Respond(c, "text/plain; charset=iso-8859-1", latin1)))
            using (var fromPage = new LoopbackServer(c => Respond(c, "text/html", Encoding.UTF8.GetBytes(page))))
            using (var quoted = new LoopbackServer(c => Respond(c, "text/html", Encoding.UTF8.GetBytes(page.Replace("http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\"", "charset=\"utf-8\"")))))
            {
                Assert.Equal("Café", JHttp.GetPage(fromHeader.Url).Value1);
                Assert.Contains("Zażółć", JHttp.GetPage(fromPage.Url).Value1);
                Assert.Contains("Zażółć", JHttp.GetPage(quoted.Url).Value1);
            }
        }

        [Fact]
        public void LoginPostsUserAndPassAndReturnsReply()
        {
            NameValueCollection received = null;
            using (var server = new LoopbackServer(c =>
            {
                received = ReadForm(c.Request);
                Respond(c, "text/html", Encoding.UTF8.GetBytes("<html><head></head><body>Welcome " + received["user"] + "</body></html>"));
            }))
            {
                var result = JHttp.GetPagePOST(server.Url, new NameValueCollection() { { "user", "thrall" }, { "pass", "lok'tar" } });

                Assert.True(result.Success);
                Assert.Equal("<html><head></head><body>Welcome thrall</body></html>", result.Value1);
                Assert.Equal("lok'tar", received["pass"]);
            }
        }

        [Fact]
        public void DownloadPostsFieldsAndSavesBodyInNewFolder()
        {
            var body = new byte[50000];
            new System.Random(7).NextBytes(body);
            NameValueCollection received = null;
            // The random folder and its sub folder do not exist yet, so the download itself must
            // create them.
            var savePath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "sub", "update.zip");
            var progress = new List<double>();
            var completed = new ManualResetEvent(false);
            bool savedWhenCompleted = false;

            using (var server = new LoopbackServer(c =>
            {
                received = ReadForm(c.Request);
                Respond(c, "application/zip", body);
            }))
            {
                // The completion callback records whether the whole file was already on disk at
                // that moment; progress is added under a lock because the callbacks may run on
                // other threads.
                var result = JHttp.DownloadFileAsync(server.Url, p => { lock (progress) progress.Add(p); }, (sender, e) =>
                {
                    savedWhenCompleted = e.Error == null && File.Exists(savePath) && new FileInfo(savePath).Length == body.Length;
                    completed.Set();
                }, savePath, new NameValueCollection() { { "user", "jaina" } });

                // Success only means the download started; the test then waits up to 10 seconds
                // for completion.
                Assert.True(result.Success);
                Assert.True(completed.WaitOne(10000));
            }

            Assert.True(savedWhenCompleted);
            Assert.Equal(body, File.ReadAllBytes(savePath));
            Assert.Equal("jaina", received["user"]);
            // The first progress report must be exactly 5.0, and a 100.0 report must appear.
            Assert.Equal(5.0, progress[0]);
            Assert.Contains(100.0, progress);
            // Two GetDirectoryName steps go from update.zip up past sub to the random folder,
            // which is removed with everything in it.
            Directory.Delete(Path.GetDirectoryName(Path.GetDirectoryName(savePath)), true);
        }
    }
}
