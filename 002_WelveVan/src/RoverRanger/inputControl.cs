/*
 * Turns mouse or touch swipes and WASD or arrow keys into up, down, left and right events for
 * listeners. Input is read while paused only when a tutorial is active and ready, and while
 * running only when no tutorial is active. The component must sit on a camera, since swipe points
 * come from ScreenToWorldPoint on its near clip plane.
 */
using UnityEngine;

namespace RoverRanger
{
	public class inputControl : MonoBehaviour
	{
		movementController mc;

		public delegate void inputEvent();

		public event inputEvent up;
		public event inputEvent down;
		public event inputEvent left;
		public event inputEvent right;

		Vector2 swipeStart;
		bool swiping;

		/// <summary>
		/// Measured in world units at the near clip plane, not in pixels.
		/// </summary>
		float minSwipeDistance = 0.025f;

		void Awake()
		{
			mc = GameObject.Find("RangeRover").GetComponent<movementController>();
		}

		void Update()
		{
			if (mc.paused)
			{
				if (TALNETRO.SceneManager.Instance.CheckTutorial() && TALNETRO.SceneManager.Instance.IsTutorialReady())
				{
					CheckInput();
				}
				return;
			}
			else
			{
				if (!TALNETRO.SceneManager.Instance.CheckTutorial())
				{
					CheckInput();
				}
			}
		}

		void CheckInput()
		{
			if (Input.GetMouseButtonDown(0))
			{
				if (!swiping)
				{
					// The start point is set only once per press, so the swipe is measured from
					// where it began.
					swipeStart = GetComponent<Camera>().ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, GetComponent<Camera>().nearClipPlane));
					swiping = true;
				}
			}
			else
			{
				if (Input.GetMouseButton(0))
				{
					if (swiping)
					{
						Vector2 newSwipe = GetComponent<Camera>().ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, GetComponent<Camera>().nearClipPlane));
						Vector2 newDir = newSwipe - swipeStart;

						float sqrMag = newDir.sqrMagnitude;
						// Compares squared lengths to avoid a square root; the swipe must pass
						// 0.025 units before an event fires.
						if (sqrMag > (minSwipeDistance * minSwipeDistance))
						{
							// The larger axis decides the direction, and a tie counts as
							// horizontal.
							if (Mathf.Abs(newDir.x) >= Mathf.Abs(newDir.y))
							{
								if (newDir.x > 0)
								{
									if (right != null)
										right();
								}
								else
								{
									if (left != null)
										left();
								}
							}
							else
							{
								if (newDir.y > 0)
								{
									if (up != null)
										up();
								}
								else
								{
									if (down != null)
										down();
								}
							}

							// Ends the swipe after one event, so a held press gives one event
							// until the button is released and pressed again.
							swiping = false;
						}
					}
				}
				else
					swiping = false;
			}

			//Debug Keyboard
			if (Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.LeftArrow))
			{
				if (left != null)
					left();
			}

			if (Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.UpArrow))
			{
				if (up != null)
					up();
			}

			if (Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.DownArrow))
			{
				if (down != null)
					down();
			}

			if (Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.RightArrow))
			{
				if (right != null)
					right();
			}
		}
	}
}
