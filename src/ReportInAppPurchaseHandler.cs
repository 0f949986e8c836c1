/// <summary>
/// Callback that receives Currencies plus a nested PaymentWrapper.HardCurrencyPurchaseMessage.
/// </summary>
public delegate void ReportInAppPurchaseHandler(Currencies currencies, PaymentWrapper.HardCurrencyPurchaseMessage hcpm);
