using System.Collections.Generic;

/// <summary>
/// verifiedDict: player id -> whether the requesting player follows them.
/// </summary>
public class VerifiedFollowee
{
	public Dictionary<string, bool> verifiedDict;
}
