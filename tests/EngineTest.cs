using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Base of every test that runs project code on the engine stand-in: each test starts from a
/// clean engine with its own folder for saved data, and the engine is cleared again after it.
/// </summary>
public abstract class EngineTest : IDisposable
{
	protected EngineTest()
	{
		StandInPlayer.Reset();
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "welvevan-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Application.persistentDataPath);
	}

	/// <summary>The game server stand-in that .ci/run starts; tests that talk to it need it.</summary>
	protected static string ServerUrl
	{
		get
		{
			string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			Assert.False(string.IsNullOrEmpty(url), "GAME_SERVER_URL must point at the running game server stand-in (.ci/run starts it)");
			return url;
		}
	}

	public virtual void Dispose()
	{
		StandInPlayer.Reset();
	}
}
