/// <summary>
/// Callback that takes a GameError; it is a distinct type from ErrorEventHandler despite the
/// matching signature.
/// </summary>
public delegate void VersionNotSupportedHandler(GameError error);
