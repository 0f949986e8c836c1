using System;
using System.Collections.Generic;
using UnityEngine;

public class PromoCodeRedeemedResult
{
    public string Id { get; set; }
    public string CampaignName { get; set; }
    public string ErrorMessage { get; set; }
    public Player Player { get; set; }
    public Dictionary<string, Dictionary<string, Reward>> Rewards { get; set; }
}
