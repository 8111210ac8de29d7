using UnityEngine;

namespace RoverRanger
{
/// <summary>
/// Spins its object about local z at a fixed 500 degrees per second.
/// </summary>
public class rotateWheel : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        transform.Rotate(-500.0f * Time.deltaTime * Vector3.forward);
	}
}
}
