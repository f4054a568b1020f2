// Stand-in for UnityEngine.Networking's UnityWebRequest: GET through HttpClient; GAME_WEB_HOSTS ("name=127.0.0.1:port,...") points host names at this machine.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class DownloadHandler : IDisposable
	{
		internal byte[] m_Data;

		internal DownloadHandler()
		{
		}

		public byte[] data { get { return m_Data; } }

		public string text { get { return m_Data == null ? "" : Encoding.UTF8.GetString(m_Data); } }

		public void Dispose()
		{
		}
	}

	public class UnityWebRequest : IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

		AsyncOperation m_Operation;

		public string url { get; set; }

		public string method { get; set; }

		public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();

		public bool isDone { get { return m_Operation != null && m_Operation.isDone; } }

		// A failure to reach the server (not an HTTP error status), as in Unity.
		public bool isError { get; private set; }

		public string error { get; private set; }

		public long responseCode { get; private set; }

		public UnityWebRequest(string url, string method)
		{
			this.url = url;
			this.method = method;
		}

		public static UnityWebRequest Get(string uri)
		{
			return new UnityWebRequest(uri, "GET");
		}

		// The request runs in the background; the operation completes at the start of the next frame, which waits for the answer, so every run repeats.
		public AsyncOperation Send()
		{
			if (m_Operation != null)
			{
				throw new InvalidOperationException("UnityWebRequest has already been sent; its field cannot be altered");
			}
			Task<Tuple<long, byte[]>> task;
			try
			{
				task = Fetch(new HttpRequestMessage(new HttpMethod(method), MapHost(url)));
			}
			catch (Exception e)
			{
				task = Task.FromException<Tuple<long, byte[]>>(e);
			}
			m_Operation = AsyncOperation.Queue(() => Finish(task), false);
			return m_Operation;
		}

		static async Task<Tuple<long, byte[]>> Fetch(HttpRequestMessage request)
		{
			using (request)
			using (var response = await s_Client.SendAsync(request).ConfigureAwait(false))
			{
				var body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				return Tuple.Create((long)response.StatusCode, body);
			}
		}

		void Finish(Task<Tuple<long, byte[]>> task)
		{
			try
			{
				var result = task.GetAwaiter().GetResult();
				responseCode = result.Item1;
				downloadHandler.m_Data = result.Item2;
			}
			catch (Exception e)
			{
				isError = true;
				error = e is TaskCanceledException ? "Request timeout" : e.Message;
				downloadHandler.m_Data = null;
			}
		}

		// Rewrites the URL's host and port when GAME_WEB_HOSTS maps its host name.
		static Uri MapHost(string url)
		{
			var builder = new UriBuilder(url);
			var setting = Environment.GetEnvironmentVariable("GAME_WEB_HOSTS");
			if (string.IsNullOrEmpty(setting))
			{
				return builder.Uri;
			}
			foreach (var entry in setting.Split(','))
			{
				int eq = entry.IndexOf('=');
				if (eq < 0 || !string.Equals(entry.Substring(0, eq).Trim(), builder.Host, StringComparison.OrdinalIgnoreCase))
				{
					continue;
				}
				var target = entry.Substring(eq + 1).Trim();
				int colon = target.LastIndexOf(':');
				if (colon >= 0)
				{
					builder.Host = target.Substring(0, colon);
					builder.Port = int.Parse(target.Substring(colon + 1));
				}
				else
				{
					builder.Host = target;
				}
				break;
			}
			return builder.Uri;
		}

		public void Dispose()
		{
			downloadHandler.Dispose();
		}
	}
}
