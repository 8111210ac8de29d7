/*
 * Enables this object's Animator after a random delay of 0 to 0.9 seconds, so titles start
 * animating at different moments.
 */
using UnityEngine;

public class MapGameTitle : MonoBehaviour
{

    private float _startTime;

    // Use this for initialization
    void Start()
    {
        _startTime = UnityEngine.Random.Range(0f, 0.9f);
        Invoke("StartAnim", _startTime);
    }

    void StartAnim()
    {
        // Without an Animator, the delayed call does nothing.
        if (GetComponent<Animator>() != null)
        {
            GetComponent<Animator>().enabled = true;
        }
    }
}
