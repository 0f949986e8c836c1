/// <summary>
/// Callback signature that receives a playerName string and returns nothing.
/// </summary>
public delegate void PlayerNameEventHandler(string playerName);
