using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// One pooled ticket that flies from a point to a target, then hides itself and reports back.
/// </summary>
public class FlyingTicket : MonoBehaviour
{
	private const float FLY_TIME = 0.5f;

	/// <summary>
	/// index and isFromCurrency stagger a burst of tickets a little; playSound plays the ticket sound
	/// on arrival.
	/// </summary>
	public void Play(Vector3 from, Vector3 to, int index, Action onDone, bool isFromCurrency, bool playSound, float delay)
	{
		gameObject.SetActive(true);
		transform.localPosition = from;
		float flyTime = isFromCurrency ? FLY_TIME + index * 0.05f : FLY_TIME;
		StartCoroutine(Fly(from, to, flyTime, onDone, playSound, delay));
	}

	private IEnumerator Fly(Vector3 from, Vector3 to, float flyTime, Action onDone, bool playSound, float delay)
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}
		float time = 0f;
		while (time < flyTime)
		{
			time += Time.deltaTime;
			transform.localPosition = Vector3.Lerp(from, to, time / flyTime);
			yield return null;
		}
		transform.localPosition = to;
		if (playSound)
		{
			AudioManager.Play("Audio/SFX/Shell/Ticket", SoundType.SFX, 0.5f);
		}
		gameObject.SetActive(false);
		if (onDone != null)
		{
			onDone();
		}
	}
}
