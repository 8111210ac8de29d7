/*
 * Drives a 3D daily-bonus button: Update raycasts from myCamera at the pointer and turns mouse
 * down and up over this object into press, release and click. A click requests the bonus from the
 * server at once if it has not been viewed; otherwise it first opens the daily popup and requests
 * only if the popup callback passes true. The reply arrives through NetworkCommunication.OnDaily,
 * which is subscribed in OnEnable and removed in OnDisable. OnDaily updates
 * PlayerProfile.IsDailyViewed and Constants.DAILY_INFO and, on success, switches to the daily
 * scene. The Animator "Enable" bool and the particle visibility both follow !IsDailyViewed.
 */
using LanlaTix;
using Newtonsoft.Json;
using UnityEngine;
using TALNETRO;

public class DailyButton : MonoBehaviour {
    public Camera myCamera;
    public Animator animator;
    public ParticleSystem particle;

    /// <summary>
    /// True from press until release; a click is accepted only after a release has cleared it.
    /// </summary>
    private bool _isDown;
    /// <summary>
    /// Blocks repeat clicks until the server replies with a failure or already-used result, or
    /// until the popup is dismissed with false.
    /// </summary>
    private bool _isClick;
    /// <summary>
    /// Gates all pointer handling in Update.
    /// </summary>
    private bool _isEnabled;

    private int _enableParameterId;

    /// <summary>
    /// Shared by every instance. Whichever of Awake or OnEnable first finds it unset sets it and
    /// clears _isEnabled; any later call sets _isEnabled to true.
    /// </summary>
    private static bool _isInit = false;

    /// <summary>
    /// The _isDown guard keeps a held button from replaying the press animation. The Disable or
    /// Enable variant is chosen from the viewed state.
    /// </summary>
    public void PressButton() {
        if (!_isDown) {
            _isDown = true;

            if (PlayerProfile.IsDailyViewed) {
                animator.Play("OnPressDisable");
            }
            else {
                animator.Play("OnPressEnable");
            }
        }
    }

    public void ReleaseButton() {
        if (_isDown) {
            _isDown = false;

            if (PlayerProfile.IsDailyViewed) {
                animator.Play("OnReleaseDisable");
            }
            else {
                animator.Play("OnReleaseEnable");
            }
        }
    }

    public void ClickButton() {
        // Update calls ReleaseButton just before this, so _isDown is already false on a normal
        // click.
        if (!_isClick && !_isDown) {
            _isClick = true;

            ForegroundManager.Instance.PlayTouchEffectForwardSound();
            
            particle.Stop();
            particle.Clear();

            particle.gameObject.SetActive(false);

            PlatformDebugConsole.Print("PlayerProfile.isDailyViewed = " +  PlayerProfile.IsDailyViewed);
            if (!PlayerProfile.IsDailyViewed) {
                ForegroundManager.Instance.ShowLoader(true);
				// IsDailyViewed is false in this branch, so this sets Enable to true.
				animator.SetBool(_enableParameterId, !PlayerProfile.IsDailyViewed);
                NetworkCommunication.Instance.GetDailyBonus();
            }
            else {
                // Clears the stored result before the popup opens, so DailyBonusInfo finds no
                // value until a new reply is parsed.
                Constants.DAILY_INFO = null;
                ForegroundManager.Instance.OpenStaticPopupWithBool(POPUP.DAILY, (isCountdown) => {
                    if (isCountdown) {
                        ForegroundManager.Instance.ShowLoader(true);
                        animator.SetBool(_enableParameterId, !PlayerProfile.IsDailyViewed);
                        NetworkCommunication.Instance.GetDailyBonus();
                    }
                    else
                    {
                        _isClick = false;
                    }
                });
            }
        }
    }

    private void OnEnable() {
        if (!_isInit) {
            _isInit = true;
            _isEnabled = false;
        }
        else
        {
            _isEnabled = true;
        }
        
        // Pairs with the removals in OnDisable so a disabled button handles no replies. The call
        // at the end syncs the visuals right away.
        NetworkCommunication.OnDaily += OnDaily;
        StripPanel.onUpdateDailyBonus += OnUpdateDaily;
        StripPanel.onUpdateDailyButton += OnUpdateDailyButton;

        OnUpdateDailyButton();
    }

    private void OnDisable() {
        particle.Stop();
        particle.Clear();
        
        particle.gameObject.SetActive(false);
        
        NetworkCommunication.OnDaily -= OnDaily;
        StripPanel.onUpdateDailyBonus -= OnUpdateDaily;
        StripPanel.onUpdateDailyButton -= OnUpdateDailyButton;
    }

    private void OnUpdateDaily() {
        animator.SetBool(_enableParameterId, !PlayerProfile.IsDailyViewed);
        _isEnabled = true;

        particle.gameObject.SetActive(!PlayerProfile.IsDailyViewed);
    }

    private void OnUpdateDailyButton() {
        animator.SetBool(_enableParameterId, !PlayerProfile.IsDailyViewed);
        particle.gameObject.SetActive(!PlayerProfile.IsDailyViewed);
    }

    /// <summary>
    /// An empty string means failure and "DAILY_USED" means the bonus was already claimed; both
    /// re-allow input and clicks. Any other text is parsed as DailyInfo JSON. On success,
    /// _isEnabled and _isClick are left blocking input while the scene changes.
    /// </summary>
    private void OnDaily(string data) {
        ForegroundManager.Instance.HideLoader();
        
        if (data == string.Empty) {
            _isEnabled = true;
            _isClick = false;

            Debug.Log("FAILED");
            
            Constants.DAILY_INFO = null;
            OnUpdateDailyButton();
        } else if (data == "DAILY_USED") {
            _isEnabled = true;
            _isClick = false;

            Debug.Log("ALREADY USED");

            PlayerProfile.IsDailyViewed = true;
            
            Constants.DAILY_INFO = null;
            OnUpdateDailyButton();
        } else {
            _isEnabled = false;
            
            PlayerProfile.IsDailyViewed = true;

            Constants.DAILY_INFO = JsonConvert.DeserializeObject<DailyInfo>(data);
            PlatformDebugConsole.Print("Constants.DAILY_INFO.multiplier = " + Constants.DAILY_INFO.Value.multiplier);
            // Stores the multiplier under a fixed PlayerPrefs key.
            PlayerPrefs.SetInt("BigTimeDailyBonusMultiply", Constants.DAILY_INFO.Value.multiplier);
            
            // The flag decides whether the platform panel manager or the general scene manager
            // performs the switch.
            if (Constants.SINGLE_GAME_PLATFORM)
            {
                PlatformPanelManager.Instance.SwitchScene(SCENE.DAILY, PANEL.NONE);
            }
            else
            {
                SceneManager.Instance.SwitchScene(SCENE.DAILY, PANEL.NONE);
            }
        }
    }

    private void Awake() {
        if (!_isInit) {
            _isInit = true;
            _isEnabled = false;
        }
        else
        {
            _isEnabled = true;
        }
        
        _isClick = false;
        _isDown = false;

        // The parameter hash is computed once so that each SetBool call avoids a string lookup.
        _enableParameterId = Animator.StringToHash("Enable");
    }

    private void Update() {
        // Input is ignored while a loader or popup is showing.
        if (!ForegroundManager.Instance.isLoading && 
            !ForegroundManager.Instance.isPopupShow &&
            _isEnabled) {
            var pointerRay = myCamera.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(pointerRay, out hit)) {
                if (hit.collider.gameObject == gameObject) {
                    if (Input.GetMouseButtonDown(0)) {
                        PressButton();
                    }
                    else if (Input.GetMouseButtonUp(0) && _isDown) {
                        ReleaseButton();
                        ClickButton();
                    }
                }
            }

            // Releasing anywhere else cancels the press without a click.
            if (_isDown && Input.GetMouseButtonUp(0)) {
                ReleaseButton();
            }
        }
    }
}
