/// <summary>
/// Callback signature that receives a GameError and returns nothing.
/// </summary>
public delegate void ErrorEventHandler(GameError error);
