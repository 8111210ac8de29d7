/*
 * Swaps a buoy between its red and safe beam children, showing the safe beam while gameMain
 * reports a tether or immunity and the red one otherwise.
 */
using UnityEngine;

namespace OneMoreLine
{
	public class buoy : MonoBehaviour
	{
		gameMain gm;
		GameObject activeBeam;
		GameObject inactiveBeam;

		void Start ()
		{
			gm = GameObject.Find("Main Camera").GetComponent<gameMain>();
			activeBeam = transform.Find("Beam_Wall_Red").gameObject;
			inactiveBeam = transform.Find("Beam_Wall_Safe").gameObject;
			activeBeam.SetActive(false);
			inactiveBeam.SetActive(false);
		}

		void Update()
		{
			// The activeSelf checks make the swap happen only when the state changes.
			if(gm.TetherCheck() && !inactiveBeam.activeSelf)
			{
				activeBeam.SetActive(false);
				inactiveBeam.SetActive(true);
			}
			else if(!gm.TetherCheck() && !activeBeam.activeSelf)
			{
				activeBeam.SetActive(true);
				inactiveBeam.SetActive(false);
			}
		}
	}
}
