using System;
using System.Collections.Generic;
using UnityEngine;

public class FollowersListItem
{
    public string followerId;
    public string avatarURL;
    public string name;
    public bool friend;
    public int xp;
    public Level level;
}
