// Stand-in for UnityEngine.EventSystems: there is no UI renderer, so UI raycasts find nothing.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        // The first enabled EventSystem on an active scene object, or null.
        public static EventSystem current
        {
            get
            {
                foreach (EventSystem es in FindObjectsOfType<EventSystem>())
                {
                    if (es.enabled)
                    {
                        return es;
                    }
                }
                return null;
            }
        }

        public GameObject currentSelectedGameObject
        {
            get { return null; }
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
        }
    }

    public class PointerEventData
    {
        public Vector2 position;

        public PointerEventData(EventSystem eventSystem)
        {
        }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }
}
