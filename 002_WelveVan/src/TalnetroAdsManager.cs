using System.Collections.Generic;

/// <summary>
/// The maker's own (house) ads, apart from the ad networks of AdMediator: it keeps the ids of the
/// house ads the player already holds, which LanlaTix.GetTalnetroAds sends so the server answers
/// with new ones only.
/// </summary>
public class TalnetroAdsManager
{
	private List<string> _adIds = new List<string>();

	private class Nested
	{
		static Nested()
		{
		}

		internal static readonly TalnetroAdsManager instance = new TalnetroAdsManager();
	}

	public static TalnetroAdsManager Instance { get { return Nested.instance; } }

	/// <summary>
	/// The held ids, comma separated; empty when none is held.
	/// </summary>
	public string GetAdIdsStringList()
	{
		return string.Join(",", _adIds.ToArray());
	}
}
