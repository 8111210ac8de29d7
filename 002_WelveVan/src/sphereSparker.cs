/*
 * Plays a hit sound and a spark where a thrown ball strikes something hard enough.
 */
using UnityEngine;

public class sphereSparker : MonoBehaviour {

    public bool effectAvailable = false;
    sparkPool sp;

	// Use this for initialization
	void Start ()
    {
        sp = GameObject.Find("SparkPool").GetComponent<sparkPool>();	
	}

    void OnCollisionEnter(Collision col)
    {
        // Only the part of the relative velocity along the first contact's normal counts, so a
        // fast glancing hit can fall below 15.
        float speedStrength = Vector3.Dot(col.relativeVelocity, col.contacts[0].normal);
        if (speedStrength > 15.0f && effectAvailable)
        {
            AudioManager.Play("CS Hit BG (Miss Tile)", SoundType.SFX);
            sp.ShowSpark(col.contacts[0].point);
        }
    }
}
