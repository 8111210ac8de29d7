using UnityEngine;

/// <summary>
/// A page of a snapping scroll view; index is its place among the pages.
/// </summary>
public class ScrollContent : MonoBehaviour
{
	public int index;
}
