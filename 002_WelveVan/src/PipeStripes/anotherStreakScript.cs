/*
 * Animates this object's children as falling streaks: each starts at a random local x from -10 to
 * 10 and height from 15 to 50 with a speed of 10 to 30 units per second. Once a streak drops below
 * y -15 it respawns with a new position, speed and a tilt of up to 30°.
 */
using UnityEngine;

namespace PipeStripes
{
    public class anotherStreakScript : MonoBehaviour
    {
        private Transform[] streaks;
        private float[] _speed;

        // Use this for initialization
        void Awake()
        {
            streaks = new Transform[transform.childCount];
            _speed = new float[transform.childCount];
            for (int i = 0; i < streaks.Length; i++)
            {
                streaks[i] = transform.GetChild(i);
                streaks[i].transform.localPosition = new Vector3(Random.Range(-10f, 10f), Random.Range(15f, 50f), streaks[i].localPosition.z);
                _speed[i] = Random.Range(10f, 30f);
            }
        }

        // Update is called once per frame
        void Update()
        {
            for (int i = 0; i < streaks.Length; i++)
            {
                // Moves along the streak's own down axis, so the random tilt from a respawn slants
                // its fall.
                streaks[i].Translate(Vector3.down * Time.deltaTime * _speed[i], Space.Self);

                if (streaks[i].localPosition.y < -15f)
                {
                    streaks[i].localPosition = new Vector3(Random.Range(-10f, 10f), Random.Range(15f, 50f), streaks[i].localPosition.z);
                    streaks[i].localEulerAngles = new Vector3(0, 0, Random.Range(-30f, 30f));
                    _speed[i] = Random.Range(10f, 30f);
                }
            }
        }
    }
}
