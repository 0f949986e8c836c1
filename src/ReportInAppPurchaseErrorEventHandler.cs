/// <summary>
/// Same shape as ErrorEventHandler, yet a distinct delegate type that cannot be used in its place.
/// </summary>
public delegate void ReportInAppPurchaseErrorEventHandler(GameError error);
