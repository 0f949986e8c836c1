/*
 * Three outcomes whose EnumMember attributes give the serialized names WIN, LOSS and DRAW.
 */
using System.Runtime.Serialization;

public enum MatchResult
{
	[EnumMember(Value = "WIN")]
	Win,
	[EnumMember(Value = "LOSS")]
	Loss,
	[EnumMember(Value = "DRAW")]
	Draw
}
