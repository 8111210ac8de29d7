/*
 * On a 2D collision while `useIt` is set, plays a hit sound and switches the spider's image to its
 * goo sprite. It also places a death particle one unit below this object, plays it, and then
 * disarms itself.
 */
using UnityEngine;

namespace SimpleStrider
{
	public class striderParticleSpawn : MonoBehaviour
	{
		private readonly ParticleSystem[] deathParts = new ParticleSystem[2];
		public bool useIt;

		private void Start()
		{
			deathParts[0] = GameObject.Find("DeathParticles1").GetComponent<ParticleSystem>();
		}

		private void Update()
		{
		}

		private void OnCollisionEnter2D(Collision2D col)
		{
			if (useIt)
			{
				AudioManager.Play("SS Fall - Hit Ground");
				GameObject.Find("Spider(Clone)").GetComponent<striderImageChanger>().KillBigtimer();
				deathParts[0].transform.position = transform.position - Vector3.up;
				deathParts[0].Play();
				// Clearing the flag means later collisions do nothing until `useIt` is set again.
				useIt = false;
			}
		}
	}
}
