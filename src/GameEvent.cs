/// <summary>
/// The envelope of every server message: its Event name (and ErrorType on "ERROR").
/// </summary>
public class GameEvent
{
	public string Event { get; set; }
	public string ErrorType { get; set; }
}
