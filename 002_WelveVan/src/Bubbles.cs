using UnityEngine;

public class Bubbles : MonoBehaviour {

	float ran;
	// Use this for initialization
	void Start () {
		Setup();
	}

	public void Setup()
	{
		ran = Random.Range(0f, Mathf.PI);
		// Called again on every recycle, so the x offsets add up over time instead of resetting to
		// a centre.
		transform.position = new Vector3(transform.position.x + Random.Range(-8f, 8f), transform.position.y, transform.position.z);
	}
	
	// Update is called once per frame
	void Update () {
		// Rises at 3 units per second while swaying sideways.
		transform.position = new Vector3(transform.position.x + Mathf.Sin(Time.time*2+ran)/70, transform.position.y + Time.deltaTime*3, 0);
	}
}
