/*
 * Wraps HTTP requests so that failures come back as issues on a Result instead of as exceptions.
 * GetPage sends a synchronous request with a fixed user agent and keep-alive off, then DecodeData
 * buffers the body and picks a text encoding. GetPagePOST posts form values and decodes the reply
 * as UTF-8. DownloadFileAsync posts form values asynchronously, reports progress through a
 * callback and writes the reply bytes to a file on success. It returns the WebClient in Value2 so
 * the caller can cancel.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using JGeneral;

namespace JWebProtocols
{
    public class JHttp
    {
        /// <summary>
        /// GET 請求遠程url
        /// </summary>
        /// <param name="url">url</param>
        /// <returns>response</returns>
        public static Result<string> GetPage(string url)
        {
            // Timeout is in milliseconds, so the default wait is 8 seconds.
            return GetPage(url, 8000);
        }

        public static Result<string> GetPage(string url, int timeout)
        {
            return GetPage(url, HttpMethod.GET, Encoding.Default, timeout);
        }

        public static Result<string> GetPage(string url, HttpMethod httpMethod, Encoding encoding, int timeout)
        {
            Result<string> result = new Result<string>();

            try
            {
                // A URL whose scheme does not produce an HttpWebRequest makes the cast yield null,
                // and the next line's NullReferenceException ends up as an issue in the general
                // catch.
                var request = WebRequest.Create(url) as HttpWebRequest;
                request.KeepAlive = false;
                // The enum member's name becomes the HTTP verb, so its members must be spelled as
                // verbs such as GET.
                request.Method = httpMethod.ToString();
                request.UserAgent = "Mozilla/5.0 (Windows; U; Windows NT 6.1; en-US) " +
                                      "AppleWebKit/533+ (KHTML, like Gecko)";
                request.Timeout = timeout;
                WebResponse response = request.GetResponse();

                result.Value1 = DecodeData(response);
            }
            catch (WebException ex)
            {
                // For HTTP error statuses the exception carries the server's response, so its body
                // is added as a second issue after the message.
                result.AddIssue(ex.Message);
                if (ex.Response != null)
                {
                    StreamReader r = new StreamReader(ex.Response.GetResponseStream());
                    result.AddIssue(r.ReadToEnd());
                }
            }
            catch (Exception ex)
            {
                result.AddIssue(ex.Message);
            }

            return result;
        }

        public delegate void DownloadProgress(double progressPercentage);
        public static Result<bool, WebClient> DownloadFileAsync(string url, DownloadProgress onProgress, UploadValuesCompletedEventHandler onCompleted, string savePath)
        {
            // Posts an empty form collection.
            return DownloadFileAsync(url,onProgress, onCompleted, savePath, new System.Collections.Specialized.NameValueCollection());
        }
        
        public static Result<string> GetPagePOST(string url, System.Collections.Specialized.NameValueCollection postParams)
        {
            Result<string> result = new Result<string>();

            try
            {
              

                var client = new WebClient();
                // UploadValues sends the collection as a form-encoded POST body. The reply bytes
                // are decoded as UTF-8 whatever charset the server declares.
                byte[] response = client.UploadValues(new Uri(url), "POST", postParams);
                string s = Encoding.UTF8.GetString(response);
                result.Value1 = s;
                
            }
            catch (WebException ex)
            {
                result.AddIssue(ex.Message);
                if (ex.Response != null)
                {
                    StreamReader r = new StreamReader(ex.Response.GetResponseStream());
                    result.AddIssue(r.ReadToEnd());
                }
            }
            catch (Exception ex)
            {
                result.AddIssue(ex.Message);
            }

            return result;
        }


        public static Result<bool, WebClient> DownloadFileAsync(string url, DownloadProgress onProgress, UploadValuesCompletedEventHandler onCompleted, string savePath, System.Collections.Specialized.NameValueCollection postParams)
        {
            Result<bool, WebClient> result = new Result<bool, WebClient>();

            try
            {
                FileInfo savePathInfo=new FileInfo(savePath);
                // Creates the target folder first so that the completion handler can write the
                // file.
                if (!savePathInfo.Directory.Exists)
                {
                    System.IO.Directory.CreateDirectory(savePathInfo.Directory.FullName);
                }

                var client = new WebClient();
                // The request is a form upload, so progress arrives through the upload event, but
                // it is measured by the bytes received of the reply.
                client.UploadProgressChanged += (sender, e) =>
                {
                    if (e.TotalBytesToReceive > 0)
                    {
                        // With 500 of 1000 bytes received, the callback gets 10 + 90 × 0.5 = 55.
                        // The clamps keep the reported value within 10..100, and a total of zero
                        // or less reports 10.
                        var progressPercentage = 90.0 * (e.BytesReceived/(double) e.TotalBytesToReceive);
                        if (progressPercentage < 0)
                        {
                            progressPercentage = 0;
                        }
                        if (progressPercentage > 90)
                        {
                            progressPercentage = 90;
                        }
                        onProgress(10+progressPercentage);
                    }
                    else
                    {
                        onProgress(10);
                    }
                };
                
                client.UploadValuesCompleted += (sender, e) =>
                {
                    // The reply is written to disk only when the transfer reported no error.
                    // onCompleted runs afterward whether or not the file was written.
                    if (e.Error == null)
                    {
                        //connection success
                        File.WriteAllBytes(savePath, e.Result);
                    }

                    onCompleted(sender, e);
                 };

                // Sends 5 before the request starts, below the minimum of 10 that every progress
                // event reports.
                onProgress(5.0);
                // The call returns at once, so failures during the transfer arrive through the
                // completion event's Error rather than through the catch blocks below.
                client.UploadValuesAsync(new Uri(url), "POST", postParams);

                // Value1 stays false. Callers read the client from Value2, which stays null if
                // setup threw.
                result.Value2 = client;

            }
            catch (WebException ex)
            {
                result.AddIssue(ex.Message);
                if (ex.Response != null)
                {
                    StreamReader r = new StreamReader(ex.Response.GetResponseStream());
                    result.AddIssue(r.ReadToEnd());
                }
            }
            catch (Exception ex)
            {
                result.AddIssue(ex.Message);
            }
          
            return result;
        }

      

        /// <summary>
        /// Reads the whole response body and decodes it as text. The charset comes from the
        /// Content-Type header, else from a charset= found in the body read as ASCII, else ASCII is
        /// used.
        /// </summary>
        private static string DecodeData(WebResponse response)
        {
            string charSet = null;

            string contentType = response.Headers["content-type"];
                

            if (contentType != null)
            {
                int pos = contentType.IndexOf("charset=");
                if (pos != -1)
                {
                    // Takes everything after charset=, so 'text/html; charset=utf-8' yields
                    // 'utf-8'. Any parameter after it stays in the name, and GetEncoding then
                    // fails and falls back to ASCII below.
                    charSet = contentType.Substring(pos + 8);
                    Console.WriteLine("CT: charset=" + charSet);
                }
            }

            // The body is buffered in memory so it can be read twice: once as ASCII to look for a
            // charset, and once in the chosen encoding.
            var stream = new MemoryStream();

            var buffer = new Byte[1024];
            Stream responseStream = response.GetResponseStream();
            int bytesRead = responseStream.Read(buffer, 0, buffer.Length);
            while (bytesRead > 0)
            {
                stream.Write(buffer, 0, bytesRead);
                bytesRead = responseStream.Read(buffer, 0, buffer.Length);
            }
            responseStream.Close();
            
            if (charSet == null)
            {
                
                stream.Seek(0, SeekOrigin.Begin);
                string htmlDoc = new StreamReader(stream, Encoding.ASCII).ReadToEnd();
                if(htmlDoc != null)
                {
                    int pos = htmlDoc.IndexOf("charset=");
                    if (pos != -1)
                    {
                        if (pos + 8 < htmlDoc.Length && htmlDoc[pos + 8] == '"') pos++;  //charset="utf-8": read past the quote that opens the value
                        // For charset=utf-8"> the closing quote is found after 'utf-8'. The
                        // substring 'utf-8"' includes that quote, and TrimEnd removes it. A quoted
                        // value gets the same result after pos was moved past the opening quote.
                        int ppos = htmlDoc.IndexOf('"', pos + 8);
                        if (ppos != -1) {
                            int npos = pos + 8;
                            charSet = htmlDoc.Substring(npos, ppos - npos + 1);
                            
                            
                            charSet = charSet.TrimEnd('>', '"');

                            Console.WriteLine("META: charset=" + charSet);
                        }
                    }
                }
            }

            Encoding encoding = null;
            if (charSet == null)
            {
                encoding = Encoding.ASCII;
            } else
            {
                try
                {
                    encoding = Encoding.GetEncoding(charSet);
                }
                catch(Exception e)
                {
                    Console.WriteLine("Exception: GetEncoding: "+charSet);
                    Console.WriteLine(e.ToString());
                    encoding = Encoding.ASCII;
                }

            }

            // Rewinds the stream, since the ASCII scan may have left the position at the end.
            stream.Seek(0, SeekOrigin.Begin);

            return new StreamReader(stream, encoding).ReadToEnd();
        }
    }
}
