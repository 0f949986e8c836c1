namespace Fbsc2
{
	/// <summary>Where WebSocketWrapper connects, and its ping delay in milliseconds.</summary>
	public class WebSocketConfig
	{
		public string Protocol { get; private set; }
		public string Host { get; private set; }
		public string Path { get; private set; }
		public int? Port { get; private set; }
		public int Delay { get; private set; }

		public WebSocketConfig(string protocol, string host, string path, int? port, int delay)
		{
			Protocol = protocol;
			Host = host;
			Path = path;
			Port = port;
			Delay = delay;
		}

		/// <summary>proto://host[:port]path</summary>
		public string Url { get { return Protocol + "://" + Host + (Port.HasValue ? ":" + Port.Value : "") + Path; } }
	}
}
