/*
 * Runs a step-by-step finger-gesture tutorial overlay whose help steps are JSON held by
 * PlatformPanelManager or SceneManager, chosen by Constants.SINGLE_GAME_PLATFORM. FadeIn loads a
 * step's localized text and finger animations, then Update raises the CanvasGroup alpha until the
 * fingers play and IsReady turns true. A step-finished event starts FadeOut; at zero alpha the
 * fingers stop, and if the manager is on its last tutorial step it is told via
 * FinishedStepTutorial. The tutorial-finished event may show the in-game challenge, then destroys
 * this object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using Newtonsoft.Json;
using TALNETRO;

[RequireComponent(typeof(CanvasGroup))]
public class FingerTutorial : MonoBehaviour
{

    #region Variables
    /// <summary>
    /// Alpha change per frame, not scaled by deltaTime, so a full fade takes roughly ten Update
    /// calls whatever the frame rate.
    /// </summary>
    const float kAlphaFade = 0.1f;
    public GameObject FingerPrefab;

    /// <summary>
    /// Indexed by step number; filled once in Awake unless already set.
    /// </summary>
    private GameHelpData[] _helpSteps;

    /// <summary>
    /// Pool that grows to the largest finger count any step has needed and never shrinks; surplus
    /// entries are deactivated instead.
    /// </summary>
    private List<FingerContainer> _fingerContainers;

    private CanvasGroup _canvasGroup;
    private LocalizedTextUI _text;
    [Range(0, 10)]
    public float StopFor = 0.5f;

    /// <summary>
    /// _isUpdating gates the fade in Update, and _isShow picks its direction: true fades in, false
    /// fades out.
    /// </summary>
    private bool _isUpdating = false;
    private bool _isShow = false;
    private bool _isReady = false;

    private int _count = 0;

    /// <summary>
    /// Stored from the latest event so the end of the fade-out can pass it on to
    /// FinishedStepTutorial.
    /// </summary>
    private bool _isShowChallenge = true;
    #endregion
    #region Properties

    public int MaxStep
    {
        get
        {
            if (_helpSteps == null)
            {
                return 0;
            }
            return _helpSteps.Length;
        }
    }
    public bool IsReady
    {
        get
        {
            return _isReady;
        }
    }

    #endregion

    #region Unity
    void Awake()
    {
        _canvasGroup = GetComponent<CanvasGroup>();
        _text = GetComponentInChildren<LocalizedTextUI>();

        _count = 0;
        _canvasGroup.alpha = 0;
        _isShow = false;
        _isUpdating = false;
        _isReady = false;

        if (_helpSteps == null)
        {
            if (Constants.SINGLE_GAME_PLATFORM)
            {
                _helpSteps = JsonConvert.DeserializeObject<GameHelpData[]>(PlatformPanelManager.Instance.gameHelpData);
            }
            else
            {
                _helpSteps = JsonConvert.DeserializeObject<GameHelpData[]>(SceneManager.Instance.gameHelpData);
            }
        }
    }

    /// <summary>
    /// Subscriptions are removed in OnDisable so the static events drop this handler when the
    /// object is disabled or destroyed.
    /// </summary>
    void OnEnable()
    {
        if (Constants.SINGLE_GAME_PLATFORM)
        {
            PlatformPanelManager.onFinishedStepTutorial += DoneStep;
            PlatformPanelManager.onFinishedTutorial += Done;
        }
        else
        {
            SceneManager.onFinishedStepTutorial += DoneStep;
            SceneManager.onFinishedTutorial += Done;
        }
    }

    void OnDisable()
    {
        if (Constants.SINGLE_GAME_PLATFORM)
        {
            PlatformPanelManager.onFinishedStepTutorial -= DoneStep;
            PlatformPanelManager.onFinishedTutorial -= Done;
        }
        else
        {
            SceneManager.onFinishedStepTutorial -= DoneStep;
            SceneManager.onFinishedTutorial -= Done;
        }
    }

    void DoneStep(bool showChallenge)
    {
        _isShowChallenge = showChallenge;
        FadeOut();
    }

    /// <summary>
    /// Ends the whole tutorial at once, without a fade.
    /// </summary>
    void Done(bool showChallenge)
    {
        _isShowChallenge = showChallenge;

        if (_isShowChallenge)
        {
            if (Constants.SINGLE_GAME_PLATFORM)
            {
                PlatformPanelManager.Instance.ShowInGameChallenge();
            }
            else
            {
                SceneManager.Instance.ShowInGameChallenge();
            }
        }

        Destroy(gameObject);
    }

    void Update()
    {
        if (_isUpdating)
        {
            if (_isShow)
            {
                // Once alpha reaches 1 it is clamped, the fade stops and the active fingers start
                // playing.
                if (_canvasGroup.alpha < 1)
                {
                    _canvasGroup.alpha += kAlphaFade;
                }
                else
                {
                    _canvasGroup.alpha = 1;
                    _isShow = false;
                    _isUpdating = false;

                    Play();
                }
            }
            else
            {
                if (_canvasGroup.alpha > 0)
                {
                    _canvasGroup.alpha -= kAlphaFade;
                }
                else
                {
                    // Setting _isShow true here means a later _isUpdating flag would fade back in.
                    _canvasGroup.alpha = 0;
                    _isShow = true;
                    _isUpdating = false;

                    Stop();

                    // Only the last tutorial step reports back; earlier steps just go dark and
                    // wait for the next FadeIn.
                    if (Constants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.tutorialStep == PlatformPanelManager.Instance.maxTutorialStep)
                    {
                        PlatformPanelManager.Instance.FinishedStepTutorial(_isShowChallenge);
                    }
                    else if (!Constants.SINGLE_GAME_PLATFORM && SceneManager.Instance.tutorialStep == SceneManager.Instance.maxTutorialStep)
                    {
                        SceneManager.Instance.FinishedStepTutorial(_isShowChallenge);
                    }
                }
            }
        }
    }
    #endregion

    #region Public
    public void FadeInWithLocation(Vector3 viewPort, int step = 0)
    {
        // Replaces the first finger's path with this single viewport point, changing the stored
        // step data for any later FadeIn of the same step; the step needs at least one finger.
        _helpSteps[step].fingers[0].Positions = new Vector3[] { viewPort };
        FadeIn(step);
    }

    public void FadeIn(int step = 0)
    {
        // Must be set before Initialize, which reads the step at _count.
        _count = step;

        Initialize();

        // Restarting from zero makes the fade-in visible even if a previous fade was mid-way.
        _canvasGroup.alpha = 0;
        _isShow = true;
        _isUpdating = true;
    }

    public void FadeOut()
    {
        _isReady = false;

        // Starting from full alpha makes the fade-out run its whole length.
        _canvasGroup.alpha = 1;
        _isShow = false;
        _isUpdating = true;
    }
    #endregion
    #region Private
    private void Initialize()
    {
        string txt = string.Empty;
        if (Constants.SINGLE_GAME_PLATFORM)
        {
            // For game Id 7 and step 2 the key is "TALNETRO.Game.7.Step2".
            txt = "TALNETRO.Game." + PlatformPanelManager.Instance.gameInfo.Id.ToString() + ".Step" + _count.ToString();
        }
        else
        {
            txt = "TALNETRO.Game." + SceneManager.Instance.gameInfo.Id.ToString() + ".Step" + _count.ToString();
        }
        _text.UpdateKey(txt);

        if (_fingerContainers == null)
        {
            _fingerContainers = new List<FingerContainer>();
        }
        // With two pooled fingers and a step needing five, dif is 3 and three new prefabs are
        // created under this transform.
        if (_fingerContainers.Count < _helpSteps[_count].fingers.Length)
        {
            var dif = _helpSteps[_count].fingers.Length - _fingerContainers.Count;
            if (dif > 0)
            {
                for (int i = 0; i < dif; i++)
                {
                    var m = Instantiate(FingerPrefab);
                    m.transform.SetParent(transform);
                    m.transform.localPosition = Vector3.zero;
                    m.transform.localScale = Vector3.one;

                    // Assumes FingerPrefab carries a FingerContainer component.
                    var fingerContainer = m.GetComponent<FingerContainer>();
                    _fingerContainers.Add(fingerContainer);
                }
            }
        }

        // The first N containers get this step's finger data and the pause time StopFor; the rest
        // are hidden and stopped.
        for (int i = 0; i < _fingerContainers.Count; i++)
        {
            if (i < _helpSteps[_count].fingers.Length)
            {
                _fingerContainers[i].gameObject.SetActive(true);
                _fingerContainers[i].Initialize(_helpSteps[_count].fingers[i], StopFor);
            }
            else
            {
                _fingerContainers[i].gameObject.SetActive(false);
                _fingerContainers[i].StopUpdate();
            }
        }
    }

    private void Play()
    {
        for (int i = 0; i < _fingerContainers.Count; i++)
        {
            // Only active containers belong to the current step, so hidden ones stay still.
            if (_fingerContainers[i].gameObject.activeSelf)
            {
                _fingerContainers[i].Play();
            }
        }
        // IsReady turns true only after the fade-in completes and the fingers start.
        _isReady = true;
    }

    private void Stop()
    {
        for (int i = 0; i < _fingerContainers.Count; i++)
        {
            // Inactive containers were already stopped in Initialize.
            if (_fingerContainers[i].gameObject.activeSelf)
            {
                _fingerContainers[i].StopUpdate();
            }
        }
    }
    #endregion
}
