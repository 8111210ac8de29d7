/*
 * A spinning pickup that a segment shows with Restore and that Explode turns into a particle
 * burst, hiding its piece, glow and shadow. The exploded flag stops the 250 degrees per second
 * spin in Update. Restore clears the flag, re-activates the whole object that the segment switched
 * off, and does nothing during the tutorial.
 */
using UnityEngine;

namespace RoverRanger {
	public class ticket : MonoBehaviour {
		private bool exploded;

		private AutoActiveParticle explosion;
		private GameObject ticketPiece;
		private GameObject ticketGlow;
		private GameObject shadow;

		void Awake() {
			explosion = transform.Find("Particle System").gameObject.GetComponent<AutoActiveParticle>();
			ticketPiece = transform.Find("Ticket 1").gameObject;
			ticketGlow = transform.Find("TicketGlow").gameObject;
			shadow = transform.Find("Ticket_Shadow").gameObject;
		}

		public void Explode() {
			ticketPiece.SetActive(false);
			exploded = true;

			explosion.ToggleParticle(true);
			ticketGlow.SetActive(false);
			shadow.SetActive(false);
		}
		public void Restore() {
			if (TALNETRO.SceneManager.Instance.CheckTutorial()) {
				return;
			}

			gameObject.SetActive(true);
			ticketPiece.SetActive(true);
			exploded = false;

			ticketGlow.SetActive(true);
			shadow.SetActive(true);
		}

		// Update is called once per frame
		void Update () {
			if (!exploded)
				transform.Rotate(Vector3.forward * Time.deltaTime * 250.0f, Space.Self);
		}
	}
}
