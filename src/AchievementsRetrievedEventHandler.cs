/// <summary>
/// Callback signature that receives an AchievementsList and returns nothing.
/// </summary>
public delegate void AchievementsRetrievedEventHandler(AchievementsList achievementsList);
