/*
 * Runs one pooled pickup for scrollManager. Awake uses the ticket flag to choose the visible
 * child, either the ticket animation or the tank. Setup and Remove show or hide that child and set
 * inUse. Struck queues a ticket award at the pickup's screen position, hides the child and starts
 * its bubble particle.
 */
using UnityEngine;
using TALNETRO;
namespace n1969
{
	public class pickup : MonoBehaviour {

		public bool inUse;
		public bool ticket;

		GameObject activeObj;
		AutoActiveParticle explosion;

		Camera mainCam;
		// Use this for initialization
		void Awake () {
			mainCam = GameObject.Find("Main Camera").GetComponent<Camera>();
			if (ticket)
				activeObj = transform.Find("TicketAnimation").gameObject;
			else
				activeObj = transform.Find("Tank").gameObject;
			explosion = transform.Find("bubbles").gameObject.GetComponent<AutoActiveParticle>();
			inUse = false;
		}
		
		public void Remove()
		{
			inUse = false;
			activeObj.SetActive(false);
		}

		public void Setup()
		{
			inUse = true;
			activeObj.SetActive(true);
		}

		public void Struck()
		{
			Vector3 worldToScreenPoint = mainCam.WorldToScreenPoint(transform.position);
			ScoreManager.Instance.QueueGameTickets("eid_1969_v1_1", worldToScreenPoint, 0L, GamePlayTracker.Instance.GamePlayID, GamePlayTracker.Instance.GamePlayTime, GamePlayTracker.Instance.CharacterID, true, false);
			activeObj.SetActive(false);
			explosion.ToggleParticle(true);
		}
	}
}
