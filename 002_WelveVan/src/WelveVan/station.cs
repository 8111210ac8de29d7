namespace WelveVan
{
	/// <summary>
	/// A station of the tunnel: it prepares its wall panels, starts them one by one and reports when
	/// they are hidden. newGameControl drives the five stations through this interface.
	/// </summary>
	public interface station
	{
		void PrepareStation();
		void UnloadStation();
		void Disable();
		/// <summary>
		/// Starts a free panel and returns its index, or -1 when no panel is free.
		/// </summary>
		int StartPanel();
		void HideAll();
		bool isHidden();
		void UpdateStation();
	}
}
