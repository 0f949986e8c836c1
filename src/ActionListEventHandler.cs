/// <summary>
/// Callback signature that receives a RewardSettings instance and returns void.
/// </summary>
public delegate void ActionListEventHandler(RewardSettings rewardSettings);
