/// <summary>
/// Four sequence modes; None is 0 and therefore the default value.
/// </summary>
public enum AudioSequenceType
{
	None,
	Linear,
	Random,
	Trigger
}
