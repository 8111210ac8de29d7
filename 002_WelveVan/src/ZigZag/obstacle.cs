/*
 * Switches an obstacle section between its Left and Right child groups, keeping one of them
 * active.
 */
using UnityEngine;

namespace ZigZag{
	public class obstacle : MonoBehaviour {

		Transform leftStuff;
		Transform rightStuff;
		// Use this for initialization
		void Awake () {
			// The children are looked up in Awake, so SetLeft and SetRight work from other
			// objects' Start.
			leftStuff = transform.Find ("Left");
			rightStuff = transform.Find ("Right");
		}

		public void SetLeft(){
			leftStuff.gameObject.SetActive (true);
			rightStuff.gameObject.SetActive (false);
		}

		public void SetRight(){
			leftStuff.gameObject.SetActive (false);
			rightStuff.gameObject.SetActive (true);
		}
		
		// Update is called once per frame
		void Update () {

		}
	}
}
