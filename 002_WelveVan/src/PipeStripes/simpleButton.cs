/*
 * Acts as a press-and-release button. While the mouse is held over this collider, overObj shows;
 * moving off restores idleObj. On release, it raycasts again at the last position seen over the
 * button and, on a hit, calls ClickedButton on the Main Camera's main component. Input is ignored
 * during a tutorial, a challenge prompt, or while TitleObj is active.
 */
using UnityEngine;

namespace PipeStripes
{
	public class simpleButton : MonoBehaviour
	{
		public Camera cam;
		public GameObject overObj;
		public GameObject idleObj;
		private GameObject titleObj;
		/// <summary>
		/// Minus one in both axes means no press is over the button.
		/// </summary>
		private Vector2 lastVect = -Vector2.one;
		void Awake()
		{
			titleObj = GameObject.Find("TitleObj");
		}
		void Start ()
		{
			idleObj.SetActive(true);
			overObj.SetActive(false);
		}
		void Update ()
		{
			if(TALNETRO.SceneManager.Instance.CheckTutorial() || TALNETRO.SceneManager.Instance.isShowChallenge)
			{
				return;
			}

			if(titleObj != null && titleObj.activeSelf)
			{
				return;
			}

			if(Input.GetMouseButton(0))
			{
				Ray ray = cam.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit;
	  			if(Physics.Raycast(ray, out hit) && hit.collider.gameObject == this.gameObject)
				{
					if(lastVect == -Vector2.one)
					{
						overObj.SetActive(true);
						idleObj.SetActive(false);
					}
					lastVect = Input.mousePosition;
				}
				else{
					if(lastVect != -Vector2.one)
					{
						overObj.SetActive(false);
						idleObj.SetActive(true);
						lastVect = -Vector2.one;
					}
				}
			}
			else{
				if(lastVect != -Vector2.one)
				{
					// Uses the last position seen over the button, not the current mouse position.
					Ray ray = cam.ScreenPointToRay(lastVect);
					overObj.SetActive(false);
					idleObj.SetActive(true);
					lastVect = -Vector2.one;
					RaycastHit hit;
					if(Physics.Raycast(ray, out hit))
					{
						if(hit.collider.gameObject == this.gameObject)
						{
							GameObject.Find("Main Camera").GetComponent<main>().ClickedButton(this.gameObject);
						}
					}
				}
			}
		}
	}
}
