/*
 * Rocks the object back and forth about Z by a fixed step each frame, turning around near the min
 * and max angles.
 */
using UnityEngine;

public class SwayOnMap : MonoBehaviour {

	[SerializeField]
	private float minRotZ;
	[SerializeField]
	private float maxRotZ;
	[SerializeField]
	private float rotInterval;
	bool swayMin = false;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		if(swayMin == true)
		{
			transform.Rotate(new Vector3(0,0,-rotInterval));
			// DeltaAngle(0, z) maps 0–360 into −180..180, so 350° reads as −10° and negative
			// limits compare correctly.
			if (Mathf.DeltaAngle(0f, transform.eulerAngles.z) <= minRotZ + rotInterval)
				swayMin = false;
		}
		else
		{
			transform.Rotate(new Vector3(0,0,rotInterval));
			if (Mathf.DeltaAngle(0f, transform.eulerAngles.z) >= maxRotZ-rotInterval)
				swayMin = true;
		}
	
	}
}
