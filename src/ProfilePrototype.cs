using System;
using System.Collections.Generic;
using UnityEngine;

public class ProfilePrototype
{
    public ProfilePrototype(object source) { }   // called with SocialWrapper.SocialMessage.profile and GameCenterWrapper.GameCenterMessage.user
    public string Id { get; set; }
    public string ImageURL { get; set; }
}
