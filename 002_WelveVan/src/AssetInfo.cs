using UnityEngine;
using System;
using System.Runtime.Serialization;

/// <summary>
/// Serialized through ISerializable; the "id" key in both directions must match, or stored data
/// will not load.
/// </summary>
[Serializable]
public class AssetInfo: ISerializable
{
	public ASSET Id;

	/// <summary>
	/// Constructor for serializable
	/// </summary>
	public AssetInfo(SerializationInfo info, StreamingContext context)
	{
		Id = (ASSET)info.GetValue("id", typeof(ASSET));
	}

	/// <summary>
	/// Get the data for serialization
	/// </summary>
	public void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		info.AddValue("id", Id);
	}
}
