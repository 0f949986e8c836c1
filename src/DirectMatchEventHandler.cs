/// <summary>
/// Callback signature that passes one DirectMatch and returns nothing.
/// </summary>
public delegate void DirectMatchEventHandler(DirectMatch directMatch);
