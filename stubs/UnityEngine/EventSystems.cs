// Stand-in for Unity's UnityEngine.EventSystems: drag and pointer interfaces, PointerEventData and a plain EventTrigger (the player fills position and delta).
namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
        public Vector2 delta;
    }

    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }

    // A scene's press-and-release wiring: the methods a button calls while it is held down and when it is let go.
    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public UnityEngine.Events.UnityEvent pointerDown = new UnityEngine.Events.UnityEvent();
        public UnityEngine.Events.UnityEvent pointerUp = new UnityEngine.Events.UnityEvent();
        public void OnPointerDown(PointerEventData eventData) { pointerDown.Invoke(); }
        public void OnPointerUp(PointerEventData eventData) { pointerUp.Invoke(); }
    }
}
