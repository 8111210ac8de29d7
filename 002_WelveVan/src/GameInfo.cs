/*
 * Wraps a GameId for custom serialization and maps it to several fixed strings: a stored
 * identifier, a display name, a score event id and a character bonus event. Serialization writes
 * and reads only the id, under the name "id". Every other member is derived from Id through switch
 * statements, so a new GameId needs a case in each switch that should know it. Ids with no case
 * get an empty string, and strings that match no case become BubblingAbyss when parsed back.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

#pragma warning disable 0219

/// <summary>
/// Through ISerializable, the formatter calls GetObjectData to write and the (SerializationInfo,
/// StreamingContext) constructor to read, so both must use the same entry name.
/// </summary>
[Serializable]
public class GameInfo : ISerializable
{
	// - Store all serializable variables here -
	public GameId         Id;

	/// <summary>
	/// This is the only declared constructor, so C# provides no parameterless one. GetValue throws
	/// SerializationException when no "id" entry exists.
	/// </summary>
	public GameInfo(SerializationInfo info, StreamingContext context)
	{
		this.Id = (GameId)info.GetValue("id", typeof(GameId));
	}

	public void GetObjectData(SerializationInfo info, StreamingContext context)
	{

		// Uses the same "id" name the constructor reads; renaming either side alone stops stored
		// data from being read back.
		info.AddValue("id", this.Id, typeof(GameId));
	}

	/// <summary>
	/// True for Slot001 only; every other value falls through to false.
	/// </summary>
	public bool IsSlot 
    {
		get
        {
			switch (this.Id) 
            {
				case GameId.Slot001: 
					return true;
			}
			
            return false;
		}
	}

    /// <summary>
    /// The two halves round-trip. Every string GameIdToString produces is accepted by
    /// StringToGameId, so writing back the value read gives the same Id for each listed game.
    /// </summary>
    public string IdAsString
    {
        get
        {

            return GameIdToString(this.Id);
        }

        // Any string that matches no case silently sets Id to BubblingAbyss instead of throwing.
        set
        {

            this.Id = StringToGameId(value);
        }
    }

    /// <summary>
    /// A display label that differs from IdAsString for several games: Game2048 gives
    /// "DoubleDouble" here but "Game2048" there. Only IdAsString values parse back correctly.
    /// </summary>
    public string GameName
    {
        get
        {
            return GameNameFromId(this.Id);
        }
    }

    /// <summary>
    /// Empty for Slot001 and for any id without a case.
    /// </summary>
    public string ScoreEventID
    {
        get
        {
            return GetScoreEventID(this.Id);
        }
    }

    /// <summary>
    /// Uses the same mapping style as ScoreEventID, with its own table of strings.
    /// </summary>
    public string CharacterBonusEvent
    {
        get
        {
            return GetCharacterBonus(this.Id);
        }
    }

    /// <summary>
    /// Event ids are fixed literals rather than built from the game name. Several use other
    /// prefixes or suffixes, e.g. BeamingBoxes maps to a "CrazyCrane-" string and KineticConsole to
    /// a "PipeStripes-" one. Each case has to be edited on its own.
    /// </summary>
    private string GetScoreEventID(GameId gameId)
    {
        // Starting empty means any id not listed, such as Slot001, returns an empty string.
        string result = string.Empty;
        switch (gameId)
        {
            case GameId.BubblingAbyss:
                result = "eid_1969_v1_2";
                break;
            case GameId.GustyGrove:
                result = "GustyGrove-HitWall";
                break;
            case GameId.BeamingBoxes:
                result = "CrazyCrane-StackedBlock";
                break;
            case GameId.DynamicDash:
                result = "DynamicDash-Checkpoint";
                break;
            case GameId.KineticConsole:
                result = "PipeStripes-SolveAnyPuzzle";
                break;
            case GameId.WelveVan:
                result = "WelveVan-ScoreEvent";
                break;
            case GameId.ChronoCombine:
                result = "ChronoCombine-ScoreEvent";
                break;
            case GameId.RoverRanger:
                result = "RoverRanger-ScoreEvent";
                break;
            case GameId.GalacticGateways:
                result = "GalacticGateways-ScoreEvent";
                break;
            case GameId.SimpleStrider:
                result = "SimpleStrider-ScoreEvent";
                break;
            case GameId.DepthDodge:
                result = "DepthDodge-ScoreEvent";
                break;
			case GameId.OuterOrbit:
				result = "OuterOrbit-ScoreEvent";
				break;
			case GameId.TerraRova:
				result = "TerraRova-ScoreEvent";
				break;
			case GameId.ThrustVector:
				result = "ThrustVector-ScoreEvent";
				break;
			case GameId.TotalRecall:
				result = "TotalRecall-ScoreEvent";
				break;
            // Game2048 and GameStack end in event-specific suffixes rather than "-ScoreEvent".
            case GameId.Game2048:
				result = "Game2048-CombineNumber";
				break;
            case GameId.GameStack:
				result = "GameStack-PlacedBlock";
				break;
            case GameId.GameTenTen:
				result = "GameTenTen-ScoreEvent";
				break;
            case GameId.GameBuckets:
				result = "GameBuckets-ScoreEvent";
				break;
            case GameId.GameCounterQuest:
				result = "GameCounterQuest-ScoreEvent";
				break;
            case GameId.GameJazzBall:
				result = "GameJazzBall-ScoreEvent";
				break;
            case GameId.GameBrainBattle:
				result = "GameBrainBattle-ScoreEvent";
				break;
            case GameId.GameMannequinChallenge:
				result = "GameMannequinChallenge-ScoreEvent";
				break;
            case GameId.GameSaberSlash:
				result = "GameSaberSlash-ScoreEvent";
				break;

        }

        return result;
    }

    /// <summary>
    /// Has no case for Slot001, so that id, like any unlisted one, gets an empty string.
    /// </summary>
    private string GetCharacterBonus(GameId gameId)
    {
        string result = string.Empty;
        switch (gameId)
        {
            case GameId.BubblingAbyss:
                result = "BubblingAbyss-CharacterBonus";
                break;
            case GameId.GustyGrove:
                result = "GustyGrove-CharacterBonus";
                break;
            case GameId.BeamingBoxes:
                result = "BeamingBoxes-CharacterBonus";
                break;
            case GameId.DynamicDash:
                result = "DynamicDash-CharacterBonus";
                break;
            case GameId.KineticConsole:
                result = "KineticConsole-CharacterBonus";
                break;
            case GameId.WelveVan:
                result = "WelveVan-CharacterBonus";
                break;
            case GameId.ChronoCombine:
                result = "ChronoCombine-CharacterBonus";
                break;
            case GameId.RoverRanger:
                result = "RoverRanger-CharacterBonus";
                break;
            case GameId.GalacticGateways:
                result = "GalacticGateways-CharacterBonus";
                break;
            case GameId.SimpleStrider:
                result = "SimpleStrider-CharacterBonus";
                break;
            case GameId.DepthDodge:
                result = "DepthDodger-CharacterBonus";
                break;
			case GameId.OuterOrbit:
				result = "OuterOrbit-CharacterBonus";
				break;
			case GameId.TerraRova:
				result = "TerraRova-CharacterBonus";
				break;
			case GameId.ThrustVector:
				result = "ThrustVector-CharacterBonus";
				break;
			case GameId.TotalRecall:
				result = "TotalRecall-CharacterBonus";
				break;
            case GameId.GameStack:
				result = "GameStack-CharacterBonus";
				break;
            case GameId.Game2048:
				result = "Game2048-CharacterBonus";
				break;
            case GameId.GameTenTen:
				result = "GameTenTen-CharacterBonus";
				break;
            case GameId.GameBuckets:
				result = "GameBuckets-CharacterBonus";
				break;
            case GameId.GameCounterQuest:
				result = "GameCounterQuest-CharacterBonus";
				break;
            case GameId.GameJazzBall:
				result = "GameJazzBall-CharacterBonus";
				break;
            case GameId.GameBrainBattle:
				result = "GameBrainBattle-CharacterBonus";
				break;
            case GameId.GameMannequinChallenge:
				result = "GameMannequinChallenge-CharacterBonus";
				break;
            case GameId.GameSaberSlash:
				result = "GameSaberSlash-CharacterBonus";
				break;

        }

        return result;
    }

    /// <summary>
    /// Unlike the two event lookups, this one includes Slot001.
    /// </summary>
    private string GameNameFromId(GameId gameId)
    {
        string result = string.Empty;
        switch (gameId)
        {
            case GameId.BubblingAbyss:
                result = "BubblingAbyss";
                break;
            case GameId.GustyGrove:
                result = "GustyGrove";
                break;
            case GameId.BeamingBoxes:
                result = "BeamingBoxes";
                break;
            case GameId.DynamicDash:
                result = "DynamicDash";
                break;
            case GameId.KineticConsole:
                result = "KineticConsole";
                break;
            case GameId.WelveVan:
                result = "WelveVan";
                break;
            case GameId.ChronoCombine:
                result = "ChronoCombine";
                break;
            case GameId.GalacticGateways:
                result = "GalacticGateways";
                break;
            case GameId.SimpleStrider:
                result = "SimpleStrider";
                break;
            case GameId.RoverRanger:
                result = "RoverRanger";
                break;
            case GameId.DepthDodge:
                result = "DepthDodge";
                break;
			case GameId.OuterOrbit:
				result = "OuterOrbit";
				break;
			case GameId.TerraRova:
				result = "TerraRova";
				break;
			case GameId.ThrustVector:
				result = "ThrustVector";
				break;
			case GameId.TotalRecall:
				result = "TotalRecall";
				break;
            case GameId.Slot001:
                result = "Slot001";
                break;
            // From here on, the display names are separate labels from the enum member names, so
            // searching by enum name will not find them.
            case GameId.Game2048:
				result = "DoubleDouble";
				break;
            case GameId.GameStack:
				result = "ToweringTiles";
				break;
            case GameId.GameTenTen:
				result = "OctaGlow";
				break;
            case GameId.GameBuckets:
				result = "BlissfulBlobs";
				break;
            case GameId.GameCounterQuest:
				result = "CounterQuest";
				break;
            case GameId.GameJazzBall:
				result = "JazzBall";
				break;
            case GameId.GameBrainBattle:
				result = "BrainBattle";
				break;
            case GameId.GameMannequinChallenge:
				result = "PerfectPose";
				break;
            case GameId.GameSaberSlash:
				result = "SuperSlash";
				break;
        }

        return result;
    }

    /// <summary>
    /// Produces the stored identifier. It equals the enum member name for every listed id except
    /// GameMannequinChallenge, which yields "MannequinChallenge".
    /// </summary>
    private string GameIdToString(GameId gameId)
    {
        string result = string.Empty;
        switch (gameId)
        {
            case GameId.BubblingAbyss:
                result = "BubblingAbyss";
                break;
            case GameId.GustyGrove:
                result = "GustyGrove";
                break;
            case GameId.BeamingBoxes:
                result = "BeamingBoxes";
                break;
            case GameId.DynamicDash:
                result = "DynamicDash";
                break;
            case GameId.KineticConsole:
                result = "KineticConsole";
                break;
            case GameId.WelveVan:
                result = "WelveVan";
                break;
            case GameId.ChronoCombine:
                result = "ChronoCombine";
                break;
            case GameId.GalacticGateways:
                result = "GalacticGateways";
                break;
            case GameId.SimpleStrider:
                result = "SimpleStrider";
                break;
            case GameId.RoverRanger:
                result = "RoverRanger";
                break;
            case GameId.DepthDodge:
                result = "DepthDodge";
                break;
			case GameId.OuterOrbit:
				result = "OuterOrbit";
				break;
			case GameId.TerraRova:
				result = "TerraRova";
				break;
			case GameId.ThrustVector:
				result = "ThrustVector";
				break;
			case GameId.TotalRecall:
				result = "TotalRecall";
				break;
            case GameId.Slot001:
                result = "Slot001";
                break;
            case GameId.Game2048:
				result = "Game2048";
				break;
            case GameId.GameStack:
				result = "GameStack";
				break;
            case GameId.GameTenTen:
				result = "GameTenTen";
				break;
            case GameId.GameBuckets:
				result = "GameBuckets";
				break;
            case GameId.GameCounterQuest:
				result = "GameCounterQuest";
				break;
            case GameId.GameJazzBall:
				result = "GameJazzBall";
				break;
            case GameId.GameBrainBattle:
				result = "GameBrainBattle";
				break;
            // The one case that drops the "Game" prefix. StringToGameId accepts both forms, so
            // either reads back to the same id.
            case GameId.GameMannequinChallenge:
				result = "MannequinChallenge";
				break;
            case GameId.GameSaberSlash:
				result = "GameSaberSlash";
				break;
        }

        return result;
    }

    /// <summary>
    /// Matching is exact and case-sensitive. Display names from GameNameFromId, such as
    /// "DoubleDouble", match no case.
    /// </summary>
    private GameId StringToGameId(string gameId)
    {
        // Default when nothing matches, including a null string, so a misspelling reads as
        // BubblingAbyss instead of failing.
        GameId result = GameId.BubblingAbyss;
        switch (gameId)
        {
            case "BubblingAbyss":
                 result= GameId.BubblingAbyss;
                break;
            case "GustyGrove":
                result= GameId.GustyGrove;
                break;
            case "BeamingBoxes":
                result= GameId.BeamingBoxes;
                break;
            case "DynamicDash":
                result= GameId.DynamicDash;
                break;
            case "KineticConsole":
                result= GameId.KineticConsole;
                break;
            case "SimpleStrider":
                result= GameId.SimpleStrider;
                break;
            case "ChronoCombine":
                result= GameId.ChronoCombine;
                break;
            case "WelveVan":
                result= GameId.WelveVan;
                break;
            case "GalacticGateways":
                result= GameId.GalacticGateways;
                break;
            case "RoverRanger":
                result= GameId.RoverRanger;
                break;
            case "DepthDodge":
                result= GameId.DepthDodge;
                break;
			case "OuterOrbit":
				result = GameId.OuterOrbit;
				break;
			case "TerraRova":
				result = GameId.TerraRova;
				break;
			case "ThrustVector":
				result = GameId.ThrustVector;
				break;
			case "TotalRecall":
				result = GameId.TotalRecall;
				break;
            case "Slot001":
                result = GameId.Slot001;
                break;
            case "Game2048":
				result= GameId.Game2048;
				break;
            case "GameStack":
				result= GameId.GameStack;
				break;
            case "GameTenTen":
				result= GameId.GameTenTen;
				break;
            case "GameBuckets":
				result= GameId.GameBuckets;
				break;
            case "GameCounterQuest":
				result= GameId.GameCounterQuest;
				break;
            case "GameJazzBall":
				result= GameId.GameJazzBall;
				break;
            case "GameBrainBattle":
				result= GameId.GameBrainBattle;
				break;
            // Both labels give one result: the form GameIdToString writes and the full enum member
            // name.
            case "GameMannequinChallenge":
            case "MannequinChallenge":
				result= GameId.GameMannequinChallenge;
				break;
            case "GameSaberSlash":
                result = GameId.GameSaberSlash;
                break;
        }

        return result;
    }
}
