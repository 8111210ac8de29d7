// Stand-in for the Unity engine: RectTransform, Canvas, CanvasGroup and CanvasRenderer, value holders.
namespace UnityEngine
{
	public class RectTransform : Transform
	{
		public enum Axis { Horizontal, Vertical }

		public Vector2 anchoredPosition;
		public Vector2 sizeDelta;

		// With the anchors together, as plain layouts keep them, the size is the size delta.
		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			if (axis == Axis.Horizontal)
				sizeDelta.x = size;
			else
				sizeDelta.y = size;
		}
	}

	public class Canvas : Behaviour
	{
		public Camera worldCamera;
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
	}

	public class CanvasRenderer : Component
	{
		public void SetAlpha(float alpha) { }
	}
}
