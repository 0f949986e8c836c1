using System;
using System.Collections.Generic;
using UnityEngine;

public class FollowshipItem : HasRewards                                           // (name unconstrained)
{
    public string followeeId;
    public string followerId;
}
