/// <summary>
/// Four pack filters; ALL is 0 and therefore the default.
/// </summary>
public enum PackFilterType
{
	ALL,
	ARTIST,
	BRAND,
	GENRE
}
