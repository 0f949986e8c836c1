/// <summary>
/// Callback signature that receives a Player and returns nothing.
/// </summary>
public delegate void PlayerEventHandler(Player player);
