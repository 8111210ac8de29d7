using UnityEngine;

/// <summary>
/// The arc the game icons sit on: its start and end in degrees and its radius.
/// </summary>
public class ShapeCreator : MonoBehaviour
{
	public int StartDegree;
	public int EndDegree = 180;
	public float Radius = 1f;
}
