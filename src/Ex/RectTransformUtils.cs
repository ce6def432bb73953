/*
 * Places a UI rect over a world point: the point is projected to screen pixels, then shifted by
 * half the canvas size so it is measured from the canvas centre.
 */
using UnityEngine;

namespace Ex
{
    public static class RectTransformUtils
    {
        public static void SetRectTransformToObject(RectTransform rectTransform, RectTransform canvasRectTransform, Camera camera, Transform obj)
        {
            SetRectTransformToObject(rectTransform, canvasRectTransform, camera, obj.position);
        }

        public static void SetRectTransformToObject(RectTransform rectTransform, RectTransform canvasRectTransform, Camera camera, Vector3 objPosition)
        {
            var screenPos = RectTransformUtility.WorldToScreenPoint(camera, objPosition);
            // Example: screen point (960, 540) on a 1920x1080 canvas gives (0, 0).
            rectTransform.anchoredPosition = screenPos - canvasRectTransform.sizeDelta / 2;
        }
    }
}
