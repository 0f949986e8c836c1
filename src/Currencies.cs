/// <summary>
/// Keeps two integer balances, Soft and Hard, together.
/// </summary>
public class Currencies
{
	public int Soft { get; set; }
	public int Hard { get; set; }
}
