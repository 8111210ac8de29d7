/*
 * Describes a serializable booster (tier, influence, count, active flag, UTC expiry) and gives
 * static lookups that map booster types, names and store product ids to offline durations,
 * influence values and base tiers. Each tier has a base value and 2X to 7X variants that share one
 * sprite and one influence but get longer durations. Instances round-trip through ISerializable:
 * GetObjectData writes five named values and the serialization constructor reads them back under
 * the same keys.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class Booster: ISerializable
{
	/// <summary>
	/// A fresh booster has no tier, influence and count of 1, is inactive, and expires at the
	/// moment of creation.
	/// </summary>
	public Booster()
	{
		Type = BoosterType.NONE;
		Influence = 1;
		Number = 1;
		Active = false;
		ExpirationTime = DateTime.UtcNow;
	}

	/// <summary>
	/// Constructor for serializable
	/// </summary>
	public Booster(SerializationInfo info, StreamingContext context)
	{
		// Keys and types must match GetObjectData exactly, or stored boosters fail to deserialize.
		Type = (BoosterType)info.GetValue("type", typeof(BoosterType));
		Influence = (int)info.GetValue("influence", typeof(int));
		Number = (long)info.GetValue("number", typeof(long));
		Active = (bool)info.GetValue("active", typeof(bool));
		ExpirationTime = (DateTime)info.GetValue("expirationTime", typeof(DateTime));
	}
	
	public BoosterType Type { get; set; }
	public int Influence { get; set; }
	public long Number { get; set; }
	public bool Active { get; set; }
	public DateTime ExpirationTime { get; set; }
	
	public string SpriteName
	{
		get	
		{
			// NONE and any type not listed below fall through to the "Booster1" default; all seven
			// variants of a tier share that tier's render sprite.
			string name = "Booster1";
			switch (Type) {

			case BoosterType.NONE:
				name = "Booster1";
				break;
			
			case BoosterType.SUPER:
			case BoosterType.SUPER2X:
			case BoosterType.SUPER3X:
			case BoosterType.SUPER4X:
			case BoosterType.SUPER5X:
			case BoosterType.SUPER6X:
			case BoosterType.SUPER7X:
				name = "Booster1_Render";
				break;
			case BoosterType.MEGA:
			case BoosterType.MEGA2X:
			case BoosterType.MEGA3X:
			case BoosterType.MEGA4X:
			case BoosterType.MEGA5X:
			case BoosterType.MEGA6X:
			case BoosterType.MEGA7X:
				name = "Booster2_Render";
				break;
			case BoosterType.EPIC:
			case BoosterType.EPIC2X:
			case BoosterType.EPIC3X:
			case BoosterType.EPIC4X:
			case BoosterType.EPIC5X:
			case BoosterType.EPIC6X:
			case BoosterType.EPIC7X:
				name = "Booster3_Render";
				break;
			}
			return name;
		}
	}
	
	/// <summary>
	/// Get the data for serialization
	/// </summary>
	public void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		info.AddValue("type", Type);
		info.AddValue("influence", Influence);
		info.AddValue("number", Number);
		info.AddValue("active", Active);
		info.AddValue("expirationTime", ExpirationTime);
	}
	
	/// <summary>
	/// Returns the base offline duration of the tier multiplied by the variant factor, written as
	/// base plus base times (N-1); for example, with a base of 60 the 3X type gives 60 + 120 = 180.
	/// </summary>
	public static long GetExpirationOffline(BoosterType type)
	{
		switch(type)
		{
		case BoosterType.SUPER:
			return TALNETRO.BoosterInfo.EXPIRE_SUPER_OFFLINE;
			
		case BoosterType.SUPER2X:
			return TALNETRO.BoosterInfo.EXPIRE_SUPER_OFFLINE + (TALNETRO.BoosterInfo.EXPIRE_SUPER_OFFLINE);
			
		case BoosterType.SUPER3X:
			return TALNETRO.BoosterInfo.EXPIRE_SUPER_OFFLINE + (TALNETRO.BoosterInfo.EXPIRE_SUPER_OFFLINE*2);
			
		case BoosterType.SUPER4X:
			return TALNETRO.BoosterInfo.EXPIRE_SUPER_OFFLINE + (TALNETRO.BoosterInfo.EXPIRE_SUPER_OFFLINE*3);
			
		case BoosterType.SUPER5X:
			return TALNETRO.BoosterInfo.EXPIRE_SUPER_OFFLINE + (TALNETRO.BoosterInfo.EXPIRE_SUPER_OFFLINE*4);
			
		case BoosterType.SUPER6X:
			return TALNETRO.BoosterInfo.EXPIRE_SUPER_OFFLINE + (TALNETRO.BoosterInfo.EXPIRE_SUPER_OFFLINE*5);
			
		case BoosterType.SUPER7X:
			return TALNETRO.BoosterInfo.EXPIRE_SUPER_OFFLINE + (TALNETRO.BoosterInfo.EXPIRE_SUPER_OFFLINE*6);

		case BoosterType.MEGA:
			return TALNETRO.BoosterInfo.EXPIRE_MEGA_OFFLINE;
			
		case BoosterType.MEGA2X:
			return TALNETRO.BoosterInfo.EXPIRE_MEGA_OFFLINE + (TALNETRO.BoosterInfo.EXPIRE_MEGA_OFFLINE);
			
		case BoosterType.MEGA3X:
			return TALNETRO.BoosterInfo.EXPIRE_MEGA_OFFLINE + (TALNETRO.BoosterInfo.EXPIRE_MEGA_OFFLINE*2);
			
		case BoosterType.MEGA4X:
			return TALNETRO.BoosterInfo.EXPIRE_MEGA_OFFLINE + (TALNETRO.BoosterInfo.EXPIRE_MEGA_OFFLINE*3);
			
		case BoosterType.MEGA5X:
			return TALNETRO.BoosterInfo.EXPIRE_MEGA_OFFLINE + (TALNETRO.BoosterInfo.EXPIRE_MEGA_OFFLINE*4);
			
		case BoosterType.MEGA6X:
			return TALNETRO.BoosterInfo.EXPIRE_MEGA_OFFLINE + (TALNETRO.BoosterInfo.EXPIRE_MEGA_OFFLINE*5);
			
		case BoosterType.MEGA7X:
			return TALNETRO.BoosterInfo.EXPIRE_MEGA_OFFLINE + (TALNETRO.BoosterInfo.EXPIRE_MEGA_OFFLINE*6);

		case BoosterType.EPIC:
			return TALNETRO.BoosterInfo.EXPIRE_EPIC_OFFLINE;
			
		case BoosterType.EPIC2X:
			return TALNETRO.BoosterInfo.EXPIRE_EPIC_OFFLINE + TALNETRO.BoosterInfo.EXPIRE_EPIC_OFFLINE;
			
		case BoosterType.EPIC3X:
			return TALNETRO.BoosterInfo.EXPIRE_EPIC_OFFLINE + (TALNETRO.BoosterInfo.EXPIRE_EPIC_OFFLINE*2);
			
		case BoosterType.EPIC4X:
			return TALNETRO.BoosterInfo.EXPIRE_EPIC_OFFLINE + (TALNETRO.BoosterInfo.EXPIRE_EPIC_OFFLINE*3);
			
		case BoosterType.EPIC5X:
			return TALNETRO.BoosterInfo.EXPIRE_EPIC_OFFLINE + (TALNETRO.BoosterInfo.EXPIRE_EPIC_OFFLINE*4);
			
		case BoosterType.EPIC6X:
			return TALNETRO.BoosterInfo.EXPIRE_EPIC_OFFLINE + (TALNETRO.BoosterInfo.EXPIRE_EPIC_OFFLINE*5);
			
		case BoosterType.EPIC7X:
			return TALNETRO.BoosterInfo.EXPIRE_EPIC_OFFLINE + (TALNETRO.BoosterInfo.EXPIRE_EPIC_OFFLINE*6);
		}
		
        // NONE and any unlisted type get no offline duration.
        return 0;
	}
	
	/// <summary>
	/// Influence depends only on the tier, not on the 2X to 7X factor, so SUPER7X returns the same
	/// value as SUPER.
	/// </summary>
	public static int GetInfluenceOffline(BoosterType type)
	{
		switch(type)
		{
		case BoosterType.SUPER:
		case BoosterType.SUPER2X:
		case BoosterType.SUPER3X:
		case BoosterType.SUPER4X:
		case BoosterType.SUPER5X:
		case BoosterType.SUPER6X:
		case BoosterType.SUPER7X:
			return TALNETRO.BoosterInfo.INFLUENCE_SUPER_OFFLINE;

		case BoosterType.MEGA:
		case BoosterType.MEGA2X:
		case BoosterType.MEGA3X:
		case BoosterType.MEGA4X:
		case BoosterType.MEGA5X:
		case BoosterType.MEGA6X:
		case BoosterType.MEGA7X:
			return TALNETRO.BoosterInfo.INFLUENCE_MEGA_OFFLINE;

		case BoosterType.EPIC:
		case BoosterType.EPIC2X:
		case BoosterType.EPIC3X:
		case BoosterType.EPIC4X:
		case BoosterType.EPIC5X:
		case BoosterType.EPIC6X:
		case BoosterType.EPIC7X:
			return TALNETRO.BoosterInfo.INFLUENCE_EPIC_OFFLINE;
		}
		
		// Unlisted types, NONE included, return 1, which matches the neutral influence a new
		// Booster starts with.
		return 1;
	}
	
	/// <summary>
	/// Collapses a variant name to its base tier, so "MEGA5X" returns MEGA, not MEGA5X; matching is
	/// exact and case-sensitive, and null, empty or unknown text gives NONE.
	/// </summary>
	public static BoosterType GetTypeFromString(string b)
	{
		BoosterType type = BoosterType.NONE;
		
		switch(b)
		{
		case "SUPER":
		case "SUPER2X":
		case "SUPER3X":
		case "SUPER4X":
		case "SUPER5X":
		case "SUPER6X":
		case "SUPER7X":
			type = BoosterType.SUPER;
			break;
		case "MEGA":
		case "MEGA2X":
		case "MEGA3X":
		case "MEGA4X":
		case "MEGA5X":
		case "MEGA6X":
		case "MEGA7X":
			type = BoosterType.MEGA;
			break;
		case "EPIC":
		case "EPIC2X":
		case "EPIC3X":
		case "EPIC4X":
		case "EPIC5X":
		case "EPIC6X":
		case "EPIC7X":
			type = BoosterType.EPIC;
			break;
		}
		
		return type;
	}
	
	/// <summary>
	/// Maps each of the three store product ids to a base tier; any other id, or null, gives NONE.
	/// </summary>
	public static BoosterType GetTypeFromProductId(string id)
	{
		BoosterType type = BoosterType.NONE;
		
		switch(id)
		{
		case "com.fenletra.bigtime.booster1":
			type = BoosterType.SUPER;
			break;
		case "com.fenletra.bigtime.booster2":
			type = BoosterType.MEGA;
			break;
		case "com.fenletra.bigtime.booster3":
			type = BoosterType.EPIC;
			break;
		}
		
		return type;
	}
}
