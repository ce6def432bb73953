// Stand-in for Unity's camera maths: a perspective camera, its frustum planes and screen points.
using System;

namespace UnityEngine
{
    public class Camera : Component
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        /// <summary>
        /// A fixed 1080 by 1920 screen. In Unity these values are read-only and come from the
        /// render target.
        /// </summary>
        public int pixelWidth = 1080;
        public int pixelHeight = 1920;

        public float aspect { get { return (float)pixelWidth / pixelHeight; } }

        internal float TanHalfFov { get { return (float)Math.Tan(fieldOfView * Math.PI / 360.0); } }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            // Perspective projection only; there is no orthographic mode as in Unity.
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            var height = local.z * TanHalfFov;
            return new Vector3(
                (local.x / (height * aspect) + 1f) / 2f * pixelWidth,
                (local.y / height + 1f) / 2f * pixelHeight,
                local.z);
        }
    }

    public static class GeometryUtility
    {
        // Left, right, bottom, top, near, far; each facing inward.
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            var t = camera.transform;
            var right = t.rotation * Vector3.right;
            var up = t.rotation * Vector3.up;
            var forward = t.rotation * Vector3.forward;
            var vertical = (float)Math.Atan(camera.TanHalfFov);
            var horizontal = (float)Math.Atan(camera.TanHalfFov * camera.aspect);
            float ch = (float)Math.Cos(horizontal), sh = (float)Math.Sin(horizontal);
            float cv = (float)Math.Cos(vertical), sv = (float)Math.Sin(vertical);
            return new[]
            {
                new Plane(right * ch + forward * sh, t.position),
                new Plane(-right * ch + forward * sh, t.position),
                new Plane(up * cv + forward * sv, t.position),
                new Plane(-up * cv + forward * sv, t.position),
                new Plane(forward, t.position + forward * camera.nearClipPlane),
                new Plane(-forward, t.position + forward * camera.farClipPlane),
            };
        }

        // False when the box lies wholly behind one of the planes.
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            foreach (var plane in planes)
            {
                var corner = bounds.center;
                for (int axis = 0; axis < 3; ++axis)
                {
                    corner[axis] += plane.normal[axis] < 0f ? -bounds.size[axis] / 2f : bounds.size[axis] / 2f;
                }
                if (plane.GetDistanceToPoint(corner) < 0f)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
