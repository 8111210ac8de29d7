using UnityEngine;

namespace GustyGrove
{
    /// <summary>
    /// Spins this object by amount degrees per 20 ms of frame time while the game is not paused; it
    /// needs a main on Camera.main.
    /// </summary>
    public class rotateThing : MonoBehaviour
    {
        public float amount = 0.1f;

        private main m;

        // Use this for initialization
        void Awake()
        {
            m = Camera.main.GetComponent<main>();
        }

        // Update is called once per frame
        void Update()
        {
            if (m.paused)
            {
                return;
            }
            transform.Rotate(Vector3.forward * (Time.deltaTime / 0.020f) * amount, Space.World);
        }
    }
}
