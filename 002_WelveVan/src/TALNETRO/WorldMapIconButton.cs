/*
 * A world-map icon that launches its game when clicked and, once the active scene or platform
 * manager reports challenges set, shows the game's challenge star. Which manager is used for both
 * the wait and the launch depends on Constants.SINGLE_GAME_PLATFORM.
 */
using UnityEngine;
using System.Collections;
using TALNETRO;

namespace TALNETRO
{
	public class WorldMapIconButton : MonoBehaviour
	{
		public GameId GameName;

		private Animator _animator;

		[SerializeField]
		private StarBar Star = null;

		void Awake()
		{
			// The star stays hidden until WaitForReady decides whether to show it.
			if(Star != null)
			{
				Star.gameObject.SetActive(false);
			}

			StartCoroutine(WaitForReady());
		}

		public void IconClicked()
		{
			ClickButton();
		}

		public bool ClickButton()
		{
			// Clicks count only on the first-tutorial or game-selection panel while no panel is
			// opening. A true result means the click was taken, even if loading or a popup blocked
			// the launch.
			if((!PanelManager.Instance.OpeningNewPanel) &&
				(PanelManager.Instance.type == PANEL.FIRST_TUTORIAL ||
				 PanelManager.Instance.type == PANEL.GAME_SELECTION))
			{
				// Outside the first tutorial, MoreGames opens the store instead of a game.
				if(!Constants.IS_FIRST_TIME_TUTORIAL && GameName == GameId.MoreGames)
				{
					OpenAppStore.MoreGames("APP_STORE_ID_PLACEHOLDER","com.example.app");
					return true;
				}

				if((!ForegroundManager.Instance.isLoading) &&
				    (!ForegroundManager.Instance.isPopupShow))
				{
					// Slot001 always gets the no-connection popup and returns false.
					if(GameName == GameId.Slot001)
					{
						ForegroundManager.Instance.OpenPopup1Btn(POPUP.SLOTS_NO_CONNECTION,
						                                         "Sorry we were unable to connect to the server. Please connect to the internet to play slots.",
						                                         "Info",
						                                         "Ok",
						                                         null,
						                                         TextAnchor.UpperCenter);
						return false;
					}

					if(!CheatCatchManager.Instance.HasGoodVersion())
					{
						return false;
					}

					ForegroundManager.Instance.PlayTouchEffectForwardSound();

					// Stops the WaitForReady polling before leaving the scene.
					StopAllCoroutines();
					if (Constants.SINGLE_GAME_PLATFORM)
					{
						PlatformPanelManager.Instance.SwitchScene(SCENE.GAME, GameName);
					}
					else
					{
						SceneManager.Instance.SwitchScene(SCENE.GAME, GameName);
					}
				}

				return true;
			}

			return false;
		}

		private IEnumerator WaitForReady()
		{
			if(!Constants.IS_FIRST_TIME_TUTORIAL)
			{
				// Polls once per end of frame until the manager for this platform mode reports
				// isSetChallenge.
				while ((Constants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.isSetChallenge == false) 
				       || ( !Constants.SINGLE_GAME_PLATFORM && SceneManager.Instance.isSetChallenge == false))
				{
					yield return new WaitForEndOfFrame();
				}

				if(Star != null)
				{
					// The star is shown with the game's challenge only when the platform is not
					// hidden visually.
					if(MiniGameProperties.Instance.HidePlatformVisually())
					{
						Star.gameObject.SetActive(false);
					}
					else
					{
						Star.gameObject.SetActive(true);
						Star.ShowChallenge(GameName);
					}
				}
			}
			else
			{
				if(Star != null)
				{
					Star.gameObject.SetActive(false);
				}
			}
		}
	}
}
