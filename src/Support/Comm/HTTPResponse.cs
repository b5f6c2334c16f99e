/*
 * Wraps an HttpWebResponse, and in the constructor pulls a WSessionID value out of the Set-Cookie
 * header and reads the whole body into a string. The properties then return these cached values,
 * along with the status code of the wrapped response.
 */
using System;
using System.Net;
using System.IO;

namespace Syteto.SqlScriptor.Support.Comm
{
	//
	// HTTPResponse
	//
	public class HTTPResponse
	{
		private HttpWebResponse baseResponse;

		public HTTPResponse(HttpWebResponse baseResponse)
		{
			this.baseResponse = baseResponse;

			sessionId = null;
			string cookie = baseResponse.Headers["Set-Cookie"];
			int startSessionPos = (!string.IsNullOrEmpty(cookie)) ? cookie.IndexOf("WSessionID=") : -1;
			if (startSessionPos >= 0)
			{
				int endSessionPos = cookie.IndexOf(";", startSessionPos);
				// Without a semicolon, the session value runs to the end of the header.
				if (endSessionPos < 0) 
				{
					endSessionPos = cookie.Length;
				}
				// 11 is the length of "WSessionID=". For "WSessionID=abc; path=/", start is 0 and
				// end is 14, so Substring(11, 3) gives "abc".
				sessionId = cookie.Substring(startSessionPos + 11, endSessionPos - (startSessionPos + 11));
			}
			// ContentLength is -1 when the server sends no length, so only an explicit zero skips
			// reading the body. In that case ResponseText stays null.
			if (this.baseResponse.ContentLength != 0)
			{
				Stream streamResponse = this.baseResponse.GetResponseStream();
				if (streamResponse != null)
				{
					using (StreamReader streamRead = new StreamReader(streamResponse))
						this.responseText = streamRead.ReadToEnd();
				}
			}
		}

		//
		// Status Code
		//
		public HttpStatusCode StatusCode
		{
			get { return baseResponse.StatusCode; }
		}

		//
		// Response Text
		//
		private string responseText;
		public string ResponseText
		{
			get { return responseText; }
		}

		//
		// Session Id
		//
		private string sessionId;
		public string SessionID
		{
			get { return sessionId; }
		}
	}

}
