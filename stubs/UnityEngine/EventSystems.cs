// Stand-in for UnityEngine.EventSystems (Unity is not on this machine): the event system, pointer data and the handler interfaces the game implements.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        static EventSystem current_;
        /// <summary>The first active one in the scene (null when there is none).</summary>
        public static EventSystem current
        {
            get => current_ != null ? current_ : (current_ = FindObjectOfType<EventSystem>());
        }
        public GameObject currentSelectedGameObject { get; private set; }
    }

    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
    }

    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
}
