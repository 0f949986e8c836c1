/// <summary>
/// Two sort orders; ASC is 0 and therefore the default value.
/// </summary>
public enum SortOrderType
{
	ASC,
	DESC
}
