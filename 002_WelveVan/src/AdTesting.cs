/*
 * Builds a fixed list of twelve mediation entries in three type groups, hands it to the AdMediator
 * singleton, then draws IMGUI buttons for banner, interstitial and video calls. Each button press,
 * and the mediator's video-finished event, overwrites one shared debug string shown in a box under
 * the buttons. The event handler is attached in OnEnable and detached in OnDisable.
 */
using System.Collections.Generic;
using UnityEngine;

public class AdTesting : MonoBehaviour 
{
	[SerializeField] public Font MyFont;
	private List<LanlaTix.Mediation> _list;
	private string _debugText;
	private int _fontSize = 20;

	void OnEnable()
	{
		AdMediator.onVideoFinished += VideoFinish;
	}
	void OnDisable()
	{
		// Detaching here keeps the static event from calling this component after it is disabled.
		AdMediator.onVideoFinished -= VideoFinish;
	}

	void VideoFinish()
	{
		_debugText = "Video Finished";
	}

	void Start () 
	{
		_list = new List<LanlaTix.Mediation> ();

		for(int i = 0; i < 4; i++)
		{
			// Every entry gets the same creation text and ecpm of 0.5; only typeId and name differ
			// between entries.
			LanlaTix.Mediation mediation = new LanlaTix.Mediation ();
			mediation.created = "today";
			mediation.ecpm = 0.5f;
			mediation.typeId = "1";

			switch(i)
			{
			case 0:
				mediation.name = "Flurry";
				break;
			case 1:
				mediation.name = "AdMob";
				break;
			case 2:
				mediation.name = "iAd";
				break;
			case 3:
				mediation.name = "RevMob";
				break;
			}

			_list.Add (mediation);
		}

		for(int i = 0; i < 5; i++)
		{
			LanlaTix.Mediation mediation = new LanlaTix.Mediation ();
			mediation.created = "today";
			mediation.ecpm = 0.5f;
			mediation.typeId = "2";

			switch(i)
			{
			case 0:
				mediation.name = "AdRally";
				break;
			case 1:
				mediation.name = "Flurry";
				break;
			case 2:
				mediation.name = "UnityAds";
				break;
			case 3:
				mediation.name = "RevMob";
				break;
			case 4:
				mediation.name = "ChartBoost";
				break;
			}

			_list.Add (mediation);
		}

		for (int i = 0; i < 3; i++)
		{
			LanlaTix.Mediation mediation = new LanlaTix.Mediation ();
			mediation.created = "today";
			mediation.ecpm = 0.5f;
			mediation.typeId = "3";

			switch(i)
			{
			case 0:
				mediation.name = "AdRally";
				break;
			case 1:
				mediation.name = "UnityAds";
				break;
			case 2:
				mediation.name = "Vungle";
				break;
			}

			_list.Add (mediation);
		}

		AdMediator.Instance.Initialize (_list);
		// Clearing right after Initialize leaves _list empty for the rest of the component's life.
		_list.Clear ();

		AudioManager.PlayLoop ("BT Main Menu BGM Loop NORM", SoundType.MUSIC, 1, false, 2.0f);
	}

	void OnGUI()
	{
		if (MyFont != null)
		{
			// The chained assignment applies one font to label, button and box styles, and is
			// skipped when no font is set.
			GUI.skin.label.font = GUI.skin.button.font = GUI.skin.box.font = MyFont;
		}
		GUI.skin.label.fontSize = GUI.skin.button.fontSize = GUI.skin.box.fontSize = _fontSize;
		
		// The area is inset 50 pixels on each side, so a 1024x768 screen gives a 924x668 region.
		GUILayout.BeginArea (new Rect (50, 50, Screen.width - 100, Screen.height - 100));

		if (GUILayout.Button ("Show Banner"))
		{
			_debugText = "Show Banner";
			AdMediator.Instance.ShowBanner ();
		}

		GUILayout.Space (_fontSize);

		if (GUILayout.Button ("Destroy Banner"))
		{
			_debugText = "Destroy Banner";
			AdMediator.Instance.DestroyBanner (false);
		}
		
		GUILayout.Space (_fontSize);

		if (GUILayout.Button ("Show Institial"))
		{
			_debugText = "Show Institial";
			AdMediator.Instance.ShowInterstitial ();
		}
		
		GUILayout.Space (_fontSize);

		if (GUILayout.Button ("Show Video"))
		{
			_debugText = "Show Video";
			// This call and the rewarded one below differ only in the argument: 0 here, 1000
			// there.
			AdMediator.Instance.ShowVideo (0);
		}

		GUILayout.Space (_fontSize);

		if (GUILayout.Button ("Show Video With Reward"))
		{
			_debugText = "Show Video With Reward";
			AdMediator.Instance.ShowVideo (1000);
		}
		
		GUILayout.Space (_fontSize * 2);
		
		GUILayout.Box ("Debug Text: "+_debugText);

		GUILayout.EndArea ();
	}
}
