/// <summary>
/// Callback signature that carries one bool value and returns nothing.
/// </summary>
public delegate void OpponentConnectionStateChangedEventHandler(bool value);
