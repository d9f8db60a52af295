// Stand-in for Unity's event system (UnityEngine.EventSystems): pointer events and the pointer-over-UI query.
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; } = new EventSystem();

        public bool pointerOverUI;

        /// <summary>
        /// Reads a host-set flag; Unity raycasts the pointer against UI instead.
        /// </summary>
        public bool IsPointerOverGameObject() => current.pointerOverUI;
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem)
        {
        }
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
