/*
 * Builds one three-lane row of an obstacle course: each lane gets a train, a wall, a ramp, a train
 * with a wall, or nothing, plus optional tickets in four slots per lane. The caller passes the
 * previous row to SpawnRow, which picks the new lane types, shows each lane through SetupObstacle
 * and returns the row to pass in next time. Start rows are all empty, the tutorial scripts a
 * middle-lane wall, and otherwise CreateObstacles builds a random chain from the previous row.
 * Awake finds every child by name, so those names must match the prefab.
 */
using UnityEngine;

namespace RoverRanger {
	public class segment : MonoBehaviour {
		public enum obstacleType {None, Ramp, Blockade, Train, Hole, TrainBlockade}

		/// <summary>
		/// Static, so all segments share it, and each one's Awake resets it to 0. It rises by 0.5
		/// per empty tutorial row, so on step 1 two empty middle-lane rows pass before its whole
		/// part reaches 1 and walls appear.
		/// </summary>
		private static float _tutorialObstacleProgress = 0;

		private GameObject[] trainObstacles = new GameObject[3];
		private GameObject[] wallObstacles = new GameObject[3];
		private GameObject[] rampObstacles = new GameObject[3];

		/// <summary>
		/// Indexed [lane, slot]. Slots 0 to 3 are bottom grounded, bottom air, top grounded and top
		/// air, as read in Awake.
		/// </summary>
		private ticket[,] ticketLayers = new ticket[3,4];

		/// <summary>
		/// The wall variant (0 or 1) last chosen for each lane; only the Blockade case writes it.
		/// </summary>
		public int[] subIndices = new int[3];

		// Use this for initialization
		void Awake () {
			Transform trainParent = transform.Find("Trains");
			for(int i = 0; i < trainObstacles.Length; i++) {
				trainObstacles[i] = trainParent.transform.Find("Train_Car " + (i+1)).gameObject;
			}

			Transform wallParent = transform.Find("Blockers");
			for(int i = 0; i < wallObstacles.Length; i++) {
				wallObstacles[i] = wallParent.transform.Find("Blocker " + (i+1)).gameObject;
			}

			Transform rampParent = transform.Find("Ramps");
			for(int i = 0; i < rampObstacles.Length; i++) {
				rampObstacles[i] = rampParent.transform.Find("Ramp " + (i+1)).gameObject;
			}

			Transform layerParent = transform.Find("Ticket Layers");
			for(int i = 0; i < ticketLayers.GetLength(0); i++) {
				Transform layer = layerParent.transform.Find("Layer " + (i + 1));

				ticketLayers[i, 0] = layer.transform.Find("Bottom Grounded").transform.Find("Ticket").gameObject.GetComponent<ticket>();
				ticketLayers[i, 1] = layer.transform.Find("Bottom Air").transform.Find("Ticket").gameObject.GetComponent<ticket>();
				ticketLayers[i, 2] = layer.transform.Find("Top Grounded").transform.Find("Ticket").gameObject.GetComponent<ticket>();
				ticketLayers[i, 3] = layer.transform.Find("Top Air").transform.Find("Ticket").gameObject.GetComponent<ticket>();
			}
			_tutorialObstacleProgress = 0f;
		}
		
		/// <summary>
		/// index is the lane, 0 to 2. SpawnRow has already hidden everything, so this only switches
		/// on what the lane needs, including which child variant shows. ticket.Restore does nothing
		/// during the tutorial.
		/// </summary>
		private void SetupObstacle(obstacleType type, int index, bool start) {
			switch (type) {
				case obstacleType.Blockade:
					wallObstacles[index].SetActive(true);

					// Range with ints excludes the top, giving 0 or 1. Tutorial steps 0 and 1
					// force variant 0 and variant 1.
					int subIndex = UnityEngine.Random.Range(0, 2);

					if (TALNETRO.SceneManager.Instance.CheckTutorial()) {
						if (TALNETRO.SceneManager.Instance.tutorialStep == 0) {
							subIndex = 0;
						} else if (TALNETRO.SceneManager.Instance.tutorialStep == 1) {
							subIndex = 1;
						}
					}

					subIndices[index] = subIndex;

					// Child 2 is the TrainBlockade variant and is hidden here because a reused
					// wall may still show it.
					if (subIndex == 1) {
						wallObstacles[index].transform.GetChild(0).gameObject.SetActive(false);
						wallObstacles[index].transform.GetChild(1).gameObject.SetActive(true);
						wallObstacles[index].transform.GetChild(2).gameObject.SetActive(false);

						// Reused as a 0 to 19 roll: 0 to 2 gives a 15% chance of the
						// bottom-grounded ticket for variant 1. Variant 0 below gets the
						// bottom-air ticket instead.
						subIndex = UnityEngine.Random.Range(0, 20);
						if (subIndex < 3) {
							ticketLayers[index, 0].Restore();
						}
					} else if (subIndex == 0) {
						wallObstacles[index].transform.GetChild(0).gameObject.SetActive(true);
						wallObstacles[index].transform.GetChild(1).gameObject.SetActive(false);
						wallObstacles[index].transform.GetChild(2).gameObject.SetActive(false);

						subIndex = UnityEngine.Random.Range(0, 20);
						if (subIndex < 3) {
							ticketLayers[index, 1].Restore();
						}
					}

					
					break;
				case obstacleType.Ramp:
					rampObstacles[index].SetActive(true);


					break;
				case obstacleType.Train:
					trainObstacles[index].SetActive(true);
					
					int trainIndex = UnityEngine.Random.Range(0, 3);
					for(int i = 0; i < 3; i++) {
						if (i == trainIndex) {
							trainObstacles[index].transform.GetChild(i).gameObject.SetActive(true);
						} else {
							trainObstacles[index].transform.GetChild(i).gameObject.SetActive(false);
						}
					}

					trainObstacles[index].transform.GetChild(3).gameObject.SetActive(true);

					// On a 0 to 19 roll, 0 or 1 (10%) restores the top-grounded ticket and 2 or 3
					// (10%) restores the top-air one.
					trainIndex = UnityEngine.Random.Range(0, 20);
					if (trainIndex < 2) {
						ticketLayers[index, 2].Restore();
					} else if (trainIndex < 4) {
						ticketLayers[index, 3].Restore();
					}

					break;
				case obstacleType.TrainBlockade:
					trainObstacles[index].SetActive(true);
					
					int tbIndex = UnityEngine.Random.Range(0, 3);
					for(int i = 0; i < 3; i++) {
						if (i == tbIndex) {
							trainObstacles[index].transform.GetChild(i).gameObject.SetActive(true);
						} else {
							trainObstacles[index].transform.GetChild(i).gameObject.SetActive(false);
						}
					}
					trainObstacles[index].transform.GetChild(3).gameObject.SetActive(true);

					// Wall children 0 and 1 are hidden explicitly because this wall may have shown
					// a Blockade variant in an earlier row. Only the top-air ticket is offered, at
					// 4 in 20.
					wallObstacles[index].SetActive(true);
					wallObstacles[index].transform.GetChild(2).gameObject.SetActive(true);
					wallObstacles[index].transform.GetChild(1).gameObject.SetActive(false);
					wallObstacles[index].transform.GetChild(0).gameObject.SetActive(false);

					tbIndex = UnityEngine.Random.Range(0, 20);
					if (tbIndex < 4) {
						ticketLayers[index, 3].Restore();
					}

					break;
				default:
					// None and Hole land here. Start rows get no ticket. Otherwise roll 0 (5%)
					// gives the bottom-grounded ticket and roll 1 (5%) the bottom-air one.
					if (!start) {
						int ind = UnityEngine.Random.Range(0, 20);
						if (ind == 0) {
							ticketLayers[index, 0].Restore();
						} else if (ind == 1) {
							ticketLayers[index, 1].Restore();
						}
					}

					break;
			}
		}

		/// <summary>
		/// Hides every obstacle and ticket, picks this segment's lane types from the previous row
		/// previousRow, shows them, and returns the new row for the caller to store.
		/// </summary>
		public segment.obstacleType[] SpawnRow(segment.obstacleType[] previousRow, bool start = false) {

			for(int i = 0; i < 3; i++) {
				trainObstacles[i].SetActive(false);
				wallObstacles[i].SetActive(false);
				rampObstacles[i].SetActive(false);

				for(int j = 0; j < 4; j++) {
					// Tickets are switched off at their own GameObject, which ticket.Restore
					// re-activates before showing its parts.
					ticketLayers[i, j].gameObject.SetActive(false);
				}
			}
			obstacleType[] newO = new segment.obstacleType[3];
		
			if (start) {
				for(int i = 0; i < 3; i++) {
					newO[i] = segment.obstacleType.None;
				}
			} else {
				if (TALNETRO.SceneManager.Instance.CheckTutorial()) {
					for(int i = 0; i < 3; i++) {
						if (TALNETRO.SceneManager.Instance.tutorialStep == 0 || TALNETRO.SceneManager.Instance.tutorialStep == 1) {
							if (i == 1) {

								// Only the middle lane is scripted. On step 0 the counter is 0, so
								// the gap is 0 and every row gets a Blockade. On step 1 the
								// counter goes 0, 0.5, 1, so two rows are empty before a gap of 0
								// brings Blockades.
								int progressGap = TALNETRO.SceneManager.Instance.tutorialStep - (int)_tutorialObstacleProgress;
								if(progressGap == 0){
									newO[i] = segment.obstacleType.Blockade;
								}else{
									_tutorialObstacleProgress+=0.5f;
									newO[i] = segment.obstacleType.None; 
								}
							} else {
								newO[i] = segment.obstacleType.None;
							}
						} else {
							newO[i] = segment.obstacleType.None;
						}
					}
				} else {
					CreateObstacles(ref newO, ref previousRow);
				}
			}

			for (int i = 0; i < 3; i++) {
				SetupObstacle(newO[i], i, start);
			}

			string s = "Starting from: ";
			for (int i = 0; i < 3; i++) {
				s = s + previousRow[i].ToString();
			}
			s = s + System.Environment.NewLine + "Going to: ";
			for (int i = 0; i < 3; i++) {
				s = s + newO[i].ToString();
			}

			return newO;
		}
		private void CreateObstacles(ref obstacleType[] newRow, ref obstacleType[] previousRow) {
			for (int i = 0; i < 3; i++) {
				// Each lane follows a chain on a 0 to 9 roll. Ramp is always followed by Train.
				// Train becomes Train 50%, TrainBlockade 20% or None 30%. TrainBlockade becomes
				// Train 70% or None 30%. Blockade becomes None 70% or Ramp 30%. Anything else
				// becomes None 40%, Train 30%, Blockade 20% or Ramp 10%.
				if (previousRow[i] == obstacleType.Ramp) {
					newRow[i] = obstacleType.Train;
				} else if (previousRow[i] == obstacleType.Train) {
					int newInd = UnityEngine.Random.Range(0, 10);
					if (newInd < 5) {
						newRow[i] = obstacleType.Train;
					} else if (newInd < 7) {
						newRow[i] = obstacleType.TrainBlockade;
					} else {
						newRow[i] = obstacleType.None;
					}
				} else if (previousRow[i] == obstacleType.TrainBlockade) {
					int newInd = UnityEngine.Random.Range(0, 10);
					if (newInd < 7) {
						newRow[i] = obstacleType.Train;
					} else {
						newRow[i] = obstacleType.None;
					}
				} else if (previousRow[i] == obstacleType.Blockade) {
					int newInd = UnityEngine.Random.Range(0, 10);
					if (newInd < 7) {
						newRow[i] = obstacleType.None;
					} else {
						newRow[i] = obstacleType.Ramp;
					}
				} else {
					int newInd = UnityEngine.Random.Range(0, 10);
					if (newInd < 4) {
						newRow[i] = obstacleType.None;
					} else if (newInd < 7) {
						newRow[i] = obstacleType.Train;
					} else if (newInd < 9) {
						newRow[i] = obstacleType.Blockade;
					} else {
						newRow[i] = obstacleType.Ramp;
					}
				}
			}

			// A lane is marked when its previous entry was None or Blockade. Checked over all
			// seven mixes of marked lanes, the overrides below force at least one marked lane to
			// None or Blockade whenever any lane is marked. They set Blockade only where the
			// previous entry was None.
			bool[] continuity = new bool[3];
			for(int i = 0; i < 3; i++) {
				if (previousRow[i] == obstacleType.None || previousRow[i] == obstacleType.Blockade) {
					continuity[i] = true;
				} else {
					continuity[i] = false;
				}
			}

			if (continuity[0] && continuity[1] && continuity[2]) {
				int ind = UnityEngine.Random.Range(0, 3);
				int val = UnityEngine.Random.Range(0, 3);
				if (val == 0 && previousRow[ind] == obstacleType.None) {
					newRow[ind] = obstacleType.Blockade;
				} else {
					newRow[ind] = obstacleType.None;
				}
			} else {
				// These overrides use a 1 in 4 Blockade chance. With lanes 0 and 2 marked and the
				// middle lane unmarked, both of the first two blocks fire. At most one of the
				// two-lane blocks below fires, because the all-marked case took the branch above.
				if (continuity[0] && !continuity[1]) {//Middle Lane is filled
					int val = UnityEngine.Random.Range(0, 4);
					if (val == 0 && previousRow[0] == obstacleType.None) {
						newRow[0] = obstacleType.Blockade;
					} else {
						newRow[0] = obstacleType.None;
					}
				}
				if (continuity[2] && !continuity[1]) {//Middle Lane is filled
					int val = UnityEngine.Random.Range(0, 4);
					if (val == 0 && previousRow[2] == obstacleType.None) {
						newRow[2] = obstacleType.Blockade;
					} else {
						newRow[2] = obstacleType.None;
					}
				}
				if (continuity[1] && !continuity[0] && !continuity[2]) {//Only Middle Lane is free
					int val = UnityEngine.Random.Range(0, 4);
					if (val == 0 && previousRow[1] == obstacleType.None) {
						newRow[1] = obstacleType.Blockade;
					} else {
						newRow[1] = obstacleType.None;
					}
				}
				if (continuity[0] && continuity[1]) {
					int ind = UnityEngine.Random.Range(0, 2);
					int val = UnityEngine.Random.Range(0, 4);
					if (val == 0 && previousRow[ind] == obstacleType.None) {
						newRow[ind] = obstacleType.Blockade;
					} else {
						newRow[ind] = obstacleType.None;
					}
				}
				if (continuity[1] && continuity[2]) {
					int ind = UnityEngine.Random.Range(1, 3);
					int val = UnityEngine.Random.Range(0, 4);
					if (val == 0 && previousRow[ind] == obstacleType.None) {
						newRow[ind] = obstacleType.Blockade;
					} else {
						newRow[ind] = obstacleType.None;
					}
				}
			}
		}
	}
}
