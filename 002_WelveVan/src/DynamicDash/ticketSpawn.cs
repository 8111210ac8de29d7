/*
 * Holds one child ticket, turning it on and off and rolling it around the tunnel axis.
 */
using UnityEngine;

namespace DynamicDash
{
    public class ticketSpawn : MonoBehaviour
    {
        ticket t;
        Quaternion originalRot;

        void Awake()
        {
            originalRot = transform.localRotation;
            t = transform.Find("Ticket").GetComponent<ticket>();
        }

        public void Activate()
        {
            t.Activate();

        }

        public void Deactivate()
        {
            if (t.isActive)
            {
                t.Deactivate();
            }
        }

        /// <summary>
        /// Resets to the stored rotation first, so calling RotateAmt(90) twice leaves a 90-degree
        /// roll, not 180.
        /// </summary>
        public void RotateAmt(float amt)
        {
            transform.localRotation = originalRot;
            transform.Rotate(Vector3.forward * amt);
        }
    }
}
