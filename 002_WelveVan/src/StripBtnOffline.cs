/*
 * Button that plays a touch sound and asks the network layer to reconnect when clicked.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof (Button))]
public class StripBtnOffline : MonoBehaviour 
{
    public Button Button;

	void OnEnable() 
	{
		if (Button == null)
			Button = this.GetComponent <Button> ();
		// Clearing listeners first keeps a single handler across repeated enables.
		Button.onClick.RemoveAllListeners ();
		Button.onClick.AddListener (ClickButton);
	}
	
	void OnDisable()
	{
		Button.onClick.RemoveAllListeners ();
    }

	void ClickButton ()
	{
		ForegroundManager.Instance.PlayTouchEffectForwardSound ();
        NetworkCommunication.Instance.Reconnect();
	}
}
