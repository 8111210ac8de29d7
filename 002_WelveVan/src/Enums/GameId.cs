/// <summary>
/// The games of the platform. GameInfo serializes the value under "id" and maps it to and from the
/// server's names; MoreGames is the map icon that opens the store instead of a game.
/// </summary>
public enum GameId
{
	BubblingAbyss = 0,
	GustyGrove = 1,
	BeamingBoxes = 2,
	DynamicDash = 3,
	KineticConsole = 4,
	WelveVan = 5,
	ChronoCombine = 6,
	GalacticGateways = 7,
	SimpleStrider = 8,
	RoverRanger = 9,
	DepthDodge = 10,
	OuterOrbit = 11,
	TerraRova = 12,
	ThrustVector = 13,
	TotalRecall = 14,
	Slot001 = 15,
	Game2048 = 16,
	GameStack = 17,
	GameTenTen = 18,
	GameBuckets = 19,
	GameCounterQuest = 20,
	GameJazzBall = 21,
	GameBrainBattle = 22,
	GameMannequinChallenge = 23,
	GameSaberSlash = 24,
	MoreGames = 25
}
