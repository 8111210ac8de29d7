/*
 * Keeps a fixed set of scene tethers and a small ticket pool ahead of the player as it climbs.
 * Tethers are drawn at random from a list of free indices; HideIfOffCam callbacks put an index
 * back when a tether is released. Each tether is placed 20 units above the one before, and it
 * grows larger as the run goes on. Tickets are spaced every 50 units of height and nudged away
 * from tethers. Update also scrolls the shared materials. ResetTethers and ResetTickets restore
 * the starting layout, and Start must run before Update does anything.
 */
using System.Collections.Generic;
using UnityEngine;

namespace OneMoreLine
{
	public class tetherManager : MonoBehaviour
	{
		/// <summary>
		/// Holds the pool index of the tether chosen last, not a count.
		/// </summary>
		int activeTetherCount = 0;
		const int kMaxTicketPool = 5;
		const float kOffSetSpeedMax = 0.75f;
		const float kOffSetSpeedMin = 0.5f;
		Transform player;

		public Material[] sharedMaterials;
		float[] _speedPerMats;
		public GameObject[] tetherTypes;
		List<Transform> tetherPool = new List<Transform>();
		/// <summary>
		/// Indices of tethers free to be placed; it is refilled by ResetTethers and by the
		/// HideIfOffCam callbacks.
		/// </summary>
		List<int> _tetherInActiveIndex = new List<int>();
		public GameObject ticketPrefab;
		int activeTicketCount = 0;

		/// <summary>
		/// Next tether height; only y changes, so the base x and z stay 0.
		/// </summary>
		Vector3 nextTetherSpawn = Vector3.up * 50.0f;
		float nextTicket = 0;

		List<oneMoreTicket> ticketPool = new List<oneMoreTicket>();
		List<ParticleSystem> _particlesPool = new List<ParticleSystem>();

		/// <summary>
		/// Index whose particle size was enlarged, or -1 when none is; only one enlarged tether is
		/// remembered at a time.
		/// </summary>
		int scaledTetherIndex = -1;
		float scaledTetherPrev;

		/// <summary>
		/// First and second tethers chosen after a reset, or -1 until they are chosen.
		/// </summary>
		int _firstIndex = -1;
		int _secondIndex = -1;
		bool _isInit;
		int _tetherCount;
		// Use this for initialization
		void Start()
		{
			tetherPool = new List<Transform>();

			for (int i = 0; i < tetherTypes.Length; i++)
			{
				var _particles = tetherTypes[i].GetComponentInChildren<ParticleSystem>();
				_particlesPool.Add(_particles);
				tetherPool.Add(tetherTypes[i].transform);
			}

			player = GameObject.Find("Player").transform;

			ResetTethers();
			_isInit = true;

		}

		// Update is called once per frame
		void Update()
		{
			if (_isInit)
			{
				// A new tether is placed once the player is within 50 units of the next spawn
				// height, so placement keeps pace with the climb.
				if (player.position.y > nextTetherSpawn.y - 50)
				{
					PlaceTether();
				}

				if (player.position.y > nextTicket)
				{
					if (player.GetComponent<playerMover>() != null)
					{
						// Tickets stop appearing once the player holds 20; nextTicket then no
						// longer advances, so placement resumes as soon as the count drops below
						// 20.
						if (player.GetComponent<playerMover>().CaughtTickets < 20)
						{
							PlaceTicket();
						}
					}
					else
					{
						PlaceTicket();
					}
				}

				// Scrolls each shared material sideways at its own speed, set on reset.
				if (_speedPerMats != null && _speedPerMats.Length > 0)
				{
					var offset = default(Vector2);
					for (int i = 0; i < sharedMaterials.Length; i++)
					{
						offset = sharedMaterials[i].mainTextureOffset;
						offset.x += Time.deltaTime * _speedPerMats[i];
						sharedMaterials[i].mainTextureOffset = offset;
					}
				}
			}
		}

		private void SetRandomActiveTether()
		{
			int random = UnityEngine.Random.Range(0, _tetherInActiveIndex.Count);
			// If the picked tether is already shown, nothing changes and activeTetherCount keeps
			// its old value; PlaceTether then finds that tether active and places nothing.
			if (!tetherPool[_tetherInActiveIndex[random]].gameObject.activeSelf)
			{
				activeTetherCount = _tetherInActiveIndex[random];
				_tetherInActiveIndex.RemoveAt(random);
				// The first index takes the first tether chosen after a reset and the second index
				// takes the next one.
				if (_firstIndex == -1)
				{
					_firstIndex = activeTetherCount;
				}
				else if (_secondIndex == -1)
				{
					_secondIndex = activeTetherCount;
				}
			}
		}

		void PlaceTether(bool start = false, bool centered = false)
		{
			SetRandomActiveTether();

			// The same activeSelf test skips placement when the random pick did not change the
			// selection.
			if (!tetherPool[activeTetherCount].gameObject.activeSelf)
			{
				tetherPool[activeTetherCount].gameObject.SetActive(true);

				var hide = tetherTypes[activeTetherCount].GetComponent<HideIfOffCam>();
				hide.StartChecking();

				if (centered)
				{
					// Centered tethers sit at x = 0; start tethers take x in [-10,-5) or [5,15),
					// because the int Range(0, 2) gives 0 or 1 and adds the 15 to 20 shift only on
					// 1.
					tetherPool[activeTetherCount].position = new Vector3(0, nextTetherSpawn.y + Random.Range(-5f, 5f), nextTetherSpawn.z);
				}
				else
				if (start)
				{
					tetherPool[activeTetherCount].position = new Vector3(nextTetherSpawn.x + Random.Range(-10f, -5f) + Random.Range(15f, 20f) * Random.Range(0, 2), nextTetherSpawn.y + Random.Range(-5f, 5f), nextTetherSpawn.z);
				}
				else
				{
					tetherPool[activeTetherCount].position = new Vector3(nextTetherSpawn.x + Random.Range(-10f, 10f), nextTetherSpawn.y + Random.Range(-5f, 5f), nextTetherSpawn.z);
				}

				if (_tetherCount < 10)
				{
					// The first 10 tethers draw a size from 0.75 to 1.5, and later ones from
					// larger ranges. Example: a size of 1 gives scale 1.75 and particle size 3.
					float result = Random.Range(kOffSetSpeedMax, 1.5f);
					tetherPool[activeTetherCount].localScale = Vector3.one * result * 1.75f;
					var _particlesMainModule = _particlesPool[activeTetherCount].main;
					_particlesMainModule.startSize = 3 * result;
				}
				else
				if (_tetherCount < 25)
				{
					float result = Random.Range(0.875f, 2);

					tetherPool[activeTetherCount].localScale = Vector3.one * result * 1.75f;
					var _particlesMainModule = _particlesPool[activeTetherCount].main;
					_particlesMainModule.startSize = 3 * result;
				}
				else
				{
					float result = Random.Range(1f, 2.5f);
					tetherPool[activeTetherCount].localScale = Vector3.one * result * 1.75f;
					var _particlesMainModule = _particlesPool[activeTetherCount].main;
					_particlesMainModule.startSize = 3 * result;
				}

				// The height advances only when a tether was really placed, so a failed pick
				// retries on the next frame.
				nextTetherSpawn += Vector3.up * 20.0f;
				_tetherCount++;
			}
		}

		public Vector3 GetTetherPos(int index)
		{
			return tetherPool[index].position;
		}

		public Vector3 GetTetherPosFirstIndex()
		{
			return tetherPool[_firstIndex].position;
		}

		public Vector3 GetTetherPosSecondIndex()
		{
			return tetherPool[_secondIndex].position;
		}


		/// <summary>
		/// Remembers the current particle size and multiplies it by 1.5, so
		/// ReturnConnectedTetherScale can restore it.
		/// </summary>
		public void ScaleConnectedTetherParticle(int index)
		{
			var _particleSys = _particlesPool[index];
			scaledTetherPrev = _particleSys.main.startSize.constant;
			var _particlesMainModule = _particleSys.main;
			_particlesMainModule.startSize = _particleSys.main.startSize.constant * 1.5f;
			scaledTetherIndex = index;
		}

		public void ReturnConnectedTetherScale()
		{
			if (scaledTetherIndex >= 0)
			{
				var _particleSys = _particlesPool[scaledTetherIndex];
				var _particlesMainModule = _particleSys.main;
				_particlesMainModule.startSize = scaledTetherPrev;
				scaledTetherIndex = -1;
			}
		}

		public void ResetTethers()
		{
			// Restores any enlarged particle first, while scaledTetherIndex still points at it.
			ReturnConnectedTetherScale();
			_tetherCount = 0;
			activeTetherCount = 0;
			nextTetherSpawn = Vector3.up * 50.0f;
			_tetherInActiveIndex = new List<int>();
			_firstIndex = -1;
			_secondIndex = -1;
			for (int i = 0; i < tetherPool.Count; i++)
			{
				var hide = tetherTypes[i].GetComponent<HideIfOffCam>();
				hide.SetIndex(i);
				// Each tether's index is stored on its HideIfOffCam, and the callback adds that
				// index back to the free list when the component calls it.
				hide.SetCallBack(() =>
				{
					_tetherInActiveIndex.Add(hide.Index);
				});
				hide.Reset();
				_tetherInActiveIndex.Add(i);
				// Parks every tether far to the side and disabled before new ones are placed.
				tetherPool[i].transform.localPosition = new Vector3(1000, 5, 0);
				tetherPool[i].gameObject.SetActive(false);
			}

			// The first five placements use the start offset; the centered one is placed only when
			// the pool holds at least seven tethers, since i reaches 6 only then.
			for (int i = 0, count = Mathf.Max(5, tetherPool.Count); i < count; i++)
			{
				if (i < 5)
				{
					PlaceTether(true);
				}
				else if (i == 6)
				{
					PlaceTether(false, true);
				}
			}

			if (sharedMaterials.Length > 0)
			{
				// The speed array is created once; speeds from 0.5 to 0.75 are drawn again on
				// every reset.
				if (_speedPerMats == null || _speedPerMats.Length == 0)
				{
					_speedPerMats = new float[sharedMaterials.Length];
				}

				for (int i = 0; i < sharedMaterials.Length; i++)
				{
					_speedPerMats[i] = Random.Range(kOffSetSpeedMin, kOffSetSpeedMax);
				}
			}
		}



		void AddTicketToPool()
		{
			GameObject ticket = Instantiate(ticketPrefab, Vector3.zero, ticketPrefab.transform.rotation);

			ticket.SetActive(false);

			oneMoreTicket ot = ticket.GetComponent<oneMoreTicket>();
			ticketPool.Add(ot);
		}

		int GetTicketIndex()
		{
			for (int i = 0; i < ticketPool.Count; i++)
			{
				if (!ticketPool[i].gameObject.activeSelf)
					return i;
			}

			return -1;
		}

		void PlaceTicket()
		{
			int act = GetTicketIndex();

			// With no free ticket, the pool grows by one up to five; after that the last ticket is
			// moved to the new spot.
			if (act == -1)
			{
				if (activeTicketCount < kMaxTicketPool)
				{
					AddTicketToPool();
					activeTicketCount++;
				}
				else
				{
					activeTicketCount = kMaxTicketPool;
				}

				act = activeTicketCount - 1;
			}

			// Tickets appear 40 to 60 units above the player, with x between -10 and 10.
			Vector3 pos = new Vector3(UnityEngine.Random.Range(-10f, 10f), player.position.y + UnityEngine.Random.Range(40f, 60f), 0);

			// Up to five passes push the ticket 4 units away from any active tether closer than
			// the square root of 20, about 4.47 units; it stops early once a pass finds no
			// overlap.
			for (int i = 0; i < 5; i++)
			{
				bool colliding = false;

				for(int j = 0; j < tetherPool.Count; j++)
				{
					if (!tetherPool[j].gameObject.activeSelf)
						continue;

					float sqrDist = (tetherPool[j].position - pos).sqrMagnitude;

					if(sqrDist < 20)
					{
						Vector3 moveVector = Vector3.Normalize(pos - tetherPool[j].position) * 4;
						pos += moveVector;
						colliding = true;
					}
				}

				if (!colliding)
					break;
			}

			ticketPool[act].Place(pos);
			// The next ticket is due 50 units higher than the last threshold, not 50 above the
			// player.
			nextTicket += 50.0f;
		}

		/// <summary>
		/// Hides all tickets and stops their off-screen polling, so tickets are spaced again from
		/// height 0.
		/// </summary>
		public void ResetTickets()
		{
			nextTicket = 0;
			for (int i = 0; i < ticketPool.Count; i++)
			{
				ticketPool[i].gameObject.SetActive(false);
				ticketPool[i].Reset();
			}
		}
	}
}
