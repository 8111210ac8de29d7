/*
 * Spins this object about its X axis at 5 degrees per second in the negative direction. As the
 * total angle passes each 5-degree mark, the next of 8 segment children is turned forward by the
 * whole 40-degree span of the set. Each 15-degree mark does the same for the next of 4 wall
 * children, by 60 degrees.
 */
using UnityEngine;

namespace Radical
{
	public class radWheel : MonoBehaviour
	{
		private Transform[] segments = new Transform[8];
		private float nextSegSpawn = 5f;
		private int segSpawnIndex = 0;
		private float totalRotation = 0f;

		private Transform[] walls = new Transform[4];
		private float nextWallSpawn = -5f;
		private int wallSpawnIndex = 0;

		private void Start()
		{
			for (int i = 0; i < 8; i++)
			{
				segments[i] = transform.Find("Segment " + (i + 1));
			}

			for (int i = 0; i < 4; i++)
			{
				walls[i] = transform.Find("Wall " + (i + 1));
			}
		}

		private void Update()
		{
			totalRotation += -5f * Time.deltaTime;

			if (totalRotation < nextSegSpawn)
			{
				// The first threshold is 5, so segment 0 moves on the first frame and segment 1 on
				// the second (threshold 0). After that, one segment moves every 5 degrees, which
				// is one second.
				nextSegSpawn -= 5f;
				segments[segSpawnIndex].Rotate(Vector3.right * segments.Length * 5f);
				segSpawnIndex = (segSpawnIndex + 1) % segments.Length;
			}

			if (totalRotation < nextWallSpawn)
			{
				nextWallSpawn -= 15f;
				walls[wallSpawnIndex].transform.Rotate(Vector3.right * walls.Length * 15f);
				wallSpawnIndex = (wallSpawnIndex + 1) % walls.Length;
			}

			transform.rotation = Quaternion.Euler(totalRotation, 0f, 0f);
		}
	}
}
