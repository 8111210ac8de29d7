/*
 * Keeps the user and app credentials in PlayerPrefs behind static properties and records where
 * blank values came from. Whenever a credential is set empty or deleted, TrackEmptyKey logs up to
 * three calling method names and, for the access token, app token and app ID, keeps that trace
 * until a non-empty value is set. RecordAnyIncorrectEmptyKey, which WaitForRequest calls when a
 * request's fields contain null, sends one analytics event per kept trace.
 */
using System.Diagnostics;
using UnityEngine;
using UnityEngine.Analytics;
using Debug = UnityEngine.Debug;
using System.Collections.Generic;

namespace TALNETRO
{
	public class NetworkID
	{
		/// <summary>
		/// Call path of the last code that blanked each credential; empty means the value was last
		/// set non-empty or never blanked.
		/// </summary>
		private static string _functionToSetBlankAppID = string.Empty;
		private static string _functionToSetBlankAppToken = string.Empty;
		private static string _functionToSetBlankAccessToken = string.Empty;

		public static string UserID
		{
			get
			{
				return PlayerPrefs.GetString("BigTimeUserID", string.Empty);
			}
			// Unlike the other credentials, UserID keeps no trace, so a blank user ID is only
			// logged.
			set
			{
				if (string.IsNullOrEmpty(value))
					TrackEmptyKey("BigTimeUserID");
				PlayerPrefs.SetString("BigTimeUserID", value);
			}
		}

		public static string UserAccessToken
		{
			get
			{
				return PlayerPrefs.GetString("BigTimeUserAccessToken", string.Empty);
			}
			set
			{
				if (string.IsNullOrEmpty(value))
					TrackEmptyKey("BigTimeUserAccessToken");
				else
					_functionToSetBlankAccessToken = string.Empty;
				PlayerPrefs.SetString("BigTimeUserAccessToken", value);
			}
		}

		public static string AppID
		{
			get
			{
				return PlayerPrefs.GetString("BigTimeAppID", string.Empty);
			}
			set
			{
				if (string.IsNullOrEmpty(value))
					TrackEmptyKey("BigTimeAppID");
				else
					_functionToSetBlankAppID = string.Empty;
				PlayerPrefs.SetString("BigTimeAppID", value);
			}
		}

		public static string AppToken
		{
			get
			{
				return PlayerPrefs.GetString("BigTimeAppToken", string.Empty);
			}
			set
			{
				if (string.IsNullOrEmpty(value))
					TrackEmptyKey("BigTimeAppToken");
				else
					_functionToSetBlankAppToken = string.Empty;
				PlayerPrefs.SetString("BigTimeAppToken", value);
			}
		}

		/// <summary>
		/// Only the user ID and access token can be deleted here; any other key is ignored.
		/// </summary>
		public static void DeleteID(string idKey)
		{
			switch (idKey)
			{
				case "BigTimeUserID":
					PlayerPrefs.DeleteKey("BigTimeUserID");
					TrackEmptyKey("BigTimeUserID");
					break;
				case "BigTimeUserAccessToken":
					PlayerPrefs.DeleteKey("BigTimeUserAccessToken");
					TrackEmptyKey("BigTimeUserAccessToken");
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// For tracking down null keys
		/// </summary>
		/// <param name="key">The key name.</param>
		private static void TrackEmptyKey(string key)
		{
			// Frame 0 is this method and frame 1 its caller, a setter or DeleteID, so names start
			// at frame 2, at most three, joined as A-B-C; a shorter stack yields fewer names.
			var callTrace = string.Empty;
			var st = new StackTrace();
			if (st != null && st.GetFrame(1) != null)
			{
				var frameCount = 0;
				for (int i = 2; i < st.FrameCount; i++)
				{
					if (frameCount < 3)
					{
						callTrace += st.GetFrame(i).GetMethod().Name;
						frameCount += 1;
						if (frameCount < 3)
						{
							callTrace += "-";
						}
					}
					else
						break;
				}
			}

			PlatformDebugConsole.Print(" ##### IT HAPPENED ##### " + key + " - " + callTrace, isCritical: true);
			// The trace stays until a later non-empty set clears it, so every later flagged
			// request reports it again.
			if (key == "BigTimeUserAccessToken")
				_functionToSetBlankAccessToken = callTrace;
			else if (key == "BigTimeAppToken")
				_functionToSetBlankAppToken = callTrace;
			else if (key == "BigTimeAppID")
				_functionToSetBlankAppID = callTrace;
		}

		/// <summary>
		/// Sends a separate event for each credential with a stored trace, pairing the originating
		/// call path with the request type; no trace is cleared here.
		/// </summary>
		public static void RecordAnyIncorrectEmptyKey(string networkCall)
		{
			if (!string.IsNullOrEmpty(_functionToSetBlankAccessToken))
			{
				var dict = new Dictionary<string, object>
				{
					{ "From_Function", _functionToSetBlankAccessToken },
					{ "NetworkCall", networkCall},
					{ "CallWithPath", networkCall + " | " + _functionToSetBlankAccessToken }
				};
				Analytics.CustomEvent("BigTimeUserAccessToken-EmptyNull", dict);
			}
			if (!string.IsNullOrEmpty(_functionToSetBlankAppToken))
			{
				var dict = new Dictionary<string, object>
				{
					{ "From_Function", _functionToSetBlankAppToken },
					{ "NetworkCall", networkCall},
					{ "CallWithPath", networkCall + " | " + _functionToSetBlankAppToken }
				};
				Analytics.CustomEvent("BigTimeAppToken-EmptyNull", dict);
			}
			if (!string.IsNullOrEmpty(_functionToSetBlankAppID))
			{
				var dict = new Dictionary<string, object>
				{
					{ "From_Function", _functionToSetBlankAppID },
					{ "NetworkCall", networkCall},
					{ "CallWithPath", networkCall + " | " + _functionToSetBlankAppID }
				};
				Analytics.CustomEvent("BigTimeAppID-EmptyNull", dict);
			}
		}
	}
}
