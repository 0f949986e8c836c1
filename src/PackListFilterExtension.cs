using System;
using System.Collections.Generic;
using UnityEngine;

public static class PackListFilterExtension
{
    public static List<Pack> FilteredByUnlocked(this List<Pack> list) { throw null; }
    public static List<Pack> FilteredByLocked(this List<Pack> list) { throw null; }
    public static List<Pack> FilteredByXP(this List<Pack> list) { throw null; }
    public static List<Pack> FilteredByName(this List<Pack> list) { throw null; }
    public static List<Pack> FilteredByLevelNumber(this List<Pack> list) { throw null; }
    public static List<Pack> FilteredByReleaseDate(this List<Pack> list) { throw null; }
    public static List<Pack> FilteredByPrice(this List<Pack> list) { throw null; }
    public static List<Pack> FilteredByMaxLevelReached(this List<Pack> list) { throw null; }
    public static List<Pack> FilteredByTag(this List<Pack> list, string tag) { throw null; }
    public static Pack GetByID(this List<Pack> list, string packId) { throw null; }
}
