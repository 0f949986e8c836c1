/// <summary>
/// A GameEvent whose Event is always "ERROR", carrying the failing command, an error type
/// (HTTP_ERROR or WS_ERROR from Types) and a message; ToString renders it as "GameError(command,
/// type): message".
/// </summary>
public class GameError : GameEvent
{
	public static class Types
	{
		public const string HTTP_ERROR = "HTTP_ERROR";
		public const string WS_ERROR = "WS_ERROR";
	}

	public string Command { get; set; }
	public string Message { get; set; }

	public GameError(string command, string errorType, string message)
	{
		Event = "ERROR";
		Command = command;
		ErrorType = errorType;
		Message = message;
	}

	public override string ToString() { return "GameError(" + Command + ", " + ErrorType + "): " + Message; }
}
