/*
 * Shows one randomly chosen child of "Left Wall Segments" and one of "Right Wall Segments" and
 * hides the rest. Awake collects both child lists and configures once; the wheel calls Configure
 * again each time it moves this wall forward.
 */
using UnityEngine;

namespace RoverRanger {
	public class wallSegment : MonoBehaviour {
		
		private GameObject[] leftSides;
		private GameObject[] rightSides;

		// Use this for initialization
		void Awake () {
			Transform parent = transform.Find("Left Wall Segments");
			leftSides = new GameObject[parent.childCount];
			for(int i = 0; i < parent.childCount; i++) {
				leftSides[i] = parent.GetChild(i).gameObject;
			}

			Transform parent2 = transform.Find("Right Wall Segments");
			rightSides = new GameObject[parent2.childCount];
			for(int i = 0; i < parent2.childCount; i++) {
				rightSides[i] = parent2.GetChild(i).gameObject;
			}

			Configure();
		}

		public void Configure() {
			// Range with ints excludes the top, so every child can be picked. With no children the
			// loop does nothing.
			int index = UnityEngine.Random.Range(0, leftSides.Length);
			for(int i = 0; i < leftSides.Length; i++) {
				if (i == index) {
					leftSides[i].SetActive(true);
				} else {
					leftSides[i].SetActive(false);
				}
			}

			index = UnityEngine.Random.Range(0, rightSides.Length);
			for(int i = 0; i < rightSides.Length; i++) {
				if (i == index) {
					rightSides[i].SetActive(true);
				} else {
					rightSides[i].SetActive(false);
				}
			}
		}
		
		// Update is called once per frame
		void Update () {
			
		}
	}
}
