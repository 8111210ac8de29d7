/*
 * Binds character records to the PlayerButton toggles under a ToggleGroup and wires the info
 * button to a popup. Awake loads the character JSON from Resources only when PlayerProfile has
 * none yet, caching it there so later instances reuse it. Start pairs each button with a record
 * and its sprites. After half a second it opens the character info popup, but only on the first
 * run as tracked by a PlayerPrefs flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine.UI;
using TALNETRO;

public class LoadCharacterData : MonoBehaviour 
{
	public ToggleGroup Content;
	public Sprite[] CharacterIcons;
    public Sprite[] CharacterUnlockedIcons;
    public Button playerInfoButton;

    private PlayerButton[] _playerButtons;
	private CharacterData[] _charactersData;
    private bool _hasShowedInfo;

    void OnEnable()
    {
        // Clearing before adding keeps exactly one listener however often the object is enabled.
        playerInfoButton.onClick.RemoveAllListeners();
        playerInfoButton.onClick.AddListener(ClickPlayerInfo);
    }

    void OnDisable()
    {
        playerInfoButton.onClick.RemoveAllListeners();
    }

    void ClickPlayerInfo()
    {
        ForegroundManager.Instance.PlayTouchEffectForwardSound();
        ForegroundManager.Instance.OpenStaticPopup(POPUP.CHARACTER_INFO, null);
    }

	void Awake()
	{
        if(Content == null)
            Content = gameObject.GetComponentInChildren<ToggleGroup>();

        // The true argument includes inactive buttons, so hidden toggles still get data.
        _playerButtons = Content.GetComponentsInChildren<PlayerButton>(true);

        if (PlayerProfile.characterData == null)
        {
            TextAsset textAsset = (TextAsset)Resources.Load("TALNETRO/Data/character");
            PlayerProfile.characterData = JsonConvert.DeserializeObject<CharacterData[]>(textAsset.text);
		}

        _charactersData = PlayerProfile.characterData;
        
	}

    IEnumerator Start()
    {
        while (_playerButtons == null || _playerButtons.Length == 0)
            yield return new WaitForEndOfFrame();

        // Button i takes record i, so the order of the buttons in the hierarchy must match the
        // order of the JSON array.
        for (int i = 0; i < _playerButtons.Length; i++)
        {
            _playerButtons[i].Initialize(_charactersData[i], GetIcon(_charactersData[i].icon), GetUnlockedIcon(_charactersData[i].unlockIcon));
        }
        yield return new WaitForSeconds(0.5f);
        _hasShowedInfo = PlayerPrefs.GetInt("BigTimeShowedPlayerInfo", 0) == 1? true : false;
        if (!_hasShowedInfo)
        {
            // The flag is stored before the popup opens, so the popup is shown once even if the
            // session ends while it is open.
            PlayerPrefs.SetInt("BigTimeShowedPlayerInfo", 1);
            ForegroundManager.Instance.OpenStaticPopup( POPUP.CHARACTER_INFO, null );
        }
    }

	/// <summary>
	/// Matches by sprite asset name and returns the first hit, or null when no sprite has that
	/// name.
	/// </summary>
	Sprite GetIcon(string name)
	{
		for(int i =0; i < CharacterIcons.Length; i++)
		{
			if(CharacterIcons[i].name == name)
			{
				return CharacterIcons[i];
			}
		}
		return null;
	}

    Sprite GetUnlockedIcon(string name)
    {
        for (int i = 0; i < CharacterUnlockedIcons.Length; i++)
        {
            if (CharacterUnlockedIcons[i].name == name)
            {
                return CharacterUnlockedIcons[i];
            }
        }
        return null;
    }
}
