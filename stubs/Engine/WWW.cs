// Stand-in for the Unity engine (UnityEngine.WWW): real HTTP on the thread pool; EngineSettings.HostMap redirects mapped hosts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient http = new HttpClient();
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		volatile bool done;
		byte[] body;
		string failure;
		Dictionary<string, string> headers = new Dictionary<string, string>();

		public string url { get; }
		public bool isDone => done;
		public string text => done && body != null ? Encoding.UTF8.GetString(body) : "";
		public byte[] bytes => done ? body ?? Array.Empty<byte>() : Array.Empty<byte>();
		public string error => done ? failure : null;
		public Dictionary<string, string> responseHeaders => done ? headers : new Dictionary<string, string>();
		public Texture2D texture
		{
			get
			{
				var t = new Texture2D(2, 2);
				t.LoadImage(bytes);
				return t;
			}
		}

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			HttpRequestMessage request;
			try
			{
				request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, Map(url));
				if (postData != null)
				{
					request.Content = new ByteArrayContent(postData);
					request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
				}
				foreach (var h in headers ?? new Dictionary<string, string>())
					if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
					{
						request.Content.Headers.Remove(h.Key);
						request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
			}
			catch (Exception e)
			{
				failure = e.Message;
				done = true;
				return;
			}
			Task.Run(() => Fetch(request));
		}

		static string Map(string url)
		{
			var u = new Uri(url);
			return EngineSettings.HostMap.TryGetValue(u.Host, out var target) ? target.TrimEnd('/') + u.PathAndQuery : url;
		}

		async Task Fetch(HttpRequestMessage request)
		{
			try
			{
				using var response = await http.SendAsync(request, cancel.Token);
				body = await response.Content.ReadAsByteArrayAsync();
				var h = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
				{
					["STATUS"] = $"HTTP/{response.Version} {(int)response.StatusCode} {response.ReasonPhrase}"
				};
				foreach (var kv in response.Headers.Concat(response.Content.Headers)) h[kv.Key.ToUpperInvariant()] = string.Join(", ", kv.Value);
				headers = h;
				if (!response.IsSuccessStatusCode) failure = $"{(int)response.StatusCode} {response.ReasonPhrase}";
			}
			catch (Exception e)
			{
				failure = e.Message;
			}
			done = true;
		}

		public void Dispose() => cancel.Cancel();
	}
}
