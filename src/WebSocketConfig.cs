namespace Fbsc2
{
	/// <summary>
	/// Where WebSocketWrapper connects, and its ping delay in milliseconds.
	/// </summary>
	public class WebSocketConfig
	{
		public string Url { get; private set; }
		public int Delay { get; private set; }

		public WebSocketConfig(string protocol, string host, string path, int? port, int delay)
		{
			Url = W3WrapperConfig.Url(protocol, host, path, port);
			Delay = delay;
		}
	}
}
