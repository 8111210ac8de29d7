/*
 * Polls connectivity from a singleton that survives scene loads, and shows or hides the
 * no-connection alerts on the online strip panel. Update counts a timer down and, only in the main
 * scene, calls CheckConnection, which asks NetworkCommunication for a check and restarts the
 * timer. The answer arrives in isConnectedCallback, which also runs after the application pauses
 * or resumes. The callback updates the alerts, moves the ticket lock beside the ticket text, and
 * stores the result in _connected, which Update reads to poll faster while offline.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
public class NetworkListener : MonoBehaviour {
	
    /// <summary>
    /// Cached instance, found or created by Instance on first access.
    /// </summary>
    static NetworkListener _instance;
    /// <summary>
    /// Seconds until the next poll; reset to networkCheckInterval after each request and after each
    /// answer.
    /// </summary>
    float _nextListen;
    bool _connected = true;
    /// <summary>
    /// Ticket text length the lock was last positioned for, so the layout is redone only when that
    /// length changes.
    /// </summary>
    int _ticketTextLength;

    float networkCheckInterval = 10f;

    /// <summary>
    /// Lazy lookup: reuses a component already in the scene, otherwise creates a new GameObject
    /// carrying one.
    /// </summary>
    public static NetworkListener Instance {
		
        get {
			
            if(_instance == null) {
				
                _instance = FindObjectOfType(typeof(NetworkListener)) as NetworkListener;
			
                if(_instance == null) {
					
                    _instance = new GameObject("NetworkListener").AddComponent<NetworkListener>();
                }
            }

            return _instance;
        }
    }

    public bool Connected {
        get { return _connected; }
    }

    void Awake() {
		
        // The timer starts at the full interval, so the CheckConnection call below sends nothing;
        // the first poll happens only once Update runs the timer out.
        _connected = true;
        _nextListen = networkCheckInterval;
        DontDestroyOnLoad(gameObject);
		
        CheckConnection();

        if(ForegroundManager.Instance.stripPanel.Online != null)
        {
            ForegroundManager.Instance.stripPanel.Online.noConnectionAlert1.SetActive(false);
            ForegroundManager.Instance.stripPanel.Online.noConnectionAlert2.SetActive(false);
            ForegroundManager.Instance.stripPanel.Online.ticketLock.SetActive(false);
        }
    }

    void Update() {
		
        _nextListen -= Time.deltaTime;
        // While offline the timer is capped at 1 second and decremented twice per frame, so checks
        // repeat about every half second instead of every 10.
        if(!_connected)
        {
            if(_nextListen > 1f)
            {
                _nextListen = 1f;
            }
            _nextListen -= Time.deltaTime;
        }

        // Polling runs only in the main scene; SINGLE_GAME_PLATFORM decides which scene manager is
        // asked.
        if((Constants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene == SCENE.MAIN) || 
        ( !Constants.SINGLE_GAME_PLATFORM && SceneManager.Instance.currentScene == SCENE.MAIN))
        {
            if(_nextListen <= 0f) {
                CheckConnection();
            }
        }
    }

    void OnApplicationPause(bool pause)
    {
        // The pause flag is ignored, so a check is sent on both pause and resume.
        NetworkCommunication.Instance.CheckConnectionWithCallbackAndReturn( isConnectedCallback, 1f );
    }

    public void CheckConnection() {
		
        // Has no effect until the timer has run out.
        if(_nextListen <= 0f) {
			
            NetworkCommunication.Instance.CheckConnectionWithCallbackAndReturn(
                isConnectedCallback,
                1f
            );
            _nextListen = networkCheckInterval;            
        }
    }
	
    void isConnectedCallback(bool isConnect) {
		
        _nextListen = networkCheckInterval;

        PlatformDebugConsole.Print("isConnectedCallback Setting _connected to " + isConnect);

        //if not connected, possibly lagging network? see if we are we offline at this time
        if(!isConnect && NetworkCommunication.Instance.isOnline)
        {
            // A failed check is overridden while NetworkCommunication still reports isOnline, so
            // the alert appears only when both say offline.
            isConnect = true;
        }

        // Alerts are touched only in the main or game scene; elsewhere only _connected changes.
        bool displayWarning = false;
        if(Constants.SINGLE_GAME_PLATFORM)
        {
            displayWarning = (
                PlatformPanelManager.Instance.currentScene == SCENE.MAIN ||
                PlatformPanelManager.Instance.currentScene == SCENE.GAME);
        }
        else
        {
            displayWarning = (
                SceneManager.Instance.currentScene == SCENE.MAIN ||
                SceneManager.Instance.currentScene == SCENE.GAME);
        }
        if(displayWarning) {
            if(isConnect == false) {
                // Display a warning to users if they cannot access online functionality
                if(ForegroundManager.Instance.stripPanel.Online != null) {
                    // Alerts are switched on once per outage, while the lock position below is
                    // recalculated on each answer where the text length differs.
                    if(!ForegroundManager.Instance.stripPanel.Online.noConnectionAlert1.activeInHierarchy) {
                        ForegroundManager.Instance.stripPanel.Online.noConnectionAlert1.SetActive(true);
                        ForegroundManager.Instance.stripPanel.Online.noConnectionAlert2.SetActive(true);
                        ForegroundManager.Instance.stripPanel.Online.ticketLock.SetActive(true);
                    }

                    if(_ticketTextLength != ForegroundManager.Instance.stripPanel.Online.ticketSize.text.Length)
                    {
                        RectTransform desiT = ForegroundManager.Instance.stripPanel.Online.ticketSize.GetComponent<RectTransform>();
                        if(desiT != null)
                        {
                            RectTransform lockT = ForegroundManager.Instance.stripPanel.Online.ticketLock.GetComponent<RectTransform>();
                            if(lockT != null)
                            {
                                int fontSize = ForegroundManager.Instance.stripPanel.Online.ticketSize.fontSize;
                                float sizeMulti = .625f;
                                string ticketS = ForegroundManager.Instance.stripPanel.Online.ticketSize.text;
                                // Width estimate: each character counts as 0.625 of the font size,
                                // '1' and ',' as half that, plus a lead of 1.2 widths; with font
                                // size 40 and text "1,250" that gives 30 + 12.5 + 12.5 + 25 + 25 +
                                // 25 = 130.
                                float loc = fontSize * sizeMulti * 1.2f;
                                _ticketTextLength = ticketS.Length;
                                for(int i=0; i<ticketS.Length; i++)
                                {
                                    if(!ticketS[i].Equals(string.Empty))
                                    {
                                        if(ticketS[i].ToString().IndexOf("1") != -1 || ticketS[i].ToString().IndexOf(",") != -1)
                                        {
  											loc += (fontSize * sizeMulti * .5f);
                                        }
                                        else
                                        {
                                            loc += fontSize * sizeMulti;
                                        }
                                    }
                                }

                                // The cap keeps the lock no further left than x = -330 for long
                                // texts.
                                if(loc > 330)
                                {
                                    loc = 330;
                                }
                                // Only x moves, to the left of the anchor by the estimated width;
                                // y is kept.
                                lockT.anchoredPosition = new Vector2(-1 * loc, lockT.anchoredPosition.y);
                            }
                        }
                    }
                }
            } else {
                // Make sure the warning is hidden if access has been re-established
                if(ForegroundManager.Instance.stripPanel.Online != null &&
                    ForegroundManager.Instance.stripPanel.Online.noConnectionAlert1.activeInHierarchy) {
                    ForegroundManager.Instance.stripPanel.Online.noConnectionAlert1.SetActive(false);
                    ForegroundManager.Instance.stripPanel.Online.noConnectionAlert2.SetActive(false);
                    ForegroundManager.Instance.stripPanel.Online.ticketLock.SetActive(false);
                }
            }
        }

        // Stores the possibly overridden result, which Update uses to choose the fast polling
        // rate.
        _connected = isConnect;
    }
}
