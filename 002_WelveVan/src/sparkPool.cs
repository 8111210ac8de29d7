/*
 * Plays pooled particle effects in turn. Start collects the child particle systems, and each
 * ShowSpark moves the next one to the given point and restarts it.
 */
using UnityEngine;

public class sparkPool : MonoBehaviour {

    ParticleSystem[] sparks;
    int index = 0;

	// Use this for initialization
	void Start ()
    {
        sparks = new ParticleSystem[transform.childCount];
        for (int i = 0; i < transform.childCount; ++i)
            sparks[i] = transform.GetChild(i).gameObject.GetComponent<ParticleSystem>();
	}
	
    public void ShowSpark(Vector3 position)
    {
        sparks[index].transform.position = position;
        if (sparks[index].isPlaying)
            sparks[index].Stop();
        sparks[index].Play();
        // Wraps to 0 after the last child. With no children, the modulo divides by zero.
        index = (index + 1) % sparks.Length;
    }
}
