// Stand-in for the Unity engine's EventSystem (UnityEngine.EventSystems): the scene's UI event system, `current`
// while it is active and enabled. RaycastAll finds the active, enabled UI Graphics marked as raycast targets
// whose rectangle on screen holds the pointer: the camera maps screen to world one to one, so the rectangle is
// the RectTransform's rect placed at its world position and scaled by its world scale (rotation is ignored).
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current
        {
            get
            {
                foreach (EventSystem eventSystem in Engine.ActiveComponents<EventSystem>())
                {
                    if (eventSystem.enabled)
                    {
                        return eventSystem;
                    }
                }
                return null;
            }
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            Vector2 point = eventData.position;
            foreach (Graphic graphic in Engine.ActiveComponents<Graphic>())
            {
                if (!graphic.raycastTarget || !graphic.enabled)
                {
                    continue;
                }
                RectTransform rectTransform = graphic.rectTransform;
                if (rectTransform == null)
                {
                    continue;
                }
                Rect rect = rectTransform.rect;
                Vector3 position = rectTransform.position;
                Vector3 scale = rectTransform.lossyScale;
                float centerX = position.x + rect.center.x * scale.x;
                float centerY = position.y + rect.center.y * scale.y;
                float halfWidth = Math.Abs(rect.width * scale.x) / 2f;
                float halfHeight = Math.Abs(rect.height * scale.y) / 2f;
                if (Math.Abs(point.x - centerX) <= halfWidth && Math.Abs(point.y - centerY) <= halfHeight)
                {
                    raycastResults.Add(new RaycastResult { gameObject = graphic.gameObject });
                }
            }
        }
    }
}
