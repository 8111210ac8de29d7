using System.Collections.Generic;

/// <summary>
/// What OfflineCache keeps on disk between sessions.
/// </summary>
public class OfflineCacheData
{
	public Dictionary<string, long> HiScores;
	public Dictionary<string, int> Challenges;
	public List<string> QueueCredits;
	public Pots PotManager;
	public Booster ActiveBooster;
	public string DrawPoints;
	public string LifeTimePoints;
	public string Name;
}
