/*
 * Relays overlaps on a child collider. Touching the object named "Ticket" reports this collider's
 * position to the camera's mainGame, and touching anything else passes that object to the parent's
 * playerMover.
 */
using UnityEngine;

namespace DepthDodge
{
    public class colPass : MonoBehaviour
    {

        

        mainGame mg;
        playerMover p;

        // Use this for initialization
        void Start()
        {
            mg = GameObject.Find("Main Camera").GetComponent<mainGame>();
            p = transform.parent.gameObject.GetComponent<playerMover>();
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
        }

        /// <summary>
        /// This runs on every physics step of an overlap, so StruckTicket can be called repeatedly.
        /// mainGame acts only on the first call while its ticketCD is -1.
        /// </summary>
        private void OnTriggerStay2D(Collider2D other)
        {
            if(other.name == "Ticket")
            {
                mg.StruckTicket(transform.position);
            }
            else
            {
                p.CollideWithBlock(other.gameObject);
            }
           
        }
    }

}
