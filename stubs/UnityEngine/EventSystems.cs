// Stand-in for the Unity engine: pointer event data and handler interfaces (UnityEngine.EventSystems).
namespace UnityEngine.EventSystems
{
	public interface IPointerClickHandler
	{
	}

	public class PointerEventData { }

	// Base of the uGUI components; Awake is called by the player loop like any message.
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
	}
}
