/*
 * Builds an endless track out of pooled segments for three ground types, moving each segment
 * forward again once the player is far enough past it. Start gathers the pools and lays out six
 * segments of the starting ground. Update then scores passed segments and moves the oldest
 * current-ground segment ahead through PlaceNextSeg, or calls PlaceTransition to switch ground
 * once nextPlacement runs out. placePos is the shared cursor: each placement puts a piece there
 * and advances it one segment length. ResetAndClearSegs rewinds the counters that PlaceNextSeg
 * uses to choose openings and hints.
 */
using UnityEngine;

namespace Radical{
	public class segmentManager : MonoBehaviour {
		
		/// <summary>
		/// Changes to the new ground only after the player passes the latest transition piece, so
		/// it can lag behind activeSegs.
		/// </summary>
		public SegmentTypes currentGround = SegmentTypes.Rock;
		private radicalGame gm;
		private	Transform player;
		private bool awaitingGroundTrans = false;
		private Vector3 placePos = new Vector3(0f,0f,-2.15f);
		private float segDist = 2.05f;
		/// <summary>
		/// Rows follow the SegmentTypes order (0 Rock, 1 Grass, 2 Snow), as filled in Start. Each
		/// row holds six segments, and only row activeSegs is laid on the track.
		/// </summary>
		private segment[,] normalSegments = new segment[3,6];
		/// <summary>
		/// Indexed [from ground, to ground]. The three diagonal entries stay null, and Update never
		/// asks for them because it always picks a different ground.
		/// </summary>
		private Transform[,] transitionSegments = new Transform[3,3];
		private int activeSegs = 1;
		/// <summary>
		/// 10 means there is no previous opening, which lets PlaceNextSeg pick any of the five
		/// openings freely.
		/// </summary>
		private int prevOpening = 10;
		/// <summary>
		/// Counts the normal placements left before the next ground transition.
		/// </summary>
		private int nextPlacement = 10;
		private float lastTransitionPlacement = -50f;
		private Transform transitionObj;

		private radicalTicket[] ticketPool;
		private int ticketIndex = 0;

		private Transform[] sideArrows = new Transform[2];
		/// <summary>
		/// Counts large opening jumps. The side arrow is shown on the second one, and the counter
		/// is then set to 100 so it does not fire again until it is reset.
		/// </summary>
		private int firstHintC = 0;

		private bool firstSection = true;

		/// <summary>
		/// Rises with each opening chosen after a previous one, making wide jumps more likely over
		/// time.
		/// </summary>
		private int roundaboutOdds = 0;

		// Use this for initialization
		void Start () {
			gm = GameObject.Find ("Main Camera").GetComponent<radicalGame> ();
			player = GameObject.Find ("RangeRover").transform;
			Transform rockSegs = GameObject.Find ("Rock").transform;
			Transform grassSegs = GameObject.Find ("Grass").transform;
			Transform snowSegs = GameObject.Find ("Snow").transform;
			for (int i = 0; i < normalSegments.GetLength (1); i++) {
				normalSegments [0, i] = rockSegs.GetChild (i).gameObject.GetComponent<segment> ();
				normalSegments [1, i] = grassSegs.GetChild (i).gameObject.GetComponent<segment> ();
				normalSegments [2, i] = snowSegs.GetChild (i).gameObject.GetComponent<segment> ();
			}
			transitionSegments [0, 2] = GameObject.Find ("Rock To Snow").transform;
			transitionSegments [0, 1] = GameObject.Find ("Rock To Grass").transform;
			transitionSegments [2, 0] = GameObject.Find ("Snow To Rock").transform;
			transitionSegments [2, 1] = GameObject.Find ("Snow To Grass").transform;
			transitionSegments [1, 2] = GameObject.Find ("Grass To Snow").transform;
			transitionSegments [1, 0] = GameObject.Find ("Grass To Rock").transform;

			// activeSegs starts at 1, so the run begins on Grass.
			currentGround = (SegmentTypes)activeSegs;

			//Setup Segments!
			for (int i = 0; i < normalSegments.GetLength(1); i++) {
				// Lays the six segments end to end from z -2.15 in steps of 2.05, which leaves
				// placePos at 10.15 for the next piece.
				normalSegments [activeSegs, i].transform.position = placePos;
				placePos = new Vector3 (placePos.x, placePos.y, placePos.z + segDist);
			}

			Transform ticketPoolParent = GameObject.Find ("TicketPool").transform;
			ticketPool = new radicalTicket[ticketPoolParent.childCount];
			for (int i = 0; i < ticketPool.Length; i++) {
				ticketPool [i] = ticketPoolParent.GetChild (i).gameObject.GetComponent<radicalTicket>();
			}

			sideArrows[0] = GameObject.Find ("Side_Arrow_Left").transform;
			sideArrows[1] = GameObject.Find ("Side_Arrow_Right").transform;

			SetupInitialSegs ();

		}

		/// <summary>
		/// Clears obstacles and side walls on the six segments of the current ground without moving
		/// them. It then moves the player back and the camera up by two segment lengths, each in
		/// its own local frame.
		/// </summary>
		private void SetupInitialSegs(){
			firstSection = true;
			//Setup Side Walls!
			for (int i = 0; i < normalSegments.GetLength(1); i++) {
				normalSegments [activeSegs, i].ClearObstacles ();
				normalSegments [activeSegs, i].SetSideWalls (false);
			}

			player.transform.Translate (Vector3.back * segDist * 2f);
			gm.transform.Translate (Vector3.up * segDist * 2f);
		}
		
		// Update is called once per frame
		void Update () {
			//Loop through sides to check which one needs to be placed next!
			for (int i = 0; i < normalSegments.GetLength (1); i++) {

				//Check if the player has already passed through any segments and if so, score!
				for (int g = 0; g < normalSegments.GetLength (0); g++) {
					// Any segment on any ground whose z is more than 1.05 behind the player counts
					// as cleared, and its scored flag keeps it from counting again here.
					if (!normalSegments [g, i].scored) {
						if (normalSegments [g, i].transform.position.z - player.position.z < -1.05f) {
							normalSegments [g, i].scored = true;
							gm.PlayerClearedObstacle ();
						}
					}
				}

				//If the nearest active segment ends behing the player, set the next one up!
				if (normalSegments [activeSegs, i].transform.position.z - player.position.z < -4f) {
					// When a current-ground segment is more than 4 units behind the player, it is
					// reused. It is moved forward while placements remain; otherwise a transition
					// starts.
					if (nextPlacement > 0) {
						PlaceNextSeg (i);
						nextPlacement--;
					}
					else {
						// Picks evenly from the two other grounds. Range(0,2) gives 0 or 1, and
						// values at or above activeSegs shift up one. With activeSegs 1, a 0 stays
						// Rock and a 1 becomes Snow.
						int newGround = Random.Range (0, 2);
						if (newGround >= activeSegs) {
							newGround++;
						}
						nextPlacement = 10;
						PlaceTransition (newGround);
					}

				}

			}

			// awaitingGroundTrans is never cleared, so after the first transition this comparison
			// runs every frame against the latest transition piece.
			if (awaitingGroundTrans) {
				if (player.transform.position.z > transitionObj.position.z) {
					currentGround = (SegmentTypes)activeSegs;
				}
			}
		}

		/// <summary>
		/// Marks every segment scored and hides the side arrows at z -10. It then moves the player
		/// and camera back and restores the opening and hint counters. The current ground and the
		/// segment positions are kept.
		/// </summary>
		public void ResetAndClearSegs(){
			//Hide the Arrows!
			sideArrows[0].transform.position = new Vector3 (sideArrows[0].transform.position.x, sideArrows[0].transform.position.y, -10f);
			sideArrows[1].transform.position = new Vector3 (sideArrows[1].transform.position.x, sideArrows[1].transform.position.y, -10f);

			//Set ALL Segments to scored, so they don't count against the player!
			for (int i = 0; i < normalSegments.GetLength (1); i++) {
				for (int g = 0; g < normalSegments.GetLength (0); g++) {
					normalSegments [g, i].scored = true;
				}
			}
			//Move the Player back to where they should be
			while(lastTransitionPlacement - player.position.z > -4f){
				player.transform.Translate (Vector3.back * segDist);
				gm.transform.Translate (Vector3.up * segDist);
			}

			//Reset all the segments to initial positions!
			SetupInitialSegs();

			//Reset placements!
			nextPlacement = 10;
			prevOpening = 10;
			firstHintC = 0;
			roundaboutOdds = 0;
		}


		/// <summary>
		/// Puts the transition piece at placePos, switches activeSegs to the new ground and places
		/// all six of its segments after it. The first two are obstacle-free with no side walls,
		/// tickets go on the first three, and indices 2 to 5 get normal openings through
		/// PlaceNextSeg. This takes nextPlacement from 10 down to 6.
		/// </summary>
		void PlaceTransition(int transitionTo){

			firstHintC--;

			firstSection = false;

			transitionSegments [activeSegs, transitionTo].position = placePos;

			transitionObj = transitionSegments [activeSegs, transitionTo];
			awaitingGroundTrans = true;

			lastTransitionPlacement = placePos.z;

			placePos = new Vector3 (placePos.x, placePos.y, placePos.z + segDist);
			activeSegs = transitionTo;
			// Ticket lane from -2 to 2, since the int upper bound is exclusive. Lane n sits 1.15*n
			// to the side.
			int ticketOffset = Random.Range (-2, 3);
			// Resetting to 10 lets the first opening on the new ground be any of the five.
			prevOpening = 10;
			for (int i = 0; i < normalSegments.GetLength(1); i++) {
				if (i < 2) {
					normalSegments [activeSegs, i].transform.position = placePos;

					ticketPool [ticketIndex].Place (placePos + Vector3.right * (1.15f * ticketOffset) + Vector3.up * 0.1f);
					// Draws -2 to 1 and shifts values at or above the current lane up one, giving
					// a different lane in -2 to 2. From lane 0, draws of -2 and -1 stay, 0 becomes
					// 1 and 1 becomes 2.
					int nextOffset = Random.Range (-2, 2);
					if(nextOffset >= ticketOffset){
						ticketOffset = nextOffset + 1;
					}
					else{
						ticketOffset = nextOffset;
					}
					// Tickets are reused round-robin, wrapping to the start of the pool.
					ticketIndex = (ticketIndex + 1) % ticketPool.Length;


					placePos = new Vector3 (placePos.x, placePos.y, placePos.z + segDist);

					normalSegments [activeSegs, i].ClearObstacles ();
					normalSegments [activeSegs, i].SetSideWalls (false);
				}
				else if(i == 2){
					
					// This ticket uses placePos before PlaceNextSeg moves the third segment there,
					// so it lands on that segment.
					ticketPool [ticketIndex].Place (placePos + Vector3.right * (1.15f * ticketOffset) + Vector3.up * 0.1f);
					int nextOffset = Random.Range (-2, 2);
					if(nextOffset >= ticketOffset){
						ticketOffset = nextOffset + 1;
					}
					else{
						ticketOffset = nextOffset;
					}
					ticketIndex = (ticketIndex + 1) % ticketPool.Length;

					PlaceNextSeg (i);
					nextPlacement--;
				}
				else {
					PlaceNextSeg (i);
					nextPlacement--;
				}
			}
		}


		/// <summary>
		/// Moves one current-ground segment to placePos and chooses its opening (0 to 4). It sets
		/// the side walls from the size of the jump and records the opening for the next call.
		/// </summary>
		void PlaceNextSeg(int index){
			//Move it into position!
			normalSegments [activeSegs, index].transform.position = placePos;
			placePos = new Vector3 (placePos.x, placePos.y, placePos.z + segDist);
			//Setup Opening!

			//Random Selection
			int o;
			//Create Possible Paths
			if (prevOpening < 10) {
				// Narrow branch: always taken in the first section, and otherwise with chance (19
				// - roundaboutOdds)/20 while roundaboutOdds is below 20. It picks within two of
				// the previous opening, excluding it. From 3, Range(1,4) gives 1 to 3 and 3 shifts
				// to 4, so the result is 1, 2 or 4.
				if (firstSection || (roundaboutOdds < 20 && Random.Range (0, 20) > roundaboutOdds)) {
					int minOpening = Mathf.Max (0, prevOpening - 2);
					int maxOpening = Mathf.Min (4, prevOpening + 2);

					o = Random.Range (minOpening, maxOpening);

					if (o >= prevOpening) {
						o++;
					}
				}
				else {
					// Wide branch: any opening other than the previous one, using the same
					// skip-over shift.
					o = Random.Range (0, 4);

					if (o >= prevOpening) {
						o++;
					}
				}
				roundaboutOdds++;
			}
			else {
				// With no previous opening, any of the five can be chosen.
				o = Random.Range (0, 5);
			}

            // When the tutorial check returns true, the opening is fixed by index: index 2 gets 1,
            // index 3 gets 3, and every other index gets 0.
            if( TALNETRO.SceneManager.Instance.CheckTutorial() )
            {
                if (index == 2)
                {
                    o = 1;
                }
                else if (index == 3)
                {
                    o = 3;
                }
                else if (index == 4)
                {
                    o = 0;
                }
                else
                {
                    o = 0;
                }
            }
			normalSegments [activeSegs, index].SelectOpening (o);

			//If the opening is really far from the last, check if the arrows need to be placed!
			if (o - prevOpening > 2 || o - prevOpening < -2) {
				normalSegments [activeSegs, index].SetSideWalls (false);
				firstHintC++;
				if (firstHintC == 2) {
					if (o - prevOpening > 2) {
						sideArrows[0].transform.position = new Vector3 (sideArrows[0].transform.position.x, sideArrows[0].transform.position.y, normalSegments[activeSegs, index].transform.position.z - 0.1f);
					} else {
						sideArrows[1].transform.position = new Vector3 (sideArrows[1].transform.position.x, sideArrows[1].transform.position.y, normalSegments[activeSegs, index].transform.position.z - 0.1f);
					}
					firstHintC = 100;
				}

			} else {
				// Nearby openings keep the side walls up.
				normalSegments [activeSegs, index].SetSideWalls (true);
			}

			prevOpening = o;
		}

		public enum SegmentTypes{Rock,Grass,Snow};
	}
}
