using System;
using System.Collections.Generic;
using UnityEngine;

public class Packlists
{
    public List<string> Featured { get; set; }
    public List<Pack> FeaturedPacksFromList(List<Pack> packs) { throw null; }
    public List<Pack> FeaturedPacksFromAllPacks(Packs packs) { throw null; }
}
