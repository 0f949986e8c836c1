/*
 * Sends analytics calls to a Java wrapper class through Unity's Android bridge. Start picks a
 * write key from the build type, attaches the thread, creates the wrapper and hands it the current
 * activity. Initialize must come after Start, since it uses that key and wrapper, and it stores
 * the accessor that every event builder reads. Each Send method builds an array of dictionaries:
 * event-specific fields, player defaults, and often pack or opponent fields. Merge flattens the
 * array, so later dictionaries win on shared keys, and Event serializes the result to JSON and
 * passes it to Track. Static fields carry search timing and pack-selection state between calls.
 */
using System.Collections.Generic;
using Facebook.Unity;
using Newtonsoft.Json;
using Soomla.Store;
using UnityEngine;

public class SegmentAnalytics : MonoBehaviour
{
    /// <summary>
    /// Values are sent by name through ToString, so renaming a member changes the reported "event"
    /// string.
    /// </summary>
    public enum ConnectionEvent
    {
        PlayerDisconnected,
        OpponentDisconnected,
        PlayerReconnected,
        OpponentReconnected,
        PlayerLost,
        OpponentLost
    };

    public enum FollowEvent
    {
        Follow,
        Unfollow
    };

    public enum DirectMatchEvent
    {
        Created,
        Accepted,
        Declined,
        Cancelled,
        Played,
        RoundSkipped
    }

    public const string PACK_SELECTION_RANDOM = "random pack";
    public const string PACK_SELECTION_CHOSEN = "chosen pack";

    /// <summary>
    /// Caller-set timestamp on the Time.time scale. SendMatchStarted subtracts it from the current
    /// time.
    /// </summary>
    public static double searchForOpponentStartedTime;

    /// <summary>
    /// Written by SendMatchStarted and read again by SendMatchPlayed, so the match-started event
    /// must fire first for the played event to carry this match's value.
    /// </summary>
    public static double timeSpentSearchingForOpponent;

    /// <summary>
    /// Added to pack entries as "pack_selection" only when non-null and non-empty.
    /// </summary>
    public static string packSelectionStatus;

    /// <summary>
    /// Start chooses between these two keys: development in debug builds, production otherwise.
    /// </summary>
    [Header("Write Keys")]
    public string development;

    public string production;

    private static string staticWriteKey;

    private static GameObject gameManager;

    private static Accessor Accessor;

    private AndroidJavaObject activityContext;

    public static AndroidJavaClass instance;

    private static Dictionary<string, int> px;

    /// <summary>
    /// Reports "null" when there is no opponent, otherwise "bot" or "human" from the opponentIsBot
    /// flag.
    /// </summary>
    private static string opponentType
    {
        get
        {
            if (Accessor.Data.opponent == null)
            {
                return "null";
            }

            return Accessor.Data.opponentIsBot ? "bot" : "human";
        }
    }

    private void Start()
    {
        if (Debug.isDebugBuild)
        {
            staticWriteKey = development;
        }
        else
        {
            staticWriteKey = production;
        }

        gameManager = gameObject;

        // Runs after the write key is chosen, so Initialize later finds both the key and the
        // wrapper ready.
        AndroidStart();
    }

    private void AndroidStart()
    {
        // Attaches the calling thread to the JVM before any Java class is touched.
        AndroidJNI.AttachCurrentThread();
        instance = new AndroidJavaClass("com.segment.analytics.UnityWrapper");

        // The using block releases the UnityPlayer class handle once the activity has been read
        // from it.
        using (var unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            activityContext = unityClass.GetStatic<AndroidJavaObject>("currentActivity");
        }

        var segment = instance.CallStatic<string>("SetContext", activityContext);
        Dbg(segment);
    }

    public static AndroidJavaClass Instance()
    {
        return instance;
    }

    /// <summary>
    /// Must follow Start: instance and staticWriteKey are only set there, and a null instance would
    /// make CallStatic throw.
    /// </summary>
    public static void Initialize(Accessor accessor)
    {
        Accessor = accessor;

        var status = instance.CallStatic<string>("Initialize", staticWriteKey);

        Dbg(status);
    }

    public static void Identify(Player player)
    {
        var playerInfo = new[] { player.Id, player.Name };

        Identify(playerInfo);
    }

    /// <summary>
    /// Needs at least two elements, id first and name second, or indexing throws
    /// IndexOutOfRangeException.
    /// </summary>
    public static void Identify(string[] userinfo)
    {
        var status = instance.CallStatic<string>("Identify", userinfo[0], userinfo[1]);

        Dbg(status);
    }

    /// <summary>
    /// startTime should be a Time.time reading. For example, a screen opened at 12.5 and reported
    /// at 20.0 sends a duration of 7.5.
    /// </summary>
    public static void Screen(string screenName, double startTime)
    {
        var screenTime = Time.time - startTime;

        var screenstatus = instance.CallStatic<string>("Screen", screenName, screenTime);
        Dbg(screenstatus);
    }

    public static void Event(string category, Dictionary<string, object> properties)
    {
        // Newtonsoft turns the dictionary into a JSON object keyed by the entry names. Structs
        // such as ECommerceProduct become nested objects built from their public fields.
        var TestData = JsonConvert.SerializeObject(properties);
        var status = instance.CallStatic<string>("Track", category, TestData);
        Dbg(status);
    }

    public static void Event(string category, Dictionary<string, string> properties)
    {
        var TestData = JsonConvert.SerializeObject(properties);
        var status = instance.CallStatic<string>("Track", category, TestData);
        Dbg(status);
    }

    /// <summary>
    /// Calls Track with only an event name and no properties JSON.
    /// </summary>
    public static void Test()
    {
        var status = instance.CallStatic<string>("Track", "test");
        Dbg(status);
    }

    /// <summary>
    /// Copies every pair in input order, so a later dictionary overwrites an earlier one on the
    /// same key. For example, {a:1} then {a:2, b:3} gives {a:2, b:3}. An empty sequence gives an
    /// empty dictionary.
    /// </summary>
    public static Dictionary<TKey, TValue> Merge<TKey, TValue>(IEnumerable<Dictionary<TKey, TValue>> dictionaries)
    {
        var d = new Dictionary<TKey, TValue>();
        foreach (var dict in dictionaries)
        {
            foreach (var x in dict)
            {
                d[x.Key] = x.Value;
            }
        }
        return d;
    }

    private static Dictionary<string, object> DefaultEntries()
    {
        // A null currency makes the method return no default fields at all, so the event is sent
        // without any player_* keys.
        if (Accessor.Data.player.Currency == null)
        {
            return new Dictionary<string, object>();
        }

        var defaults = new Dictionary<string, object>
        {
            { "player_level", Accessor.Data.player.Level.Number },
            { "player_soft_currency", Accessor.Data.player.Currency.Soft },
            { "player_hard_currency", Accessor.Data.player.Currency.Hard },
            { "player_id", Accessor.Data.player.Id },
            { "player_username", Accessor.Data.player.Name },
            { "player_account_created", Accessor.Data.player.Ctime.ToString() },
        };

        return defaults;
    }

    private static Dictionary<string, object> OtherPlayerEntries()
    {
        // we don't update the player's currency balance unless we know this is connected to "our" player object

        if (Accessor.Data.otherPlayer.Currency == null)
        {
            return new Dictionary<string, object>();
        }

        // Reuses the player_* key names. When ShowOtherPlayerProfile merges these after the
        // defaults, the other player's level, id, username and creation time replace the local
        // player's values, while the local currency keys stay.
        var otherPlayerEntries = new Dictionary<string, object>
        {
            { "player_level", Accessor.Data.otherPlayer.Level.Number },
            { "player_id", Accessor.Data.otherPlayer.Id },
            { "player_username", Accessor.Data.otherPlayer.Name },
            { "player_account_created", Accessor.Data.otherPlayer.Ctime.ToString() },
        };

        return otherPlayerEntries;
    }

    private static Dictionary<string, object> PackEntries(string packId)
    {
        // The id is resolved through the pack list. The pack found then goes through the same
        // builder as the selected pack.
        var pack = Accessor.Data.packs.List.GetByID(packId);

        return PackEntries(pack);
    }

    private static Dictionary<string, object> PackEntries()
    {
        return PackEntries(Accessor.Data.selectedPack);
    }

    /// <summary>
    /// pack must be non-null, since its Id and Name are read directly.
    /// </summary>
    private static Dictionary<string, object> PackEntries(Pack pack)
    {
        var packEntries = new Dictionary<string, object>()
        {
            { "pack_id", pack.Id },
            { "pack_name", pack.Name },
        };

        if (packSelectionStatus != null && packSelectionStatus.Length > 0)
        {
            packEntries.Add("pack_selection", packSelectionStatus);
        }

        return packEntries;
    }

    private static Dictionary<string, object> OpponentEntries(string opponentType)
    {
        var opponentEntries = new Dictionary<string, object>
        {
            { "opponent_id", Accessor.Data.opponent == null ? null : Accessor.Data.opponent.Id },
            { "opponent_username", Accessor.Data.opponent == null ? null : Accessor.Data.opponent.Name },
            { "opponent_type", opponentType },
        };

        return opponentEntries;
    }

    private static Dictionary<string, object> PromoCodeEntries(string id, string campaignName, string screenName)
    {
        var promoCodeEntries = new Dictionary<string, object>
        {
            { "id", id },
            { "campaign_name", campaignName },
            { "redeemed_from", screenName },
        };

        return promoCodeEntries;
    }

    /// <summary>
    /// Sent under the "product" key, where it serializes as a nested object with id and name.
    /// </summary>
    public struct ECommerceProduct
    {
        public string id;
        public string name;
    }

    public static void SendPurchaseMade(int currencyAmount, double price, string token, string itemId)
    {
        ECommerceProduct productInfo;
        // The product name is built from the amount, so 500 gives a name starting with "500".
        productInfo.name = currencyAmount + " NuGems";
        productInfo.id = itemId;

        var entries = new[]
        {
            new Dictionary<string, object>
            {
                { "hard_currency_amount", currencyAmount },
                { "price_in_usd", price },
                { "revenue", price },
                { "item", "hard currency" },
                { "orderId", token },
                { "product", productInfo }
            },
            DefaultEntries()
        };

        Event("purchase_made", Merge(entries));
    }

    public static void SendMonetizationEvent(PurchasableVirtualItem pvi, string token)
    {
        var entries = new[]
        {
            new Dictionary<string, object>
            {
                { "quantity", 1.0f },
                { "item_price", PaymentWrapper.Price(pvi) },
                { "item_id", pvi.ItemId },
                { "item_price_formatted", PaymentWrapper.FormattedPrice(pvi) },
                { "store", "Google" },
                { "transaction_id", token },
                { "currency", PaymentWrapper.CurrencyCode(pvi) }
            },
            DefaultEntries()
        };

        Event("monetization_event", Merge(entries));
    }

    public static void SendPackUnlocked(string unlockedFrom)
    {
        // Any selected currency type other than HARD is reported as soft currency.
        var currencyType = PaymentWrapper.SelectedCurrencyType == PaymentWrapper.CurrencyType.HARD
            ? "hard currency"
            : "soft currency";

        var entries = new[]
        {
            DefaultEntries(),
            new Dictionary<string, object>
            {
                { "price_in_soft_currency", Accessor.Data.selectedPack.SoftCurrencyPrice },
                { "price_in_hard_currency", Accessor.Data.selectedPack.HardCurrencyPrice },
                { "unlocked_from", unlockedFrom },
                { "currency_used", currencyType }
            },
            PackEntries()
        };

        Event("pack_unlocked", Merge(entries));
    }

    public static void CompleteTutorial(string tutorialName)
    {
        var entries = new[]
        {
            new Dictionary<string, object>
            {
                { "tutorial_name", tutorialName },
            },
            DefaultEntries()
        };

        Event("tutorial_viewed", Merge(entries));
    }

    public static void ShowLeaderboards()
    {
        var entries = new[]
        {
            DefaultEntries(),
            PackEntries()
        };

        Event("leaderboards_viewed", Merge(entries));
    }

    public static void ShowOtherPlayerProfile()
    {
        var entries = new[]
        {
            DefaultEntries(),
            OtherPlayerEntries()
        };

        Event("other_player_profile_viewed", Merge(entries));
    }

    public static void SendAccountCreated()
    {
        Event("account_created", DefaultEntries());
    }

    public static void SendUsernameChanged(string nameFrom, string nameTo)
    {
        var entries = new[]
        {
            new Dictionary<string, object>
            {
                { "player_username_from", nameFrom },
                { "player_username_new", nameTo }
            },
            DefaultEntries()
        };

        Event("username_changed", Merge(entries));
    }

    public static void SendUsernameChangeError(string nameTo, string error)
    {
        var entries = new[]
        {
            new Dictionary<string, object>
            {
                { "error", error },
                { "player_username_new", nameTo }
            },
            DefaultEntries()
        };

        Event("username_change_error", Merge(entries));
    }

    public static void SendQuestionAnswered(double timeSpentAnsweringQuestion, int roundNumber, string questionResult)
    {
        var qEntries = new Dictionary<string, object>();

        Question question;
        // Question fields, including question_result, are added only when this round number has a
        // stored question. Otherwise the passed result is dropped from the event.
        var found = Accessor.Data.match.Questions.TryGetValue(roundNumber, out question);

        if (found)
        {
            qEntries.Add("question_id", question.Id);
            qEntries.Add("question_text", question.Text);
            qEntries.Add("question_theme", question.Theme);
            qEntries.Add("question_category", question.Category);
            qEntries.Add("question_difficulty", question.Difficulty.ToString());
            qEntries.Add("question_result", questionResult);
        }

        var entries = new[]
        {
            new Dictionary<string, object>
            {
                { "time_to_answer", timeSpentAnsweringQuestion},
                { "round_number", roundNumber},
                { "match_id", Accessor.Data.match.Id }
            },
            qEntries,
            DefaultEntries(),
            PackEntries()
        };

        Event("question_answered", Merge(entries));
    }

    public static void SendPromoCodeRedeemed(string id, string campaignName, string screenName)
    {
        var entries = new[]
        {
            PromoCodeEntries(id, campaignName, screenName),
            DefaultEntries()
        };

        Event("promo_code_redeemed", Merge(entries));
    }

    public static void SendPromoCodeRedeemError(string id, string campaignName, string screenName, string errMsg)
    {
        var entries = new[]
        {
            PromoCodeEntries(id, campaignName, screenName),
            new Dictionary<string, object>
            {
                { "error", errMsg },
            },
            DefaultEntries()
        }; 
            
        Event("promo_code_redeem_error", Merge(entries));
    }

    public static void SendPlayerActionRewarded(string action)
    {
        var entries = new[]
        {
            new Dictionary<string, object>
            {
                { "action", action }
            },
            DefaultEntries()
        }; 
            
        Event("player_action_rewarded", Merge(entries));
    }

    public static void SendSearchedForOpponent(double timeSpent, string searchResult)
    {
        var searchEntries = new Dictionary<string, object>();

        // The raw result string picks the branch and is then replaced with a readable label.
        // "found" adds the opponent level and is relabelled "found opponent"; "bot" is relabelled
        // "matched with bot". Both then jump to "send", which adds match and opponent ids. Those
        // branches need a non-null opponent. "send" passed directly is reported as "send".
        // Unlisted strings pass through unchanged with no match fields.
        switch (searchResult)
        {
            case "found":
                searchEntries.Add("opponent_level", Accessor.Data.opponent.Level.Number);
                searchResult = "found opponent";
                goto case "send";
            case "bot":
                searchResult = "matched with bot";
                goto case "send";
            case "send":
                searchEntries.Add("match_id", Accessor.Data.match.Id);
                searchEntries.Add("opponent_id", Accessor.Data.opponent.Id);
                searchEntries.Add("opponent_username", Accessor.Data.opponent.Name);
                break;
            case "error":
                searchResult = "error";
                break;
            case "canceled":
                searchResult = "player cancelled";
                break;
        }

        searchEntries.Add("search_result", searchResult);

        var entries = new[]
        {
            searchEntries,
            new Dictionary<string, object>
            {
                { "time_searching_for_opponent", timeSpent }
            },
            DefaultEntries(),
            PackEntries()
        };

        Event("searched_for_opponent", Merge(entries));
    }

    public static void SendRematchButtonPressed(bool is_random)
    {
        var entries = new[]
        {
            new Dictionary<string, object>
            {
                {
                    "rematch_to_random_pack", is_random
                }
            },
            DefaultEntries()
        };

        Event("rematch_button_pressed", Merge(entries));
    }

    public static void SendShared(string actionToReport, string provider)
    {
        // Each recognized action token maps to one event builder. Any other token sends nothing.
        if (actionToReport == "WIN_SHARED")
        {
            // Win shares include the current match id and, through the four-argument overload, no
            // pack entries.
            SendSharedBase("match result", ShareMaster.sharePlatform.ToString(), Accessor.Data.match.Id, "share_win_complete");
        }
        else if (actionToReport == "PACK_SHARED")
        {
            SendSharedBase("pack", ShareMaster.sharePlatform.ToString(), "share_pack_complete");
        }
        else if (actionToReport == "LEADERBOARD_SHARED")
        {
            SendSharedLeaderboard("leaderboard", ShareMaster.sharePlatform.ToString(), Accessor.Data.leaderboardPosition, "share_leaderboard_complete");
        }
        else if (actionToReport == "INVITATION_SHARED")
        {
            // Invitations always report the Facebook platform rather than
            // ShareMaster.sharePlatform.
            SendPlayerCreateInvite("invite_created", ShareMaster.SharePlatforms.Facebook.ToString());
        }
    }

    public static void SendSharedLeaderboard(string sharedItem, string provider, int leaderboardPosition, string eventName)
    {
        var entries = new[]
        {
            new Dictionary<string, object>
            {
                { "shared_item", sharedItem },
                { "leaderboard_position", leaderboardPosition },
                { "provider", provider }
            },
            DefaultEntries(),
            PackEntries()
        };

        Event(eventName, Merge(entries));
    }

    /// <summary>
    /// This overload adds the selected pack's entries. The overload that takes a match id does not.
    /// </summary>
    public static void SendSharedBase(string sharedItem, string provider, string eventName)
    {
        var entries = new[]
        {
            new Dictionary<string, object>
            {
                { "shared_item", sharedItem },
                { "provider", provider }
            },
            DefaultEntries(),
            PackEntries()
        };

        Event(eventName, Merge(entries));
    }

    public static void SendSharedBase(string sharedItem, string provider, string matchId, string eventName)
    {
        var entries = new[]
        {
            new Dictionary<string, object>
            {
                { "shared_item", sharedItem },
                { "provider", provider },
                { "match_id", matchId }
            },
            DefaultEntries()
        };

        Event(eventName, Merge(entries));
    }

    /// <summary>
    /// Maps the current setting state to the label sent for music_state and sfx_state.
    /// </summary>
    private static string Enabled(bool enabled)
    {
        return enabled ? "enabled" : "disabled";
    }

    /// <summary>
    /// Maps whether a setting was toggled to the label sent for the *_changed_state keys.
    /// </summary>
    private static string Changed(bool changed)
    {
        return changed ? "changed" : "not changed";
    }

    public static void SendSettingsChanged(bool musicStateChanged, bool sfxStateChanged, bool musicState,
        bool sfxState)
    {
        var entries = new[]
        {
            new Dictionary<string, object>
            {
                { "music_state", Enabled(musicState) },
                { "music_changed_state", Changed(musicStateChanged) },
                { "sfx_state", Enabled(sfxState) },
                { "sfx_changed_state", Changed(sfxStateChanged) }
            },
            DefaultEntries()
        };

        Event("settings_changed", Merge(entries));
    }

    public static void SendMatchStarted()
    {
        // For example, a search started at 30.0 and a match starting at 42.5 give 12.5. The value
        // is kept in the static field for SendMatchPlayed.
        timeSpentSearchingForOpponent = Time.time - searchForOpponentStartedTime;

        var entries = new[]
        {
            new Dictionary<string, object>
            {
                { "time_searching_for_opponent", timeSpentSearchingForOpponent },
                { "opponent_level", Accessor.Data.opponent.Level.Number },
                { "match_id", Accessor.Data.match.Id }
            },
            DefaultEntries(),
            PackEntries(),
            OpponentEntries(opponentType),
        };

        Event("match_started", Merge(entries));
    }

    public static void SendLevelledUp(int levelGained)
    {
        var entries = new[]
        {
            new Dictionary<string, object>
            {
                { "level_gained", levelGained }
            },
            DefaultEntries()
        };

        Event("levelled_up", Merge(entries));
    }

    public static void SendMatchPlayed()
    { 
        // Indexed by the numeric value of the match result, so values 0, 1 and 2 map to victory,
        // defeat and draw. Any other value throws IndexOutOfRangeException.
        var matchResultStrings = new[]
        {
            "victory",
            "defeat",
            "draw"
        };

        var entries = new[]
        {
            new Dictionary<string, object>
            {
                { "time_searching_for_opponent", timeSpentSearchingForOpponent },
                { "is_direct_match", Accessor.Data.directMatchLogic },
                { "opponent_level", Accessor.Data.opponent.Level.Number },
                { "player_match_points", Accessor.Data.PlayerPointsFromMatch() },
                { "player_match_xp", Accessor.Data.PlayerXPFromMatch() },
                { "player_match_soft_currency", Accessor.Data.result.SumRewardsByItem("SOFT_CURRENCY") },
                { "match_id", Accessor.Data.result.MatchId },
                { "match_result", matchResultStrings[(int)Accessor.Data.result.Result] },
                { "player_level_up_state", Accessor.Data.PlayerLevelledUpAfterMatchBeforeRewardsApplied() ? "levelled up" : "none" },
            },
            DefaultEntries(),
            PackEntries(),
            OpponentEntries(opponentType),
        };

        Event("match_played", Merge(entries));
    }


    public static void SendConnectionEvent(ConnectionEvent connectionEvent)
    {
        var entries = new[]
        {
            new Dictionary<string, object>
            {
                { "event", connectionEvent.ToString() }
            },
            DefaultEntries(),
            OpponentEntries(opponentType)
        };

        Event("connection_event", Merge(entries));
    }

    public static void SendPlayerCreateInvite(string action, string provider)
    {
        var entries = new[]
        {
            new Dictionary<string, object>
            {
                { "action", action },
                { "provider", provider }
            },
            DefaultEntries(),
        };

        Event("player_create_invite", Merge(entries));
    }

    public static void SendPlayerAcceptInvite(string action, string refererId)
    {
        var entries = new[]
        {
            new Dictionary<string, object>
            {
                { "action", action },
                { "refererId", refererId }
            },
            DefaultEntries(),
        };

        // The event is tracked as "player_accept_reward", whatever the action string says.
        Event("player_accept_reward", Merge(entries));
    }

    public static void SendFollowEvent(FollowEvent followEvent, string playerId)
    {
        var entries = new[]
        {
            new Dictionary<string, object>
            {
                { "otherPlayerId", playerId },
                { "event_type", followEvent.ToString() }
            },
            DefaultEntries(),
        };

        Event("follow_event", Merge(entries));
    }

    public static void SendDirectMatchEvent(DirectMatchEvent directMatchEvent, DirectMatch match, int roundNumber = 0)
    {
        var entries = new Dictionary<string, object>();

        // Zero, the default, leaves round_number out, while for example 3 adds round_number 3. A
        // real round zero cannot be reported.
        if (roundNumber != 0)
        {
            entries.Add("round_number", roundNumber);
        }
        

        var allEntries = new[]
        {
            new Dictionary<string, object>
            {
                {"event_type", directMatchEvent.ToString()},
                {"opponent_id", match.Opponent.id},
                {"opponent_name", match.Opponent.name},
                {"match_id", match.Id},
                {"creator_id", match.metadata.creatorId},
                {"global_match_state", match.matchState.ToString()},
                {"player_match_state", match.state.ToString()}
            },
            entries,
            DefaultEntries(),
            PackEntries(match.packId)
        };

        Event("direct_match_event", Merge(allEntries));
    }

    private static void Dbg(string text)
    {
    }
}
