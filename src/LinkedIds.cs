using System;
using System.Collections.Generic;
using UnityEngine;

public class LinkedIds
{
    public void Add(LinkedIdType type, string id) { }
    public bool HasIds { get { throw null; } }
    public Dictionary<string, string> Ids { get { throw null; } }   // type unconstrained: only serialized
}
