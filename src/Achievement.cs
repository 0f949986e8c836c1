using System;
using System.Collections.Generic;
using UnityEngine;

public class Achievement
{
    public string id;
    public string title;
    public string description;
    public AchievementImages images;
    public string attributeName;
    public int attributeLevel;
}
