// Stand-in for the engine's UI (UnityEngine.UI: Image, Text, InputField, Button; Canvas and
// RectTransformUtility): plain state, nothing is drawn.
using UnityEngine.UI;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// The screen point on the rectangle's plane, in the rectangle's local space: through the camera's
        /// ray where the canvas has a camera, else (an overlay canvas) the screen point itself.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = screenPoint;
            if (cam != null)
            {
                var ray = cam.ScreenPointToRay(screenPoint);
                var normal = rect.rotation * new Vector3(0, 0, 1);
                float along = Vector3.Dot(ray.direction, normal);
                if (System.Math.Abs(along) < 1e-6f) { localPoint = default; return false; }
                world = ray.origin + ray.direction * (Vector3.Dot(rect.position - ray.origin, normal) / along);
            }
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public float fillAmount = 1;
    }

    public class Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class InputField : Behaviour
    {
        public string text = "";
    }

    public class Button : Behaviour { }
}
