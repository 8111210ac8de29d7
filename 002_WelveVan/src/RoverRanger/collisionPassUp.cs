/*
 * Passes the rover part's collisions up to its grandparent's movementController: an object named
 * Ticket 1 has its parent's ticket explode, and anything else counts as a crash. Only the trigger
 * path queues the score event at the ticket's screen position.
 */
using UnityEngine;
using TALNETRO;

namespace RoverRanger
{
	public class collisionPassUp : MonoBehaviour
	{
		movementController m;
		private Camera mainCam;
		// Use this for initialization
		void Awake()
		{
			mainCam = GameObject.Find("Main Camera").GetComponent<Camera>();
			m = transform.parent.transform.parent.gameObject.GetComponent<movementController>();
		}

		void OnCollisionEnter(Collision collision)
		{
			if (collision.collider.name == "Ticket 1")
			{
				collision.collider.transform.parent.gameObject.GetComponent<ticket>().Explode();
			}
			else
				m.Crashed();
		}

		void OnTriggerEnter(Collider other)
		{
			if (other.name == "Ticket 1")
			{
				other.transform.parent.gameObject.GetComponent<ticket>().Explode();
				var eventPos = mainCam.WorldToScreenPoint(other.transform.position);
				ScoreManager.Instance.QueueGameTickets("RoverRanger-TicketEvent", eventPos, 0, GamePlayTracker.Instance.GamePlayID,GamePlayTracker.Instance.GamePlayTime, GamePlayTracker.Instance.CharacterID);
			}
			else
				m.Crashed();
		}

		// Update is called once per frame
		void Update()
		{

		}
	}

}
