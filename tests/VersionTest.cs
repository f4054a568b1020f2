/*
 * Points the game's version check at a local HTTP server and reads what VersionRequest makes of
 * the answer. The server answers one request with a version code of the test's choosing. The host
 * mapping is passed through an environment variable that is set only while the request runs.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using TORVAVIA;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class VersionTest : GameTest
	{
		/// <summary>
		/// Asks for the version JSON of a server on 127.0.0.1 that answers with that version code.
		/// </summary>
		static VersionRequest Request(int versionCode)
		{
			// Binding to port 0 makes the OS pick a free port, which is released for HttpListener
			// to take.
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			var port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			using (var server = new HttpListener())
			{
				server.Prefixes.Add("http://127.0.0.1:" + port + "/");
				server.Start();
				// Answers one request on a background task; any path but the version JSON gets an
				// empty body.
				System.Threading.Tasks.Task.Run(() =>
				{
					var context = server.GetContext();
					var body = Encoding.UTF8.GetBytes(context.Request.Url.AbsolutePath == "/mst/info_trial_c92.json"
						? "{\"versionCode\": " + versionCode + ", \"version\": \"0.02\", \"message\": \"m\", \"shortMessage\": \"s\"}" : "");
					context.Response.OutputStream.Write(body, 0, body.Length);
					context.Response.Close();
				});
				Environment.SetEnvironmentVariable("GAME_WEB_HOSTS", "version-info.example=127.0.0.1:" + port);
				try
				{
					var request = new VersionRequest();
					// Steps at most 600 frames while the request is still waiting.
					for (var i = 0; i < 600 && request.keepWaiting; i++) EngineLoop.Step();
					return request;
				}
				finally
				{
					// Clearing the mapping in finally keeps it from reaching later tests, even
					// when the request throws.
					Environment.SetEnvironmentVariable("GAME_WEB_HOSTS", null);
				}
			}
		}

		[Fact]
		public void NewerVersionCodeIsFound()
		{
			var request = Request(2);
			Assert.True(request.FoundNewVersion);
			Assert.Equal("s", request.ShortMessage);
			Assert.Equal("m", request.Message);
		}

		[Fact]
		public void SameVersionCodeIsNotNew()
		{
			// A version code of 1 is not treated as newer, and it raises no error.
			var request = Request(1);
			Assert.False(request.Error);
			Assert.False(request.FoundNewVersion);
		}
	}
}
