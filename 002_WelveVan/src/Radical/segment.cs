/*
 * Holds one track segment's obstacle walls: up to 5 horizontal walls, each with 3 visual variants,
 * and 2 side walls. `SelectOpening` leaves one lane open, shows the other walls and picks variants
 * and mirroring by their distance from the gap. The `scored` flag is false while the segment has
 * an open obstacle and true after it is cleared.
 */
using UnityEngine;

namespace Radical
{
	public class segment : MonoBehaviour
	{
		private GameObject[] horizontalWalls = new GameObject[5];
		private GameObject[,] horizontalWallChildren = new GameObject[5, 3];
		private GameObject[] vertWalls = new GameObject[2];

		public bool scored = true;

		private void Awake()
		{
			Transform walls = transform.Find("HorWalls");
			// Up to 5 children are stored, and each must have at least 3 children of its own.
			for (int i = 0; i < walls.childCount; i++)
			{
				horizontalWalls[i] = walls.GetChild(i).gameObject;
				for (int j = 0; j < 3; j++)
				{
					horizontalWallChildren[i, j] = horizontalWalls[i].transform.GetChild(j).gameObject;
				}
			}

			Transform wallsVert = transform.Find("VertWalls");
			for (int i = 0; i < wallsVert.childCount; i++)
			{
				vertWalls[i] = wallsVert.GetChild(i).gameObject;
			}
		}

		private void Update()
		{
	
		}

		/// <summary>
		/// True when any horizontal wall is active, which SelectOpening causes and ClearObstacles
		/// undoes.
		/// </summary>
		public bool isObstacleSeg()
		{
			for (int i = 0; i < horizontalWalls.Length; i++)
			{
				if (horizontalWalls[i].activeSelf == true) { return true; }
			}

			return false;
		}

		public void ClearObstacles()
        {
			scored = true;
			for (int i = 0; i < horizontalWalls.Length; i++)
			{
				horizontalWalls[i].SetActive(false);
			}
		}

		/// <summary>
		/// Walls next to the gap use variant 0, the outer edge walls 0 and 4 use variant 2, and the
		/// others variant 1. Walls left of the gap get a negative X scale, so they mirror the right
		/// side. For index 2: wall 0 uses variant 2 mirrored, wall 1 variant 0 mirrored, wall 3
		/// variant 0, and wall 4 variant 2.
		/// </summary>
		public void SelectOpening(int index) //0 through 4
		{
			scored = false;
			for(int i=0; i<horizontalWalls.Length; i++)
			{
				if(i == index)
				{
					horizontalWalls[i].SetActive(false);
				}
				else
				{
					horizontalWalls[i].SetActive(true);
					if (i < index)
					{
						int active = 1;
						// The check next to the gap comes first, so for index 1, wall 0 uses
						// variant 0, not the edge variant.
						if(i==index-1) { active = 0; }				
						else if (i==0) { active = 2; }

						for(int j=0; j<3; j++)
						{
							if(j == active)	{ horizontalWallChildren[i, j].SetActive(true); }
							else { horizontalWallChildren[i, j].SetActive(false); }
						}

						horizontalWallChildren[i, active].transform.localScale = new Vector3(-0.5f, 0.5f, 0.5f);
					}
					else
					{
						int active = 1;
						if (i == index + 1) { active = 0; }
						else if (i == 4) { active = 2; }

						for (int j = 0; j < 3; j++)
						{
							if (j == active) { horizontalWallChildren[i, j].SetActive(true); }
							else { horizontalWallChildren[i, j].SetActive(false); }
						}

						horizontalWallChildren[i, active].transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
					}
				}
			}
		}

		public void SetSideWalls(bool active)
		{
			vertWalls[0].SetActive(active);
			vertWalls[1].SetActive(active);
		}
	}
}
