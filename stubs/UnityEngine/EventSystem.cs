// Stand-in for Unity's UI event system and RectTransform (not the real engine): no UI raycasting happens here.
namespace UnityEngine
{
	public class RectTransform : Transform
	{
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
	}
}
