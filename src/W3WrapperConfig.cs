using System.Collections.Generic;

/// <summary>Base URL parts and headers for W3Wrapper.RunWithConfig.</summary>
public class W3WrapperConfig
{
	public string Protocol { get; private set; }
	public string Host { get; private set; }
	public string Path { get; private set; }
	public int? Port { get; private set; }
	public Dictionary<string, string> Headers { get; private set; }

	public W3WrapperConfig(string protocol, string host, string path, int? port, Dictionary<string, string> headers)
	{
		Protocol = protocol;
		Host = host;
		Path = path;
		Port = port;
		Headers = headers;
	}

	/// <summary>proto://host[:port]path</summary>
	public string BaseUrl { get { return Protocol + "://" + Host + (Port.HasValue ? ":" + Port.Value : "") + Path; } }
}
