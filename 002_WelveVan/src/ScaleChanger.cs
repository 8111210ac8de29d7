/*
 * Makes an object pulse in size while it circles or sways around its local origin. Each instance
 * picks its phase, speed and axis signs once in Start.
 */
using UnityEngine;

public class ScaleChanger : MonoBehaviour {

	float ranX;
	int directionX;
	int directionY;
	int directionsX;
	float speed;
	// Use this for initialization
	void Start () {
		ranX = Random.Range(0f, Mathf.PI);
		// Integer Range(-1, 2) yields -1, 0 or 1. A zero freezes that axis, or for directionsX it
		// freezes the pulse at scale 0.75.
		directionX = Random.Range(-1, 2);
		directionY = Random.Range(-1, 2);
		speed = Random.Range(1f, 3f);
		directionsX = Random.Range(-1, 2);
	}
	
	// Update is called once per frame
	void Update () {
		float ss = (directionsX*Mathf.Sin(Time.time*2+ranX)+1)/4;
		transform.localScale = new Vector3(0.5f + ss, 0.5f + ss, 0)*1;
		transform.localPosition = new Vector3(directionX*Mathf.Cos(Time.time*speed+ranX)/1.5f, directionY*Mathf.Sin(Time.time*speed+ranX)/1.5f, 0)*1;
	}
}
