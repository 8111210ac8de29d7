/*
 * Shows one randomly chosen child variant of an obstacle, with one of its five lights on and a
 * random set of its tickets. Awake caches each child, its lights and its "Ticket" children. Setup
 * then reads those caches to pick an index that differs from the previous one, applies the
 * tutorial sequence, and records whether any child is shown.
 */
namespace GalacticGateways
{
	using UnityEngine;

	public class obstacle : MonoBehaviour
	{
		private Transform[] children;
		private GameObject[][] childLights, childTickets;
		private bool _isShow = true;

		public bool IsShowObstacle
		{
			get { return _isShow; }
		}
		#region Collapsed

		void Awake()
		{
			children = new Transform[transform.childCount];
			childLights = new GameObject[transform.childCount][];
			childTickets = new GameObject[transform.childCount][];
			for (int i = 0; i < transform.childCount; i++)
			{
				children[i] = transform.GetChild(i);

				//only concerned with the lights when an object is active
				childLights[i] = new GameObject[5];
				Transform tempLights = children[i].Find("Lights");
				for (int j = 0; j < 5; j++)
				{
					// Each child needs a "Lights" child holding children named 0 to 4, or this
					// lookup throws.
					childLights[i][j] = tempLights.Find("" + j).gameObject;
				}

				// Tickets are counted first so the array is sized exactly, then filled in a second
				// pass.
				int numTickets = 0;
				for (int j = 0; j < children[i].childCount; j++)
				{
					if (children[i].GetChild(j).name == "Ticket")
					{
						numTickets++;
					}
				}

				childTickets[i] = new GameObject[numTickets];
				numTickets = 0;
				for (int j = 0; j < children[i].childCount; j++)
				{
					if (children[i].GetChild(j).name == "Ticket")
					{
						childTickets[i][numTickets] = children[i].GetChild(j).gameObject;
						numTickets++;
					}
				}
			}
		}
		#endregion
		
		public int Setup(int prevIndex, int colour = 0)
		{
			//get a random index
			int rand = Random.Range(0, (prevIndex >= 0 && prevIndex < children.Length) ? children.Length - 1 : children.Length);

			//offset from the previous index
			if (prevIndex >= 0 && rand >= prevIndex)
			{
				// With the shrunk range above, this skips prevIndex: with 8 children and prevIndex
				// 3, Range(0, 7) gives 0 to 6, and 3 to 6 become 4 to 7.
				rand++;
			}
		
			//handles static/left/right last obstacles, forcing right side
			if (prevIndex == 1 || prevIndex == 2)
			{
				// After index 1 or 2 the pick is 0 or lands past them: with 8 children, Range(0,
				// 5) gives 0 to 4, so the results are 0 or 3 to 6.
				rand = Random.Range(0, children.Length - 3);

				if (rand > 0)
					rand += 2;
			}

			if (TALNETRO.SceneManager.Instance.CheckTutorial())
			{
				if (TALNETRO.SceneManager.Instance.tutorialStep == 0)
				{
					//middle, left, right, left, middle, right, left object setup
					if (prevIndex < 0)
					{
						// Step 0 runs the fixed order 3, 6, 4, 7, 1, then 0.
						rand = 3;
					}
					else if (prevIndex == 3)
					{
						rand = 6;
					}
					else if (prevIndex == 6)
					{
						rand = 4;
					}
					else if (prevIndex == 4)
					{
						rand = 7;
					}
					else if (prevIndex == 7)
					{
						rand = 1;
					}
					else
					{
						rand = 0;
					}
				}
				else if (TALNETRO.SceneManager.Instance.tutorialStep == 1)
				{
					if (prevIndex == -1)
					{
						// -1 matches no child, so every child is hidden.
						rand = -1;
					}
				}
			}

			for (int i = 0; i < children.Length; i++)
			{
				if (i == rand)
				{
					Transform obj = children[i];
					obj.gameObject.SetActive(true);

					//do ticket instance setup (all or none setup)
					if (childTickets[i].Length > 0)
					{
						for (int j = 0; j < childTickets[i].Length; j++)
						{
							// Each ticket is switched on independently, with one chance in four.
							int val = Random.Range(0, 4);

							//1/4 chance of having one on
							if (val == 0)
							{
								childTickets[i][j].SetActive(true);
							}
							else
							{
								childTickets[i][j].SetActive(false);
							}
						}
					}

					//each light, toggle for the passed colour index
					for (int j = 0; j < 5; j++)
					{
						// A colour outside 0 to 4 leaves every light off.
						if (j == colour)
						{
							childLights[i][j].SetActive(true);
						}
						else
						{
							childLights[i][j].SetActive(false);
						}
					}
				}
				else
				{
					children[i].gameObject.SetActive(false);
				}
			}

			if (rand >= children.Length || rand < 0)
			{
				_isShow = false;
			}
			else
			{
				_isShow = true;
			}

			return rand;
		}
	}
}
