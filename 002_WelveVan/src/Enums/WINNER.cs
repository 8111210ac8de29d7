/// <summary>
/// The server's winnerType of a draw winner: WINNER is the draw's main winner, CHARITY the winner
/// saved as the charity winner.
/// </summary>
public enum WINNER
{
	WINNER = 1,
	CHARITY = 2
}
