using UnityEngine;

namespace SimpleStrider
{
	public class noRotation : MonoBehaviour
	{
		public GameObject matchThis;
		// Use this for initialization
		void Start()
		{

		}

		// Update is called once per frame
		void Update()
		{
			// Stays two units below the target along its own up axis but keeps a fixed upright
			// rotation.
			transform.position = matchThis.transform.position;
			transform.Translate(matchThis.transform.up * -2);
			transform.rotation = Quaternion.identity;
		}
	}
}
