using System.Collections.Generic;

/// <summary>A client-side event reported to POST /player/{id}/events.</summary>
public class ClientEvent
{
	public ClientEventType Type { get; set; }
	public Dictionary<string, string> Data { get; set; }
}
