using UnityEngine;

namespace n1969
{
	public class Wiggle : MonoBehaviour {

	// Update is called once per frame
	void Update () {
		// Traces a unit circle around the parent, one turn about every 3.14 seconds.
		transform.localPosition = new Vector3(Mathf.Cos(Time.time*2), Mathf.Sin(Time.time*2), 0)*1;
	}
	}
}
