/// <summary>
/// Player streaks, holding only the overall StreakFields.
/// </summary>
public class Streaks
{
	public StreakFields Overall { get; set; }
}
