/*
 * Moves the object along X in a loop. It waits a random 0 to 10 seconds, then shifts by
 * _moveInterval each frame, not scaled by frame time, spinning if set. When it passes _finishX in
 * its direction of travel, it jumps back to _startX.
 */
using UnityEngine;

public class MoveAcrossMap : MonoBehaviour
{
    [SerializeField]
    private float _startX;
    [SerializeField]
    private float _finishX;
    [SerializeField]
    private float _moveInterval;
    [SerializeField]
    private bool _spinWhileMoving;
    [SerializeField]
    private Vector3 spinInterval;
    [SerializeField]
    private bool _pauseTime;

    private bool _moving;
    private float _timeToMove;

    // Use this for initialization
    void Start()
    {
        // Random start delays keep map objects from setting off together.
        _timeToMove = Random.Range(0f, 10f);
    }

    // Update is called once per frame
    void Update()
    {
        _timeToMove -= Time.deltaTime;
        if (_timeToMove <= 0)
        {
            transform.position = new Vector3(transform.position.x + _moveInterval, transform.position.y, transform.position.z);
            if (_spinWhileMoving)
            {
                transform.Rotate(spinInterval);
            }

            bool needsWait = false;
            // The sign of _moveInterval chooses which side counts as past the end; with 0, the
            // object never wraps. Example: start -10, finish 10, step 0.5 reaches x = 10 after 40
            // frames and resets.
            if (transform.position.x >= _finishX && _moveInterval > 0)
            {
                transform.position = new Vector3(_startX, transform.position.y, transform.position.z);
                needsWait = true;
            }
            else if (transform.position.x <= _finishX && _moveInterval < 0)
            {
                transform.position = new Vector3(_startX, transform.position.y, transform.position.z);
                needsWait = true;
            }
            // Without _pauseTime, the object keeps moving right after a wrap.
            if (needsWait == true && _pauseTime)
            {
                _timeToMove = Random.Range(0f, 10f);
            }
        }
    }
}
