// Stands in for the Supersonic ad SDK's SupersonicEvents: the static events, which the stand-in agent never raises.
using System;
using System.Collections.Generic;

public static class SupersonicEvents
{
	public static event Action onRewardedVideoInitSuccessEvent;
	public static event Action<SupersonicError> onRewardedVideoInitFailEvent;
	public static event Action onRewardedVideoAdOpenedEvent;
	public static event Action<SupersonicPlacement> onRewardedVideoAdRewardedEvent;
	public static event Action onRewardedVideoAdClosedEvent;
	public static event Action<bool> onVideoAvailabilityChangedEvent;
	public static event Action onVideoStartEvent;
	public static event Action onVideoEndEvent;

	public static event Action onOfferwallInitSuccessEvent;
	public static event Action<SupersonicError> onOfferwallInitFailEvent;
	public static event Action onOfferwallOpenedEvent;
	public static event Action<Dictionary<string, object>> onOfferwallAdCreditedEvent;
	public static event Action onOfferwallClosedEvent;
	public static event Action<SupersonicError> onOfferwallShowFailEvent;
	public static event Action<SupersonicError> onGetOfferwallCreditsFailEvent;

	public static event Action onInterstitialInitSuccessEvent;
	public static event Action<SupersonicError> onInterstitialInitFailedEvent;
	public static event Action onInterstitialReadyEvent;
	public static event Action<SupersonicError> onInterstitialLoadFailedEvent;
	public static event Action onInterstitialShowSuccessEvent;
	public static event Action<SupersonicError> onInterstitialShowFailedEvent;
	public static event Action onInterstitialClickEvent;
	public static event Action onInterstitialOpenEvent;
	public static event Action onInterstitialCloseEvent;
}
