/*
 * Turns a drum of eight track segments and four wall pieces about the x-axis and recycles them as
 * it turns. Update lowers totalRotation by rotationRate degrees per second. Every 5 degrees the
 * rearmost segment gets a new row from SpawnRow, stored in the ring prevSpawns, and every 15
 * degrees a wall is recycled and the speed rises. PlayerHitBumper and GetFloorHeight map the
 * current rotation to a stored row.
 */
using UnityEngine;

namespace RoverRanger {
	public class wheelOfInsanity : MonoBehaviour {

		private float rotationRate = 7.5f;

		private segment[] s = new segment[8];
		private float nextSpawn = 5.0f;

		private wallSegment[] w = new wallSegment[4];
		private float nextWallSpawn = -5.0f;

		private float nextPoint = -15.0f;

		private float nextTutorial = -kNextTutorialStep;

		movementController m;

		/// <summary>
		/// A ring of the last eight rows. activeSpawnIndex holds the newest row, so
		/// activeSpawnIndex + 1 wraps to the oldest.
		/// </summary>
		private segment.obstacleType[][] prevSpawns;
		private int activeSpawnIndex;

		private float totalRotation;

		private int backTile;

		private const float kNextTutorialStep = 14.5f;
		private int startLeftovers = 3;


		float startPointsRotation;
		int backWall;
		segment.obstacleType[] activeSpawns;


		void Awake() {
			m = GameObject.Find("RangeRover").GetComponent<movementController>();

			prevSpawns = new segment.obstacleType[8][];
			for(int i = 0; i < 8; i++) {
				prevSpawns[i] = new segment.obstacleType[3];
				prevSpawns[i][0] = segment.obstacleType.None;
				prevSpawns[i][1] = segment.obstacleType.None;
				prevSpawns[i][2] = segment.obstacleType.None;
			}

			for(int i = 0; i < s.Length; i++) {
				s[i] = transform.Find("Segment " + (i+1)).gameObject.GetComponent<segment>();
			}
			for(int i = 0; i < w.Length; i++) {
				w[i] = transform.Find("Wall " + (i + 1)).gameObject.GetComponent<wallSegment>();
			}

			scoreText = GameObject.Find("Score Text").GetComponent<TextMesh>();
		}
		// Use this for initialization
		void Start () {
			for(int i = 0; i < s.Length; i++) {
				s[i].SpawnRow(prevSpawns[0], true);
			}
		}

		public float GetAnimationSpeed() {
			return rotationRate / 5.0f;
		}

		private int GetActiveSlot() {
			int leftTile = activeSpawnIndex - 4;
			int rightTile = activeSpawnIndex - 5;

			if (leftTile < 0)
				leftTile += 8;
			if (rightTile < 0)
				rightTile += 8;

			float rotation = totalRotation;
			while (rotation < 0) {
				rotation += 5.0f;
			}
			while (rotation > 5.0f) {
				rotation -= 5.0f;
			}

			if (rotation > 2.5f) {
				return (rightTile);
			} else {
				return (leftTile);
			}
		}

		public bool HitObstacle(int index, float height, bool ducking) {
			return false;
		}

		public void StopRotation() {
			rotationRate = 0.0f;
		}
		public void ResetTrack() {
			for (int i = 0; i < 8; i++) {
				prevSpawns[i][0] = segment.obstacleType.None;
				prevSpawns[i][1] = segment.obstacleType.None;
				prevSpawns[i][2] = segment.obstacleType.None;

				s[i].SpawnRow(prevSpawns[0], true);
			}
			startLeftovers = 3;

			rotationRate = 7.5f;

			pointsEarned = 0;
			nextPoint = totalRotation - 10.0f;
			startPointsRotation = nextPoint - 30.0f;
			scoreText.text = "0";
		}
		/// <summary>
		/// Picks the row five or six behind the newest, depending on whether the rotation's phase
		/// is above 2.5, and reports a wall in lane index. Example: newest 2 with phase 3 gives 2 -
		/// 6 + 8 = row 4.
		/// </summary>
		public bool PlayerHitBumper(int index) {
			
			int leftTile = activeSpawnIndex - 5;
			int rightTile = activeSpawnIndex - 6;

			if (leftTile < 0)
				leftTile += 8;
			if (rightTile < 0)
				rightTile += 8;

			// Folds the rotation into 0 to 5, the position inside one 5-degree segment step.
			float rotation = totalRotation;
			while (rotation < 0) {
				rotation += 5.0f;
			}
			while (rotation > 5.0f) {
				rotation -= 5.0f;
			}

			int ind = 0;
			if (rotation > 2.5f) {
				ind = rightTile;
			} else {
				ind = leftTile;
			}

			if (prevSpawns[ind][index] == segment.obstacleType.Blockade || prevSpawns[ind][index] == segment.obstacleType.TrainBlockade) {
				return true;
			} 
			return false;
		}

		/// <summary>
		/// Reads the two oldest rows. A train in the rows picked by the phase and by the phase one
		/// degree back returns 1. A ramp in the row picked by the phase returns a height that
		/// depends on the phase. Otherwise the result is 0.
		/// </summary>
		public float GetFloorHeight(int index, bool isRobot = false) {

			int leftTile = activeSpawnIndex + 1;
			int rightTile = activeSpawnIndex + 2;

			if (leftTile >= 8)
				leftTile -= 8;
			if (rightTile >= 8)
				rightTile -= 8;
			
			float rotation = totalRotation;
			while (rotation < 0) {
				rotation += 5.0f;
			}
			while (rotation > 5.0f) {
				rotation -= 5.0f;
			}

			int leftTile2 = 0;
			int rightTile2 = 0;

			float backRot = rotation - 1.0f;
			float frntRot = rotation;
			if (backRot < 2.5f) {
				leftTile2 = rightTile;
			} else {
				leftTile2 = leftTile;
			}
			if (frntRot < 2.5f) {
				rightTile2 = rightTile;
			} else {
				rightTile2 = leftTile;
			}

			int ind;
			if (rotation < 2.5f || isRobot) {
				ind = rightTile;
			} else {
				ind = leftTile;
			}

			if (prevSpawns[leftTile2][index] == segment.obstacleType.Train || prevSpawns[leftTile2][index] == segment.obstacleType.TrainBlockade
				|| prevSpawns[rightTile2][index] == segment.obstacleType.Train || prevSpawns[rightTile2][index] == segment.obstacleType.TrainBlockade) {
				return 1.0f;
			}
			else if (prevSpawns[ind][index] == segment.obstacleType.Ramp) {

				// For the robot, phase 1.5 gives (3 - 1.5) / 3 = 0.5. For the player, phase 4
				// gives (5.5 - 4) / 3 = 0.5 and phase 0.2 gives 0.1.
				if (isRobot) {
					float pos = 0.0f;
					if (rotation < 3.0f) {
						pos += (3.0f - rotation) / 3.0f;
					}
					return pos;
				}

				float pos2 = 0.0f;
				if (rotation > 2.5f) {
					pos2 += (5.5f - rotation) / 3.0f;
				} else if (rotation < 0.5f) {
					pos2 += (0.5f - rotation) / 3.0f;
				}
				return pos2;
			}
			return 0.0f;
		}

		private int pointsEarned;
		private TextMesh scoreText;


		// Update is called once per frame
		void Update () {
			if (m.paused)
				return;

			totalRotation += -rotationRate * Time.deltaTime;

			// In the tutorial, each 14.5 degrees pauses and shows a prompt. Outside it, once
			// tutorialStep is past maxTutorialStep, the challenge shows instead.
			if (totalRotation < nextTutorial) {
				if (TALNETRO.SceneManager.Instance.CheckTutorial()) {
					m.paused = true;

					TALNETRO.SceneManager.Instance.ShowInGameTutorial(false);
				} else if (TALNETRO.SceneManager.Instance.tutorialStep > TALNETRO.SceneManager.Instance.maxTutorialStep) {
					TALNETRO.SceneManager.Instance.ShowInGameChallenge();
				}
				nextTutorial = nextTutorial - kNextTutorialStep;
			}

			if (totalRotation < nextPoint) {
				// After ResetTrack, the first two 15-degree thresholds pass without scoring.
				// Before any reset this value is 0, so every threshold scores.
				if (totalRotation < startPointsRotation) {
					m.ScoredPoint();
					pointsEarned++;
					scoreText.text = "" + pointsEarned;
				}
				nextPoint = nextPoint - 15.0f;
			}

			if (totalRotation < nextSpawn) {
				nextSpawn = nextSpawn - 5.0f;

				int ind = (activeSpawnIndex + 1) % 8;
				// The first three spawns after a start or reset stay empty. The rearmost segment
				// then turns 8 x 5 = 40 degrees, a full ring of segment slots.
				if (startLeftovers > 0) {
					prevSpawns[ind] = s[backTile].SpawnRow(prevSpawns[activeSpawnIndex], true);
					startLeftovers--;
				} else {
					prevSpawns[ind] = s[backTile].SpawnRow(prevSpawns[activeSpawnIndex]);
				}

				activeSpawnIndex = ind;

				s[backTile].transform.Rotate(Vector3.right * s.Length * 5.0f);
				backTile = (backTile + 1) % s.Length;
			}


			if (totalRotation < nextWallSpawn) {
				// Every 15 degrees the speed grows by 0.1, capped at 22.5. The rearmost wall turns
				// 4 x 15 = 60 degrees and gets a new look.
				rotationRate += 0.1f;
				if (rotationRate > 45.0f * 0.5f)
					rotationRate = 45.0f * 0.5f;

				nextWallSpawn = nextWallSpawn - 15.0f;
				
				w[backWall].transform.Rotate(Vector3.right * w.Length * 15.0f);
				w[backWall].Configure();

				backWall = (backWall + 1) % w.Length;
			}

			transform.rotation = Quaternion.Euler(totalRotation, 0.0f, 0.0f);

		}
	}
}
