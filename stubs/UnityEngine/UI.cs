// Stand-in for Unity's UI: texts, images, scroll views and rect transforms hold their values; nothing is drawn.
using UnityEngine.UI;

namespace UnityEngine
{
    public class RectTransform : Component
    {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            var point = cam == null ? worldPoint : cam.WorldToScreenPoint(worldPoint);
            return new Vector2(point.x, point.y);
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
        public Color color = new Color(0.2f, 0.2f, 0.2f);

        /// <summary>
        /// Adds a RectTransform on first use if none exists; in Unity every UI Text already has
        /// one.
        /// </summary>
        public RectTransform rectTransform { get { return GetComponent<RectTransform>() ?? gameObject.AddComponent<RectTransform>(); } }
    }

    public class Image : Component
    {
        public Sprite sprite;
    }

    public class ScrollRect : Component
    {
        public float verticalNormalizedPosition;
    }
}
