/*
 * Moves a sprite sideways each frame at a random speed in the sign of direction. Setup rerolls
 * that speed and is called again when the fish is recycled.
 */
using UnityEngine;

public class Fish : MonoBehaviour {

	public int direction;
	float speed = 3;
	// Use this for initialization
	void Start () {
		Setup();
	}

	public void Setup()
	{
		speed = Random.Range(2f, 3.5f);
		// Speed 2 to 3.5 maps to scale 0.5 to 2. For example, speed 3 gives scale 1.5, alpha 1 and
		// sorting order -2.
		float scale = speed - 1.5f;
		transform.localScale = Vector3.one*scale;
		Color col = GetComponent<SpriteRenderer>().color;
		col.a = scale/2 + 0.25f;
		GetComponent<SpriteRenderer>().color = col;
		if (scale > 1.25)
			GetComponent<SpriteRenderer>().sortingOrder = -2;
		else
			GetComponent<SpriteRenderer>().sortingOrder = -4;
	}
	
	// Update is called once per frame
	void Update () {
		transform.localPosition = new Vector3(transform.localPosition.x + direction*Time.deltaTime*speed, transform.localPosition.y, 0);
	}
}
