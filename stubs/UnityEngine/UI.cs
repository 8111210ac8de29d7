// Stand-in for the Unity engine: uGUI components (UnityEngine.UI), value holders that draw nothing.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public enum TextAnchor { UpperCenter = 1 }
}

namespace UnityEngine.UI
{
	public class Graphic : UIBehaviour
	{
		public Color color = Color.white;

		/// <summary>
		/// Image does not override this here, so nothing resizes; in Unity, Image sizes itself to
		/// its sprite.
		/// </summary>
		public void SetNativeSize() { }
	}

	public class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		public Sprite sprite;
	}

	public class Text : MaskableGraphic
	{
		public string text = "";
		public int fontSize = 14;
	}

	public struct SpriteState
	{
		public Sprite highlightedSprite;
	}

	public class Selectable : UIBehaviour
	{
		public enum Transition { ColorTint = 1, SpriteSwap }

		protected enum SelectionState { Pressed = 2, Disabled }

		public bool interactable = true;
		public Transition transition = Transition.ColorTint;
		public SpriteState spriteState;
		public Image image;

		// Called by real uGUI when the pointer or interactable changes; nothing drives it here.
		protected virtual void DoStateTransition(SelectionState state, bool instant) { }
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class ToggleGroup : UIBehaviour { }

	public class ScrollRect : UIBehaviour
	{
		public bool vertical = true;
	}

	public abstract class LayoutGroup : UIBehaviour { }

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing;
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
}
