/// <summary>
/// Callback signature that passes a Currencies value and returns nothing.
/// </summary>
public delegate void DepositHandler(Currencies currencies);
