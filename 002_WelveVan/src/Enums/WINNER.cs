/// <summary>
/// The server's winnerType of a draw winner: WINNER is the draw's main winner; a winner of another
/// type is saved as the charity winner.
/// </summary>
public enum WINNER
{
	WINNER = 1
}
