/*
 * A pooled collectible that appears at a given spot with its sprite and glow on, plays its burst
 * and hides both when caught, and switches itself off once it falls well below the camera.
 */
using UnityEngine;
using TALNETRO;

namespace OneMoreLine
{
	public class oneMoreTicket : MonoBehaviour
	{
		private const float kUpdateTime = 0.5f;
		public bool isActive;

		private AutoActiveParticle exp;
		private SpriteRenderer sr;
		private GameObject glow;
		private Camera _mainCamera;

		private void Awake()
		{
			_mainCamera = Camera.main;
			exp = transform.Find("TicketExplosion").gameObject.GetComponent<AutoActiveParticle>();
			sr = GetComponent<SpriteRenderer>();
			glow = transform.Find("TicketGlow").gameObject;
		}

		public void Explode()
		{
			isActive = false;
			sr.enabled = false;
			exp.ToggleParticle(true);
			glow.SetActive(false);
		}

		public void Place(Vector3 pos)
		{
			isActive = true;
			gameObject.SetActive(true);
			sr.enabled = true;
			transform.position = pos;
			glow.SetActive(true);

			// Checks at once and then every 0.5 s until the ticket leaves the view; Reset cancels
			// this polling when the pool is cleared.
			InvokeRepeating("MakeInactive", 0, kUpdateTime);
		}

		public void Reset()
		{
			CancelInvoke();
		}

		private void MakeInactive()
		{

			Vector3 viewPos = _mainCamera.WorldToViewportPoint(transform.position);

			// A viewport y of -0.75 is three quarters of a screen height below the bottom edge, so
			// the ticket is hidden only after it is well out of sight.
			if (viewPos.y <= -0.75f)
			{
				CancelInvoke();
				gameObject.SetActive(false);
			}
		}
	}
}
