/*
 * Spins its object continuously, with axis giving degrees per second around each local axis.
 */
using UnityEngine;

namespace DynamicDash
{
    public class rotateAroundAxis : MonoBehaviour
    {
        public Vector3 axis;

        void Update()
        {
            transform.Rotate(axis * Time.deltaTime, Space.Self);
        }
    }
}
