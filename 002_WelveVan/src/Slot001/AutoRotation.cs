/*
 * Spins its GameObject about the local Z axis at Speed degrees per second while RotateObject is
 * true. With AutoRotate set, enabling the component starts the spin and disabling it stops the
 * spin.
 */
using UnityEngine;

namespace Slot001
{
    public class AutoRotation : MonoBehaviour
    {

        private bool _isRotation;
        [Range(0f, 100f)]
        public float Speed = 35f;
        public bool AutoRotate = true;

        #region Property
        public bool RotateObject
        {
            get {return _isRotation;}
            set {_isRotation = value;}
        }
        #endregion
        void OnEnable()
        {
            if (AutoRotate)
            {
                _isRotation = true;
            }
        }

        void OnDisable()
        {
            if (AutoRotate)
            {
                _isRotation = false;
            }
        }

        void Update()
        {
            if (_isRotation)
            {
                // Scaling by the smoothed frame time keeps the rate per second steady, so at the
                // default Speed of 35 one second turns about 35 degrees.
                transform.Rotate(Speed * Time.smoothDeltaTime * Vector3.forward);
            }
        }
    }
}
