/*
 * Sends fire-and-forget HTTP GET and form-encoded POST requests on a task-pool thread and reports
 * the outcome through callbacks. Each method first applies process-wide ServicePointManager
 * settings once through Initialize. It then builds the request, sends any body, reads the response
 * and wraps it in HTTPResponse. A failure at any stage is wrapped in HTTPFailure with a stage
 * message, passed to the failure handler, and ends that request, so each call reports at most one
 * outcome. Both handlers may be null, and they run on the worker thread, not the caller's.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace Syteto.SqlScriptor.Support.Comm
{
    internal class HTTP {
        public delegate void ReceivedResponseHandler(HTTPResponse response);
        public delegate void RequestErrorHandler(HTTPFailure failure);

        /// <summary>
        /// Set once Initialize has applied the global settings, and never reset.
        /// </summary>
        private static bool isInitialized = false;

        public static void GET(string uri, string sessionId, ReceivedResponseHandler successHandler, RequestErrorHandler failureHandler)
        {
            Initialize();
            Task.Factory.StartNew(() =>
            {
                HttpWebRequest httpWebRequest;
                try
                {
                    httpWebRequest = (HttpWebRequest)WebRequest.Create(uri);
                    // With keep-alive off and HTTP/1.0, each request uses its own connection,
                    // which is closed after the reply.
                    httpWebRequest.KeepAlive = false;
                    httpWebRequest.ProtocolVersion = HttpVersion.Version10;
                    httpWebRequest.Method = "GET";
                    httpWebRequest.ContentType = "application/x-www-form-urlencoded";
                    httpWebRequest.ContentLength = 0;
                    if (!string.IsNullOrEmpty(sessionId))
                    {
                        // An optional session id is sent as a JSESSIONID cookie header.
                        httpWebRequest.Headers["Cookie"] = string.Format("JSESSIONID={0}", sessionId);
                    }
                }
                catch (Exception failure)
                {
                    if (failureHandler != null)
                    {
                        failureHandler(new HTTPFailure(failure, "HTTP.GET failed to create WebRequest"));
                    }
                    return;
                }
                HTTPResponse httpResponse = null;
                try
                {
                    HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                    httpResponse = new HTTPResponse(httpWebResponse);
                }
                catch (Exception failure)
                {
                    if (failureHandler != null)
                    {
                        failureHandler(new HTTPFailure(failure, "Http.Get failed to get the response"));
                    }
                    return;
                }
                if (successHandler != null)
                {
                    successHandler(httpResponse);
                }
            });
        }
        public static void POST(string url, string post, string sessionId, ReceivedResponseHandler responseHandler, RequestErrorHandler failureHandler)
        {
            // A null or empty body turns the POST into a GET with the same URL, session and
            // handlers.
            if (string.IsNullOrEmpty(post))
            {
                GET(url, sessionId, responseHandler, failureHandler);
                return;
            }
            Initialize();
            Task.Factory.StartNew(() =>
            {
                HttpWebRequest httpWebRequest;
                try
                {
                    httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                    httpWebRequest.KeepAlive = false;
                    httpWebRequest.ProtocolVersion = HttpVersion.Version10;
                    httpWebRequest.Method = "POST";
                    httpWebRequest.ContentType = "application/x-www-form-urlencoded";
                    // The length is the UTF-8 byte count, which matches what the StreamWriter
                    // below writes because its default encoding is UTF-8 without a byte-order
                    // mark. Changing either side breaks the declared length.
                    httpWebRequest.ContentLength = System.Text.Encoding.UTF8.GetByteCount(post);
                    if (!string.IsNullOrEmpty(sessionId))
                    {
                        httpWebRequest.Headers["Cookie"] = string.Format("JSESSIONID={0}", sessionId);
                    }
                }
                catch (Exception failure)
                {
                    if (failureHandler != null)
                    {
                        failureHandler(new HTTPFailure(failure, "Http.Get failed to create WebRequest"));
                    }
                    return;
                }
                try
                {
                    // The body must be fully written and the stream closed before GetResponse is
                    // called.
                    using (Stream stream = httpWebRequest.GetRequestStream())
                    {
                        using (StreamWriter streamWriter = new StreamWriter(stream))
                        {
                            streamWriter.Write(post);
                            streamWriter.Close();
                        }
                        stream.Close();
                    }
                }
                catch (Exception failure)
                {
                    if (failureHandler != null)
                    {
                        failureHandler(new HTTPFailure(failure, "Http.Get failed to write POST content"));
                    }
                    return;
                }
                HTTPResponse httpResponse = null;
                try
                {
                    // GetResponse throws WebException for error status codes as well as for
                    // network faults, so both reach the failure handler.
                    HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                    httpResponse = new HTTPResponse(httpWebResponse);
                }
                catch (Exception failure)
                {
                    if (failureHandler != null)
                    {
                        failureHandler(new HTTPFailure(failure, "Http.Get failed to get the response"));
                    }
                    return;
                }
                if (responseHandler != null)
                {
                    responseHandler(httpResponse);
                }
            });
        }

        private static void Initialize()
        {
            if (isInitialized)
            {
                return;
            }
            isInitialized = true;
            // These settings are global to the process and affect every other ServicePoint user.
            // SystemDefault lets the operating system choose the TLS version.
            ServicePointManager.Expect100Continue = true;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
        }
    }
}
