/*
 * Animates the object's local X and Y scale by linear interpolation between paired time and scale
 * keyframes, advancing one segment each time the clock passes a keyframe and looping back to the
 * first segment after the last; both lists need the same length and at least two entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class SquishSquash : MonoBehaviour {

	[SerializeField]
	private List<float> _timeFrames;
	[SerializeField]
	private List<Vector2> _scaleFrames;

	private int _animframe;
	private float _animationTime;

	void Start() {
		_animationTime = 0;
	}

	// Update is called once per frame
	void Update () {
		// _animframe is the index of the current segment's end keyframe, so it must start at 1 for
		// the [_animframe-1] reads below.
		if(_animframe == 0)
			_animframe = 1;

		_animationTime += Time.deltaTime;

		// With times [0, 0.5, 1] and scales (1,1), (1.2,0.8), (1,1), time 0.25 gives fraction 0.5
		// of segment 1, so X = 1.1 and Y = 0.9.
		float newScaleX = _scaleFrames[_animframe-1].x + ((_animationTime-_timeFrames[_animframe-1])/(_timeFrames[_animframe]-_timeFrames[_animframe-1]))*(_scaleFrames[_animframe].x-_scaleFrames[_animframe-1].x);
		float newScaleY = _scaleFrames[_animframe-1].y + ((_animationTime-_timeFrames[_animframe-1])/(_timeFrames[_animframe]-_timeFrames[_animframe-1]))*(_scaleFrames[_animframe].y-_scaleFrames[_animframe-1].y);

		if(_animationTime > _timeFrames[_animframe])
		{
			_animframe += 1;
			if(_animframe >= _timeFrames.Count)
			{
				_animframe = 1;
				// Restarting at the first keyframe's time, not zero, makes the next fraction start
				// at 0.
				_animationTime = _timeFrames[0];
			}
		}

		transform.localScale = new Vector3(newScaleX,newScaleY,1);
	}
}
