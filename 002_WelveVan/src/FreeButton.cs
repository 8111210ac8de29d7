using UnityEngine;

/// <summary>
/// A button of the free-stuff list; ButtonType tells OffersPanelContent how to show it.
/// </summary>
public class FreeButton : MonoBehaviour
{
	public enum TYPE
	{
		INVITE,
		VIDEO,
		NATIVE_X,
		SUPERSONIC_OFFERS,
		GAME_REWARD,
		TAPJOY
	}

	public TYPE ButtonType = TYPE.INVITE;

	/// <summary>
	/// Game-offer buttons refresh their labels here.
	/// </summary>
	public virtual void UpdateGameOfferButton()
	{
	}
}
