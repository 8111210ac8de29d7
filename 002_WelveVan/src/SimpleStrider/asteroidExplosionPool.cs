/*
 * Keeps round-robin pools of child particle systems for ticket bursts and for three explosion
 * sizes: Small, Medium and Large as indices 0, 1 and 2. Each Show call moves the next system in
 * its pool to the location, restarts it and advances that pool's index. With more explosions than
 * children, the oldest system is reused.
 */
using UnityEngine;

namespace SimpleStrider {
	public class asteroidExplosionPool : MonoBehaviour {

		private ParticleSystem[][] explosions = new ParticleSystem[3][];
		private int[] indices  = new int[3];

		private ParticleSystem[] ticketExplosion;
		private int ticketIndex = 0;

		/// <summary>
		/// Every group needs at least one child; with an empty group, the first Show call on it
		/// indexes past the array.
		/// </summary>
		void Awake() {
			Transform parent = transform.Find("Small");
			explosions[0] = new ParticleSystem[parent.childCount];
			for(int i = 0; i < parent.childCount; i++) {
				explosions[0][i] = parent.GetChild(i).gameObject.GetComponent<ParticleSystem>();
			}
			parent = transform.Find("Medium");
			explosions[1] = new ParticleSystem[parent.childCount];
			for(int i = 0; i < parent.childCount; i++) {
				explosions[1][i] = parent.GetChild(i).gameObject.GetComponent<ParticleSystem>();
			}
			parent = transform.Find("Large");
			explosions[2] = new ParticleSystem[parent.childCount];
			for(int i = 0; i < parent.childCount; i++) {
				explosions[2][i] = parent.GetChild(i).gameObject.GetComponent<ParticleSystem>();
			}

			for(int i = 0; i < 3; i++) {
				indices[i] = 0;
			}

			parent = transform.Find("Ticket");
			ticketExplosion = new ParticleSystem[parent.childCount];
			for(int i = 0; i < parent.childCount; i++) {
				ticketExplosion[i] = parent.GetChild(i).gameObject.GetComponent<ParticleSystem>();
			}
		}

		public void ShowTicketExplosion(Vector3 location) {
			ticketExplosion[ticketIndex].transform.position = location;

			if (ticketExplosion[ticketIndex].isPlaying) {
				ticketExplosion[ticketIndex].Stop();
			}
			ticketExplosion[ticketIndex].Play();

			ticketIndex = (ticketIndex + 1) % ticketExplosion.Length;
		}

		public void ShowExplosion(int size, Vector3 location) {
			explosions[size][indices[size]].transform.position = location;

			if (explosions[size][indices[size]].isPlaying) {
				explosions[size][indices[size]].Stop();
			}
			explosions[size][indices[size]].Play();

			// Example: a Medium pool of three children at index 2 wraps to 0. size must be 0 to 2.
			indices[size] = (indices[size] + 1) % explosions[size].Length;
		}
	}
}
