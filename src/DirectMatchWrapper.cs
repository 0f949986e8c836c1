/// <summary>
/// Wraps a single DirectMatch under the playerMatch property.
/// </summary>
public class DirectMatchWrapper
{
	public DirectMatch playerMatch { get; set; }
}
