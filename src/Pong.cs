/// <summary>
/// A GameEvent that adds no fields of its own.
/// </summary>
public class Pong : GameEvent
{
}
