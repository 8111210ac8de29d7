/*
 * Builds, signs and sends form requests and turns each reply into a status-specific callback. A
 * subclass's constructor seeds the form with the app credentials and version. Start then calls the
 * subclass's Initialize for its own fields and adds, as headers, a timestamp and a digest over the
 * URL, the fields and a decrypted secret. The coroutine WaitForRequest posts the result under a
 * timeout, and SetData reads the HTTP status and a JSON array body to route to ResponseStatus200,
 * CheckFailed412, session expiry, ResponseStatus401 or a backup call. Timeouts and transport
 * errors go to RetryCall, which ends in ResponseStatusNoInternet; Start has to run before
 * WaitForRequest, because the coroutine posts the headers and body that Start builds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Analytics;
using TALNETRO;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;
using Debug = UnityEngine.Debug;

namespace LanlaTix
{
	public abstract class NetworkRequest
	{
		/// <summary>
		/// Only a starting value: WaitForRequest overwrites it with one of the three limits below,
		/// in seconds, before every send.
		/// </summary>
		private float _timeout = 2.5f;

		private const float TIMEOUT_GAMEOVER = 3.0f;
		
		private const float TIMEOUT_LEADER = 5.0f;

		private const float TIMEOUT = 10.0f;

		/// <summary>
		/// RetryCall compares the incremented retry count against this; at 0 the first retry
		/// already meets it, so a failed call goes straight to ResponseStatusNoInternet.
		/// </summary>
		private const int MAX_RETRY = 0;

		private int _retryCount;

		protected WWW _www;

		protected WWWForm _form;

		protected REST _restType;

	    protected string _url;

		protected Dictionary<string, string> _headers;

		protected Byte[] _rawData = null;

		protected int _statusCode;

		protected int _responseCode;

		protected string _responseData;

		protected long _timeStamp;

		private bool _isNeedToken;

		/// <summary>
		/// Static like _xMethodParams, so every request shares it and each constructor empties it;
		/// it holds the fields as key:value| pairs for logging, for the issue500 report and for the
		/// null check in WaitForRequest.
		/// </summary>
		protected static string _params;

		protected bool _isNull;

        /// <summary>
        /// Query-string form of the fields that Start hashes into the digest; since it is static, a
        /// request needs to run Start before the next request is constructed, or the digest covers
        /// the newer request's fields.
        /// </summary>
        protected static string _xMethodParams;

        /// <summary>
        /// Kept encrypted; Start decrypts it on every call and appends the result to the digest
        /// input.
        /// </summary>
        protected string _encryptedXNetworkSecret = "<ENCRYPTED_NETWORK_SECRET>";
        /// <summary>
        /// Field initializers run before the constructor body, so the AddField calls made in the
        /// constructor already see version 2.
        /// </summary>
        protected string _xMethodVersion = "2";

		public Action<REST, string> OnCallSucceed;

		public Action<REST, bool> OnCallFailed;
        
        /// <summary>
        /// Pipe-separated diagnostic line of URL, device IP, app version, last HTTP status, last
        /// response code, platform and the logged fields, handed to SecondaryBackup when a reply
        /// cannot be handled normally.
        /// </summary>
        public string issue500
        {
            get
            {
                return _url + "|IPAddress=" + Network.player.ipAddress
                    + "|version=" + "3.2.9"
                    + "|statusCode=" + _statusCode + "|responseCode=" + _responseCode + "|platform=" + Constants.OS + "|" + _params;
            }
        }


		/// <summary>
		/// A request gets appId and appToken only when it needs the token and both are stored, then
		/// fullversion; a missing credential is left out of the form here and only shows up later
		/// through CheckNullAndEmpty.
		/// </summary>
		public NetworkRequest(REST restType, string url, bool needToken)
		{
			_isNull = false;
			_retryCount = 0;
			_restType = restType;
			_url = url;
			_form = new WWWForm();
			_params = string.Empty;
            _xMethodParams = string.Empty;
			_isNeedToken = needToken;
			if (_isNeedToken)
			{
				if (!string.IsNullOrEmpty(NetworkID.AppID) && !string.IsNullOrEmpty(NetworkID.AppToken))
				{
					AddField("appId", NetworkID.AppID);
					AddField("appToken", NetworkID.AppToken);
				}
			}
            AddField("fullversion", "3.2.9");
		}

		/// <summary>
		/// Writes one field to the form body, the log string and the digest string. Example: the
		/// constructor fields followed by cv=0 and platform give
		/// appId=...&amp;appToken=...&amp;fullversion=3.2.9&amp;cv=0&amp;platform=... as digest
		/// input. An empty or null value marks the whole request as incomplete.
		/// </summary>
		protected void AddField(string key, string value)
		{
			if (value == string.Empty || value == null)
				_isNull = true;
			_form.AddField(key, value);
            _params += key + ":" + value + "|";
            
            // Backwards compatibility: version 1 keeps the original xMethodParams composition
            if (_xMethodVersion == "1")
            {
                if(string.IsNullOrEmpty(_xMethodParams))
                {
                    // The first pair gets no leading ampersand and every later pair is prefixed
                    // with one; version 2 below builds the same shape with a different value
                    // encoding.
                    _xMethodParams += key + "=" + WWW.EscapeURL(value);
                }
                else
                {
                    _xMethodParams += "&" + key + "=" + WWW.EscapeURL(value);
                }
            }
            else if (_xMethodVersion == "2")
            {
                // Version 2 encodes values with lowercase percent escapes and is the version named
                // in the X-Talnetro-Digest-Version header. Both sides have to agree on it.
                if (string.IsNullOrEmpty(_xMethodParams))
                {
                    _xMethodParams += key + "=" + LowercaseUrlEncode(value);
                }
                else
                {
                    _xMethodParams += "&" + key + "=" + LowercaseUrlEncode(value);
                }
            }
        }

		protected abstract void Initialize();

		protected abstract void ResponseStatus200();

		protected abstract void ResponseStatus412();

		protected abstract void ResponseStatusFailed();

		/// <summary>
		/// Resets the retry count and lets the subclass add its fields, then fixes headers and
		/// body; a field added after this point is in neither the posted body nor the digest.
		/// </summary>
		public void Start()
		{
			_retryCount = 0;
			Initialize();
            PlatformDebugConsole.Print("URL = " + _url, isCritical: false);
            PlatformDebugConsole.Print("PARAMS = " + MaskToken(_params), isCritical: false);
            // The form's own headers are the base, and the custom headers are added into that
            // dictionary.
            _headers = _form.headers;
            _headers.Add("User-Agent", "Mobile Talnetro-App " + Constants.OS);
            // Utilities.GetUTCTimeStamp's value is cast to long, dropping any fraction; the same
            // string is hashed into the digest and sent as X-Timestamp.
            var timestamp = (long) Utilities.GetUTCTimeStamp();
            var digest = string.Empty;

            var timestampString = timestamp.ToString();
            // The plaintext secret stays in this local and the digest input; it is not added to
            // any header.
            var password = Encryption.Decrypt("<SECRET_KEY>", "<SECRET_SALT>", _encryptedXNetworkSecret);

            var paramStr = _xMethodParams;
            PlatformDebugConsole.Print("URL = " + _url + " paramStr = " + MaskToken(paramStr), isCritical: true);
            // The timestamp's parity picks the concatenation order: 1000 is even and gives
            // timestamp+URL+params+secret, while 1001 gives URL+params+timestamp+secret.
            if (timestamp % 2 == 0)
            {
                digest = timestampString + _url + paramStr + password;
            }
            else
            {
                digest = _url + paramStr + timestampString + password;
            }
            var hash = CryptoSHAHashHelper.getHashSha256(digest);
            _headers.Add("X-Timestamp", timestampString);
            _headers.Add("X-Talnetro-Digest", hash);
            _headers.Add("X-Talnetro-Digest-Version", _xMethodVersion);

            // Body snapshot taken once every field is in; WaitForRequest posts this, not the live
            // form.
            _rawData = _form.data;
        }

		/// <summary>
		/// Replaces every occurrence of the stored app token with *** before logging; with no token
		/// stored or empty text the input comes back unchanged.
		/// </summary>
		private static string MaskToken(string text)
		{
			var token = NetworkID.AppToken;
			if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(token))
				return text;
			return text.Replace(token, "***");
		}

		/// <summary>
		/// True when any field value was empty or null, or when a token-requiring request has no
		/// stored app ID or token; the constructor omits the credentials silently in that second
		/// case, so this is where it shows.
		/// </summary>
		public bool CheckNullAndEmpty()
		{
			if (_isNull)
				return true;
			if (_isNeedToken)
			{
				if (string.IsNullOrEmpty(NetworkID.AppID) || string.IsNullOrEmpty(NetworkID.AppToken))
					return true;
			}
			return false;
		}

        /// <summary>
        /// Coroutine that posts the prepared body and headers and polls the request once per frame.
        /// Waited time is summed from Time.deltaTime, so with a timeScale of 0 the timeout does not
        /// advance.
        /// </summary>
        public IEnumerator WaitForRequest()
        {
            var time = 0.0f;

			// On the game-over panel the limits are short, 5 s for the two leaderboard score
			// submissions and 3 s for anything else; on any other panel it is 10 s.
			if (PanelManager.Instance.type == PANEL.GAMEOVER) 
			{
				if (_restType == REST.ADD_USER_SCORE_LB || _restType == REST.ADD_USER_SCORE_PA_LB)
				{
					_timeout = TIMEOUT_LEADER;
				}
				else 
				{
					_timeout = TIMEOUT_GAMEOVER;
				}
 			}
			else 
			{
				_timeout = TIMEOUT;
			}

            #region PRECAUSTIONARY NULL CHECKS
            // PRECAUSTIONARY CHECKS
            if (_params.Contains("null"))
            {
                // A literal null in the logged fields makes NetworkID send analytics naming the
                // code path that last blanked a credential.
                NetworkID.RecordAnyIncorrectEmptyKey(_restType.ToString());
            }

            if (_form.data.Length < 1 || string.IsNullOrEmpty(_form.data.ToString()))
            {
                PlatformDebugConsole.PrintError("RAW DATA MISSING = " + _form.data.ToString(), isCritical: true);
            }
            #endregion

            // The using block disposes the request when the coroutine body finishes.
            using (_www = new WWW(_url, _rawData, _headers))
            {
				if (PanelManager.Instance.type == PANEL.GAMEOVER && time >= _timeout && _www.isDone == false)
				{
					Handheld.StopActivityIndicator();
					Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
					Handheld.StartActivityIndicator();
				}
				// Leaves on completion, on a transport error or once summed frame time reaches the
				// limit; each pass waits for the end of the frame.
				while (_www != null && !_www.isDone && string.IsNullOrEmpty(_www.error) && time < _timeout)
				{
					time += Time.deltaTime;
					yield return new WaitForEndOfFrame();
				}

				Handheld.StopActivityIndicator();

				// If an error message exists, report it
				if (!string.IsNullOrEmpty(_www.error))
				{
					PlatformDebugConsole.PrintError("_www.error = " + _www.error + " _url " + _url, isCritical: true);
					Analytics.CustomEvent("NetworkCallErrors", new Dictionary<string, object>
					{
						{ "Error", _www.error },
						{ "RestType", _restType.ToString() }
					});
				}

				// A timeout counts only while the request is still running; a request that
				// finished on the frame that crossed the limit is handled as a reply.
				if ((time >= _timeout && _www.isDone == false) || !string.IsNullOrEmpty(_www.error))
				{
					// The countdown request never retries: it reports failure with true at once
					// and releases the request.
					if (_restType == REST.GET_CURRENT_COUNTDOWN)
					{
						// Just call on fail on this function because we don't want to stall game.
						if (OnCallFailed != null)
							OnCallFailed(_restType, true);
						StopRequest();
					}
					else
					{
						RetryCall();
					}
                }
                else
                {
                    yield return _www;
					// An error that still came with response headers has a status line, so it is
					// parsed like a reply to reach the status handlers; an error without headers
					// is retried.
					if (!string.IsNullOrEmpty(_www.error))
                    {
                        if (_www.responseHeaders.Count == 0)
						    RetryCall();
                        else
                            SetData(_www.text, _www.responseHeaders["STATUS"]);
					}
					else
					{
                        SetData(_www.text, _www.responseHeaders["STATUS"]);
					}
				}
            }
		}

		/// <summary>
		/// Takes the second space-separated token of the status line: HTTP/1.1 412 Precondition
		/// Failed gives 412.
		/// </summary>
		private void SetData(string responseRaw, string statusValue)
		{
			string[] statusText = statusValue.Split(' ');
			SetData(responseRaw, int.Parse(statusText[1]));
		}

		/// <summary>
		/// Expects a JSON array body: element 0 an object whose code becomes _responseCode, element
		/// 1 the payload kept as text, and with three or more elements the last one a long
		/// timestamp. Missing parts keep -1, empty and -1.
		/// </summary>
		private void SetData(string responseRaw, int statusCode)
		{
            _statusCode = statusCode;
            _responseCode = -1;
            _timeStamp = -1;
			_responseData = string.Empty;
			if (responseRaw != null && responseRaw != string.Empty)
			{
				object[] szJSONArray = JsonConvert.DeserializeObject<object[]>(responseRaw);
                if (szJSONArray.Length > 0)
                {
                    CodeSection codeSection = JsonConvert.DeserializeObject<CodeSection>(szJSONArray[0].ToString());

                    _responseCode = codeSection.code;
                }
                if (szJSONArray.Length > 1)
                    _responseData = szJSONArray[1].ToString();
                if (szJSONArray.Length > 2)
                    _timeStamp = long.Parse(szJSONArray[szJSONArray.Length - 1].ToString());
			}
			// The request is released before any handler runs, so handlers that retry or start
			// other calls begin with _www cleared.
			StopRequest();
			
			
			switch (_statusCode)
            {
				case 200:
					// A negative code inside a 200 is treated as the matching 412 code: -10
					// becomes 10 and expires the session. An empty body leaves -1, which becomes 1
					// and reaches ResponseStatus412.
					if (_responseCode < 0)
					{
						_responseCode = Mathf.Abs(_responseCode);
						CheckFailed412(_responseCode);
					}
					else 
					{
						ResponseStatus200();
					}
					break;
                case 401:
                    ResponseStatus401();
                    break;
				case 412:
					CheckFailed412(_responseCode);
					break;
				// Any other status, 500 included, goes to the backup channel with the issue500
				// report; the backup request itself ends in ResponseStatusFailed, so a failing
				// backup does not start another backup.
				default:
					if (_restType != REST.BACKUP)
					{
						NetworkCommunication.Instance.SecondaryBackup(issue500);
					}
					else
					{
                        ResponseStatusFailed();
					}
					break;
			}
		}

		/// <summary>
		/// Codes 10, 11, 20, 30, 40 and 50 expire the session, 12 goes to the backup channel like
		/// an unexpected status, and every other code is left to the subclass's ResponseStatus412.
		/// </summary>
		private void CheckFailed412(int responseCode)
		{
			switch (responseCode)
			{
                // Session Expired
			    case 10:
                    SessionExpiration();
                    break;
                case 11:
                    SessionExpiration();
                    break;
                case 12:
                    if (_restType != REST.BACKUP)
                        NetworkCommunication.Instance.SecondaryBackup(issue500);
                    else
                        ResponseStatusFailed();
                    break;
                case 20:
                    SessionExpiration();
                    break;
                case 30:
                    SessionExpiration();
                    break;
                case 40:
                    SessionExpiration();
                    break;
                case 50:
                    SessionExpiration();
                    break;
                // Anything not configured
                default:
                    ResponseStatus412();
					break;
			}
		}

		/// <summary>
		/// Reaction once retries are used up: a no-internet popup whose close reports failure with
		/// true. The subclasses in this file override it to report false with no popup.
		/// </summary>
		protected virtual void ResponseStatusNoInternet()
		{
			ForegroundManager.Instance.OpenPopupSpecial(POPUP.NO_INTERNET, Constants.GetSpecialInfo("no_internet"), null, null, (type) =>
			{
				if (OnCallFailed != null)
					OnCallFailed(_restType, true);
			});
		}

        /// <summary>
        /// A 401 goes to FacebookManager's token-expiration handling, not to the subclass
        /// callbacks.
        /// </summary>
        protected virtual void ResponseStatus401()
        {
            FacebookManager.Instance.FBTokenExpiration(false);
        }

		/// <summary>
		/// While the shared isSessionExpired flag is set, later expiry codes from any request do
		/// nothing. On the login scene the app restarts; on a login or register panel only the data
		/// is reset and reconnection begins; anywhere else a popup resets the data on close and
		/// opens LOGIN_CHOICE.
		/// </summary>
		private void SessionExpiration()
		{
			if (!NetworkCommunication.Instance.isSessionExpired)
			{
				NetworkCommunication.Instance.isSessionExpired = true;

                // Which scene manager holds the current scene depends on whether the build is a
                // single-game platform.
                if (Constants.SINGLE_GAME_PLATFORM)
                {
                    if (PlatformPanelManager.Instance.currentScene == SCENE.LOGIN)
                    {
                        NetworkCommunication.Instance.DestroyAllObjectsAndReStart(true);
                        return;
                    }
                }
                else if (SceneManager.Instance.currentScene == SCENE.LOGIN)
                {
                    NetworkCommunication.Instance.DestroyAllObjectsAndReStart(true);
                    return;
                }
                
				if (PanelManager.Instance.lastPanel != null)
				{
					if (PanelManager.Instance.lastPanel.type == PANEL.LOGIN_CHOICE ||
						PanelManager.Instance.lastPanel.type == PANEL.LOGIN_EMAIL ||
						PanelManager.Instance.lastPanel.type == PANEL.REGISTER_EMAIL)
					{
						// Just reset all data because the user hasn't logged in yet
						NetworkCommunication.Instance.ResetAllData(true);
                        NetworkCommunication.Instance.ReConnectionCallback(true);
						return;
					}
				}
				
				ForegroundManager.Instance.HideLoader();
				ForegroundManager.Instance.OpenPopupSpecial(POPUP.SESSION_EXPIRED, Constants.GetSpecialInfo("session_expired"), null, null, (data) =>
				{
					NetworkCommunication.Instance.ResetAllData(true);
                    if (PlatformHelper.OnMainOrWorldScene())
                        PanelManager.Instance.OpenPanel(PANEL.LOGIN_CHOICE);
                    else
                        PlatformHelper.SwitchToMainOrWorldSceneAndPanel(PANEL.LOGIN_CHOICE);
				});
			}
		}

		/// <summary>
		/// Returns the MD5 of the prefix, the device's unique identifier and the suffix as 32
		/// lowercase hex characters, two per byte.
		/// </summary>
		protected string GetSecret()
		{
            MD5 md5Hasher = MD5.Create();
            string input = "<SECRET_PREFIX>" + NetworkCommunication.Instance.GetUniqueIdentifier() + "<SECRET_SUFFIX>";
            byte[] hashed = md5Hasher.ComputeHash(Encoding.UTF8.GetBytes(input));
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < hashed.Length; i++)
			{
				sb.Append(hashed[i].ToString("x2"));
			}
            return sb.ToString();
		}

		/// <summary>
		/// Deleting the stored user ID and access token also records the call trace in NetworkID;
		/// the popup is then chosen by _responseCode, and every popup reports failure with false
		/// when closed.
		/// </summary>
		protected void LoginEmailFailed()
		{
			// Delete current NetworkId's

			NetworkID.DeleteID("BigTimeUserID");
			NetworkID.DeleteID("BigTimeUserAccessToken");

			// Codes 1 and 6 have their own messages; 2 and any other code share the generic
			// failure text.
			switch (_responseCode)
			{
				case 1:
					ForegroundManager.Instance.OpenPopupSpecial(POPUP.EMAIL_FAIL, Constants.GetSpecialInfo("email_invalid"), null, null, (data) =>
						{
							if (OnCallFailed != null)
								OnCallFailed(_restType, false);
						});
					break;
				case 2:
					ForegroundManager.Instance.OpenPopupSpecial(POPUP.EMAIL_FAIL, Constants.GetSpecialInfo("email_failed"), null, null, (data) =>
					{
						if (OnCallFailed != null)
							OnCallFailed(_restType, false);
                    });
					break;
				case 6:
					ForegroundManager.Instance.OpenPopupSimple(POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo("err_email_used_by_facebook"), null, null, (data) => {
						if (OnCallFailed != null)
							OnCallFailed(_restType, false);
					});
					break;
				default:
					ForegroundManager.Instance.OpenPopupSpecial(POPUP.EMAIL_FAIL, Constants.GetSpecialInfo("email_failed"), null, null, (data) =>
					{
						if (OnCallFailed != null)
							OnCallFailed.Invoke(_restType, false);
					});
					break;
			}
		}

		/// <summary>
		/// Stops the WaitForRequest timer and disposes the request; if it was still running, an
		/// activity indicator is shown for the length of the dispose.
		/// </summary>
		protected void StopRequest()
		{
			TimeManager.Instance.StopTimer(WaitForRequest());
			if (_www != null)
			{
				var activityIndicator = !_www.isDone;
				if (activityIndicator)
				{
					Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
					Handheld.StartActivityIndicator();
				}
				_www.Dispose();
				_www = null;
				if (activityIndicator)
				{
					Handheld.StopActivityIndicator();
				}
			}
		}

	    /// <summary>
	    /// Counts the attempt, then either gives up through ResponseStatusNoInternet or schedules
	    /// WaitForRequest again; Start is not rerun, so headers, timestamp and digest stay as first
	    /// built.
	    /// </summary>
	    protected void RetryCall()
		{
			StopRequest();
			++_retryCount;
			TimeManager.Instance.StopTimer(WaitForRequest());
			if (_retryCount >= MAX_RETRY)
			{
				ResponseStatusNoInternet();
			}
			else
			{
				TimeManager.Instance.AddTimer(WaitForRequest());
			}
		}

        /// <summary>
        /// Lowercases the two hex digits after each percent sign from EscapeDataString: é becomes
        /// %C3%A9 and then %c3%a9, and letters outside escapes keep their case.
        /// </summary>
        private string LowercaseUrlEncode(string s)
        {
            // Use percent encoding based on RFC3986
            char[] encoded = Uri.EscapeDataString(s).ToCharArray();
            // The bound keeps both following characters inside the array; the index is incremented
            // before the right side is read, so each assignment lowercases the character it reads.
            for (int i = 0; i < encoded.Length - 2;)
            {
                if (encoded[i] == '%')
                {
                    encoded[++i] = char.ToLower(encoded[i]);
                    encoded[++i] = char.ToLower(encoded[i]);
                }
                else
                {
                    ++i;
                }
            }
            return new string(encoded);
        }
    }

    /// <summary>
    /// Sends the current ad ID list; only response code 0 produces a callback, and other codes on a
    /// 200 end without one.
    /// </summary>
    public class GetTalnetroAds : NetworkRequest
    {
        public GetTalnetroAds(REST restType, string url, bool needToken = true) : base(restType, url, needToken) { }

        protected override void Initialize()
        {
            AddField("talnetroAdIds", TalnetroAdsManager.Instance.GetAdIdsStringList());
        }

        protected override void ResponseStatus200()
        {
            if (_responseCode == 0)
            {
                if (OnCallSucceed != null)
                    OnCallSucceed(_restType, _responseData);
            }
        }

        /// <summary>
        /// Retrying runs out at once, so this ends in the quiet failure below.
        /// </summary>
        protected override void ResponseStatus412()
        {
            RetryCall();
        }

        protected override void ResponseStatusFailed()
        {
            RetryCall();
        }
        
        /// <summary>
        /// Replaces the popup: the ads request reports failure with false and shows nothing.
        /// </summary>
        protected override void ResponseStatusNoInternet()
        {
            if (OnCallFailed != null)
                OnCallFailed(_restType, false);
        }

    }

    /// <summary>
    /// Sends no extra fields; code 0 stores BigTimeBundleLoaded as 1 before calling back, and any
    /// other code on a 200 retries.
    /// </summary>
    public class AssetBundleLoaded : NetworkRequest
    {
        public AssetBundleLoaded(REST restType, string url, bool needToken = true) : base(restType, url, needToken) { }

        protected override void Initialize()
        {
        }

        protected override void ResponseStatus200()
        {
            if (_responseCode == 0)
			{
				PlayerPrefs.SetInt("BigTimeBundleLoaded", 1);
                if (OnCallSucceed != null)
                    OnCallSucceed(_restType, _responseData);
            }
            else
                RetryCall();
        }

        protected override void ResponseStatus412()
        {
            RetryCall();
        }

        protected override void ResponseStatusFailed()
        {
            if (OnCallFailed != null)
                OnCallFailed(_restType, false);
        }

        protected override void ResponseStatusNoInternet()
        {
            if (OnCallFailed != null)
                OnCallFailed(_restType, false);
        }

    }

	/// <summary>
	/// Requests asset bundle data for this platform with cv fixed at 0; a 412 carrying code 2
	/// forces an update with no way to continue, and other failures retry.
	/// </summary>
	public class GetAssetBundle : NetworkRequest
	{
		public GetAssetBundle(REST restType, string url, bool needToken = true) : base(restType, url, needToken) {}

		protected override void Initialize()
		{
			AddField("cv", "0");
			AddField("platform", Constants.PLATFORM);
		}

		protected override void ResponseStatus200()
		{
			if (_responseCode == 0)
			{
				if(OnCallSucceed != null)
					OnCallSucceed(_restType, _responseData);
			}
			else if (_responseCode == 1)
			{
				// Optional update: the first callback continues as on code 0, the second resets
				// all data and opens the store page.
				ForegroundManager.Instance.OpenPopupSpecial(POPUP.VERSION_AVAILABLE, Constants.GetSpecialInfo("version_available"), null, null, (data) =>
				{
                    if (OnCallSucceed != null)
						OnCallSucceed(_restType, _responseData);
				}, (data) =>
				{
					NetworkCommunication.Instance.ResetAllData(true);
					OpenAppStore.Open("<APP_STORE_ID>", "<BUNDLE_ID>");
				});
			}
			else
			{
				RetryCall();
			}
		}

		protected override void ResponseStatus412()
		{
			if (_responseCode == 2)
			{
				ForegroundManager.Instance.OpenPopupSpecial(POPUP.VERSION_NEED, Constants.GetSpecialInfo("version_need"), null, null, (data) =>
				{
					NetworkCommunication.Instance.ResetAllData(true);
					OpenAppStore.Open("<APP_STORE_ID>", "<BUNDLE_ID>");
				});
			}
			else
			{
				RetryCall();
			}

		}

		protected override void ResponseStatusFailed()
		{
			RetryCall();
		}

		protected override void ResponseStatusNoInternet()
		{
			if (OnCallFailed != null)
				OnCallFailed(_restType, false);
		}
	}
}
