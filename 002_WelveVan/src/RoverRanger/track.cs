using UnityEngine;

namespace RoverRanger {
	/// <summary>
	/// Empty placeholder component; the drum is driven by wheelOfInsanity.
	/// </summary>
	public class track : MonoBehaviour {

		// Use this for initialization
		void Start () {
			
		}
		
		// Update is called once per frame
		void Update () {
		}
	}
}
