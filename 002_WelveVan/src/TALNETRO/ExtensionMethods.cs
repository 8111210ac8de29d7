using UnityEngine;
using UnityEngine.UI;

namespace TALNETRO
{
	/// <summary>
	/// Small helpers on engine and framework types.
	/// </summary>
	public static class ExtensionMethods
	{
		/// <summary>
		/// Sets only the alpha of the graphic's color.
		/// </summary>
		public static void SetAlpha(this Graphic graphic, float alpha)
		{
			Color color = graphic.color;
			color.a = alpha;
			graphic.color = color;
		}

		/// <summary>
		/// Sets only the x of the local position.
		/// </summary>
		public static void SetLocalX(this Transform transform, float x)
		{
			Vector3 position = transform.localPosition;
			position.x = x;
			transform.localPosition = position;
		}

		/// <summary>
		/// The text with its first letter in capitals and the rest in small letters, e.g. "SUPER" as
		/// "Super".
		/// </summary>
		public static string FirstCapLetter(this string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return text;
			}
			return text.Substring(0, 1).ToUpper() + text.Substring(1).ToLower();
		}
	}
}
