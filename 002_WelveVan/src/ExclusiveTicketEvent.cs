using System.Collections.Generic;

/// <summary>
/// Maps event keys of the form "&lt;Game&gt;-&lt;Event&gt;" to the number of tickets that one
/// occurrence of the event is worth. Keys use the default ordinal, case-sensitive comparer, so a
/// caller must spell a key exactly as it appears here, as GameManager does with
/// "GameBrainBattle-ScoreEvent".
/// </summary>
public class ExclusiveTicketEvent
{
    /// <summary>
    /// Hands out the shared table itself, not a copy. Any entry a caller adds or changes is seen by
    /// every later reader. Dictionary does not support a write happening at the same time as other
    /// access.
    /// </summary>
    public static Dictionary<string, long> Events
    {
        get
        {
            // If the field were ever null, the getter puts an empty table in its place. Callers
            // then get no entries rather than a NullReferenceException.
            if (eventList == null)
            {
                eventList = new Dictionary<string, long>();
            }

            // The table is a single static instance for the whole app domain.
            return eventList;
        }
    }

    /// <summary>
    /// A collection initializer calls Add for each entry. A duplicate key therefore throws
    /// ArgumentException while the class initializes, and that surfaces as a
    /// TypeInitializationException on the first use of the class, so every key must be unique.
    /// Values are long. The table holds its own progressions: PipeStripes grid solves pay 5, 7, 9,
    /// 12, 16 and 20 tickets from 5X5 up to 10X10. ChronoCombine bonuses drop by 10 per mistake,
    /// 40/30/20/10. TotalRecall solves pay the test size, so Solve6Event gives 6. Every
    /// "-Challenge" entry pays 2500. Every "-CharacterBonus" entry pays 1. Some games have only a
    /// CharacterBonus entry and no score or ticket events.
    /// </summary>
    private static Dictionary<string, long> eventList = new Dictionary<string, long>()
    {
        {"GustyGrove-CaughtTicket", 1},
        {"GustyGrove-DodgedBerry", 1},
        {"GustyGrove-HitWall", 1},

        {"CrazyCrane-Accuracy", 5},
        {"CrazyCrane-Matching", 5},
        {"CrazyCrane-Speed", 5},
        {"CrazyCrane-StackedBlock", 1},
        {"CrazyCrane-TicketBlock", 5},

        {"RoverRanger-ScoreEvent", 1},    //1 ticket per increment of 1 in score
        {"RoverRanger-TicketEvent", 1},   //1 ticket for collecting ticket piece.

        {"PipeStripes-SolveAnyPuzzle", 1},   //1 ticket per puzzle solved.
        {"PipeStripes-Solved5X5", 5},   //5 tickets per puzzle solved.
        {"PipeStripes-Solved6X6", 7},   //7 tickets per puzzle solved.
        {"PipeStripes-Solved7X7", 9},   //9 tickets per puzzle solved.
        {"PipeStripes-Solved8X8", 12},  //12 tickets per puzzle solved.
        {"PipeStripes-Solved9X9", 16},  //16 tickets per puzzle solved.
        {"PipeStripes-Solved10X10", 20}, //20 tickets per puzzle solved.

        {"GalacticGateways-ScoreEvent", 1},       //1 ticket per score increment of 1
        {"GalacticGateways-TicketEvent", 1},      //1 ticket per ticket event

        {"DynamicDash-CaughtTicket10x", 10},    //10 tickets for 10x bonus.
        {"DynamicDash-CaughtTicket", 1},        //1 ticket for catching a ticket.
        {"DynamicDash-Checkpoint", 1},          //1 ticket for each checkpoint

        {"WelveVan-ScoreEvent", 1},        //1 ticket per increment of 1 in score
        {"WelveVan-TicketEvent", 5},       //5 tickets for ticket event.

        {"ChronoCombine-PerfectBonus", 40},       //40 tickets for beating the game with no mistakes
        {"ChronoCombine-OneOverBonus", 30},       //30 tickets for beating the game with one mistake
        {"ChronoCombine-TwoOverBonus", 20},       //20 tickets for beating the game with two mistakes
        {"ChronoCombine-ThreeOverBonus", 10},      //10 tickets for beating the game with three mistakes
        {"ChronoCombine-ScoreEvent", 1},          //1 ticket for each score increment.

        {"SimpleStrider-ScoreEvent", 1},          //1 ticket per score increment
        {"SimpleStrider-TicketEvent", 1},         //1 ticket per ticket event

        {"ThrustVector-TicketEvent", 1},          //1 ticket per ticket event
        {"ThrustVector-ScoreEvent", 1},           //1 ticket per score increment

        {"TerraRova-ScoreEvent", 1},              //1 ticket per score event
        {"TerraRova-TicketEvent", 1},             //1 ticket per ticket event

        {"TotalRecall-ScoreEvent", 1},            //1 ticket per score event
        {"TotalRecall-Solve4Event", 4},            //4 ticket per test solved of 4
        {"TotalRecall-Solve5Event", 5},            //5 ticket per test solved of 5
        {"TotalRecall-Solve6Event", 6},            //6 ticket per test solved of 6
        {"TotalRecall-Solve7Event", 7},            //7 ticket per test solved of 7
        {"TotalRecall-Solve8Event", 8},            //8 ticket per test solved of 8
        {"TotalRecall-Solve9Event", 9},            //9 ticket per test solved of 9

        {"OuterOrbit-ScoreEvent", 1},              //1 ticket per default score event
        {"OuterOrbit-TicketEvent", 5},             //5 tickets per ticket event.

        {"DepthDodge-ScoreEvent", 1},              //1 ticket per default score event
        {"DepthDodge-TicketEvent", 1},             //1 ticket per ticket event


        //NEW CURATED GAMES - TICKET EVENTS
        {"Game2048-NewNumber", 1},                 //1 ticket per number block created
        {"Game2048-CombineNumber", 1},             //1 ticket per number block combined with another

        {"GameStack-PerfectPlacement", 1},         //1 ticket per block perfectly placed.
        {"GameStack-PlacedBlock", 1},              //1 ticket per block placed

        {"GameTenTen-FiveLine", 5},                //5 ticket per 5-line cleared
        {"GameTenTen-FourLine", 5},                //5 ticket per 4-line cleared
        {"GameTenTen-ThreeLine", 5},               //5 ticket per 3-line cleared
        {"GameTenTen-TwoLine", 5},                 //5 ticket per 2-line cleared
        {"GameTenTen-OneLine", 5},                 //5 ticket per 1-line cleared - Just in case . . . may be used in the future
        {"GameTenTen-ScoreEvent", 1},              //1 ticket per default score event

        {"GameBuckets-TicketEvent", 5},            //5 tickets per ball thrown and dropped with a ticket equipped
        {"GameBuckets-Swish", 5},                  //Additinoal 5 tickets for regular ball swished in with ticket equipped
        {"GameBuckets-ScoreEvent", 1},             //1 Ticket for normal ball dropped in bucket

        {"GameCounterQuest-TicketEvent", 5},       //5 tickets for destroying critter with ticket
        {"GameCounterQuest-Ultra", 5},            //5 tickets for destroying ultra critter without ticket
        {"GameCounterQuest-ScoreEvent", 1},       //1 ticket for each critter destroyed.

        {"GameJazzBall-TicketEvent", 5},          //5 tickets per pop with ticket equipped
        {"GameJazzBall-LivesBonus", 1},           //1 ticket per extra life earned (before ticket powerup)
        {"GameJazzBall-ScoreEvent", 1},           //1 ticket per score event

        {"GameBrainBattle-TicketEvent", 5},       //5 tickets for adding final number with ticket equipped
        {"GameBrainBattle-ScoreEvent", 1},        //1 ticket for adding final number without ticket equipped

        {"GameMannequinChallenge-TicketEvent", 5}, //5 tickets for successfully flipping third page with ticket
        {"GameMannequinChallenge-ScoreEvent", 1},  //3 flips earns 1 ticket . . . but I need a per event in case there are big bonuses.

        {"GameSaberSlash-TicketEvent", 5},         //5 tickets for match made with ticket equipped
        {"GameSaberSlash-ScoreEvent", 1},          //3 matches earns 1 ticket . . . but I need a per event to support bonuses.

        {"GameSolitaire-TicketEvent", 5},          //5 tickets for moving a card from pile into the scoreboxes with ticket equipped
        {"GameSolitaire-ScoreEvent", 1},           //1 ticket for moving a card into the scoreboxes without ticket equipped

        {"GameFreeCell-TicketEvent", 2},           //2 tickets for moving a card into the scoreboxes with ticket
        {"GameFreeCell-ScoreEvent", 1},            //1 ticket for moving a card into scoreboxes without ticket

        #region Challenge Events
        {"DynamicDash-Challenge", 2500},
        {"GustyGrove-Challenge", 2500},
        {"Game2048-Challenge", 2500},
        {"GameStack-Challenge", 2500},
        {"GameTenTen-Challenge", 2500},
        {"GameBuckets-Challenge", 2500},
        {"GameCounterQuest-Challenge", 2500},
        {"GameJazzBall-Challenge", 2500},
        {"GameBrainBattle-Challenge", 2500},
        {"GameMannequinChallenge-Challenge", 2500},
        {"GameSaberSlash-Challenge", 2500},
        {"GameSolitaire-Challenge", 2500},
        {"GameFreeCell-Challenge", 2500},
        {"CrazyCrane-Challenge", 2500},
        {"PipeStripes-Challenge", 2500},
        {"WelveVan-Challenge", 2500},
        {"RoverRanger-Challenge", 2500},
        {"ChronoCombine-Challenge", 2500},
        {"GalacticGateways-Challenge", 2500},
        {"SimpleStrider-Challenge", 2500},
        {"ThrustVector-Challenge", 2500},
        {"TotalRecall-Challenge", 2500},
        {"OuterOrbit-Challenge", 2500},
        {"TerraRova-Challenge", 2500},
        {"DepthDodge-Challenge", 2500},
        #endregion

        #region Character Score Events
        {"BubblingAbyss-CharacterBonus", 1}, //1 ticket for reaching character boost on each gameplay.
        {"GustyGrove-CharacterBonus", 1}, //1 ticket for reaching character boost on each gameplay.
        {"GameCounterQuest-CharacterBonus", 1}, //1 ticket for reaching character boost on each gameplay.
        {"GameJazzBall-CharacterBonus", 1}, //1 ticket for reaching character boost on each gameplay.
        {"GameBrainBattle-CharacterBonus", 1}, //1 ticket for reaching character boost on each gameplay.
        {"GameSolitaire-CharacterBonus", 1}, //1 ticket for reaching character boost on each gameplay.
        {"GameFreeCell-CharacterBonus", 1}, //1 ticket for reaching character boost on each gameplay.
        {"GameMannequinChallenge-CharacterBonus", 1}, //1 ticket for reaching character boost on each gameplay.
        {"GameSaberSlash-CharacterBonus", 1}, //1 ticket for reaching character boost on each gameplay.
        {"Game2048-CharacterBonus", 1}, //1 ticket for reaching character boost on each gameplay.
        {"GameStack-CharacterBonus", 1}, //1 ticket for reaching character boost on each gameplay.
        {"GameTenTen-CharacterBonus", 1}, //1 ticket for reaching character boost on each gameplay.
        {"GameBuckets-CharacterBonus", 1}, //1 ticket for reaching character boost on each gameplay.
        {"BeamingBoxes-CharacterBonus", 1}, //1 ticket for reaching character boost on each gameplay.
        {"DynamicDash-CharacterBonus", 1}, //1 ticket for reaching character boost on each gameplay.
        {"KineticConsole-CharacterBonus", 1}, //1 ticket for reaching character boost on each gameplay.
        {"WelveVan-CharacterBonus", 1}, //1 ticket for reaching character boost on each gameplay.
        {"ChronoCombine-CharacterBonus", 1}, //1 ticket for reaching character boost on each gameplay.
        {"RoverRanger-CharacterBonus", 1}, //1 ticket for reaching character boost on each gameplay.
        {"GalacticGateways-CharacterBonus", 1}, //1 ticket for reaching character boost on each gameplay.
        {"SimpleStrider-CharacterBonus", 1}, //1 ticket for reaching character boost on each gameplay.
        {"DepthDodger-CharacterBonus", 1}, //1 ticket for reaching character boost on each gameplay.
        {"OuterOrbit-CharacterBonus", 1}, //1 ticket for reaching character boost on each gameplay.
        {"TerraRova-CharacterBonus", 1}, //1 ticket for reaching character boost on each gameplay.
        {"ThrustVector-CharacterBonus", 1}, //1 ticket for reaching character boost on each gameplay.
        {"TotalRecall-CharacterBonus", 1}, //1 ticket for reaching character boost on each gameplay.
        #endregion
    };
}
