/*
 * Sets the alpha of every Image on this object and its children to 0 or 1 at once, with no gradual
 * change.
 */
using UnityEngine;
using UnityEngine.UI;
using TALNETRO;

public class GameTitleUI : MonoBehaviour
{
	public void FadeOut()
	{
		Image[] tempArray = gameObject.GetComponentsInChildren<Image> ();
		
		foreach (Image image in tempArray) 
		{
			image.SetAlpha(0.0f);
		}
	}
	
	public void FadeIn()
	{
		Image[] tempArray = gameObject.GetComponentsInChildren<Image> ();
		
		foreach (Image image in tempArray) 
		{
			image.SetAlpha(1.0f);
		}
	}
	
	void Update()
	{

	}
}
