/*
 * Runs a persistent overlay singleton that owns the UI canvas parts (in-game bar, strip panel,
 * loader, popup) and a separate particle camera holding pooled touch rings and flying tickets.
 * Instance finds, loads or creates the object, and Init runs from both Awake and Instance but only
 * fills references that are still missing, so repeated calls are harmless. Effects convert screen
 * positions to world positions through the particle camera and take the first inactive pooled
 * object. Popup openers share the _isShow flag. The level-up chain started by CheckUnlockedGame
 * passes through character and booster checks, then calls the caller's stored callback once.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using TALNETRO;
using System.Collections.Generic;

/*
ForegroundManager
load foreground and manage UI
forground got Canvas component
 */

public class ForegroundManager : MonoBehaviour {
    //-------------------------constant-----------------------------------//
    public const int MAX_TOUCH = 10;
    /// <summary>
    /// Pool sizes: at most ten touch rings and ten flying tickets exist at once. When all ten
    /// tickets are active, each further source point in a ticket flight finds no ticket and is
    /// counted as done at once.
    /// </summary>
    public const int MAX_FLY = 10;

    //--------------------------component---------------------------------//
    Camera _canvasCamera;
    /// <summary>
    /// Kept as a GameObject rather than a Camera, so every conversion fetches the Camera component
    /// with GetComponent. All effect objects are parented under it. It stays null when the
    /// ParticleCamera prefab cannot be loaded, and then both pools stay null too.
    /// </summary>
    GameObject _particleCamera;
    /// <summary>
    /// Parent for popups built at runtime, taken from the first Canvas under this object; it stays
    /// null if there is none.
    /// </summary>
    Transform _canvasTransform;
    /// <summary>
    /// Init never leaves _ingameUI or _stripPanel null, because FindOrAddPart builds bare ones;
    /// _loading and _popup can stay null, so most methods that use them check first.
    /// </summary>
    InGameUI _ingameUI;
    StripPanel _stripPanel;
    Loading _loading;
    Popup _popup;

    bool _isInit = false;
    /// <summary>
    /// Set by the popup and tutorial openers while something is shown. OpenFirstTutorial and
    /// OpenTabulatingTicket do nothing while it is true. It is cleared by the close callbacks set
    /// up here, by the early-exit paths, or from outside through isPopupShow.
    /// </summary>
    bool _isShow;
    /// <summary>
    /// Mirrors the loader only when _loading exists; without a loader, ShowLoader and HideLoader
    /// leave it false.
    /// </summary>
    bool _isLoading;

    /// <summary>
    /// Highlight particles made on demand by WaitForPanelReady, reused on later tutorial steps, and
    /// destroyed only by CleanupFirstTutorialParticle.
    /// </summary>
    AutoActiveParticle _tutorialParticle_Circle;
    AutoActiveParticle _tutorialParticle_Rect;
    /// <summary>
    /// Sparkle owned by TutorialParticle: created on open, then destroyed and nulled on close.
    /// </summary>
    AutoActiveParticle _tutorialParticle;
    /// <summary>
    /// The three ticket bursts are matched by exact child name in the ParticleCamera prefab; any
    /// name that is not found leaves its field null.
    /// </summary>
    AutoActiveParticle _ticketParticleTop;
    AutoActiveParticle _ticketParticleScore;
    AutoActiveParticle _ticketParticleBank;
    /// <summary>
    /// A slot counts as free while its GameObject is inactive, so a ring is reused only after
    /// something has deactivated it.
    /// </summary>
    AutoActiveParticle[] _touchParticlesPool;
    /// <summary>
    /// Picked the same way as the touch rings, by the first-inactive scan in GetFlyingTicket.
    /// </summary>
    FlyingTicket[] _flyingTickets;

    //-------------------------static-------------------------------------//
    static ForegroundManager _instance;
    /// <summary>
    /// Caller's callback carried from CheckUnlockedGame to the end of AwardBooster, where it is
    /// invoked once and cleared. Calling CheckUnlockedGame again before that point replaces it.
    /// </summary>
    Action _callbackLevelUp;

    /// <summary>
    /// Lookup order: the cached field, then any ForegroundManager in the loaded scenes, then the
    /// Foreground prefab, then a bare GameObject with the component added. Only the last two paths
    /// call Init here. Unity runs Awake during Instantiate and AddComponent on an active object, so
    /// Init usually runs twice on those paths; its null guards make the second run add nothing.
    /// </summary>
    public static ForegroundManager Instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType(typeof(ForegroundManager)) as ForegroundManager;
                if (_instance == null) {
                    var instanceObj = Resources.Load<GameObject>("TALNETRO/UI/Foreground");
                    _instance = instanceObj != null ? Instantiate(instanceObj).GetComponent<ForegroundManager>() : new GameObject().AddComponent<ForegroundManager>();
                    _instance.name = "Foreground";
                    _instance.Init();
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// Lets other code read or reset the shared popup flag; the Popup-based openers set it but
    /// nothing in this class clears it for them.
    /// </summary>
    public bool isPopupShow {
        set {
            _isShow = value;
        }
        get {
            return _isShow;
        }
    }

    public bool isLoading {
        get {
            return _isLoading;
        }
    }

    public StripPanel stripPanel {
        get { return _stripPanel; }
    }

    public InGameUI ingameUI {
        get { return _ingameUI; }
    }

    public AutoActiveParticle ticketParticleTop {
        get { return _ticketParticleTop; }
    }

    public AutoActiveParticle ticketParticleScore {
        get { return _ticketParticleScore; }
    }

    public AutoActiveParticle ticketParticleBank {
        get { return _ticketParticleBank; }
    }

    //-------------------------public methods-----------------------------//

    public Vector3 GetScreenPosFromParticleCamera(Vector3 pos) {
        // Precondition: the particle camera must already exist, which CreateTouchParticle ensures
        // only when its prefab loads.
        Vector3 screenPos = _particleCamera.GetComponent<Camera>().WorldToScreenPoint(pos);
        return screenPos;
    }

    /// <summary>
    /// Awake fills the references, then marks this object and its children to survive scene loads.
    /// The particle camera is a separate root object, so this call does not cover it.
    /// </summary>
    void Awake() {
        Init();
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Everything sits inside the null check, so later Init calls skip the method once a particle
    /// camera exists. If the prefab is missing, it returns early and leaves both pools and the
    /// ticket bursts null; the pool lookups then return null.
    /// </summary>
    void CreateTouchParticle() {
        if (_particleCamera == null) {
            var instanceObj = Resources.Load<GameObject>("TALNETRO/UI/ParticleCamera");
            if (instanceObj == null) return;
            _particleCamera = Instantiate(instanceObj);
            _particleCamera.name = "ParticleCamera";
            // The camera is placed at z -100, and pooled children sit at local z 50 under it.
            _particleCamera.transform.position = new Vector3(0f, 0f, -100f);

            // Includes inactive children, so bursts that start disabled are still found. Names
            // must match exactly, and a later child with the same name overwrites an earlier
            // match.
            AutoActiveParticle[] childParticles = _particleCamera.GetComponentsInChildren<AutoActiveParticle>(true);
            for (int i = 0; i < childParticles.Length; i++) {
                if (childParticles[i].name == "Ticket_Aquired_Burst_Top") {
                    _ticketParticleTop = childParticles[i];
                } else if (childParticles[i].name == "Ticket_Aquired_Burst_Ring") {
                    _ticketParticleScore = childParticles[i];
                } else if (childParticles[i].name == "Ticket_Aquired_Burst_Bank") {
                    _ticketParticleBank = childParticles[i];
                }
            }

            var touchObj = Resources.Load<GameObject>("TALNETRO/Particle/Touch_Ring");
            _touchParticlesPool = new AutoActiveParticle[MAX_TOUCH];
            // Each ring is rotated -90 on X and parked at local z 50. PlayTouchEffectAtPosition
            // later moves only x and y, so this depth is kept.
            for (int i = 0; i < MAX_TOUCH; i++) {
                var particle = Instantiate(touchObj);
                particle.name = "Touch" + i.ToString();
                particle.transform.SetParent(_particleCamera.transform);
                particle.transform.localPosition = new Vector3(0, 0, 50);
                particle.transform.localEulerAngles = new Vector3(-90, 0, 0);
                _touchParticlesPool[i] = particle.GetComponent<AutoActiveParticle>();
            }

            var flyingTicketObj = Resources.Load<GameObject>("TALNETRO/Particle/FlyingTicket");
            _flyingTickets = new FlyingTicket[MAX_FLY];
            // Tickets are parked at local z 50 with no rotation, unlike the rings.
            for (int i = 0; i < MAX_FLY; i++) {
                var particle = Instantiate(flyingTicketObj);
                particle.name = "FlyingTicket" + i.ToString();
                particle.transform.SetParent(_particleCamera.transform);
                particle.transform.localPosition = new Vector3(0, 0, 50);
                particle.transform.localEulerAngles = new Vector3(0, 0, 0);
                _flyingTickets[i] = particle.GetComponent<FlyingTicket>();
            }
        }
    }

    //-------------------------public methods-----------------------------//

    public void Init() {
        // Every step below is guarded by a null check, so Init can be called any number of times
        // and only fills what is still missing.
        if (!_isInit) {
            _isInit = true;
        }

        if (_canvasTransform == null) {
            // Takes the first Canvas found, including inactive ones.
            Canvas canvasComponent = GetComponentInChildren<Canvas>(true);
            if (canvasComponent != null) {
                // The canvas camera is taken from the Canvas only when none is set yet.
                // WaitForPanelReady converts masked element positions through it.
                if (_canvasCamera == null) {
                    _canvasCamera = canvasComponent.worldCamera;
                }
                _canvasTransform = canvasComponent.transform;
            }
        }

        if (_ingameUI == null) {
            _ingameUI = FindOrAddPart<InGameUI>();
        }

        if (_stripPanel == null) {
            _stripPanel = FindOrAddPart<StripPanel>();
        }

        // _loading and _popup are optional: if those children are missing, these fields stay null
        // and most loader and popup methods do nothing.
        if (_loading == null) {
            _loading = GetComponentInChildren<Loading>(true);
        }

        if (_popup == null) {
            _popup = GetComponentInChildren<Popup>(true);
        }

        CreateTouchParticle();
    }

    // Callers use the strip and the in-game bar without a null check, so an overlay without them
    // gets bare ones.
    T FindOrAddPart<T>() where T : Component {
        T part = GetComponentInChildren<T>(true);
        if (part == null) {
            // The new object is named after the type and parented to this one, so a later
            // GetComponentInChildren finds it and a repeated Init does not create a second one.
            part = new GameObject(typeof(T).Name).AddComponent<T>();
            part.transform.SetParent(transform);
        }
        return part;
    }

    /// <summary>
    /// On open, the sparkle is created once under the particle camera at local (0, 0.75, 50), and
    /// the first AutoActiveParticle inside it is taken, including inactive ones; later opens only
    /// re-enable it. On close, it is stopped and destroyed, so the next open loads the prefab
    /// again; closing when none exists does nothing.
    /// </summary>
    public void TutorialParticle(bool isOpen) {
        Debug.Log("_tutorialParticle = "+_tutorialParticle);
        if (isOpen) {
            if (_tutorialParticle == null) {
                var tutorialPart = Resources.Load<GameObject>("TALNETRO/Particle/Tutorial_Sparkle");
                var newPart = Instantiate(tutorialPart);
                newPart.transform.SetParent(_particleCamera.transform);
                newPart.transform.localPosition = new Vector3(0, 0.75f, 50);
                newPart.transform.localEulerAngles = new Vector3(-90, 0, 0);
                _tutorialParticle = newPart.GetComponentsInChildren<AutoActiveParticle>(true)[0];
                _tutorialParticle.ToggleParticle(true);
            } else {
                _tutorialParticle.ToggleParticle(true);
            }
        } else {
            if (_tutorialParticle != null) {
                _tutorialParticle.ToggleParticle(false);
                Destroy(_tutorialParticle.gameObject);
                _tutorialParticle = null;
            }
        }
    }

    /// <summary>
    /// Launches one ticket per screen point toward screenTo and calls callback once after all of
    /// them finish. countDown starts at the number of points and drops once per finished ticket and
    /// once per point that found no free ticket. Example: three points and two free tickets give 3
    /// to 2 for the missing one, then 1 and 0 as the two flights end, which fires callback. With an
    /// empty array countDown starts at zero and callback is never called.
    /// </summary>
    public void PlayFlyTicket(Vector3[] screenFrom, Vector3 screenTo, float delayIncrease = 0.0f, Action callback = null) {
        bool isFromCurrency = false;

        // isFromCurrency is true only for two or more sources, and it is passed to every Play
        // call.
        if (screenFrom.Length > 1) {
            isFromCurrency = true;
        }

        int countDown = screenFrom.Length;

        for (int i = 0; i < screenFrom.Length; i++) {
            FlyingTicket particle = GetFlyingTicket();
            if (particle != null) {
                // Staggers the starts: with delayIncrease 0.1, three tickets start after 0, 0.1
                // and 0.2 seconds.
                float delay = i * delayIncrease;
                // Screen points become world points through the particle camera, with the screen
                // point's z used as the distance from the camera. z is then forced to 50 whatever
                // depth the input carried.
                Vector3 posFrom = _particleCamera.GetComponent<Camera>().ScreenToWorldPoint(screenFrom[i]);
                posFrom.z = 50;
                Vector3 posTo = _particleCamera.GetComponent<Camera>().ScreenToWorldPoint(screenTo);
                posTo.z = 50;
                // Every ticket's closure decrements the same captured countDown variable, so the
                // last flight to end is the one that fires callback.
                particle.Play(posFrom, posTo, i, () => {
                    countDown--;
                    if(countDown == 0 && callback != null) {
                        callback();
                    }
                }, isFromCurrency, true, delay);
            } else {
                // No free ticket: this point is counted as done at once. If it was the last one
                // outstanding, callback runs here and the loop stops.
                countDown--;
                if (countDown == 0) {
                    if(callback != null) {
                        callback();
                    }
                    break;
                }                
            }
        }

    }

    /// <summary>
    /// Flies one ticket from a fixed world point to the bank's screen position. The start point is
    /// the same one PlayFlyTicketToStripBar uses as its target. When no ticket is free, nothing
    /// plays and callback is not called.
    /// </summary>
    public void PlayFlyTicketToBank(Vector3 bankPositions, Action callback = null) {
        FlyingTicket particle = GetFlyingTicket();
        if (particle != null) {
            Vector3 posFrom = new Vector3(-5.01f, 8.125f, 50f);
            Vector3 posTo = _particleCamera.GetComponent<Camera>().ScreenToWorldPoint(bankPositions);
            posTo.z = 50;
            particle.Play(posFrom, posTo, 0, () => {
                if (callback != null) {
                    callback();
                }
            }, false, true, 0f);          
        }
    }

    /// <summary>
    /// Each screen point flies to the fixed world point that PlayFlyTicketToBank starts from, with
    /// no stagger. callback fires once through the same shared countdown as the first
    /// PlayFlyTicket, and points that find no ticket count as done immediately.
    /// </summary>
    public void PlayFlyTicketToStripBar(Vector3[] fromPositions, Action callback = null) {
        bool isFromCurrency = false;

        if (fromPositions.Length > 1) {
            isFromCurrency = true;
        }

        int countDown = fromPositions.Length;
        for (int i = 0; i < fromPositions.Length; i++) {
            FlyingTicket particle = GetFlyingTicket();
            if (particle != null) {
                Vector3 posFrom = _particleCamera.GetComponent<Camera>().ScreenToWorldPoint(fromPositions[i]);
                posFrom.z = 50;
                Vector3 posTo = new Vector3(-5.01f, 8.125f, 50f);
                particle.Play(posFrom, posTo, i, () => {
                    countDown--;
                    if (countDown == 0 && callback != null) {
                        callback();
                    }
                }, isFromCurrency, true, 0f);
            } else {
                countDown--;
                if (countDown == 0 && callback != null) {
                    callback();
                }
            }
        }
    }

    /// <summary>
    /// Uses the same countdown as PlayFlyTicketToStripBar, but flies toward a different fixed world
    /// point and passes false as the sixth Play argument, where the other flights pass true.
    /// </summary>
    public void PlayFlyTicket(Vector3[] fromPositions, Action callback = null) {
        bool isFromCurrency = false;

        if (fromPositions.Length > 1) {
            isFromCurrency = true;
        }

        int countDown = fromPositions.Length;
        for (int i = 0; i < fromPositions.Length; i++) {
            FlyingTicket particle = GetFlyingTicket();
            if (particle != null) {
                Vector3 posFrom = _particleCamera.GetComponent<Camera>().ScreenToWorldPoint(fromPositions[i]);
                posFrom.z = 50;

                //--------------------calculate Pos TO --------------------//
                Vector3 posTo = new Vector3(-4.89f, 8.8f, 50f);
                particle.Play(posFrom, posTo, i, () => {
                    countDown--;
                    if (countDown == 0 && callback != null) {
                        callback();
                    }
                }, isFromCurrency, false, 0f);
            } else {
                countDown--;
                if (countDown == 0 && callback != null) {
                    callback();
                }
            }
        }
    }

    /// <summary>
    /// Returns the first ticket whose GameObject is inactive, scanning in index order. It returns
    /// null when the pool was never built or when all MAX_FLY tickets are active. The null test
    /// sits in the loop condition, so a missing pool ends the scan before any indexing.
    /// </summary>
    private FlyingTicket GetFlyingTicket() {
        for (int i = 0; _flyingTickets != null && i < MAX_FLY; i++) {
            if (!_flyingTickets[i].gameObject.activeSelf) {
                return _flyingTickets[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Same first-inactive scan, over the touch ring pool.
    /// </summary>
    private AutoActiveParticle GetParticle() {
        for (int i = 0; _touchParticlesPool != null && i < MAX_TOUCH; i++) {
            if (!_touchParticlesPool[i].gameObject.activeSelf) {
                return _touchParticlesPool[i];
            }
        }
        return null;
    }

    public void PlayTouchEffectForwardSound() {
        AudioManager.Play("Audio/SFX/Shell/dash click forward sfx", SoundType.SFX, 1f);
    }

    public void PlayTouchEffectBackwardSound() {
        AudioManager.Play("Audio/SFX/Shell/dash click backwards sfx", SoundType.SFX, 1f);
    }

    /// <summary>
    /// Converts the touch's screen point through the particle camera and moves a free ring there,
    /// keeping the ring's own z so it stays at its pooled depth. When every ring is active, the
    /// touch shows nothing.
    /// </summary>
    public void PlayTouchEffectAtPosition(Vector3 touchPosition) {
        AutoActiveParticle particle = GetParticle();
        if (particle != null) {
            Vector3 pos = _particleCamera.GetComponent<Camera>().ScreenToWorldPoint(touchPosition);
            particle.transform.position = new Vector3(pos.x, pos.y, particle.transform.position.z);
            particle.ToggleParticle(true);
        }
    }



    /// <summary>
    /// A null soundPath skips the audio. Any other value, including the default empty string, is
    /// passed to AudioManager.Play at full volume.
    /// </summary>
    public void PlayTouchEffectWithSound(Vector3 touchPosition, string soundPath = "", SoundType type = SoundType.SFX) {
        PlayTouchEffectAtPosition(touchPosition);
        if (soundPath != null) {
            AudioManager.Play(soundPath, type, 1.0f);
        }
    }

    /// <summary>
    /// Only active rings get CleanupParticle; inactive ones are already free for reuse.
    /// </summary>
    public void StopAllTouchEffect() {
        for (int i = 0; _touchParticlesPool != null && i < MAX_TOUCH; i++) {
            if (_touchParticlesPool[i].gameObject.activeSelf) {
                _touchParticlesPool[i].CleanupParticle();
            }
        }
    }

    /// <summary>
    /// Forwards to the strip panel and does nothing when it is absent.
    /// </summary>
    public void UpdateConnection(bool isConnect) {
        if (_stripPanel != null)
            _stripPanel.UpdateConnection(isConnect);
    }

    /// <summary>
    /// Returns exactly what SkipTransactions returns.
    /// </summary>
    public bool IsSkipAddCredit() {
        return SkipTransactions();
    }

    /// <summary>
    /// Returns true inside time windows around a draw. Two sources are checked in order: the
    /// scheduled draw date, used only when its year differs from DEFAULT_DRAW_DATE_YEAR, and then
    /// the TIME_TO_DRAW countdown. The first window that matches returns true, and each outcome is
    /// printed to PlatformDebugConsole.
    /// </summary>
    public bool SkipTransactions() {
        if (Constants.SCHEDULED_DRAW_DATE.Year != Constants.DEFAULT_DRAW_DATE_YEAR) {
            PlatformDebugConsole.Print("checking draw time with Constants.SCHEDULED_DRAW_DATE " + Constants.SCHEDULED_DRAW_DATE);
            // secondsLeft is positive before the scheduled time and negative after it, measured
            // against UTC now. Example with TIME_SKIP_ADD_CREDIT 300 and
            // TIME_SKIP_ADD_CREDIT_ANNOUCEMENT 600: 120 s before the draw skips, and 400 s after
            // it skips. 700 s after it, or 500 s before it, falls through to the countdown checks.
            double secondsLeft = (Constants.SCHEDULED_DRAW_DATE - DateTime.UtcNow).TotalSeconds;
            if (secondsLeft >= 0 && secondsLeft <= Constants.TIME_SKIP_ADD_CREDIT) {
                PlatformDebugConsole.Print("skipping transactions because secondsLeft " + secondsLeft + " <= Constants.TIME_SKIP_ADD_CREDIT " + Constants.TIME_SKIP_ADD_CREDIT);
                return true;
            } else if (secondsLeft < 0 && secondsLeft >= -Constants.TIME_SKIP_ADD_CREDIT_ANNOUCEMENT) {
                PlatformDebugConsole.Print("skipping transactions because secondsLeft " + secondsLeft + " >= -Constants.TIME_SKIP_ADD_CREDIT_ANNOUCEMENT " + -Constants.TIME_SKIP_ADD_CREDIT_ANNOUCEMENT);
                return true;
            }
        }

        // Countdown check: it skips while 0 < timeLeftInSeconds <= TIME_SKIP_ADD_CREDIT, so
        // exactly zero does not count. Otherwise it skips while the announcement countdown is
        // positive and at least 3600 minus the announcement window. With a window of 600 the
        // threshold is 3000, so 3200 skips and 2900 does not.
        if (Constants.TIME_TO_DRAW.timeLeftInSeconds > 0 && Constants.TIME_TO_DRAW.timeLeftInSeconds <= Constants.TIME_SKIP_ADD_CREDIT) {
            PlatformDebugConsole.Print("skipping transactions timeLeftInSeconds " + Constants.TIME_TO_DRAW.timeLeftInSeconds + " <= Constants.TIME_SKIP_ADD_CREDIT " + Constants.TIME_SKIP_ADD_CREDIT);
            return true;
        } else if (Constants.TIME_TO_DRAW.timeLeftInSecondsToAnnouncement > 0 && Constants.TIME_TO_DRAW.timeLeftInSecondsToAnnouncement >= (3600f - Constants.TIME_SKIP_ADD_CREDIT_ANNOUCEMENT)) {
            PlatformDebugConsole.Print("skipping transactions timeLeftInSecondsToAnnouncement " + Constants.TIME_TO_DRAW.timeLeftInSecondsToAnnouncement + " >= (3600f - Constants.TIME_SKIP_ADD_CREDIT_ANNOUCEMENT) " + (3600f - Constants.TIME_SKIP_ADD_CREDIT_ANNOUCEMENT));
            return true;
        }
        PlatformDebugConsole.Print("not skipping transactions SkipTransactions");
        return false;
    }


    public void UpdateIcon() {
        if (_stripPanel != null)
            _stripPanel.UpdateIcon();
    }

    /// <summary>
    /// Keeps the strip panel and the in-game bar in step with a panel opening or closing. A null
    /// panel, or one without an animator, takes the default path: the strip panel animates itself
    /// through ShowAndHidePanel and receives callback. Any other panel takes the custom path: the
    /// strip panel follows the panel's own animation through its CheckPanel, and callback is not
    /// forwarded.
    /// </summary>
    public void CheckPanel(Panel panel, bool isOpen, Action callback = null) {
        // mengatasi setiap panel default yg opening
        // Default Animation opening
        if (panel == null || (panel != null && panel.animator == null)) {
            if (_stripPanel != null) {
                _stripPanel.ShowAndHidePanel(isOpen, callback);
                _stripPanel.UpdateIcon();
            }

            if (_ingameUI != null) {
                // Scene state comes from PlatformPanelManager when SINGLE_GAME_PLATFORM is set,
                // and from SceneManager otherwise. On close inside the game scene, the bar hides
                // if the next scene is the main scene, a tutorial is running or a challenge is
                // shown; otherwise it shows.
                if (!isOpen &&
                    ((Constants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene == SCENE.GAME) || (!Constants.SINGLE_GAME_PLATFORM && SceneManager.Instance.currentScene == SCENE.GAME))) {

                    if ((Constants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.toScene == SCENE.MAIN) || (!Constants.SINGLE_GAME_PLATFORM && SceneManager.Instance.toScene == SCENE.MAIN)) {
                        _ingameUI.gameObject.SetActive(false);
                    } else if ((Constants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.CheckTutorial()) || (!Constants.SINGLE_GAME_PLATFORM && SceneManager.Instance.CheckTutorial())) {
                        _ingameUI.gameObject.SetActive(false);
                    } else if ((Constants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.isShowChallenge) || (!Constants.SINGLE_GAME_PLATFORM && SceneManager.Instance.isShowChallenge)) {
                        _ingameUI.gameObject.SetActive(false);
                    } else {
                        _ingameUI.gameObject.SetActive(true);
                    }
                } else if (PanelManager.Instance.type == PANEL.PAUSE) {
                    _ingameUI.gameObject.SetActive(true);
                } else {
                    _ingameUI.gameObject.SetActive(false);
                }
            }
        }
        // Custom Animation opening
        else {
            if (_stripPanel != null)
            {
                _stripPanel.CheckPanel(panel, isOpen);
                _stripPanel.UpdateIcon();
            }

            if (_ingameUI != null) {
                // Same rules as the default path, except that the pause test reads the passed
                // panel's own type instead of PanelManager's current type.
                if (!isOpen &&
                    ((Constants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene == SCENE.GAME) || (!Constants.SINGLE_GAME_PLATFORM && SceneManager.Instance.currentScene == SCENE.GAME))) {
                    if ((Constants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.toScene == SCENE.MAIN) || (!Constants.SINGLE_GAME_PLATFORM && SceneManager.Instance.toScene == SCENE.MAIN)) {
                        _ingameUI.gameObject.SetActive(false);
                    } else if ((Constants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.CheckTutorial()) || (!Constants.SINGLE_GAME_PLATFORM && SceneManager.Instance.CheckTutorial())) {
                        _ingameUI.gameObject.SetActive(false);
                    } else if ((Constants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.isShowChallenge) || (!Constants.SINGLE_GAME_PLATFORM && SceneManager.Instance.isShowChallenge)) {
                        _ingameUI.gameObject.SetActive(false);
                    } else {
                        _ingameUI.gameObject.SetActive(true);
                    }
                } else if (panel != null && panel.type == PANEL.PAUSE) {
                    _ingameUI.gameObject.SetActive(true);
                } else {
                    _ingameUI.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// The flag is set only when a loader exists, and the second argument to Loading.ShowLoader is
    /// always false here.
    /// </summary>
    public void ShowLoader(bool showBackdrop = true) {
        if (_loading != null) {
            _isLoading = true;
            _loading.ShowLoader(showBackdrop, false);
        }
    }

    public void HideLoader() {
        if (_loading != null) {
            _loading.HideLoader();
            _isLoading = false;
        }
    }

    public void ShowBlack() {
        if (_loading != null) {
            _loading.ShowBlack();
        }
    }

    public void HideBlack() {
        if (_loading != null) {
            _loading.HideBlack();
        }
    }

    /// <summary>
    /// Returns false when no loader is present.
    /// </summary>
    public bool IsProgressShow() {
        if (_loading != null) {
            return _loading.IsProgressShow();
        }
        return false;
    }

    public void UpdateLoaderProgress(float percent) {
        if (_loading != null) {
            _loading.UpdateProgress(percent);
        }
    }

    /// <summary>
    /// Starts the level-up chain: game unlock popup, then character unlock popup, then booster
    /// popup, then the stored callback. Each step moves on only from the previous popup's
    /// first-button callback, or directly when it has nothing to show. The level is decrypted from
    /// PlayerProfile.Level.Number with the same two salts the later steps use.
    /// </summary>
    public void CheckUnlockedGame(Action callbackLevelUp=null) {
        _callbackLevelUp = callbackLevelUp;
        Debug.Log("_callbackLevelUp = "+_callbackLevelUp);
        string saltForKey = "KEY_SALT_PLACEHOLDER";
        string saltForInit = "INIT_SALT_PLACEHOLDER";
        long newLevel = Encryption.DecryptLong(saltForKey, saltForInit, PlayerProfile.Level.Number);

        // On a single-game platform no game unlocks are shown, and the chain goes straight to the
        // character check.
        if (Constants.SINGLE_GAME_PLATFORM) {
            CheckUnlockedCharacter();
        } else if (newLevel == 3L) {
            Analytics.CustomEvent("Level Up", new Dictionary<string, object> { { "Level", newLevel } });
            Instance.OpenPopupSpecial(POPUP.UNLOCK_CC, Constants.GetSpecialInfo("unlock_game"), null, new string[]{"Chrono Combine"}, (string data) => {
                CheckUnlockedCharacter();
            });
        } else if (newLevel == 6L) {
            Analytics.CustomEvent("Level Up", new Dictionary<string, object> { { "Level", newLevel } });
            Instance.OpenPopupSpecial(POPUP.UNLOCK_OO, Constants.GetSpecialInfo("unlock_game"), null, new string[]{"Outer Orbit"}, (string data) => {
                CheckUnlockedCharacter();
            });
        } else if (newLevel == 9L) {
            Analytics.CustomEvent("Level Up", new Dictionary<string, object> { { "Level", newLevel } });
            Instance.OpenPopupSpecial(POPUP.UNLOCK_DD, Constants.GetSpecialInfo("unlock_game"), null, new string[]{"Dynamic Dash"}, (string data) => {
                CheckUnlockedCharacter();
            });
        } else if (newLevel == 12L) {
            Analytics.CustomEvent("Level Up", new Dictionary<string, object> { { "Level", newLevel } });
            Instance.OpenPopupSpecial(POPUP.UNLOCK_SS, Constants.GetSpecialInfo("unlock_game"), null, new string[]{"Simple Strider"}, (string data) => {
                CheckUnlockedCharacter();
            });
        } else if (newLevel == 15L) {
            Analytics.CustomEvent("Level Up", new Dictionary<string, object> { { "Level", newLevel } });
            Instance.OpenPopupSpecial(POPUP.UNLOCK_TV, Constants.GetSpecialInfo("unlock_game"), null, new string[]{"Thrust Vector"}, (string data) => {
                CheckUnlockedCharacter();
            });
        } else if (newLevel == 18L) {
            Analytics.CustomEvent("Level Up", new Dictionary<string, object> { { "Level", newLevel } });
            Instance.OpenPopupSpecial(POPUP.UNLOCK_TOR, Constants.GetSpecialInfo("unlock_game"), null, new string[]{"Total Recall"}, (string data) => {
                CheckUnlockedCharacter();
            });
        } else if (newLevel == 21L) {
            Analytics.CustomEvent("Level Up", new Dictionary<string, object> { { "Level", newLevel } });
            Instance.OpenPopupSpecial(POPUP.UNLOCK_TR, Constants.GetSpecialInfo("unlock_game"), null, new string[]{"Terra Rova"}, (string data) => {
                CheckUnlockedCharacter();
            });
        } else if (newLevel == 24L) {
            Analytics.CustomEvent("Level Up", new Dictionary<string, object> { { "Level", newLevel } });
            Instance.OpenPopupSpecial(POPUP.UNLOCK_DED, Constants.GetSpecialInfo("unlock_game"), null, new string[]{"Depth Dodge"}, (string data) => {
                CheckUnlockedCharacter();
            });
        } else if (newLevel == 27L) {
            Analytics.CustomEvent("Level Up", new Dictionary<string, object> { { "Level", newLevel } });
            Instance.OpenPopupSpecial(POPUP.UNLOCK_BA, Constants.GetSpecialInfo("unlock_game"), null, new string[]{"Bubbling Abyss"}, (string data) => {
                CheckUnlockedCharacter();
            });
        } else if (newLevel == 30L) {
            Analytics.CustomEvent("Level Up", new Dictionary<string, object> { { "Level", newLevel } });
            Instance.OpenPopupSpecial(POPUP.UNLOCK_CS, Constants.GetSpecialInfo("unlock_game"), null, new string[]{"WelveVan"}, (string data) => {
                CheckUnlockedCharacter();
            });
        } else {
            CheckUnlockedCharacter();
        }
    }

    /// <summary>
    /// Decrypts the level again. A character popup shows only when the level equals that
    /// character's LV_ constant and the character's PlayerPrefs flag is still 0; the first match in
    /// the listed order wins. This method reads those flags but never writes them.
    /// </summary>
    private void CheckUnlockedCharacter() {
        long newLevel = Encryption.DecryptLong("KEY_SALT_PLACEHOLDER", "INIT_SALT_PLACEHOLDER", PlayerProfile.Level.Number);

        // Example: if LV_FLORA were 5, a player at level 5 whose Flora flag is unset or 0 sees the
        // Flora popup. With the flag at 1, the check moves on to the next character.
        if (newLevel == Constants.LV_FLORA && PlayerPrefs.GetInt("BigTimePlayerUnlockedFlora", 0) == 0) {
            Instance.OpenPopupSpecial(POPUP.GOT_FLORA, Constants.GetSpecialInfo("got_character"), null, new string[]{CHARACTER.Flora.ToString()}, (string data) => {
                AwardBooster();
            });
        } else if (newLevel == Constants.LV_BOADY && PlayerPrefs.GetInt("BigTimePlayerUnlockedBoady", 0) == 0) {
            Instance.OpenPopupSpecial(POPUP.GOT_BOADY, Constants.GetSpecialInfo("got_character"), null, new string[]{CHARACTER.Boady.ToString()}, (string data) => {
                AwardBooster();
            });
        } else if (newLevel == Constants.LV_GEORGE && PlayerPrefs.GetInt("BigTimePlayerUnlockedGeorge", 0) == 0) {
            Instance.OpenPopupSpecial(POPUP.GOT_GEORGE, Constants.GetSpecialInfo("got_character"), null, new string[]{CHARACTER.George.ToString()}, (string data) => {
                AwardBooster();
            });
        } else if (newLevel == Constants.LV_AYCE && PlayerPrefs.GetInt("BigTimePlayerUnlockedAyce", 0) == 0) {
            Instance.OpenPopupSpecial(POPUP.GOT_AYCE, Constants.GetSpecialInfo("got_character"), null, new string[]{CHARACTER.Ayce.ToString()}, (string data) => {
                AwardBooster();
            });
        } else if (newLevel == Constants.LV_LUNA && PlayerPrefs.GetInt("BigTimePlayerUnlockedLuna", 0) == 0) {
            Instance.OpenPopupSpecial(POPUP.GOT_LUNA, Constants.GetSpecialInfo("got_character"), null, new string[]{CHARACTER.Luna.ToString()}, (string data) => {
                AwardBooster();
            });
        } else if (newLevel == Constants.LV_POPS && PlayerPrefs.GetInt("BigTimePlayerUnlockedPops", 0) == 0) {
            Instance.OpenPopupSpecial(POPUP.GOT_POPS, Constants.GetSpecialInfo("got_character"), null, new string[]{CHARACTER.Pops.ToString()}, (string data) => {
                AwardBooster();
            });
        } else if (newLevel == Constants.LV_CELESTE && PlayerPrefs.GetInt("BigTimePlayerUnlockedCeleste", 0) == 0) {
            Instance.OpenPopupSpecial(POPUP.GOT_CELESTE, Constants.GetSpecialInfo("got_character"), null, new string[]{CHARACTER.Celeste.ToString()}, (string data) => {
                AwardBooster();
            });
        } else if (newLevel == Constants.LV_PHIL && PlayerPrefs.GetInt("BigTimePlayerUnlockedPhil", 0) == 0) {
            Instance.OpenPopupSpecial(POPUP.GOT_PHIL, Constants.GetSpecialInfo("got_character"), null, new string[]{CHARACTER.Phil.ToString()}, (string data) => {
                AwardBooster();
            });
        } else if (newLevel == Constants.LV_NOLYC && PlayerPrefs.GetInt("BigTimePlayerUnlockedNolyc", 0) == 0) {
            Instance.OpenPopupSpecial(POPUP.GOT_NOLYC, Constants.GetSpecialInfo("got_character"), null, new string[]{CHARACTER.Nolyc.ToString()}, (string data) => {
                AwardBooster();
            });
        } else if (newLevel == Constants.LV_DOGE && PlayerPrefs.GetInt("BigTimePlayerUnlockedDoge", 0) == 0) {
            Instance.OpenPopupSpecial(POPUP.GOT_DOGE, Constants.GetSpecialInfo("got_character"), null, new string[]{CHARACTER.Doge.ToString()}, (string data) => {
                AwardBooster();
            });
        } else {
            // No character popup applies, so the chain continues to the booster step immediately.
            AwardBooster();
        }
    }


    /// <summary>
    /// When the booster type matches no case, no popup opens and _callbackLevelUp is called and
    /// cleared at once.
    /// </summary>
    private void AwardBooster() {
        // The booster type returned for the decrypted level decides which popup opens; each
        // popup's three strings are passed to the dialog as replacement strings.
        long newLevel = Encryption.DecryptLong("KEY_SALT_PLACEHOLDER", "INIT_SALT_PLACEHOLDER", PlayerProfile.Level.Number);
        BoosterType type = BoosterManager.Instance.GetBoosterForNextLevel(newLevel);
        switch(type) {
            case BoosterType.SUPER:
                string[] strSuper = new string[] { "Super", "2x", "5" };
                Instance.OpenPopupSpecial(POPUP.BOOSTER_SUPER, Constants.GetSpecialInfo("got_booster"), null, strSuper, (string data) => {
                    // First button: the booster is added and activated through
                    // NetworkCommunication before the level-up callback runs. The second button
                    // only finishes the chain, so declining grants nothing.
                    NetworkCommunication.Instance.AddAndActivateBooster(BoosterType.SUPER);
                    if (_callbackLevelUp != null) {
                        _callbackLevelUp();
                    }
                    _callbackLevelUp = null;
                }, (string data) => {
                    if (_callbackLevelUp != null) {
                        _callbackLevelUp();
                    }
                    _callbackLevelUp = null;
                });
                break;
            case BoosterType.MEGA:
                string[] strMega = new string[] { "Mega", "3x", "5" };
                Instance.OpenPopupSpecial(POPUP.BOOSTER_MEGA, Constants.GetSpecialInfo("got_booster"), null, strMega, (string data) => {
                    NetworkCommunication.Instance.AddAndActivateBooster(BoosterType.MEGA);
                    if (_callbackLevelUp != null) {
                        _callbackLevelUp();
                    }
                    _callbackLevelUp = null;
                }, (string data) => {
                    if (_callbackLevelUp != null) {
                        _callbackLevelUp();
                    }
                    _callbackLevelUp = null;
                });
                break;
            case BoosterType.EPIC:
                string[] strEpic = new string[] { "Epic", "4x", "5" };
                Instance.OpenPopupSpecial(POPUP.BOOSTER_EPIC, Constants.GetSpecialInfo("got_booster"), null, strEpic, (string data) => {
                    NetworkCommunication.Instance.AddAndActivateBooster(BoosterType.EPIC);
                    if (_callbackLevelUp != null) {
                        _callbackLevelUp();
                    }
                    _callbackLevelUp = null;
                }, (string data) => {
                    if (_callbackLevelUp != null) {
                        _callbackLevelUp();
                    }
                    _callbackLevelUp = null;
                });
                break;
            default:
                if (_callbackLevelUp != null) {
                    _callbackLevelUp();
                }
                _callbackLevelUp = null;
                break;
        }
    }
    /// <summary>
    /// Wraps the single body string into a one-element array. When _popup is missing, nothing opens
    /// and _isShow keeps its value.
    /// </summary>
    public void OpenPopup1Btn(POPUP type, string body = "", string subject = "Info", string btn1 = "Ok", Action<string> callbackBtn1 = null, TextAnchor anchor = TextAnchor.UpperCenter) {
        if (_popup != null) {
            _isShow = true;
            _popup.OpenPopup1Button(type, subject, new string[] { body }, btn1, callbackBtn1, anchor);
        }
    }

    public void OpenPopup2Btn(POPUP type, string body = "", string subject = "Info", string btn1 = "Ok", string btn2 = "Cancel", Action<string> callbackBtn1 = null, Action<string> callbackBtn2 = null, TextAnchor anchor = TextAnchor.UpperCenter) {
        if (_popup != null) {
            _isShow = true;
            _popup.OpenPopup2Button(type, subject, new string[] { body }, btn1, btn2, callbackBtn1, callbackBtn2, anchor);
        }
    }

    /// <summary>
    /// The body array is passed on as given, one entry per body string.
    /// </summary>
    public void OpenPopup1Btn(POPUP type, string[] body, string subject = "Info", string btn1 = "Ok", Action<string> callbackBtn1 = null, TextAnchor anchor = TextAnchor.UpperCenter) {
        if (_popup != null) {
            _isShow = true;
            _popup.OpenPopup1Button(type, subject, body, btn1, callbackBtn1, anchor);
        }
    }

    public void OpenPopup2Btn(POPUP type, string[] body, string subject = "Info", string btn1 = "Ok", string btn2 = "Cancel", Action<string> callbackBtn1 = null, Action<string> callbackBtn2 = null, TextAnchor anchor = TextAnchor.UpperCenter) {
        if (_popup != null) {
            _isShow = true;
            _popup.OpenPopup2Button(type, subject, body, btn1, btn2, callbackBtn1, callbackBtn2, anchor);
        }
    }

    /// <summary>
    /// Builds a popup from the caller's DialogInfo. Replacement arrays are copied into lists, or
    /// left null, and handed to dialogInfo.Init, which fills NewSubject, NewBody and NewButtons.
    /// buttonNum NONE picks one or two buttons from the length of dialogInfo.buttons, ONE forces
    /// one, and any other value forces two and reads NewButtons[1]. Example: a one-button dialog
    /// with NONE opens a one-button popup and ignores callbackBtn2.
    /// </summary>
    public void OpenPopupSimple(POPUP type, DialogInfo dialogInfo, long[] replaceNumbers = null, string[] replaceStrings = null, Action<string> callbackBtn1 = null, Action<string> callbackBtn2 = null, TextAnchor anchor = TextAnchor.UpperCenter, BUTTON_NUM buttonNum = BUTTON_NUM.NONE) {
        if (_popup != null) {
            _isShow = true;
            List<long> numbs = null;
            List<string> strs = null;
            if (replaceNumbers != null) {
                numbs = new List<long>(replaceNumbers);
            }
            if (replaceStrings != null) {
                strs = new List<string>(replaceStrings);
            }

            dialogInfo.Init(strs, numbs);

            if (buttonNum == BUTTON_NUM.NONE) {
                if (dialogInfo.buttons.Length > 1) {
                    _popup.OpenPopup2Button(type, dialogInfo.NewSubject, dialogInfo.NewBody, dialogInfo.NewButtons[0], dialogInfo.NewButtons[1], callbackBtn1, callbackBtn2, anchor);
                } else {
                    _popup.OpenPopup1Button(type, dialogInfo.NewSubject, dialogInfo.NewBody, dialogInfo.NewButtons[0], callbackBtn1, anchor);
                }
            } else if (buttonNum == BUTTON_NUM.ONE) {
                _popup.OpenPopup1Button(type, dialogInfo.NewSubject, dialogInfo.NewBody, dialogInfo.NewButtons[0], callbackBtn1, anchor);
            } else {
                _popup.OpenPopup2Button(type, dialogInfo.NewSubject, dialogInfo.NewBody, dialogInfo.NewButtons[0], dialogInfo.NewButtons[1], callbackBtn1, callbackBtn2, anchor);
            }
        }
    }

    /// <summary>
    /// Always opens a CASH_OUT two-button popup anchored upper center; unlike the other openers, it
    /// leaves _isShow unchanged.
    /// </summary>
    public void OpenCashOutPopup(string[] body, string subject = "Info", string btn1 = "Ok", string btn2 = "Cancel", Action<string> callbackBtn1 = null, Action<string> callbackBtn2 = null) {
        _popup.OpenPopup2Button(POPUP.CASH_OUT, subject, body, btn1, btn2, callbackBtn1, callbackBtn2, TextAnchor.UpperCenter);
    }

    /// <summary>
    /// Works like OpenPopupSimple, but a null dialogInfo is looked up by popup type through
    /// Constants.GetSpecialInfo. Several types share a key: the three boosters share got_booster,
    /// and every GOT_ character shares got_character. Types with no entry log an error and return
    /// before anything opens, so they need OpenPopupSimple with an explicit DialogInfo.
    /// </summary>
    public void OpenPopupSpecial(POPUP type, DialogInfo dialogInfo = null, long[] replaceNumbers = null, string[] replaceStrings = null, Action<string> callbackBtn1 = null, Action<string> callbackBtn2 = null, TextAnchor anchor = TextAnchor.UpperCenter, BUTTON_NUM buttonNum = BUTTON_NUM.NONE) {
        if (_popup != null) {
            _isShow = true;

            if (dialogInfo == null) {
                switch (type) {
                    case POPUP.INFO_TUTORIAL:
                        dialogInfo = Constants.GetSpecialInfo("info");
                        break;
                    case POPUP.INFO:
                        dialogInfo = Constants.GetSpecialInfo("info");
                        break;
                    case POPUP.REF_WELCOME:
                        dialogInfo = Constants.GetSpecialInfo("ref_welcome");
                        break;
                    case POPUP.FB_FAILED:
                        dialogInfo = Constants.GetSpecialInfo("facebook_failed");
                        break;
                    case POPUP.BOOSTER_SUPER:
                        dialogInfo = Constants.GetSpecialInfo("got_booster");
                        break;
                    case POPUP.BOOSTER_MEGA:
                        dialogInfo = Constants.GetSpecialInfo("got_booster");
                        break;
                    case POPUP.BOOSTER_EPIC:
                        dialogInfo = Constants.GetSpecialInfo("got_booster");
                        break;
                    case POPUP.SESSION_EXPIRED:
                        dialogInfo = Constants.GetSpecialInfo("session_expired");
                        break;
                    case POPUP.VERSION_NEED:
                        dialogInfo = Constants.GetSpecialInfo("version_need");
                        break;
                    case POPUP.VERSION_AVAILABLE:
                        dialogInfo = Constants.GetSpecialInfo("version_available");
                        break;
                    case POPUP.NO_INTERNET:
                        dialogInfo = Constants.GetSpecialInfo("no_internet");
                        break;
                    case POPUP.TICKET_EARNED:
                        dialogInfo = Constants.GetSpecialInfo("watched_video");
                        break;
                    case POPUP.GOT_FRENDAL:
                        dialogInfo = Constants.GetSpecialInfo("got_character");
                        break;
                    case POPUP.GOT_FLORA:
                        dialogInfo = Constants.GetSpecialInfo("got_character");
                        break;
                    case POPUP.GOT_BOADY:
                        dialogInfo = Constants.GetSpecialInfo("got_character");
                        break;
                    case POPUP.GOT_GEORGE:
                        dialogInfo = Constants.GetSpecialInfo("got_character");
                        break;
                    case POPUP.GOT_AYCE:
                        dialogInfo = Constants.GetSpecialInfo("got_character");
                        break;
                    case POPUP.GOT_LUNA:
                        dialogInfo = Constants.GetSpecialInfo("got_character");
                        break;
                    case POPUP.GOT_POPS:
                        dialogInfo = Constants.GetSpecialInfo("got_character");
                        break;
                    case POPUP.GOT_CELESTE:
                        dialogInfo = Constants.GetSpecialInfo("got_character");
                        break;
                    case POPUP.GOT_PHIL:
                        dialogInfo = Constants.GetSpecialInfo("got_character");
                        break;
                    case POPUP.GOT_NOLYC:
                        dialogInfo = Constants.GetSpecialInfo("got_character");
                        break;
                    case POPUP.GOT_DOGE:
                        dialogInfo = Constants.GetSpecialInfo("got_character");
                        break;
                    case POPUP.REF_BONUS:
                        dialogInfo = Constants.GetSpecialInfo("ref_bonus");
                        break;
                    default:
                        Debug.LogError("You neeed to use the OpenPopupSimple() instead");
                        return;
                }
            }

            List<long> numbs = null;
            List<string> strs = null;
            if (replaceNumbers != null) {
                numbs = new List<long>(replaceNumbers);
            }
            if (replaceStrings != null) {
                strs = new List<string>(replaceStrings);
            }

            dialogInfo.Init(strs, numbs);

            if (buttonNum == BUTTON_NUM.NONE) {
                if (dialogInfo.buttons.Length > 1) {
                    _popup.OpenPopup2Button(type, dialogInfo.NewSubject, dialogInfo.NewBody, dialogInfo.NewButtons[0], dialogInfo.NewButtons[1], callbackBtn1, callbackBtn2, anchor);
                } else {
                    _popup.OpenPopup1Button(type, dialogInfo.NewSubject, dialogInfo.NewBody, dialogInfo.NewButtons[0], callbackBtn1, anchor);
                }
            } else if (buttonNum == BUTTON_NUM.ONE) {
                _popup.OpenPopup1Button(type, dialogInfo.NewSubject, dialogInfo.NewBody, dialogInfo.NewButtons[0], callbackBtn1, anchor);
            } else {
                _popup.OpenPopup2Button(type, dialogInfo.NewSubject, dialogInfo.NewBody, dialogInfo.NewButtons[0], dialogInfo.NewButtons[1], callbackBtn1, callbackBtn2, anchor);
            }
        }
    }

    /// <summary>
    /// Destroys the two highlight particles created by WaitForPanelReady and nulls their fields, so
    /// the next tutorial step loads fresh ones.
    /// </summary>
    public void CleanupFirstTutorialParticle() {
        if(_tutorialParticle_Circle != null) {
            GameObject.Destroy(_tutorialParticle_Circle.gameObject);
            _tutorialParticle_Circle = null;
        }
        if (_tutorialParticle_Rect != null) {
            GameObject.Destroy(_tutorialParticle_Rect.gameObject);
            _tutorialParticle_Rect = null;
        }
    }

    /// <summary>
    /// Shows one step of the first tutorial over the strip panel. While _isShow is already set, the
    /// call is ignored and callback is never invoked. When the strip panel's Online object is
    /// missing or inactive, the flag is reset, masking is removed and callback is called at once
    /// without any popup.
    /// </summary>
    public void OpenFirstTutorial(TUTORIAL_MASK mask, ROBOT_POS robotPos, Action callback = null, Vector3 offset = new Vector3()) {
        if (!_isShow) {
            _isShow = true;

            if (_stripPanel == null) {
                // Requires at least one StripPanel child whenever the field is still null.
                _stripPanel = GetComponentsInChildren<StripPanel>(true)[0];
            }

            if (_stripPanel.Online != null && _stripPanel.Online.gameObject.activeSelf) {
                // Masking is cleared first; the chosen mask is applied later by WaitForPanelReady
                // once the panel reports ready, while the popup is built right away.
                _stripPanel.ShowMasking(TUTORIAL_MASK.NONE);

                StartCoroutine(WaitForPanelReady(mask));

                var popup = Resources.Load<GameObject>("TALNETRO/UI/PopupFirstTutorial");
                GameObject newPopup = Instantiate(popup);
                // Parented to the canvas, placed at its centre plus offset, and moved last among
                // its siblings so it draws over the other canvas children.
                newPopup.transform.SetParent(_canvasTransform);
                newPopup.transform.localPosition = Vector3.zero + offset;
                newPopup.transform.localRotation = Quaternion.identity;
                newPopup.transform.localScale = Vector3.one;
                newPopup.transform.SetAsLastSibling();

                var pu = newPopup.GetComponent<PopupFirstTutorial>();

                string text = string.Empty;
                // Masks not listed here leave the text empty.
                switch (mask) {
                    case TUTORIAL_MASK.TICKET: text = "TALNETRO.Text.Tutorial.Ticket"; break;
                    case TUTORIAL_MASK.POT: text = "TALNETRO.Text.Tutorial.Pot"; break;
                    case TUTORIAL_MASK.CHARITY: text = "TALNETRO.Text.Tutorial.Charity"; break;
                    case TUTORIAL_MASK.CHARITY_BTN: text = "TALNETRO.Text.Tutorial.CharityBtn"; break;
                    case TUTORIAL_MASK.WINRS_BTN: text = "TALNETRO.Text.Tutorial.TalnetroBtn"; break;
                    case TUTORIAL_MASK.HOME_BTN: text = "TALNETRO.Text.Tutorial.HomeBtn"; break;
                    case TUTORIAL_MASK.BANK_BTN: text = "TALNETRO.Text.Tutorial.BankBtn"; break;
                }

                // Closing the popup clears _isShow, removes masking and then calls callback. The
                // highlight particles remain until CleanupFirstTutorialParticle runs.
                pu.SetCallBack(() => {
                    _isShow = false;
                    if (_stripPanel != null) {
                        _stripPanel.UnMasking();
                    }

                    if (callback != null)
                        callback();
                });

                pu.Show(robotPos, text);
            } else {
                _isShow = false;
                if (_stripPanel != null) {
                    _stripPanel.UnMasking();
                }

                if (callback != null)
                    callback();
            }
        }
    }

    /// <summary>
    /// Polls at the end of each frame until the strip panel is ready, waits a further 0.5 seconds,
    /// then applies the mask and places a highlight on the masked element. ShowMasking returns that
    /// element's world position, and a zero vector skips the highlight.
    /// </summary>
    IEnumerator WaitForPanelReady(TUTORIAL_MASK mask) {
        while (!_stripPanel.isReady) {
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(0.5f);
        if (_stripPanel != null) {
            Vector3 posMask = _stripPanel.ShowMasking(mask);
            if (posMask != Vector3.zero) {
                // Two-step conversion: canvas camera from world to screen, then particle camera
                // from screen to world. Only x and y are used, and each particle keeps its own z.
                Vector3 pos = _canvasCamera.WorldToScreenPoint(posMask);

                // TICKET, POT and CHARITY get a rectangular highlight, using the long variant when
                // HAS_CHARITY is false; every other mask gets the circle. Each shape is created
                // once and afterwards only moved and re-enabled.
                if (mask == TUTORIAL_MASK.TICKET || mask == TUTORIAL_MASK.POT || mask == TUTORIAL_MASK.CHARITY) {

                    if (_tutorialParticle_Rect == null) {
                        GameObject tutorialPart;

                        if(Constants.HAS_CHARITY) {
                            tutorialPart = Resources.Load<GameObject>("TALNETRO/Particle/Tutorial_Small_Rect");
                        } else {
                            tutorialPart = Resources.Load<GameObject>("TALNETRO/Particle/Tutorial_Small_Rect_Long");
                        }

                        GameObject newPart = Instantiate(tutorialPart);
                        newPart.transform.SetParent(_particleCamera.transform);
                        newPart.transform.localPosition = new Vector3(0, 0, 50);
                        newPart.transform.localEulerAngles = new Vector3(-90, 0, 0);
                        _tutorialParticle_Rect = newPart.GetComponent<AutoActiveParticle>();
                    }

                    Vector3 position = _particleCamera.GetComponent<Camera>().ScreenToWorldPoint(pos);
                    _tutorialParticle_Rect.transform.position = new Vector3(position.x, position.y, _tutorialParticle_Rect.transform.position.z);

                    _tutorialParticle_Rect.ToggleParticle(true);
                } else {
                    if (_tutorialParticle_Circle == null) {
                        var tutorialPart = Resources.Load<GameObject>("TALNETRO/Particle/Tutorial_Small_Circle");
                        GameObject newPart = Instantiate(tutorialPart);
                        newPart.transform.SetParent(_particleCamera.transform);
                        newPart.transform.localPosition = new Vector3(0, 0, 50);
                        newPart.transform.localEulerAngles = new Vector3(-90, 0, 0);
                        _tutorialParticle_Circle = newPart.GetComponent<AutoActiveParticle>();
                    }

                    Vector3 position = _particleCamera.GetComponent<Camera>().ScreenToWorldPoint(pos);
                    _tutorialParticle_Circle.transform.position = new Vector3(position.x, position.y, _tutorialParticle_Circle.transform.position.z);
                    _tutorialParticle_Circle.ToggleParticle(true);
                }
            }
        }
    }

    /// <summary>
    /// Ignored while _isShow is set. The tabulating view is parented under the particle camera at
    /// local z 50, not under the canvas. A missing prefab resets the flag and returns without
    /// calling callback. The view's close callback clears _isShow and then calls callback.
    /// </summary>
    public void OpenTabulatingTicket(Action callback = null) {
        if (!_isShow) {
            _isShow = true;

            var tabulating = Resources.Load<GameObject>("TALNETRO/UI/PopupTabulating");
            if (tabulating == null) { _isShow = false; return; }
            GameObject newTabulating = Instantiate(tabulating);
            newTabulating.transform.SetParent(_particleCamera.transform);
            newTabulating.transform.localPosition = new Vector3(0, 0, 50);
            newTabulating.transform.localRotation = Quaternion.identity;
            newTabulating.transform.localScale = Vector3.one;

            var tab = newTabulating.GetComponent<PopupTabulating>();
            tab.SetCallBack(() => {
                _isShow = false;
                if (callback != null) {
                    callback();
                }
            });
        }
    }


    /// <summary>
    /// Sets _isShow without checking it first, unlike OpenFirstTutorial. Only DAILY, NEW_TUTORIAL,
    /// INVITE_FRIENDS and CHARACTER_INFO load a prefab; any other type, or a missing prefab, clears
    /// the flag and returns without calling callback.
    /// </summary>
    public void OpenStaticPopup(POPUP type, Action callback = null) {
        _isShow = true;
        GameObject popup;
        switch (type) {
            case POPUP.DAILY:
                popup = Resources.Load<GameObject>("TALNETRO/UI/PopupDaily");
                break;
            case POPUP.NEW_TUTORIAL:
                popup = Resources.Load<GameObject>("TALNETRO/UI/PopupTutorial");
                break;
            case POPUP.INVITE_FRIENDS:
                popup = Resources.Load<GameObject>("TALNETRO/UI/PopupInviteFriends");
                break;
            case POPUP.CHARACTER_INFO:
                popup = Resources.Load<GameObject>("TALNETRO/UI/PopupCharacterInfo");
                break;
            default:
                _isShow = false;
                return;
        }
        if (popup == null) { _isShow = false; return; }
        GameObject newPopup = Instantiate(popup);
        newPopup.transform.SetParent(_canvasTransform);
        newPopup.transform.localPosition = Vector3.zero;
        newPopup.transform.localRotation = Quaternion.identity;
        newPopup.transform.localScale = Vector3.one;
        newPopup.transform.SetAsLastSibling();

        // Moving the loader to the last sibling after the popup keeps the loader drawn above it,
        // since later siblings under the same parent render on top.
        _loading.transform.SetAsLastSibling();
        var pu = newPopup.GetComponent<StaticPopup>();
        pu.SetCallBack(() => {
            _isShow = false;
            if (callback != null)
                callback();
        });
    }

    /// <summary>
    /// DAILY-only variant whose close callback reports PopupDaily.isCountDown to the caller. The
    /// cast requires the DAILY prefab's StaticPopup to be a PopupDaily. Unlike OpenStaticPopup, it
    /// leaves the loader's sibling order alone.
    /// </summary>
    public void OpenStaticPopupWithBool(POPUP type, Action<bool> callback = null) {
        _isShow = true;
        GameObject popup;
        switch (type) {
            case POPUP.DAILY:
                popup = Resources.Load<GameObject>("TALNETRO/UI/PopupDaily");
                break;
            default:
                _isShow = false;
                return;
        }
        if (popup == null) { _isShow = false; return; }
        GameObject newPopup = Instantiate(popup);
        newPopup.transform.SetParent(_canvasTransform);
        newPopup.transform.localPosition = Vector3.zero;
        newPopup.transform.localRotation = Quaternion.identity;
        newPopup.transform.localScale = Vector3.one;
        newPopup.transform.SetAsLastSibling();
        var pu = newPopup.GetComponent<StaticPopup>();
        pu.SetCallBack(() => {
            _isShow = false;
            if (callback != null)
                callback((pu as PopupDaily).isCountDown);
        });
    }

	
}
