/*
 * Shows a test screen of IMGUI buttons in a three-column grid, each calling the TwitterSNS
 * singleton. The buttons post a message with or without a link, post a screenshot, post a
 * downloaded image, follow an account, log in, log out, and log whether a user is logged in.
 * Pressing Escape quits the application.
 */
using UnityEngine;

public class TwitterSNSTest : MonoBehaviour {
	
	/// <summary>
	/// Four 10-pixel gaps (left edge, two between buttons, right edge) total 40. The remaining
	/// width of the shorter screen side is split across three columns, so a 640-pixel side gives
	/// (640 - 40) / 3 = 200.
	/// </summary>
	private float _buttonWidth = (Mathf.Min(Screen.height, Screen.width) - 40.0f) / 3.0f;
	private float _buttonHeight = 60.0f;
	
	void OnGUI() {
		if (GUI.Button(new Rect( 10.0f,
		                         10.0f,
		                         _buttonWidth,
		                         _buttonHeight), 
		               "Post Message\n(Without Link)")) {
			// Appending Random.value makes each posted text differ.
			TwitterSNS.Instance().PostMessage("This is a test message. (TEST MSGID: " + Random.value + ")");
		}
		
		// The second column starts after the first button plus two gaps, and the third at 30 + 2 ×
		// width, so the last right edge is 30 + 3 × width.
		if (GUI.Button(new Rect( 20.0f + _buttonWidth,
			                     10.0f,
			                     _buttonWidth,
			                     _buttonHeight), 
		               "Post Message\n(With Link)")) {
			TwitterSNS.Instance().PostMessage("Cool unity3d plugins here. (TEST MSGID: " + Random.value + ")", "http://www.plugin-vendor.example");
		}
		
		if (GUI.Button(new Rect( 30.0f + 2.0f * _buttonWidth,
			                     10.0f,
			                     _buttonWidth,
			                     _buttonHeight), 
		               "Post ScreenShot")) {
			TwitterSNS.Instance().PostScreenShot("ScreenShot Description");
		}
		
		// Rows sit at y 10, 80 and 150: a 60-pixel height plus a 10-pixel gap.
		if (GUI.Button(new Rect( 10.0f,
			                     80.0f,
			                     _buttonWidth,
			                     _buttonHeight), 
		               "Post Image")) {
			// The image is posted from a coroutine because the download must finish first.
			StartCoroutine(LoadImageFromWeb("http://www.plugin-vendor.example/img/app-icon.png"));
		}
		
		if (GUI.Button(new Rect( 20.0f + _buttonWidth,
			                     80.0f,
			                     _buttonWidth,
			                     _buttonHeight), 
		               "Follow User")) {
			TwitterSNS.Instance().FollowUser("sampleaccount");
		}
		
		if (GUI.Button(new Rect( 30.0f + 2.0f * _buttonWidth,
			                     80.0f,
			                     _buttonWidth,
			                     _buttonHeight), 
		               "Login")) {
			TwitterSNS.Instance().Login();
		}

		if (GUI.Button(new Rect( 10.0f,
			                     150.0f,
			                     _buttonWidth,
			                     _buttonHeight), 
		               "Logout")) {
			TwitterSNS.Instance().Logout();
		}
		
		if (GUI.Button(new Rect( 20.0f + _buttonWidth,
			                     150.0f,
			                     _buttonWidth,
			                     _buttonHeight), 
		               "Is User Logged In?")) {
			Debug.Log("TwitterSNS.Instance().IsUserLoggedIn(): " + TwitterSNS.Instance().IsUserLoggedIn());
		}
	}
	
	void Update() {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			Application.Quit();
		}
	}
	
	/// <summary>
	/// Yields on the WWW request until the download ends, then passes the raw bytes to PostImage.
	/// </summary>
	System.Collections.IEnumerator LoadImageFromWeb(string url) {
		WWW www = new WWW(url);
		
		yield return www;
		
		byte[] imgBytes = www.bytes;
		
		TwitterSNS.Instance().PostImage(imgBytes, "Image description");
	}
}
