/*
 * Exercises the update check, the HTTP POST helper, version comparison and the JSON parser. The
 * network tests stand up a local HttpListener, start the client call and wait up to 20 seconds for
 * the request. They then check what was sent, or answer the request themselves.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Syteto.SqlScriptor.Support;
using Syteto.SqlScriptor.Support.Comm;
using Xunit;

namespace Syteto.SqlScriptor.Tests
{
	public class CheckUpdateTests
	{
		private static HttpListener Listen(out string url)
		{
			// Port 0 lets the system pick a free port; the TcpListener is stopped again so that
			// HttpListener can take that port.
			var port = new TcpListener(IPAddress.Loopback, 0);
			port.Start();
			url = string.Format("http://127.0.0.1:{0}/", ((IPEndPoint)port.LocalEndpoint).Port);
			port.Stop();
			var listener = new HttpListener();
			listener.Prefixes.Add(url);
			listener.Start();
			return listener;
		}

		[Fact]
		public async Task NewerVersionFromTheServerIsAnnounced()
		{
			string url;
			HttpListener listener = Listen(out url);
			try
			{
				var completed = new ManualResetEventSlim();
				CheckUpdate.OnCheckCompleted += (sender, e) => completed.Set();
				CheckUpdate.RequestURL = url + "CheckUpdate.rq";
				CheckUpdate.CheckForVersionUpdate();

				var request = listener.GetContextAsync();
				// WhenAny returning the request task proves the request arrived before the
				// timeout.
				Assert.Same(request, await Task.WhenAny(request, Task.Delay(TimeSpan.FromSeconds(20))));
				HttpListenerContext context = await request;
				Assert.StartsWith("productID=1&version=", new StreamReader(context.Request.InputStream).ReadToEnd());
				// The reply nests the version under LatestVersion.Version, which is where the
				// check is expected to find it.
				byte[] answer = Encoding.UTF8.GetBytes("{\"LatestVersion\":{\"Version\":\"99.0.0.0\"}}");
				context.Response.ContentLength64 = answer.Length;
				context.Response.OutputStream.Write(answer, 0, answer.Length);
				context.Response.Close();

				// The completion event fires after the reply is handled, so the results are
				// checked only once it has fired.
				Assert.True(completed.Wait(TimeSpan.FromSeconds(20)));
				Assert.True(CheckUpdate.IsNewerVersionAvaliable);
				Assert.Equal("99.0.0.0", CheckUpdate.NewerVersion);
			}
			finally
			{
				listener.Close();
			}
		}

		[Fact]
		public async Task PostSendsNonAsciiTextWhole()
		{
			string url;
			HttpListener listener = Listen(out url);
			try
			{
				var failed = new TaskCompletionSource<HTTPFailure>();
				HTTP.POST(url, "name=Zo\u00eb", null, null, failure => failed.TrySetResult(failure));
				var request = listener.GetContextAsync();
				// The failure callback is raced too, so a failed POST ends the wait at once and
				// fails this assertion.
				Assert.Same(request, await Task.WhenAny(request, failed.Task, Task.Delay(TimeSpan.FromSeconds(20))));
				// Read as UTF-8, the body must equal the sent text, non-ASCII character included.
				Assert.Equal("name=Zo\u00eb", new StreamReader((await request).Request.InputStream, Encoding.UTF8).ReadToEnd());
			}
			finally
			{
				listener.Close();
			}
		}

		[Fact]
		public void VersionsCompareByNumberPerPart()
		{
			// Parts compare as numbers, so 10 beats 9. Equal versions are not newer, a missing
			// trailing part loses to 1.2.1, and an earlier part decides before later ones, as 1.3
			// over 1.2.9.
			Assert.True(CheckUpdate.IsVersionNewer("1.10", "1.9"));
			Assert.False(CheckUpdate.IsVersionNewer("1.9", "1.10"));
			Assert.False(CheckUpdate.IsVersionNewer("1.2.0", "1.2.0"));
			Assert.False(CheckUpdate.IsVersionNewer("1.2", "1.2.1"));
			Assert.True(CheckUpdate.IsVersionNewer("1.3", "1.2.9"));
		}

		[Fact]
		public void JsonValuesAreParsed()
		{
			var json = new JSONObject("{ \"Key\": \"a\\\"b\\u0041\", \"Features\": [\"SqlScriptor\", 2, true, null], \"Nested\": { \"X\": {} } }");
			Assert.Equal("a\"bA", json["Key"].Str);
			Assert.Null(json["Missing"]);
			Assert.NotNull(json["Nested"]["X"]);
			Assert.Equal(JSONObject.JSONValueType.ARRAY, json["Features"].ValueType);
			// License strips the quotes that a string element keeps.
			Assert.Equal(new object[] { "\"SqlScriptor\"", "2", "true", "null" }, System.Linq.Enumerable.Select(json["Features"].GetList(), o => (object)o.ToString()));
			Assert.Throws<FormatException>(() => new JSONObject("{\"a\": }"));
		}
	}
}
