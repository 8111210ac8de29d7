using System;

/// <summary>
/// A prize pot of the draw: its size and its draw time.
/// </summary>
public class Pot
{
	public string Type;
	public string PotId;
	public long StartSize;
	public long EndSize;
	public DateTime StartTime;
	public DateTime EndTime;
}
