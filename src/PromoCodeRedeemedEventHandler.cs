/// <summary>
/// Callback signature that receives a PromoCodeRedeemedResult and returns nothing.
/// </summary>
public delegate void PromoCodeRedeemedEventHandler(PromoCodeRedeemedResult result);
