/*
 * Collectible on a tunnel: when struck while active it queues one caught-ticket event at its
 * on-screen position, hides its model and plays a burst. Activate and Deactivate let the spawner
 * reuse it.
 */
using UnityEngine;
using TALNETRO;

namespace DynamicDash
{
    public class ticket : MonoBehaviour
    {
        AutoActiveParticle explosion;
        GameObject model;
        Camera followCam;

        public bool isActive = true;

        void Awake()
        {
            explosion = transform.Find("Particle System").gameObject.GetComponent<AutoActiveParticle>();
            model = transform.Find("Model").gameObject;
            followCam = GameObject.Find("Follow Camera").GetComponent<Camera>();
        }

        //When the player hits this ticket, do this
        public void Struck()
        {
            // isActive makes each ticket count once, until Activate is called again.
            if (isActive)
            {
				Debug.Log ("struck one");
                // The screen position comes from the follow camera found by name in Awake.
                Vector3 screenPos = followCam.WorldToScreenPoint(transform.position);
                ScoreManager.Instance.QueueGameTickets("DynamicDash-CaughtTicket", screenPos, 0, GamePlayTracker.Instance.GamePlayID, 
                    GamePlayTracker.Instance.GamePlayTime, GamePlayTracker.Instance.CharacterID, true);

                isActive = false;
                model.SetActive(false);
				explosion.ToggleParticle(true);
            }
           
        }

        /// <summary>
        /// Hides the ticket without the burst or any score.
        /// </summary>
        public void Deactivate()
        {
            isActive = false;
            model.SetActive(false);
        }

        public void Activate()
        {
            isActive = true;
            model.SetActive(true);
        }
    }
}
