/*
 * Registers the device for Android push notifications and hands the resulting token to the server.
 * On start the native check for enabled notifications can be overridden by a saved flag; without
 * either, a localized popup must be confirmed before registering. A token can arrive either as the
 * native init's return value or later through a native event. The first non-empty token is stored
 * on the player profile, and its submission is retried until the network layer is ready.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SmartLocalization;
using TALNETRO;

public class PushManager : MonoBehaviour
{

    public string AndroidProjectNumber = "YOUR_GOOGLE_PROJECT_NUMBER";
    private string _regToken;

    private const string kBigTimePushPopup = "BigTimePushPopup";

    void Awake()
    {
        // Survives scene loads so the event subscription and the retry coroutine keep running.
        DontDestroyOnLoad(gameObject);
    }

    // Use this for initialization
    void Start()
    {
        bool isNotificationEnabled = NativeManager.Instance.IsNoticationEnabled();

        // The flag is set to 1 after either registration path, so the popup shows only until
        // registration has been started once.
        if (PlayerPrefs.GetInt(kBigTimePushPopup, 0) == 1)
        {
            isNotificationEnabled = true;
        }

        if (!isNotificationEnabled)
        {
            string textTemp = LanguageManager.Instance.GetTextValue("TALNETRO.Text.Notification");
            string textHeader = LanguageManager.Instance.GetTextValue("TALNETRO.Header.Info");
            string textBtn = LanguageManager.Instance.GetTextValue("TALNETRO.Popup.Btn.Yes");

            ForegroundManager.Instance.OpenPopup1Btn(POPUP.SIMPLE_DIALOG, textTemp, textHeader, textBtn, (string obj) =>
            {
                RegisterPushNotification();
                PlayerPrefs.SetInt(kBigTimePushPopup, 1);
            }, TextAnchor.UpperCenter);
        }
        else
        {
            RegisterPushNotification();
            PlayerPrefs.SetInt(kBigTimePushPopup, 1);
        }
    }

    private void RegisterPushNotification()
    {
        // Subscribing before init catches a token delivered later; an empty synchronous result
        // leaves the subscription waiting.
        NativeManager.onRegisterAndroidPush += RegisterAndroidPushEvent;
        _regToken = NativeManager.Instance.InitPushNotificationAndroid(AndroidProjectNumber);
        RegisterAndroidPushEvent(_regToken);
    }

    /// <summary>
    /// Static, so the token is forwarded at most once per process even if both paths deliver one.
    /// </summary>
    static bool tokenSent = false;

    private void RegisterAndroidPushEvent(string token)
    {
        PlatformDebugConsole.Print("Android token = " + token);
        if (!string.IsNullOrEmpty(token))
        {
            _regToken = token;
            NativeManager.onRegisterAndroidPush -= RegisterAndroidPushEvent;
            if (!tokenSent)
            {
                PushTokenReceived(_regToken);
                tokenSent = true;
            }
        }
    }

    void PushTokenReceived(string token)
    {
        PlatformDebugConsole.Print("The Token is : " + token);
        PlayerProfile.notificationString = token;

        StartCoroutine(SubmitInfo());

    }
    IEnumerator SubmitInfo()
    {
        // Each attempt waits 10 s. When the network layer is not ready, a fresh coroutine is
        // started, so it retries every 10 s with no limit.
        yield return new WaitForSeconds(10.0f);
        Debug.Log("SubmitInfo");
        if (NetworkCommunication.Instance.registered && NetworkCommunication.Instance.isOnline)
        {
            NetworkCommunication.Instance.SubmitPushInformation();
        }
        else
        {
            StartCoroutine(SubmitInfo());
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (NetworkCommunication.Instance.isOnline)
        {

        }
    }
}
