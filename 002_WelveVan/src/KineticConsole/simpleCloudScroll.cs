/*
 * Moves each cloud right at two units per second and shifts it 38.4 units left once its x reaches
 * 19.2.
 */
using UnityEngine;

namespace KineticConsole
{
	public class simpleCloudScroll : MonoBehaviour
	{
		public Transform[] clouds;

		void Start ()
		{
		
		}

		void Update ()
		{
			for(int x = 0; x < clouds.Length; x++)
			{
				clouds[x].Translate(Vector3.right * Time.deltaTime * 2.0f);
				if(clouds[x].position.x >= 9.6f*2)
				{
					clouds[x].Translate(Vector3.left * 9.6f * 4);
				}
			}
		}
	}
}
