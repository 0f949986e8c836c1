/// <summary>
/// Three confirmation kinds; Cancel is 0 and therefore the default value.
/// </summary>
public enum ConfirmType
{
	Cancel,
	Decline,
	Skip
}
