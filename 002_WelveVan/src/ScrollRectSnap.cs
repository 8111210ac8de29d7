using System;
using UnityEngine;

/// <summary>
/// A paged scroll view with a dot per page. SetPage moves to a page and raises onChangePage.
/// </summary>
public class ScrollRectSnap : MonoBehaviour
{
	/// <summary>
	/// The page dots; length is the number of pages.
	/// </summary>
	[Serializable]
	public class Dots
	{
		public GameObject[] items = new GameObject[0];

		public int length
		{
			get { return items != null ? items.Length : 0; }
		}
	}

	public event Action onChangePage;

	public Dots dots = new Dots();
	public ScrollContent[] pages;

	/// <summary>
	/// Takes the pages found under the view, and a dot per page when none were set.
	/// </summary>
	public void Init()
	{
		if (pages == null || pages.Length == 0)
			pages = GetComponentsInChildren<ScrollContent>(true);
		if (dots.length == 0 && pages.Length > 0)
			dots.items = new GameObject[pages.Length];
	}

	public void SetPage(int page)
	{
		for (int i = 0; i < dots.length; i++)
		{
			if (dots.items[i] != null)
				dots.items[i].SetActive(i == page);
		}
		if (onChangePage != null)
			onChangePage();
	}
}
