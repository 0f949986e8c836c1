/// <summary>
/// Three duel filters; Active is 0, which unset fields of this type hold.
/// </summary>
public enum DuelFilter
{
	Active,
	History,
	Friends
}
