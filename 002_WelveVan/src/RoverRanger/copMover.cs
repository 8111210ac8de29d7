/*
 * Moves a follower object after the rover across lanes, falling under gravity onto the floor
 * height the wheel gives for a lane. While the player hits a bumper on its lane, or a new lane's
 * floor is above its height, it stays on its old lane, zeroes the rover's bumpCD and is pushed
 * back in depth. Otherwise it takes the rover's lane and x position.
 */
using UnityEngine;

namespace RoverRanger
{
	public class copMover : MonoBehaviour
	{
		/// <summary>
		/// yVelocity is the fall per frame at this rate (the engine's default frame rate on mobile);
		/// scaling each step by deltaTime times it makes the fall take the same time at any frame rate.
		/// </summary>
		const float kTunedFrameRate = 30f;

		wheelOfInsanity w;
		movementController rover;
		float yVelocity = 0;

		/// <summary>
		/// The lane the follower is on. It moves to rover.currentPos only once its height is not
		/// below that lane's floor.
		/// </summary>
		int prevPos = 0;

		/// <summary>
		/// Depth offset, kept between -4 (pushed back) and -1.5 (close).
		/// </summary>
		float zPos = -1.5f;

		void Awake()
		{
			w = GameObject.Find("Wheel Center").GetComponent<wheelOfInsanity>();
			rover = GameObject.Find("RangeRover").GetComponent<movementController>();
		}

		// Update is called once per frame
		void Update()
		{
			if (w.PlayerHitBumper(prevPos))
			{
				rover.bumpCD = 0;

				if (zPos > -4)
				{
					zPos -= Time.deltaTime * 3;
				}
				else
				{
					zPos = -4;
				}

				// Gravity scales with the wheel's animation speed. For example, at speed 1 and
				// deltaTime 1/30, yVelocity drops by about 0.0167 each frame.
				yVelocity -= Time.deltaTime * 0.5f * w.GetAnimationSpeed();

				float desiredHeight = transform.position.y + yVelocity * Time.deltaTime * kTunedFrameRate;

				// Landing clamps the height to the floor and zeroes the velocity, so the next fall
				// starts from rest.
				if (desiredHeight <= w.GetFloorHeight(prevPos, true))
				{
					desiredHeight = w.GetFloorHeight(prevPos, true);
					yVelocity = 0;

					transform.position = new Vector3(transform.position.x, desiredHeight, zPos);
				}
				else
				{
					transform.position = new Vector3(transform.position.x, desiredHeight, zPos);
				}
			}
			else
			{
				if (prevPos == rover.currentPos)
				{
					if (rover.bumpCD > 0)
					{
						if (zPos < -1.5f)
						{
							zPos += Time.deltaTime * 3;
						}
						else
						{
							zPos = -1.5f;
						}
					}
					else
					{
						if (zPos > -4)
						{
							// Drifts back at half the rate used when blocked.
							zPos -= Time.deltaTime * 1.5f;
						}
						else
						{
							zPos = -4;
						}
					}

					yVelocity -= Time.deltaTime * 0.5f * w.GetAnimationSpeed();

					float desiredHeight = transform.position.y + yVelocity * Time.deltaTime * kTunedFrameRate;

					if (desiredHeight <= w.GetFloorHeight(rover.currentPos, true))
					{
						desiredHeight = w.GetFloorHeight(rover.currentPos, true);
						yVelocity = 0;

						transform.position = new Vector3(rover.transform.position.x, desiredHeight, zPos);
					}
					else
					{
						transform.position = new Vector3(rover.transform.position.x, desiredHeight, zPos);
					}
				}
				else
				{
					// A new lane whose floor is above the current height can't be entered yet, so
					// the follower keeps falling on its old lane.
					if (transform.position.y < w.GetFloorHeight(rover.currentPos, true))
					{
						rover.bumpCD = 0;

						if (zPos > -4)
						{
							zPos -= Time.deltaTime * 3;
						}
						else
						{
							zPos = -4;
						}

						yVelocity -= Time.deltaTime * 0.5f * w.GetAnimationSpeed();

						float desiredHeight = transform.position.y + yVelocity * Time.deltaTime * kTunedFrameRate;

						if (desiredHeight <= w.GetFloorHeight(prevPos, true))
						{
							desiredHeight = w.GetFloorHeight(prevPos, true);
							yVelocity = 0;

							transform.position = new Vector3(transform.position.x, desiredHeight, zPos);
						}
						else
						{
							transform.position = new Vector3(transform.position.x, desiredHeight, zPos);
						}
					}
					else
					{
						// Taking the new lane moves nothing this frame. The same-lane branch runs
						// from the next frame.
						prevPos = rover.currentPos;
					}
				}
			}
		}
	}
}
