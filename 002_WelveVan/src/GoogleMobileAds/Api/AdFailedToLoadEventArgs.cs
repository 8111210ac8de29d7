using System;

namespace GoogleMobileAds.Api
{
	// Event args passed in a failed to load ad event.
	public class AdFailedToLoadEventArgs : EventArgs
	{
		/// <summary>
		/// Error text for the failed load; may be null if unset.
		/// </summary>
		public string Message { get; set; }
	}
}
