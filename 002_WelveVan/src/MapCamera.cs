using UnityEngine;

/// <summary>
/// The world map's camera; dragged is true while (and right after) the player pans the map, so a
/// tap ending a drag opens nothing.
/// </summary>
public class MapCamera : MonoBehaviour
{
	public float dragThreshold = 10f;

	private bool _dragged;
	private Vector3 _pressPosition;

	public bool dragged
	{
		get { return _dragged; }
	}

	void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			_pressPosition = Input.mousePosition;
			_dragged = false;
		}
		else if (Input.GetMouseButton(0) && (Input.mousePosition - _pressPosition).magnitude > dragThreshold)
		{
			_dragged = true;
		}
	}
}
