using System;
using System.Collections.Generic;
using UnityEngine;

public class FolloweesList
{
    public List<FolloweeListItem> List { get; set; }
    public void AddFollowee(Player player) { }
    public void RemoveFollowee(Player player) { }
}
