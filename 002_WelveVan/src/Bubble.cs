using UnityEngine;

public class Bubble : MonoBehaviour {

	float ran;
	// Use this for initialization
	void Start () {
		// Random phase so neighbouring bubbles sway out of step.
		ran = Random.Range(0f, Mathf.PI);
	}
	
	// Update is called once per frame
	void Update () {
		// Adds to the current x each frame, so the sway drifts per frame rather than oscillating
		// around a fixed point.
		transform.localPosition = new Vector3( transform.localPosition.x + Mathf.Sin(Time.time*2+ran)/100, transform.localPosition.y, 0);
	}
}
