/// <summary>
/// Player statistics, holding only the overall StatsFields totals.
/// </summary>
public class Stats
{
	public StatsFields Overall { get; set; }
}
