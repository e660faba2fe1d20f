// Stand-in for UnityEngine.EventSystems.EventSystem: `current` is the first enabled one; no screen
// means no pointer, so the pointer is never over UI. A raycast at a point given in event data (a
// drag) hits the live graphics whose rect, placed at the transform's position, holds the point.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        GameObject selected;

        public static EventSystem current => systems.Count > 0 ? systems[0] : null;

        public GameObject currentSelectedGameObject => selected;
        public bool alreadySelecting => false;

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) => this.selected = selected;
        public bool IsPointerOverGameObject() => false;
        public bool IsPointerOverGameObject(int pointerId) => false;

        /// <summary>The graphics under the event's position, the last made first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var graphic in Object.FindObjectsOfType<Graphic>().Reverse())
            {
                var rect = graphic.rectTransform.rect;
                var at = graphic.transform.position;
                if (graphic.isActiveAndEnabled && new Rect(rect.x + at.x, rect.y + at.y, rect.width, rect.height).Contains(eventData.position))
                    raycastResults.Add(new RaycastResult { gameObject = graphic.gameObject });
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            systems.Add(this);
        }

        protected override void OnDisable()
        {
            systems.Remove(this);
            base.OnDisable();
        }
    }
}
