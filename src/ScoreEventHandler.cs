/// <summary>
/// Callback signature that receives a ScoreUpdate and returns nothing.
/// </summary>
public delegate void ScoreEventHandler(ScoreUpdate score);
