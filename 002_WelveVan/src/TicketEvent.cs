/*
 * Holds one static table that maps string event keys to long amounts. Most keys are a game name
 * and an event name joined by a hyphen; a few keys use underscores. The class has no instance
 * state: the constructor is empty, and all reads and writes go through the static Events property.
 */
using UnityEngine;
using System.Collections.Generic;

public class TicketEvent {
    /// <summary>
    /// Keys use the default comparer, so lookups are exact and case-sensitive. The collection
    /// initializer adds each entry with Add, so a duplicate key throws when the type is first used.
    /// Many entries are 1 and the Challenge entries are 2500.
    /// </summary>
    private static Dictionary<string, long> eventList = new Dictionary<string,long>() {
        { "AdMediation-WatchAVideo", 100},
        { "AdMediation-LikeUsOnFB", 500},
        { "AdMediation-TapJoyOfferWall", 1},
        { "AdMediation-FollowUsOnTwitter", 500},
        { "AdMediation-TweetAboutUs", 250},
        { "AdMediation-ShareUsOnFB", 250},

        { "GustyGrove-CaughtTicket", 1},
        { "GustyGrove-DodgedBerry", 1},
        { "GustyGrove-HitWall", 1},

        { "CrazyCrane-Accuracy", 5},
        { "CrazyCrane-Matching", 5},
        { "CrazyCrane-Speed", 5},
        { "CrazyCrane-StackedBlock", 1},
        { "CrazyCrane-TicketBlock", 5},

        { "RoverRanger-ScoreEvent", 1},
        { "RoverRanger-TicketEvent", 1},

        { "PipeStripes-SolveAnyPuzzle", 1},
        { "PipeStripes-Solved5X5", 5},
        { "PipeStripes-Solved6X6", 7},
        { "PipeStripes-Solved7X7", 9},
        { "PipeStripes-Solved8X8", 12},
        { "PipeStripes-Solved9X9", 16},
        { "PipeStripes-Solved10X10", 20},

        { "GalacticGateways-ScoreEvent", 1},
        { "GalacticGateways-TicketEvent", 1},

        { "eid_1969_v1_1", 5},
        { "eid_1969_v1_2", 1},

        { "DynamicDash-CaughtTicket10x", 10},
        { "DynamicDash-CaughtTicket", 1},
        { "DynamicDash-Checkpoint", 1},

        { "WelveVan-ScoreEvent", 1},
        { "WelveVan-TicketEvent", 5},

        { "ChronoCombine-PerfectBonus", 40},
        { "ChronoCombine-OneOverBonus", 30},
        { "ChronoCombine-TwoOverBonus", 20},
        { "ChronoCombine-ThreeOverBonus", 10},
        { "ChronoCombine-ScoreEvent", 1},

        { "SimpleStrider-ScoreEvent", 1},
        { "SimpleStrider-TicketEvent", 1},

        { "ThrustVector-TicketEvent", 1},
        { "ThrustVector-ScoreEvent", 1},

        { "TerraRova-ScoreEvent", 1},
        { "TerraRova-TicketEvent", 1},

        { "TotalRecall-ScoreEvent", 1},
        { "TotalRecall-Solve4Event", 4},
        { "TotalRecall-Solve5Event", 5},
        { "TotalRecall-Solve6Event", 6},
        { "TotalRecall-Solve7Event", 7},
        { "TotalRecall-Solve8Event", 8},
        { "TotalRecall-Solve9Event", 9},

        { "OuterOrbit-ScoreEvent", 1},
        { "OuterOrbit-TicketEvent", 5},

        { "DepthDodge-ScoreEvent", 1},
        { "DepthDodge-TicketEvent", 1},

        { "Game2048-NewNumber", 1},
        { "Game2048-CombineNumber", 1},

        { "GameStack-PerfectPlacement", 1},
        { "GameStack-PlacedBlock", 1},

        {"GameTenTen-FiveLine", 5},
        {"GameTenTen-FourLine", 5},
        {"GameTenTen-ThreeLine", 5},
        {"GameTenTen-TwoLine", 5},
        {"GameTenTen-OneLine", 5},
        {"GameTenTen-ScoreEvent", 1},

        {"GameBuckets-TicketEvent", 5},
        {"GameBuckets-Swish", 5},
        {"GameBuckets-ScoreEvent", 1},

        {"GameCounterQuest-TicketEvent", 5},
        {"GameCounterQuest-Ultra", 5},
        {"GameCounterQuest-ScoreEvent", 1},

        {"GameJazzBall-TicketEvent", 5},
        {"GameJazzBall-LivesBonus", 1},
        {"GameJazzBall-ScoreEvent", 1},

        {"GameBrainBattle-TicketEvent", 5},
        {"GameBrainBattle-ScoreEvent", 1},

        {"GameMannequinChallenge-TicketEvent", 5},
        {"GameMannequinChallenge-ScoreEvent", 1},

        {"GameSaberSlash-TicketEvent", 5},
        {"GameSaberSlash-ScoreEvent", 1},

        { "DynamicDash-Challenge", 2500},
        { "GustyGrove-Challenge", 2500},
        { "Game2048-Challenge", 2500},
        { "GameStack-Challenge", 2500},
        { "GameTenTen-Challenge", 2500},
        { "GameBuckets-Challenge", 2500},
        { "GameCounterQuest-Challenge", 2500},
        { "GameJazzBall-Challenge", 2500},
        { "GameBrainBattle-Challenge", 2500},
        { "GameMannequinChallenge-Challenge", 2500},
        { "GameSaberSlash-Challenge", 2500},
        { "CrazyCrane-Challenge", 2500},
        { "PipeStripes-Challenge", 2500},
        { "eid_1969-Challenge", 2500},
        { "WelveVan-Challenge", 2500},
        { "RoverRanger-Challenge", 2500},
        { "ChronoCombine-Challenge", 2500},
        { "GalacticGateways-Challenge", 2500},
        { "SimpleStrider-Challenge", 2500},
        { "ThrustVector-Challenge", 2500},
        { "TotalRecall-Challenge", 2500},
        { "OuterOrbit-Challenge", 2500},
        { "TerraRova-Challenge", 2500},
        { "DepthDodge-Challenge", 2500},

        { "user_referral", 2500},
        { "user_daily_deal", 50},
        { "user_bonus", 1},
        { "Bank_Deposit", 1},
        { "Bank_Withdraw", 1},


        { "AdMediation-NativeXOfferWall", 1},

        { "BubblingAbyss-CharacterBonus", 1},
        { "GustyGrove-CharacterBonus", 1},
        { "GameCounterQuest-CharacterBonus", 1},
        { "GameJazzBall-CharacterBonus", 1},
        { "GameBrainBattle-CharacterBonus", 1},
        { "GameMannequinChallenge-CharacterBonus", 1},
        { "GameSaberSlash-CharacterBonus", 1},
        { "Game2048-CharacterBonus", 1},
        { "GameStack-CharacterBonus", 1},
        { "GameTenTen-CharacterBonus", 1},
        { "GameBuckets-CharacterBonus", 1},
        { "BeamingBoxes-CharacterBonus", 1},
        { "DynamicDash-CharacterBonus", 1},
        { "KineticConsole-CharacterBonus", 1},
        { "WelveVan-CharacterBonus", 1},
        { "ChronoCombine-CharacterBonus", 1},
        { "RoverRanger-CharacterBonus", 1},
        { "GalacticGateways-CharacterBonus", 1},
        { "SimpleStrider-CharacterBonus", 1},
        { "DepthDodger-CharacterBonus", 1},
        { "OuterOrbit-CharacterBonus", 1},
        { "TerraRova-CharacterBonus", 1},
        { "ThrustVector-CharacterBonus", 1},
        { "TotalRecall-CharacterBonus", 1},
        { "Manual_Credit", 1},
        { "Manual_Debit", 1},
		{ "user_email", 1},
		{ "slot_winning_spin", 1},
		{ "slot_winning_losing", 1},
		{ "rewards", 1},
    };

    /// <summary>
    /// Empty constructor. Instances hold nothing, because the table is static.
    /// </summary>
    public TicketEvent() {
    }

    /// <summary>
    /// Every caller shares the same dictionary, so changes made through the getter or the setter
    /// are seen everywhere. Reading a missing key with the indexer throws KeyNotFoundException,
    /// while TryGetValue does not.
    /// </summary>
    public static Dictionary<string, long> Events {
        get {
            // If the table has been set to null, it is replaced with an empty dictionary here. The
            // built-in entries are not restored.
            if(eventList == null) {
                eventList = new Dictionary<string, long>();
            }
            return eventList;
        }
        set {
            // Replaces the whole table for all callers; the old entries are not merged in.
            eventList = value;
        }
    }
}
