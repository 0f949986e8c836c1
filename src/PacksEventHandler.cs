/// <summary>
/// Callback signature that receives a Packs object and returns nothing.
/// </summary>
public delegate void PacksEventHandler(Packs packs);
