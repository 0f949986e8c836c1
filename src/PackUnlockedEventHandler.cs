/// <summary>
/// Callback signature that receives a PackUnlockedResult and returns nothing.
/// </summary>
public delegate void PackUnlockedEventHandler(PackUnlockedResult result);
