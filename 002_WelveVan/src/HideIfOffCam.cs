using System;
using UnityEngine;

/// A simple script that can be attached to objects to deactivate them when they go below the camera view
public class HideIfOffCam : MonoBehaviour
{
	public Camera mainCamera;
	public float updateTime = 0.5f;
	
	private Action _callback;
	private int _index = -1;

	public int Index { get { return _index; } }
	
	private void Awake()
	{
		if(mainCamera == null)
		{
			mainCamera = Camera.main;
		}	
	}
	
	private void MakeInactive()
	{
		// The check fires once the object is 0.75 viewport heights below the bottom edge.
		if(mainCamera.WorldToViewportPoint(transform.position).y <= -0.75f)
		{
			// Polling stops before deactivating, and it starts again only through StartChecking.
			CancelInvoke();
			// The object is parked far away so it cannot show or collide at its old spot before
			// reuse.
			gameObject.transform.localPosition = new Vector3(1000, 5, 0);
			if(_callback != null)
			{
				_callback();
			}
			gameObject.SetActive(false);
		}
	}
	
	public void Reset() { CancelInvoke(); }

	public void SetCallBack(Action callback = null) { _callback = callback; }

	public void SetIndex(int index) { _index = index; }

	public void StartChecking()
	{
		InvokeRepeating("MakeInactive", 0.0f, updateTime);
	}
}
