/*
 * A launched rock that explodes on its first collision and queues tickets when it hits an object
 * on layer 8. Launch shows the rock and enables its collider and trail, and the launched flag
 * limits the collision handling to once per launch.
 */
using UnityEngine;

namespace SimpleStrider {
	public class asteroid : MonoBehaviour {

		private int size;
		private asteroidExplosionPool expPool;

		private bool launched;

		private ParticleSystem trailP;

		private Camera mainCam;


		void Awake() {
			trailP = transform.Find("TrailParticles").GetComponent<ParticleSystem>();

			expPool = GameObject.Find("Explosion Pool").GetComponent<asteroidExplosionPool>();
			// The parent's name sets the explosion size index: Medium 1, Large 2, anything else 0.
			// These match the pool's Small, Medium and Large groups.
			if (transform.parent.name == "Medium") {
				size = 1;
			} else if (transform.parent.name == "Large") {
				size = 2;
			}

			mainCam = GameObject.Find("Main Camera").GetComponent<Camera>();
		}
		
		public void Launch() {
			trailP.Play();

			launched = true;

			GetComponent<Renderer>().enabled = true;
			GetComponent<Collider2D>().enabled = true;
		}
		public void Reset() {
			trailP.Stop();
		}


		private void OnCollisionEnter2D(Collision2D coll) {

			if (launched) {
				trailP.Stop();

				expPool.ShowExplosion(size, transform.position);
				launched = false;

				if (coll.gameObject.layer == 8) {
					AudioManager.Play("SS RockHit", SoundType.SFX, 1.0f, null, false, false, false, 2.0f, 2.0f, 1.0f);
					// The ticket award is queued at the rock's screen position. After a layer-8
					// hit the rock is hidden and its collider disabled; other hits leave it
					// visible.
					Vector3 endPoint = mainCam.WorldToScreenPoint(transform.position);
					TALNETRO.ScoreManager.Instance.QueueGameTickets("SimpleStrider-TicketEvent", endPoint, 0L, TALNETRO.GamePlayTracker.Instance.GamePlayID, TALNETRO.GamePlayTracker.Instance.GamePlayTime, TALNETRO.GamePlayTracker.Instance.CharacterID, true, false);

					expPool.ShowTicketExplosion(transform.position);
				
					GetComponent<Renderer>().enabled = false;
					GetComponent<Collider2D>().enabled = false;
				}

			}
		}
		
		// Update is called once per frame
		void Update () {
			
		}
	}
}
