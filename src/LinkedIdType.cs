/// <summary>
/// Two linked id kinds; GameCenter is 0, which is the default, and Facebook is 1.
/// </summary>
public enum LinkedIdType
{
	GameCenter,
	Facebook
}
