/*
 * Every few seconds, at a random interval between minDuration and maxDuration, plays one randomly
 * chosen Animator's state, with animations and animationIDs paired by index.
 */
using UnityEngine;

public class randomAnimator : MonoBehaviour {
	
	//Timing
	private float timePassed = 0f;
	private float waitingOn = 0f;
	public float minDuration = 3f;
	public float maxDuration = 5f;
	
	//All Animations
	public Animator[] animations;
	public string[] animationIDs;

	// Use this for initialization
	void Start () {
		waitingOn = Random.Range( minDuration, maxDuration );
	}

	// Update is called once per frame
	void Update () {
		timePassed += Time.deltaTime;

		if ( timePassed >= waitingOn ) {
			waitingOn = Random.Range( minDuration, maxDuration );
			timePassed = 0f;
			int animationIndex = Random.Range( 0, animations.Length );
			// Skips Play if the state is already running, so a running animation is not restarted.
			if ( animations[animationIndex].GetCurrentAnimatorStateInfo(0).IsName(animationIDs[animationIndex]) == false ) {
				animations[animationIndex].Play(animationIDs[animationIndex]);
			}
		}
	}
}
