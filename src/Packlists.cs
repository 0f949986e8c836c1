using System.Collections.Generic;
using System.Linq;

/// <summary>
/// CDN packlists.json: ids of the featured and free packs, in display order, and the tutorial pack.
/// </summary>
public class Packlists
{
	public List<string> Featured { get; set; }
	public List<string> Free { get; set; }
	public string Tutorial { get; set; }   // the first-game tutorial's pack id

	public List<Pack> FeaturedPacksFromList(List<Pack> packs) { return PacksFromIds(Featured, packs); }

	public List<Pack> FeaturedPacksFromAllPacks(Packs packs) { return PacksFromIds(Featured, packs.List); }

	public List<Pack> FreePacksFromList(List<Pack> packs) { return PacksFromIds(Free, packs); }

	static List<Pack> PacksFromIds(List<string> ids, List<Pack> packs)
	{
		return ids.Select(id => packs.GetByID(id)).Where(p => p != null).ToList();
	}
}
