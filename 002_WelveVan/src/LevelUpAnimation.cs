/*
 * Shows a level number and plays the "levelup" clip. Fadeout plays "levelFade" after one second,
 * and HideObject deactivates the object.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Animation))]
public class LevelUpAnimation : MonoBehaviour 
{
	public TextMesh level;
	private Animation _animation;


	void Awake()
	{
		_animation = GetComponent<Animation>();
	}

	public void FadeIn( int lv )
	{
		gameObject.SetActive(true);
		level.text = lv.ToString();
		_animation.Play("levelup");
	}

	void Fadeout()
	{
		StartCoroutine( WaitForFadeOut() );
	}

	IEnumerator WaitForFadeOut()
	{
		yield return new WaitForSeconds(1f);
		_animation.Play("levelFade");
	}

	void HideObject()
	{
		gameObject.SetActive(false);
	}
}
