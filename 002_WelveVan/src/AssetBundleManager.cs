using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Downloads the platform's asset bundles (a mini-game's bundle by its GameInfo, the intro bundles
/// by their AssetInfo) and holds them by name and version until they are unloaded. The loaders
/// poll LoaderProgress: it drops to 0 when a download starts and reaches 1 when the download has
/// ended, well or not; a failed download, or one that brings no bundle, raises OnFailed.
/// </summary>
public static class AssetBundleManager
{
	private static Dictionary<string, AssetBundle> _bundles = new Dictionary<string, AssetBundle>();
	private static float _loaderProgress = 0f;

	public static event Action OnFailed;

	public static float LoaderProgress
	{
		get
		{
			return _loaderProgress;
		}
	}

	/// <summary>
	/// The held bundle, or null when it has not been downloaded.
	/// </summary>
	public static AssetBundle GetAssetBundle(GameInfo info, int version)
	{
		return Get(BundleName(info), version);
	}

	public static AssetBundle GetAssetBundle(AssetInfo info, int version)
	{
		return Get(BundleName(info), version);
	}

	/// <summary>
	/// All the bundles, or null unless every one of them is held.
	/// </summary>
	public static AssetBundle[] GetAssetBundles(AssetInfo[] infos, int version)
	{
		AssetBundle[] bundles = new AssetBundle[infos.Length];
		for (int i = 0; i < infos.Length; i++)
		{
			bundles[i] = GetAssetBundle(infos[i], version);
			if (bundles[i] == null)
			{
				return null;
			}
		}
		return bundles;
	}

	public static IEnumerator DownloadAssetBundle(GameInfo info, int version)
	{
		return DownloadOne(BundleName(info), version);
	}

	public static IEnumerator DownloadAssetBundle(AssetInfo info, int version)
	{
		return DownloadOne(BundleName(info), version);
	}

	/// <summary>
	/// Downloads the bundles one after the other; LoaderProgress covers them all and reaches 1
	/// only after the last.
	/// </summary>
	public static IEnumerator DownloadAssetBundles(AssetInfo[] infos, int version)
	{
		_loaderProgress = 0f;
		bool isFailed = false;
		for (int i = 0; i < infos.Length; i++)
		{
			IEnumerator download = Download(BundleName(infos[i]), version, (float)i / infos.Length, 1f / infos.Length);
			while (download.MoveNext())
			{
				yield return download.Current;
			}
			if (GetAssetBundle(infos[i], version) == null)
			{
				isFailed = true;
			}
		}
		_loaderProgress = 1f;
		if (isFailed)
		{
			RaiseFailed();
		}
	}

	/// <summary>
	/// Loads one object of the held bundle; the object is the coroutine's last value, null when
	/// the bundle is not held or does not have it.
	/// </summary>
	public static IEnumerator LoadObject<T>(GameInfo info, int version, string name) where T : UnityEngine.Object
	{
		AssetBundle bundle = GetAssetBundle(info, version);
		yield return bundle != null ? bundle.LoadAsset<T>(name) : null;
	}

	public static IEnumerator LoadObject<T>(AssetInfo info, int version, string name) where T : UnityEngine.Object
	{
		AssetBundle bundle = GetAssetBundle(info, version);
		yield return bundle != null ? bundle.LoadAsset<T>(name) : null;
	}

	public static void Unload(GameInfo info, int version, bool allObjects)
	{
		Unload(BundleName(info), version, allObjects);
	}

	public static void Unload(AssetInfo info, int version, bool allObjects)
	{
		Unload(BundleName(info), version, allObjects);
	}

	private static IEnumerator DownloadOne(string name, int version)
	{
		_loaderProgress = 0f;
		IEnumerator download = Download(name, version, 0f, 1f);
		while (download.MoveNext())
		{
			yield return download.Current;
		}
		_loaderProgress = 1f;
		if (Get(name, version) == null)
		{
			RaiseFailed();
		}
	}

	/// <summary>
	/// One bundle, its progress mapped into [start, start + share] of LoaderProgress. A held bundle
	/// is not downloaded again.
	/// </summary>
	private static IEnumerator Download(string name, int version, float start, float share)
	{
		string key = Key(name, version);
		if (_bundles.ContainsKey(key))
		{
			yield break;
		}
		using (WWW www = WWW.LoadFromCacheOrDownload(BundleUrl(name), version))
		{
			while (!www.isDone)
			{
				_loaderProgress = start + www.progress * share;
				yield return null;
			}
			if (string.IsNullOrEmpty(www.error) && www.assetBundle != null)
			{
				_bundles[key] = www.assetBundle;
			}
			else
			{
				Debug.Log("AssetBundleManager: no bundle " + name + " (" + www.error + ")");
			}
		}
		_loaderProgress = start + share;
	}

	/// <summary>
	/// Each loader subscribes again for its next try, so the handlers are dropped once told: one
	/// failure reaches every waiting loader once.
	/// </summary>
	private static void RaiseFailed()
	{
		Action handler = OnFailed;
		OnFailed = null;
		if (handler != null)
		{
			handler();
		}
	}

	private static AssetBundle Get(string name, int version)
	{
		AssetBundle bundle;
		if (_bundles.TryGetValue(Key(name, version), out bundle))
		{
			return bundle;
		}
		return null;
	}

	private static void Unload(string name, int version, bool allObjects)
	{
		string key = Key(name, version);
		AssetBundle bundle;
		if (_bundles.TryGetValue(key, out bundle))
		{
			if (bundle != null)
			{
				bundle.Unload(allObjects);
			}
			_bundles.Remove(key);
		}
	}

	private static string BundleName(GameInfo info)
	{
		return info.IdAsString.ToLower();
	}

	private static string BundleName(AssetInfo info)
	{
		return info.Id.ToString().ToLower();
	}

	private static string Key(string name, int version)
	{
		return name + "_" + version;
	}

	/// <summary>
	/// The bundles sit on the game's server, one per platform, name and version.
	/// </summary>
	private static string BundleUrl(string name)
	{
		return NetworkCommunication.Instance.restDomain + "/bundle/" + Constants.PLATFORM + "/" + name;
	}
}
