/*
 * Keeps a cached online flag for the app and the no-connection indicators on the online strip in
 * step with it. A single persistent instance counts down a check interval each frame and, on the
 * main or world scene, asks NetworkCommunication to test the connection. The answer arrives in
 * isConnectedCallback, which updates the flag and the strip. Other code reports call results
 * through RecordSuccessfulCall and RecordFailedCallToDb, and asks AbleToConnectWithNetwork, which
 * trusts the cached flag when it is true and otherwise reads device reachability.
 */
using UnityEngine;

namespace TALNETRO
{
    public class NetworkListener : MonoBehaviour
    {
        private static NetworkListener _instance;
        private float _nextListen;
        /// <summary>
        /// Ticket text length when the lock icon was last placed; the position is recomputed only
        /// when the length changes.
        /// </summary>
        private int _ticketTextLength;        
        
        /// <summary>
        /// Seconds between connection checks while connected.
        /// </summary>
        private float networkCheckInterval = 10.0f;
        private bool _connected = true;

        #region Properties

        /// <summary>
        /// Returns the instance found in the scene, or creates a GameObject carrying a new one when
        /// there is none; its Awake then keeps it across scene loads.
        /// </summary>
        public static NetworkListener Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType(typeof(NetworkListener)) as NetworkListener;

                    if (_instance == null)
                    {
                        var networkListener = new GameObject("NetworkListener");
                        _instance = networkListener.AddComponent<NetworkListener>();

                    }
                }
                return _instance;
            }
        }

        public bool Connected
        {
            get { return _connected; }
        }
        #endregion

        /// <summary>
        /// Starts as connected and hides both alerts and the lock, so the strip shows online until
        /// a check says otherwise.
        /// </summary>
        private void Awake()
        {
			_connected = true;
            _nextListen = networkCheckInterval;
            DontDestroyOnLoad(gameObject);
            CheckConnection();
            
            if (ForegroundManager.Instance.stripPanel.Online != null)
            {
                ForegroundManager.Instance.stripPanel.Online.noConnectionAlert1.SetActive(false);
                ForegroundManager.Instance.stripPanel.Online.noConnectionAlert2.SetActive(false);
                ForegroundManager.Instance.stripPanel.Online.ticketLock.SetActive(false);
            }
        }

        /// <summary>
        /// While disconnected the countdown is capped at 1 s and decremented twice per frame: with
        /// 8 s left it drops to 1 and hits 0 after about 0.5 s of frames.
        /// </summary>
        private void Update()
        {
            _nextListen -= Time.deltaTime;

            if (!_connected)
            {
                if (_nextListen > 1.0f)
                    _nextListen = 1.0f;
                _nextListen -= Time.deltaTime;
            }

            // Checks start only from the main or world scene; elsewhere the countdown keeps
            // falling below zero and a check fires on the first frame back there.
            if (PlatformHelper.OnMainOrWorldScene() && _nextListen <= 0.0f)
                CheckConnection();
        }

        /// <summary>
        /// Fires on both pause and resume and requests a check directly, without waiting for the
        /// countdown.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            NetworkCommunication.Instance.CheckConnectionWithCallbackAndReturn(isConnectedCallback, 1.0f);
        }

        /// <summary>
        /// Does nothing until the countdown has run out; it then requests a check and restarts the
        /// interval before the answer comes back.
        /// </summary>
        public void CheckConnection()
        {
            // If timer in the Network Listener hits 0 then it must be not valid
            if (_nextListen <= 0.0f)
            {
                NetworkCommunication.Instance.CheckConnectionWithCallbackAndReturn(isConnectedCallback, 1.0f);
                _nextListen = networkCheckInterval;
            }
        }

        /// <summary>
        /// A failed check counts as connected while NetworkCommunication.isOnline is true; the
        /// strip is updated before the flag is stored.
        /// </summary>
        private void isConnectedCallback(bool isConnect)
        {
            _nextListen = networkCheckInterval;
            PlatformDebugConsole.Print("isConnectedCallback Setting _connected to " + isConnect, isCritical: false);
            if (!isConnect && NetworkCommunication.Instance.isOnline)
            {
                isConnect = true;
            }
			UpdateStatus (isConnect);
			_connected = isConnect;
        }

        /// <summary>
        /// Acts only on the main or world scene or in the game scene. Going offline shows both
        /// alerts and the lock and moves the lock to the left of the ticket count; going online
        /// hides all three.
        /// </summary>
        private void UpdateStatus(bool isConnect)
		{
			var onCorrectPanel = false;
			if (Constants.SINGLE_GAME_PLATFORM)
			{
				onCorrectPanel = PlatformHelper.OnMainOrWorldScene() || PlatformPanelManager.Instance.currentScene == SCENE.GAME;
			}
			else
			{
				onCorrectPanel = PlatformHelper.OnMainOrWorldScene() || SceneManager.Instance.currentScene == SCENE.GAME;
			}

            if (onCorrectPanel)
            {
                if (!isConnect)
                {
                    if (ForegroundManager.Instance.stripPanel.Online != null)
                    {
                        if (ForegroundManager.Instance.stripPanel.Online.noConnectionAlert1.activeInHierarchy == false)
                        {
                            ForegroundManager.Instance.stripPanel.Online.noConnectionAlert1.SetActive(true);
                            ForegroundManager.Instance.stripPanel.Online.noConnectionAlert2.SetActive(true);
                            ForegroundManager.Instance.stripPanel.Online.ticketLock.SetActive(true);
                        }
                        if (_ticketTextLength != ForegroundManager.Instance.stripPanel.Online.ticketSize.text.Length)
                        {
                            var ticketSizeTransform = ForegroundManager.Instance.stripPanel.Online.ticketSize.GetComponent<RectTransform>();
                            if (ticketSizeTransform != null)
                            {
                                RectTransform lockTransform = ForegroundManager.Instance.stripPanel.Online.ticketLock.GetComponent<RectTransform>();
                                if (lockTransform != null)
                                {
                                    // Each character is fontSize × 0.625 wide, a 1 or comma half
                                    // that, plus a margin of 1.2 characters: at font size 40 the
                                    // unit is 25, so 1,250 gives 30 + 12.5 + 12.5 + 25 + 25 + 25 =
                                    // 130 (capped at 330) and the lock sits at x = -130.
                                    float sizeFactor = .625f;
                                    float offset = ForegroundManager.Instance.stripPanel.Online.ticketSize.fontSize * sizeFactor * 1.2f;

                                    string value = ForegroundManager.Instance.stripPanel.Online.ticketSize.text;
                                    int fontSize = ForegroundManager.Instance.stripPanel.Online.ticketSize.fontSize;

                                    _ticketTextLength = value.Length;
                                    for (int i = 0; i < value.Length; ++i) 
                                    {
                                        if (!value[i].Equals(string.Empty)) 
                                        {
                                            if (value[i].ToString().IndexOf("1") != -1 || value[i].ToString().IndexOf(",") != -1) 
                                            {
                                                offset += (fontSize * sizeFactor) * 0.5f;
                                            }
                                            else 
                                            {
                                                offset += (fontSize * sizeFactor);
                                            }
                                        }
                                    }
                                    if (offset > 330.0f)
                                    {
                                        offset = 330.0f;
                                    }
                                    lockTransform.anchoredPosition = new Vector2(-offset, lockTransform.anchoredPosition.y);
                                }
                            }
                        }
                    }
                }
                else if (ForegroundManager.Instance.stripPanel.Online != null)
                {
                    if (ForegroundManager.Instance.stripPanel.Online.noConnectionAlert1.activeInHierarchy == true)
                    {
                        ForegroundManager.Instance.stripPanel.Online.noConnectionAlert1.SetActive(false);
                        ForegroundManager.Instance.stripPanel.Online.noConnectionAlert2.SetActive(false);
                        ForegroundManager.Instance.stripPanel.Online.ticketLock.SetActive(false);
                    }
                }
            }
		}

		/// <summary>
		/// Marks the connection good after a successful call and restarts the interval, which also
		/// postpones the next periodic check.
		/// </summary>
		public void RecordSuccessfulCall()
		{
			_nextListen = networkCheckInterval;
			PlatformDebugConsole.Print("RecordSuccessfulCall setting _connected to true", isCritical: false);
			UpdateStatus (true);
			_connected = true;
		}

		/// <summary>
		/// The false flag is replaced at once by device reachability, so after a failed call the
		/// strip shows offline only when the device reports no network.
		/// </summary>
		public void RecordFailedCallToDb()
		{
			_connected = false;
			IsNetworkReachable(true);
		}

		/// <summary>
		/// Reads only Application.internetReachability, which tells whether a network is available,
		/// not whether the server answers; the result overwrites the cached flag.
		/// </summary>
		private bool IsNetworkReachable(bool updateStrip = false)
        {
			bool result = false;
			if (Application.internetReachability == NetworkReachability.NotReachable) 
			{
				result = false;
			} 
			else 
			{
                result = true;
			}
			_connected = result;
			if (updateStrip)
				UpdateStatus(_connected);
			return result;
        }

		/// <summary>
		/// Determines whether this unit is able to connect with network.  Uses cached data found in this file to prevent unecessary checks.
		/// </summary>
		/// <returns><c>true</c> if this instance is able to connect with network; otherwise, <c>false</c>.</returns>
		public bool AbleToConnectWithNetwork(bool updateStrip = false)
		{
			// A true cache returns without any check; a false one leads to a fresh reachability
			// read that can also refresh the strip.
			if (_connected)
				return true;
			return IsNetworkReachable(updateStrip);
		}

    }
}
