/*
 * Keeps an endless downward course around the player ship by recycling a fixed set of objects.
 * Start caches the scene groups and the pickup pool, then SetupObstacles lays out obstacles, fish,
 * bubbles and cliffs. SetupObstacle turns on one layout per obstacle slot and may place a free
 * pickup on it. LateUpdate moves anything that has fallen far above the ship back below it,
 * re-rolling its layout, and makes the backgrounds and this object follow the ship.
 */
using UnityEngine;
using TALNETRO;

namespace n1969
{
	public class scrollManager : MonoBehaviour {

		Transform ship;
		Transform backgrounds;
		Transform walls;
		Transform obstacles;
		Transform miscellaneous;
		Transform pickupPool;
		float obstacleDistance = 16;
		pickup[] pickups;
		Transform backgroundCliffs;
		/// <summary>
		/// Holds the layout index from the last SetupObstacle call, or -1 so that the next pick may
		/// be any layout.
		/// </summary>
		int prevObstacle = -1;

		// Use this for initialization
		void Start () {
			backgrounds = GameObject.Find("Backgrounds").transform;
			ship = GameObject.Find("PlayerShip").transform;
			walls = GameObject.Find("Walls").transform;
			obstacles = GameObject.Find ("Obstacles").transform;
			miscellaneous = GameObject.Find("Misc").transform;
			backgroundCliffs = GameObject.Find ("BG Terrain").transform;
			pickupPool = GameObject.Find("PickupPool").transform;
			pickups = new pickup[pickupPool.childCount];
			for (int x = 0; x < pickupPool.childCount; x++)
			{
				pickups[x] = pickupPool.GetChild(x).gameObject.GetComponent<pickup>();
				pickups[x].transform.position = pickupPool.position;
			}
			SetupObstacles(true);
		}

		bool isFirst;

		public void SetupObstacles(bool setFirst  = false)
		{
			// This is a one-shot skip. A call with setFirst true sets isFirst, and the next call
			// only clears it and returns, so the first restart keeps the layout built in Start.
			if (isFirst) {
				isFirst = false;
				return;
			}

			if (setFirst) {
				isFirst = true;
			}
				

			for (int l = 0; l < pickups.Length; l++)
			{
				pickups[l].Remove();
			}
			prevObstacle = -1;
			for (int i = 0; i < obstacles.childCount; i++)
			{
				Transform obs = obstacles.GetChild(i);
				float z = 65;
				// Slots start at y 65 and step down 16 each, so slot 2 sits at 33. In tutorial
				// mode the first slot is placed at y 0 instead.
				if (SceneManager.Instance.CheckTutorial () && i == 0) {
					z = 0;
				}
				obs.position = new Vector3(obs.position.x, z - i*obstacleDistance, obs.position.z);
				SetupObstacle(obs);
			}
			for (int i = 0; i < miscellaneous.childCount; i++)
			{
				Transform ms = miscellaneous.GetChild(i);
				ms.position = Vector3.up*Random.Range(0, 60f); 
				if (ms.GetComponent<Bubbles>() != null)
					ms.GetComponent<Bubbles>().Setup();
				if (ms.GetComponent<Fish>() != null)
					ms.GetComponent<Fish>().Setup();
			}
			backgroundCliffs.position = Vector3.zero;
			for (int i = 0; i < backgroundCliffs.childCount; i++)
			{
				Transform bg = backgroundCliffs.GetChild(i);
				bg.position = new Vector3(bg.position.x, Random.Range(-150f, 0f), bg.position.z);
				if (bg.position.y < -100)
				{
					// At y -140 this gives (100-140)/-400 = 0.1, so the grey is 0.9. The 0.4 floor
					// applies only at y -340 or below.
					float c = ((100+bg.position.y)/-400);
					c = (1-c);
					if (c < 0.4f)
						c = 0.4f;
					bg.gameObject.GetComponent<SpriteRenderer>().color = new Color(c,c,c);
				}
			}
		}
		void SetupObstacle(Transform obs)
		{
			int layoutIndex;
			// After a previous pick, the draw uses one fewer index and shifts indices at or above
			// the previous one up by one, so the same layout is not picked twice in a row. For
			// example, with 4 layouts and previous 1, a draw of 0 to 2 maps 1 to 2 and 2 to 3.
			if (prevObstacle < 0)
			{
				layoutIndex = Random.Range(0, obs.childCount);
			}
			else
			{
				layoutIndex = Random.Range(0, obs.childCount-1);
				if (layoutIndex >= prevObstacle)
					layoutIndex ++;
			}
			prevObstacle = layoutIndex;
			for (int i = 0; i < obs.childCount; i++)
			{
				if (i == layoutIndex)
				{
					Transform layout = obs.GetChild(i);
					layout.gameObject.SetActive(true);
					// A pickup is tried only when the draw of 0 to 14 falls below the pool size,
					// so 5 pickups give a 1 in 3 chance. The loop then walks forward, wrapping
					// around, to the first unused pickup.
					int pickupIndex = Random.Range(0, 15);
					if (pickupIndex < pickups.Length)
					{
						for (int j = 0; j < pickups.Length; j ++)
						{
							if (!pickups[pickupIndex].inUse)
							{
								break;
							}
								
							else
							{
								pickupIndex = (pickupIndex+1) % (pickups.Length);
							}
						}
						// After a full lap every pickup may still be in use, and then none is
						// placed.
						if (!pickups[pickupIndex].inUse)
						{
							int locationCount = 0;
							for (int j = 0; j < layout.childCount; j ++)
							{
								if (layout.GetChild(j).name == "Location")
								{
									locationCount ++;
								}
							}
							// If the layout has no "Location" children, locationCount is 0 and nothing is
							// placed.
							int locationPick = Random.Range(0, locationCount);
							for (int j = 0; j < layout.childCount; j ++)
							{
								if (layout.GetChild(j).name == "Location")
								{
									if (locationPick == 0)
									{
										pickups[pickupIndex].transform.position = layout.GetChild(j).position;
										pickups[pickupIndex].Setup();
										break;
									}
									locationPick--;
								}
							}
									
						}
					}
				}
				else
				{
					obs.GetChild(i).gameObject.SetActive(false);
				}
			}
		}
		
		// Update is called once per frame
		void LateUpdate () {
			for (int i = 0; i < obstacles.childCount; i++)
			{
				Transform obs = obstacles.GetChild(i);
				// An obstacle more than 30 above the ship jumps down by the whole chain length, 16
				// times the slot count, and gets a new layout.
				if (obs.position.y - ship.position.y > 30)
				{
					obs.Translate(Vector3.up*(-(obstacleDistance)*obstacles.childCount));
					SetupObstacle(obs);
				}
			}

			for (int i = 0; i < walls.childCount; i ++)
			{
				Transform wall = walls.GetChild(i);
				if (wall.position.y - ship.position.y > 31)
				{
					// Walls wrap in both directions in 66-unit steps, which keeps them roughly
					// between -35 and 31 of the ship.
					wall.Translate(Vector3.up*(-66));
				}
				else if (wall.position.y - ship.position.y < -35)
				{
					wall.Translate(Vector3.up*(66));
				}
			}
			for (int i = 0; i < miscellaneous.childCount; i++)
			{
				Transform ms = miscellaneous.GetChild(i);
				if (ms.GetComponent<Bubbles>() != null)
				{
					if (ms.position.y - ship.position.y > 30)
					{
						ms.GetComponent<Bubbles>().Setup();
						ms.Translate(Vector3.up*(-60 + Random.Range(-20f, 0f)));
					}
				}
				else if (ms.GetComponent<Fish>() != null)
				{
					if (ms.position.y - ship.position.y > 30 || ms.position.x > 20 || ms.position.x < -20)
					{
						// A fish respawns at x -20 or 20 around the ship's height, capped at y 50,
						// and Setup rerolls its speed.
						Vector3 newPosition = new Vector3(Random.Range(0, 2)*40 - 20, Random.Range(20f, -40f) + ship.position.y, ms.position.z);
						if (newPosition.y > 50)
							newPosition = new Vector3(Random.Range(0, 2)*40 - 20, 50, ms.position.z);
						ms.position = newPosition;
						ms.GetComponent<Fish>().Setup();
					}
				}
			}
			// Cliffs follow the ship at half its vertical movement and the backgrounds at 0.9 of
			// it.
			backgroundCliffs.position = new Vector3(backgroundCliffs.position.x,  ship.position.y*0.5f, backgroundCliffs.position.z);
			for (int i = 0; i < backgroundCliffs.childCount; i++)
			{
				Transform bg = backgroundCliffs.GetChild(i);
				if (bg.position.y - ship.position.y > 25)
				{
					bg.Translate(Vector3.up*(-100 + Random.Range(-50, 50f)));
					
					if (bg.position.y < -100)
					{
						float c = ((100+bg.position.y)/-400);
						c = (1-c);
						if (c < 0.4f)
							c = 0.4f;
						bg.gameObject.GetComponent<SpriteRenderer>().color = new Color(c,c,c);
					}
				}
			}

			for (int i = 0; i < pickups.Length; i ++)
			{
				// Pickups more than 31 above the ship return to the pool position and become free
				// for SetupObstacle to reuse.
				if (pickups[i].inUse && pickups[i].transform.position.y - ship.position.y > 31)
				{
					pickups[i].transform.position = pickupPool.position;
					pickups[i].inUse 	= false;
				}
			}
			backgrounds.position = new Vector3(backgrounds.position.x, ship.position.y*0.9f, backgrounds.position.z);
			transform.position = new Vector3(transform.position.x, ship.position.y, transform.position.z);
		}
	}
}
