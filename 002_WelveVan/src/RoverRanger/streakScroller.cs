/*
 * Scrolls each child streak down its own local axis at 750 units per second. Once a streak's local
 * y drops below -200, it is put back at a random x from -100 to 100 and y from 500 to 1500,
 * keeping its z, the same range Awake uses to scatter the streaks.
 */
using UnityEngine;

namespace RoverRanger {
	public class streakScroller : MonoBehaviour {
		private Transform[] streaks;
		
		// Use this for initialization
		void Awake () {
			streaks = new Transform[transform.childCount];
			for(int i = 0; i < streaks.Length; i++) {
				streaks[i] = transform.GetChild(i);

				streaks[i].transform.localPosition = new Vector3(UnityEngine.Random.Range(-100.0f, 100.0f), UnityEngine.Random.Range(500.0f, 1500.0f), streaks[i].localPosition.z);
			}
		}
		
		// Update is called once per frame
		void Update () {
			for(int i = 0; i < streaks.Length; i++) {
				streaks[i].Translate(Vector3.down * Time.deltaTime * 750.0f, Space.Self);

				if (streaks[i].localPosition.y < -200.0f) {
					streaks[i].localPosition = new Vector3(UnityEngine.Random.Range(-100.0f, 100.0f), UnityEngine.Random.Range(500.0f, 1500.0f), streaks[i].localPosition.z);
				}
			}
		}
	}
}
