using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Filters and sorts of pack lists; each returns a new list (sorts are stable, ties keep list
/// order).
/// </summary>
public static class PackListFilterExtension
{
	public static List<Pack> FilteredByUnlocked(this List<Pack> list) { return list.Where(p => p.IsOwned).ToList(); }

	public static List<Pack> FilteredByLocked(this List<Pack> list) { return list.Where(p => !p.IsOwned).ToList(); }

	// Most played first.
	public static List<Pack> FilteredByXP(this List<Pack> list) { return list.OrderByDescending(p => p.XP).ToList(); }

	// A to Z.
	public static List<Pack> FilteredByName(this List<Pack> list) { return list.OrderBy(p => p.Name, StringComparer.OrdinalIgnoreCase).ToList(); }

	// Highest level first.
	public static List<Pack> FilteredByLevelNumber(this List<Pack> list)
	{
		return list.OrderByDescending(p => p.Level.Number).ThenByDescending(p => p.XP).ToList();
	}

	// Newest first.
	public static List<Pack> FilteredByReleaseDate(this List<Pack> list) { return list.OrderByDescending(p => p.ReleaseDate).ToList(); }

	// Cheapest first (in coins).
	public static List<Pack> FilteredByPrice(this List<Pack> list) { return list.OrderBy(p => p.SoftCurrencyPrice).ToList(); }

	public static List<Pack> FilteredByMaxLevelReached(this List<Pack> list)
	{
		return list.Where(p => p.Level.Number >= p.MaxLevel).ToList();
	}

	public static List<Pack> FilteredByTag(this List<Pack> list, string tag) { return list.Where(p => p.HasTag(tag)).ToList(); }

	public static Pack GetByID(this List<Pack> list, string packId) { return list.Find(p => p.Id == packId); }
}
