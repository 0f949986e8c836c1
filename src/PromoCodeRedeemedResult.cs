/*
 * Result of redeeming a promo code: the campaign, a Player, rewards in a two-level string-keyed
 * map, and an error message.
 */
using System.Collections.Generic;

public class PromoCodeRedeemedResult
{
	public string Id { get; set; }
	public string CampaignName { get; set; }
	public string ErrorMessage { get; set; }   // null on success
	public Player Player { get; set; }
	public Dictionary<string, Dictionary<string, Reward>> Rewards { get; set; }
}
