using System;
using System.Collections.Generic;
using UnityEngine;

public class FollowersList { public List<FollowersListItem> List { get; set; } }
