using UnityEngine;
using TALNETRO;

namespace DynamicDash
{
	/// <summary>
	/// Camera that slowly twists about its view axis and owns the blur effect over the scene.
	/// </summary>
	public class followCam : MonoBehaviour
	{
		private player p;

		private Camera _particleCam;
		public bool automaticTwisting = true;
		/// <summary>
		/// Seconds until a new random twist rate is picked; reset to 1 each time.
		/// </summary>
		float twistCD = 1.0f;
		float rotateAmt;
		
		// Blurring
		private Camera _camera;
		private BlurOptimizedCamera _blurCamera;

		// Use this for initialization
		void Awake()
		{
			if (_particleCam == null)
			{
				_particleCam = transform.Find("ParticleShipCamera").GetComponent<Camera>();
			}

			// Blurring setup
			_camera = this.GetComponent<Camera>();
			if (_camera != null)
			{
				// Blur component is added at runtime, so the camera object needs none set up in
				// the scene.
				_blurCamera = _camera.gameObject.AddComponent<BlurOptimizedCamera>();
				if (_blurCamera != null) _blurCamera.Blur(0.01f);
			}
		}

		// Use this for initialization
		void Start()
		{
			p = GameObject.Find("Player").GetComponent<player>();
			if (_particleCam != null)
			{
				// A higher depth draws this particle camera after the main one, keeping ship
				// particles on top.
				_particleCam.depth = 1;
			}
		}

		public void Reset()
		{
			// Unblur screen
			if (_blurCamera != null)
			{
				_blurCamera.UnBlur(0.5f);
			}

			// The identity quaternion; the transform is given this value as it
			// stands.
			this.transform.rotation = Quaternion.identity;
		}

		// Update is called once per frame
		void Update()
		{
			if (p.paused) return;

			if (automaticTwisting)
			{
				twistCD -= Time.deltaTime;
				if (twistCD < 0.0f)
				{
					twistCD = 1.0f;
					rotateAmt = Random.Range(-2.0f, 2.0f);
				}

				// Scaling by timeScale stops the twist when the game is frozen through timeScale.
				this.transform.Rotate(Vector3.forward * rotateAmt * Time.timeScale);
			}
		}
	}
}
