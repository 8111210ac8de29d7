/*
 * Bobs the object up and down between _hoverMinY and _hoverMaxY by moving it _hoverInterval units
 * each frame, not scaled by frame time. The direction flips only at a bound, so the object can
 * overshoot a bound by up to one step.
 */
using UnityEngine;

public class Hover : MonoBehaviour
{
    [SerializeField]
    private float _hoverInterval;
    [SerializeField]
    private float _hoverMaxY;
    [SerializeField]
    private float _hoverMinY;

    private bool _movingUp;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (transform.position.y >= _hoverMaxY)
        {
            _movingUp = false;
        }
        else if (transform.position.y <= _hoverMinY)
        {
            _movingUp = true;
        }

        // _movingUp starts false, so an object placed between the bounds first moves down until it
        // reaches _hoverMinY.
        if (_movingUp)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y + _hoverInterval, transform.position.z);
        }
        else
        {
            transform.position = new Vector3(transform.position.x, transform.position.y - _hoverInterval, transform.position.z);
        }
    }
}
