using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Base of every test that runs project code on the engine stand-in: each test starts from a
/// clean engine with its own folder for saved data, and the engine is cleared again after it.
/// No exception may escape project code during a test: one that a test expects, it takes out of
/// StandInPlayer.Errors itself. Its shell part (the shell booted, idle or in a game) is in Shell.cs.
/// </summary>
public abstract partial class EngineTest : IDisposable
{
	/// <summary>Frames a server call may take to answer.</summary>
	protected const int FRAMES = 120;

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
		List<Exception> errors = new List<Exception>(StandInPlayer.Errors);
		StandInPlayer.Reset();
		Assert.Empty(errors);
	}

	/// <summary>A scene object with the given components.</summary>
	protected static GameObject Obj(string name, params Type[] components)
	{
		return Child((Transform)null, name, components);
	}

	/// <summary>A scene object under parent (at its local origin) with the given components.</summary>
	protected static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		return Child(parent.transform, name, components);
	}

	protected static GameObject Child(Transform parent, string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent, false);
		foreach (Type type in components)
			go.AddComponent(type);
		return go;
	}

	/// <summary>A scene object (under parent when one is given) holding a new T; the T.</summary>
	protected static T Add<T>(string name, Transform parent = null) where T : Component
	{
		return Child(parent, name).AddComponent<T>();
	}

	/// <summary>Sets a field as the scene's inspector or the object's own flow would (private ones included).</summary>
	protected static void Set(object target, string field, object value)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (f != null)
			{
				f.SetValue(target, value);
				return;
			}
		}
		throw new MissingFieldException(field);
	}

	/// <summary>Runs start with handler on a client event, stepping frames until done.</summary>
	protected static void Await<T>(Action<T> attach, Action<T> detach, T handler, Action start, Func<bool> done)
	{
		attach(handler);
		try
		{
			start();
			Assert.True(StandInPlayer.RunUntil(done, FRAMES), "the call did not finish");
		}
		finally
		{
			detach(handler);
		}
	}
}
