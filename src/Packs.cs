using System.Collections.Generic;

public class Packs
{
	public List<Pack> List { get; set; }

	// Percent (0..100) of the packs the player owns.
	public float UnlockedRatio
	{
		get { return List.FindAll(p => p.IsOwned).Count * 100f / List.Count; }
	}

	public void UnlockPack(string packId)
	{
		List.GetByID(packId).IsOwned = true;
	}
}
