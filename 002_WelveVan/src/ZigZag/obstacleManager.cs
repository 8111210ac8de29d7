/*
 * Lays pooled obstacle sections in an endless zigzag that climbs upward, and recycles those the
 * player has left behind. Start collects the children of Regular Sections and builds the chain
 * with InitialSetup. Each section sits 4 up and 4 to one side of the previous pool entry. Update
 * moves any section more than 12 below the player to the top of the chain.
 */
using UnityEngine;

namespace ZigZag{
	public class obstacleManager : MonoBehaviour {

		private GameObject player;
		private Transform startSection;
		private Transform[] obstaclePool;

		// Use this for initialization
		void Start () {
			player = GameObject.Find ("Player");
			Transform obstacleParent = transform.Find ("Regular Sections");
			startSection = transform.Find ("Start Section");

			obstaclePool = new Transform[obstacleParent.childCount];
			for (int i = 0; i < obstaclePool.Length; i++) {
				obstaclePool [i] = obstacleParent.GetChild (i);
			}
			InitialSetup ();
		}

		public void InitialSetup(){
			//First section!
			obstaclePool[0].transform.position = Vector3.up * 10f;

			// The start section goes 4 below the first obstacle: 4 to the left when it is set
			// Right, and 4 to the right when set Left.
			int r = Random.Range (0, 2);
			if (r == 0) {
				obstaclePool [0].gameObject.GetComponent<obstacle> ().SetRight ();
				startSection.position = new Vector3 (obstaclePool [0].position.x - 4f, obstaclePool [0].position.y - 4f, startSection.position.z);
			} else {
				obstaclePool [0].gameObject.GetComponent<obstacle> ().SetLeft ();
				startSection.position = new Vector3 (obstaclePool [0].position.x + 4f, obstaclePool [0].position.y - 4f, startSection.position.z);
			}

			//By default up 10, and then alternates!
			for (int i = 1; i < obstaclePool.Length; i++) {
				SetupObstacle (i);
			}
		}

		/// <summary>
		/// Places a section relative to the pool entry before it, with index 0 wrapping to the
		/// last, so the pool works as a ring. With five sections, recycling 0 puts it above 4.
		/// Right sections step +4 on x and Left ones -4, both +4 on y.
		/// </summary>
		private void SetupObstacle(int index){
			int prev = (index - 1);
			if (prev < 0) {
				prev += obstaclePool.Length;
			}

			int r = Random.Range (0, 2);
			if (r == 0) {
				obstaclePool [index].gameObject.GetComponent<obstacle> ().SetRight ();
				obstaclePool [index].position = new Vector3 (obstaclePool [prev].position.x + 4f, obstaclePool [prev].position.y + 4f, obstaclePool [index].position.z);
			} else {
				obstaclePool [index].gameObject.GetComponent<obstacle> ().SetLeft ();
				obstaclePool [index].position = new Vector3 (obstaclePool [prev].position.x - 4f, obstaclePool [prev].position.y + 4f, obstaclePool [index].position.z);
			}
		}
		
		// Update is called once per frame
		void Update () {
			for (int i = 0; i < obstaclePool.Length; i++) {
				// Pool order matches chain order, so each recycled section goes above the one
				// placed just before it.
				if (obstaclePool [i].position.y + 12f < player.transform.position.y) {
					SetupObstacle (i);
				}
			}
		}
	}
}
