using UnityEngine;

namespace n1969
{
	public class Bounce : MonoBehaviour {

	// Update is called once per frame
	void Update () {
		// Bobs vertically between -1 and 1 around the parent, one cycle about every 3.14 seconds.
		transform.localPosition = new Vector3(0, Mathf.Sin(Time.time*2), 0)*1;
	}
	}
}
