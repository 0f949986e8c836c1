/// <summary>
/// Callback signature that receives an ActionRewards value and returns void.
/// </summary>
public delegate void ActionReportedEventHandler(ActionRewards rewards);
