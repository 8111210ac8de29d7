/*
 * Manages one game icon: it decides whether the game is locked, fills a "_Percent" shader value to
 * show unlocking, and starts the game scene when the icon is tapped. OnEnable starts CheckUnlock
 * on the game-selection or first-tutorial panel. CheckUnlock waits for a level name, then compares
 * the decrypted player level with UnlockLevel and either unlocks the icon at once or leaves it
 * locked. A tap on a locked icon whose level now qualifies calls StartLoading, and Update fills
 * the icon over several frames. Every unlock path ends by saving a PlayerPrefs flag and starting
 * WaitForReady. IconRotation calls PressButton, ReleaseButton and ClickButton.
 */
using UnityEngine;
using System.Collections;
using System;
using TALNETRO;

public class GameIconButton : MonoBehaviour {
    public GameId GameName;
    public StarBar Star;
    public SpriteRenderer Sprite;
    public SpriteRenderer LockSprite;
    public TextMesh Text;

    /// <summary>
    /// Fill amount from 0 (empty) to 1 (full). Every change is copied into the sprite material's
    /// "_Percent" float, so the shader shows the value.
    /// </summary>
    [Range(0f, 1f)]
    public float LoadingProgress;
    /// <summary>
    /// Player level needed to unlock the game. CheckUnlock and ClickButton compare it with the
    /// decrypted level, and Awake writes it into Text.
    /// </summary>
    [Range(0f, 50f)]
    public long UnlockLevel;

    private Animator _animator = null;

    /// <summary>
    /// OnEnable sets this back to true each time, so an icon starts locked until CheckUnlock
    /// decides otherwise.
    /// </summary>
    private bool _isLocked = true;
    private bool _isDown = false;
    /// <summary>
    /// Set by the first tap that launches the game, so later taps return false. Only OnEnable
    /// clears it.
    /// </summary>
    private bool _isClick = false;
    /// <summary>
    /// Becomes true only at the end of WaitForReady, after the challenge star has been shown or
    /// hidden.
    /// </summary>
    private bool _isReady = false;
    private bool _isLoaded = false;
    private bool _isLoading = false;
    /// <summary>
    /// Position on the ring in degrees. IconRotation writes this value and reads it back every
    /// frame to place the icons.
    /// </summary>
    private float _angle = 0f;

    public bool IsReady {
        get {
            return _isReady;
        }
    }

    public bool IsLocked {
        get {
            return _isLocked;
        }
    }

    public bool IsLoaded {
        get {
            return _isLoaded;
        }
    }

    public float Angle {
        get {
            return _angle;
        }
        set {
            _angle = value;
        }
    }

    /// <summary>
    /// Does nothing while the icon is locked. If the icon is not yet loaded, it only raises
    /// _isLoading, and Update then does the fill. If it is already loaded, it puts the finished
    /// state back in place at once.
    /// </summary>
    private void StartLoading() {
        if(!_isLocked) {
            if(!_isLoaded) {
                _isLoading = true;
            }
            else {
                LoadingProgress = 1f;
                Sprite.material.SetFloat("_Percent", LoadingProgress);
                _isLoaded = true;
                _isLoading = false;

                // The key is the text "BigTimeGameUnlock" followed by the enum name, for example
                // "BigTimeGameUnlockSlot001". It is written with the value 1 on every unlock path.
                PlayerPrefs.SetInt("BigTimeGameUnlock" + GameName, 1);

                StartCoroutine(WaitForReady());
            } 
        }
    }

    /// <summary>
    /// PressButton and ReleaseButton read whether LockSprite is active, so its visibility must
    /// always match _isLocked.
    /// </summary>
    private void SetLocked(bool isLocked) {
        _isLocked = isLocked;
        if(LockSprite != null) {
            LockSprite.gameObject.SetActive(_isLocked);
        }
    }

    /// <summary>
    /// Runs as a coroutine. It checks again once per end of frame until the profile has a level
    /// name, then sets the icon's lock, fill and loaded state.
    /// </summary>
    private IEnumerator CheckUnlock() {
        // In C#, && binds tighter than ||. So the loop waits while LevelName is null on any panel.
        // It also waits while LevelName is empty and the panel is neither GAME_SELECTION nor
        // FIRST_TUTORIAL.
        while(PlayerProfile.LevelName == null || 
              PlayerProfile.LevelName == string.Empty && 
              (PanelManager.Instance.type != PANEL.GAME_SELECTION && PanelManager.Instance.type != PANEL.FIRST_TUTORIAL)
             ) {
            yield return new WaitForEndOfFrame();
        }

        // OnEnable does not clear _isLoading. A fill that was interrupted, or that was still
        // running when UpdateChallenge was called, therefore resumes from its current
        // LoadingProgress instead of being checked again.
        if(_isLoading == true) {
            SetLocked(false);
            StartLoading();

        } else {
            bool autoUnlock = true;
            // The level is decrypted again on every check, not cached. Ownership uses >=: with
            // UnlockLevel 5, level 5 unlocks and level 4 stays locked.
            long lv = TALNETRO.Encryption.DecryptLong("PASSWORD_PLACEHOLDER", "SALT_PLACEHOLDER", PlayerProfile.Level.Number);
            if(lv >= UnlockLevel) {
                if(Constants.IS_FIRST_TIME_TUTORIAL) {
                    // During the first-time tutorial, only the five listed games can unlock, plus
                    // any game whose lowercased enum name contains "slot" (Slot001 becomes
                    // "slot001"). Every other game stays locked with an empty fill whatever the
                    // level. ClickButton uses the same list, so keep the two in step.
                    if(GameName != GameId.BeamingBoxes && GameName != GameId.GustyGrove && GameName != GameId.KineticConsole && GameName != GameId.GalacticGateways && GameName != GameId.RoverRanger && GameName.ToString().ToLower().IndexOf("slot") == -1) {
                        SetLocked(true);
                        LoadingProgress = 0;
                        Sprite.material.SetFloat("_Percent", LoadingProgress);
                    } else {
                        if(autoUnlock) {
                            // Unlocks at once with a full fill, the same way StartLoading does for
                            // an icon that is already loaded.
                            SetLocked(false);
                            LoadingProgress = 1f;
                            Sprite.material.SetFloat("_Percent", LoadingProgress);
                            _isLoaded = true;
                            _isLoading = false;

                            PlayerPrefs.SetInt("BigTimeGameUnlock" + GameName, 1);

                            StartCoroutine(WaitForReady());
                        } else {
                            if(LockSprite != null) {
                                LockSprite.gameObject.SetActive(false);
                            }
                            LoadingProgress = 0;
                            Sprite.material.SetFloat("_Percent", LoadingProgress);
                        }
                    }
                } else {
                    if(autoUnlock) {
                        SetLocked(false);
                        LoadingProgress = 1;
                        Sprite.material.SetFloat("_Percent", LoadingProgress);
                        _isLoaded = true;
                        _isLoading = false;

                        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameName, 1);

                        StartCoroutine(WaitForReady());
                    } else {
                        if(LockSprite != null) {
                            LockSprite.gameObject.SetActive(false);
                        }
                        LoadingProgress = 0;
                        Sprite.material.SetFloat("_Percent", LoadingProgress);

                    }
                }
            }
            else {
                // Level too low: the icon is locked and the fill is reset to empty.
                SetLocked(true);
                LoadingProgress = 0f;
                Sprite.material.SetFloat("_Percent", LoadingProgress);
            }
        }
    }

    /// <summary>
    /// Runs on every activation. It resets the lock and the click guard, and hides the star unless
    /// the challenge flag is set on the manager that matches the platform mode.
    /// </summary>
    void OnEnable() {
        _isLocked = true;
        _isClick = false;
        if((Constants.SINGLE_GAME_PLATFORM && !PlatformPanelManager.Instance.isSetChallenge) || (!Constants.SINGLE_GAME_PLATFORM && !SceneManager.Instance.isSetChallenge)) {
            if(Star != null) {
                Star.gameObject.SetActive(false);
            }
        }
        // On the first-tutorial panel, Slot001 deactivates itself. activeSelf is then false, so no
        // CheckUnlock is started, because Unity cannot start a coroutine on an inactive object.
        if(GameName == GameId.Slot001 && PanelManager.Instance.type == PANEL.FIRST_TUTORIAL) {
            gameObject.SetActive(false);
        } else {
            gameObject.SetActive(true);
        }
        if(PanelManager.Instance.type == PANEL.GAME_SELECTION || PanelManager.Instance.type == PANEL.FIRST_TUTORIAL) {
            if(gameObject.activeSelf) {
                StartCoroutine(CheckUnlock());
            }
        }
    }

    /// <summary>
    /// Stops CheckUnlock and WaitForReady. OnEnable starts the check again on the next activation.
    /// </summary>
    void OnDisable() {
        StopAllCoroutines();
    }

    /// <summary>
    /// Stores the Animator that sits on the Sprite object, so Sprite must be assigned before Awake
    /// runs. The label shows the level needed to unlock.
    /// </summary>
    void Awake() {
        _animator = Sprite.GetComponent<Animator>();

        if(Star != null) {
            Star.gameObject.SetActive(false);
        }

        _isLoaded = false;
        if(Text != null) {
            Text.text = UnlockLevel.ToString();
        }
    }

    /// <summary>
    /// Outside the tutorial, it waits until the challenge flag is set and then shows the star for
    /// this game. In the tutorial it hides the star and marks the icon ready at once.
    /// </summary>
    private IEnumerator WaitForReady() {
        if(!Constants.IS_FIRST_TIME_TUTORIAL) {
            while((Constants.SINGLE_GAME_PLATFORM && !PlatformPanelManager.Instance.isSetChallenge) || (!Constants.SINGLE_GAME_PLATFORM && !SceneManager.Instance.isSetChallenge)) {
                yield return new WaitForEndOfFrame();
            }
            if(Star != null) {
                Star.gameObject.SetActive(true);
                Star.ShowChallenge(GameName);
            }
            _isReady = true;
        } else {
            if(Star != null) {
                Star.gameObject.SetActive(false);
            }
            _isReady = true;
        }
    }

    /// <summary>
    /// Runs the unlock check again. IconRotation.UpdateChallenge calls this only on active buttons.
    /// </summary>
    public void UpdateChallenge() {
        StartCoroutine(CheckUnlock());
    }

    /// <summary>
    /// A press is ignored while the icon is filling or while the lock icon shows. _isDown makes
    /// "OnPress" play only once until the next release.
    /// </summary>
    public void PressButton() {
        if(_isLoading == false) {
            if(LockSprite == null || LockSprite.gameObject.activeSelf != true) {
                if(!_isDown) {
                    _animator.Play("OnPress");
                    _isDown = true;
                }
            }
        }
    }

    /// <summary>
    /// Plays "OnRelease" only after a matching press, under the same filling and lock conditions.
    /// </summary>
    public void ReleaseButton() {
        if(_isLoading == false) {
            if(LockSprite == null || LockSprite.gameObject.activeSelf != true) {
                if(_isDown) {
                    _animator.Play("OnRelease");
                    _isDown = false;
                }
            }
        }
    }

    /// <summary>
    /// Returns true only when it opened the store page or switched to the game scene; IconRotation
    /// then stops the coroutines of all buttons. In the tutorial, games outside the allowed list
    /// always return false. Outside the tutorial, MoreGames returns true before any lock check.
    /// </summary>
    public bool ClickButton() {
        if(!Constants.IS_FIRST_TIME_TUTORIAL) {
            if(GameName == GameId.MoreGames) {
                OpenAppStore.MoreGames("APP_STORE_ID_PLACEHOLDER", "BUNDLE_ID_PLACEHOLDER");
                return true;
            }
        }
        else {
            if(GameName != GameId.BeamingBoxes && GameName != GameId.GustyGrove && GameName != GameId.KineticConsole && GameName != GameId.GalacticGateways  && GameName != GameId.RoverRanger && GameName.ToString().ToLower().IndexOf("slot") == -1) {
                return false; 
            }
        }

        if(_isLocked == false) {
            // Starts the game only when it is fully loaded, not filling, not already tapped, and
            // no foreground loading screen or popup is showing.
            if(_isLoaded && !_isLoading && !_isClick && !ForegroundManager.Instance.isLoading && !ForegroundManager.Instance.isPopupShow) {
                // NOT allow Slots game to run when not connected to the internet
                if(GameName == GameId.Slot001 && !NetworkCommunication.Instance.isOnline) {
					ForegroundManager.Instance.OpenPopup1Btn(POPUP.SLOTS_NO_CONNECTION, "Sorry we were unable to connect to the server. Please connect to the internet to play slots.", "Info", "Ok", null, TextAnchor.UpperCenter);
                    return false;
                }
                // The guard is set and the coroutines are stopped before the scene switch, so a
                // second tap or a late WaitForReady cannot act on the old scene.
                _isClick = true;
                ForegroundManager.Instance.PlayTouchEffectForwardSound();
                StopAllCoroutines();

                if(Constants.SINGLE_GAME_PLATFORM) {
                    PlatformPanelManager.Instance.SwitchScene(SCENE.GAME, GameName);    
                } else {
                    SceneManager.Instance.SwitchScene(SCENE.GAME, GameName);
                }
                return true;
            }
        }
        else {
            // A tap on a locked icon whose level now qualifies only starts the fill and returns
            // false. A later tap, after loading ends, starts the game. Taps made while the icon is
            // filling are ignored.
            if(!_isLoading) {
                long lv = TALNETRO.Encryption.DecryptLong("PASSWORD_PLACEHOLDER", "SALT_PLACEHOLDER", PlayerProfile.Level.Number);
                if(lv >= UnlockLevel) {
                    SetLocked(false);
                    StartLoading();
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Stops coroutines only. The Update-driven fill is not a coroutine and keeps running if
    /// _isLoading is still set.
    /// </summary>
    public void StopAndCleanup() {
        StopAllCoroutines();
    }

    void Update() {
        // When not playing, the value is written to sharedMaterial, because Renderer.material
        // would create a material copy while the game is not running.
        if(!Application.isPlaying) {
            if(Sprite != null && Sprite.sharedMaterial != null) {
                Sprite.sharedMaterial.SetFloat("_Percent", LoadingProgress);
            }
        } else {
            if(!_isLocked && _isLoading && !_isLoaded) {
                if(Sprite != null && Sprite.material != null) {
                    // The fill grows by 0.025 per frame, so it takes 40 frames to go from 0 to 1,
                    // about two-thirds of a second at 60 fps. The speed therefore depends on frame
                    // rate.
                    LoadingProgress += 0.025f;

                    // Clamping to exactly 1 keeps the shader full. Clearing _isLoading makes the
                    // unlock flag and WaitForReady fire only once.
                    if(LoadingProgress >= 1) {
                        LoadingProgress = 1;
                        _isLoaded = true;
                        _isLoading = false;
                        PlayerPrefs.SetInt("BigTimeGameUnlock" + GameName, 1);
                        StartCoroutine(WaitForReady());
                    }

                    Sprite.material.SetFloat("_Percent", LoadingProgress);
                }
            }
        }
    }
}
