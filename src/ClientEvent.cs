/// <summary>
/// A client-side event reported to POST /player/{id}/events.
/// </summary>
public class ClientEvent
{
}
