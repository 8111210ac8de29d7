// Stands in for the Appstore Handler plug-in: logs the app id and opens no store page.
using UnityEngine;

public class AppstoreHandler : MonoBehaviour
{
	public void openAppInStore(string appId)
	{
		Debug.Log("AppstoreHandler: openAppInStore " + appId);
	}
}
