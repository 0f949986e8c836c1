/*
 * Builds the base URL once at construction and stores the headers as passed. Neither property can
 * be set from outside afterwards.
 */
using System.Collections.Generic;

/// <summary>
/// Base URL and headers for W3Wrapper.RunWithConfig.
/// </summary>
public class W3WrapperConfig
{
	public string BaseUrl { get; private set; }
	public Dictionary<string, string> Headers { get; private set; }

	public W3WrapperConfig(string protocol, string host, string path, int? port, Dictionary<string, string> headers)
	{
		BaseUrl = Url(protocol, host, path, port);
		Headers = headers;
	}

	/// <summary>
	/// proto://host[:port]path
	/// </summary>
	public static string Url(string protocol, string host, string path, int? port)
	{
		return protocol + "://" + host + (port.HasValue ? ":" + port.Value : "") + path;
	}
}
