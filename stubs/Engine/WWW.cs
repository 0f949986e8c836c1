// Stand-in for the Unity engine (UnityEngine.WWW, WWWForm): real HTTP on the thread pool; EngineSettings.HostMap redirects mapped hosts.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		static readonly HttpClient http = new HttpClient();
		volatile bool done;
		byte[] body;
		string failure;

		public bool isDone => done;
		public string text => done && body != null ? Encoding.UTF8.GetString(body) : "";
		public string error => done ? failure : null;
		// Only a PNG's size is read.
		public Texture2D texture
		{
			get
			{
				var t = new Texture2D(2, 2);
				t.LoadImage(body);
				return t;
			}
		}

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			HttpRequestMessage request;
			try
			{
				request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, Map(url));
				if (postData != null) request.Content = new ByteArrayContent(postData);
				// Headers that the request itself rejects, such as Content-Type, go on the body
				// instead, and on a GET they are dropped. A post given no Content-Type header is
				// sent here without one, where Unity's WWW sends
				// application/x-www-form-urlencoded.
				foreach (var h in headers ?? new Dictionary<string, string>())
					if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
						request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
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
				using var response = await http.SendAsync(request);
				body = await response.Content.ReadAsByteArrayAsync();
				if (!response.IsSuccessStatusCode) failure = $"{(int)response.StatusCode} {response.ReasonPhrase}";
			}
			catch (Exception e)
			{
				failure = e.Message;
			}
			done = true;
		}
	}

	// The fields as added, read by the SDK stand-ins that post a form.
	public class WWWForm
	{
		internal readonly List<(string name, byte[] data, string fileName)> fields = new List<(string, byte[], string)>();
		public void AddField(string fieldName, string value) => fields.Add((fieldName, Encoding.UTF8.GetBytes(value), null));
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) => fields.Add((fieldName, contents, fileName));
	}
}
