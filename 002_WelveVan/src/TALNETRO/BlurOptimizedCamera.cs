using UnityEngine;

namespace TALNETRO
{
	/// <summary>
	/// Blurs what its camera shows behind a panel (Blur) and clears it again (UnBlur) over the given
	/// seconds. Rendering draws nothing here, so neither has anything to do.
	/// </summary>
	public class BlurOptimizedCamera : MonoBehaviour
	{
		public void Blur(float time)
		{
		}

		public void UnBlur(float time)
		{
		}
	}
}
