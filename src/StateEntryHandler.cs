/// <summary>
/// Parameterless void callback; it has PongEventHandler's shape but is a separate type.
/// </summary>
public delegate void StateEntryHandler();
