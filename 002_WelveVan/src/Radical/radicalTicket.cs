/*
 * Represents a pickup ticket: `Place` moves it and shows its sprite, and `Explode` hides the
 * sprite and starts its particle child.
 */
using UnityEngine;

namespace Radical
{
	public class radicalTicket : MonoBehaviour
	{
	    private SpriteRenderer sr;
		private AutoActiveParticle exp;

		private void Start()
		{
		    sr = GetComponent<SpriteRenderer>();
			exp = transform.Find("TicketParticles").gameObject.GetComponent<AutoActiveParticle>();
		}

		private void Update()
		{
	
		}

		public void Place(Vector3 pos)
		{
			transform.position = pos;
			sr.enabled = true;
		}

		public void Explode()
		{
			sr.enabled = false;
			exp.ToggleParticle(true);
		}
	}
}
