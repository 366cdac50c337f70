// Stands in for DG.Tweening.ShortcutExtensions: tweens of a Transform's position, rotation and scale, and DOKill.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        internal const int AxisX = 1;
        internal const int AxisY = 2;
        internal const int AxisZ = 4;
        internal const int AllAxes = AxisX | AxisY | AxisZ;

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return VectorTween(target, () => target.position, x => target.position = x, endValue, duration, AllAxes, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return VectorTween(target, () => target.position, x => target.position = x, new Vector3(endValue, 0f, 0f), duration, AxisX, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return VectorTween(target, () => target.position, x => target.position = x, new Vector3(0f, endValue, 0f), duration, AxisY, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return VectorTween(target, () => target.localPosition, x => target.localPosition = x, endValue, duration, AllAxes, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return VectorTween(target, () => target.localPosition, x => target.localPosition = x, new Vector3(endValue, 0f, 0f), duration, AxisX, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleY(this Transform target, float endValue, float duration)
        {
            return VectorTween(target, () => target.localScale, x => target.localScale = x, new Vector3(0f, endValue, 0f), duration, AxisY, false);
        }

        // Turns the world rotation to the given Euler angles, each axis the short way round.
        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration)
        {
            TweenerCore<Quaternion, Vector3, QuaternionOptions> t = new TweenerCore<Quaternion, Vector3, QuaternionOptions>();
            t.target = target;
            t.duration = duration;
            Vector3 from = Vector3.zero;
            Vector3 change = Vector3.zero;
            t.onStartup = () =>
            {
                from = target.eulerAngles;
                if (t.isRelative)
                    change = endValue;
                else
                    change = new Vector3(ShortAngle(endValue.x - from.x), ShortAngle(endValue.y - from.y), ShortAngle(endValue.z - from.z));
                return true;
            };
            t.onApply = k => target.rotation = Quaternion.Euler(from.x + change.x * k, from.y + change.y * k, from.z + change.z * k);
            DOTween.Add(t);
            return t;
        }

        // Moves along the waypoints, starting from where the target is when the tween starts, at even speed.
        // The waypoints stand in for DOTween's Path object in the returned type.
        public static TweenerCore<Vector3, Vector3[], PathOptions> DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            return PathTween(target, () => target.position, v => target.position = v, path, duration, pathType, resolution);
        }

        // As DOPath, with the waypoints in the parent's space.
        public static TweenerCore<Vector3, Vector3[], PathOptions> DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            return PathTween(target, () => target.localPosition, v => target.localPosition = v, path, duration, pathType, resolution);
        }

        static TweenerCore<Vector3, Vector3[], PathOptions> PathTween(Transform target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3[] path, float duration, PathType pathType, int resolution)
        {
            TweenerCore<Vector3, Vector3[], PathOptions> t = new TweenerCore<Vector3, Vector3[], PathOptions>();
            t.target = target;
            t.duration = duration;
            List<Vector3> line = null;
            List<float> lengths = null;
            t.onStartup = () =>
            {
                Vector3 start = getter();
                List<Vector3> points = new List<Vector3>();
                points.Add(start);
                if (path != null)
                {
                    foreach (Vector3 p in path)
                        points.Add(t.isRelative ? start + p : p);
                }
                line = pathType == PathType.CatmullRom ? CatmullRomLine(points, resolution) : points;
                lengths = new List<float>();
                float total = 0f;
                lengths.Add(0f);
                for (int i = 1; i < line.Count; i++)
                {
                    total += (line[i] - line[i - 1]).magnitude;
                    lengths.Add(total);
                }
                return true;
            };
            t.onApply = k => setter(PointAt(line, lengths, k));
            DOTween.Add(t);
            return t;
        }

        // Stops the target's tweens; with complete they first jump to their end and run OnComplete.
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        internal static TweenerCore<Vector3, Vector3, VectorOptions> VectorTween(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration, int axes, bool snapping)
        {
            TweenerCore<Vector3, Vector3, VectorOptions> t = new TweenerCore<Vector3, Vector3, VectorOptions>();
            t.target = target;
            t.duration = duration;
            Vector3 from = Vector3.zero;
            Vector3 to = endValue;
            t.onStartup = () =>
            {
                from = getter();
                to = t.isRelative ? from + endValue : endValue;
                return true;
            };
            t.onApply = k =>
            {
                // A single-axis tween leaves the other axes as they are now.
                Vector3 v = axes == AllAxes ? Vector3.zero : getter();
                if ((axes & AxisX) != 0)
                    v.x = Step(from.x, to.x, k, snapping);
                if ((axes & AxisY) != 0)
                    v.y = Step(from.y, to.y, k, snapping);
                if ((axes & AxisZ) != 0)
                    v.z = Step(from.z, to.z, k, snapping);
                setter(v);
            };
            DOTween.Add(t);
            return t;
        }

        private static float Step(float from, float to, float k, bool snapping)
        {
            float v = from + (to - from) * k;
            return snapping ? (float)Math.Round(v) : v;
        }

        // The angle in (-180, 180] equal to a turn of a degrees.
        private static float ShortAngle(float a)
        {
            a %= 360f;
            if (a > 180f)
                a -= 360f;
            else if (a <= -180f)
                a += 360f;
            return a;
        }

        // Samples a Catmull-Rom curve through the points, resolution samples per segment; the ends repeat as their own controls.
        private static List<Vector3> CatmullRomLine(List<Vector3> points, int resolution)
        {
            if (resolution < 1)
                resolution = 1;
            List<Vector3> line = new List<Vector3>();
            line.Add(points[0]);
            for (int i = 0; i < points.Count - 1; i++)
            {
                Vector3 p0 = points[i > 0 ? i - 1 : i];
                Vector3 p1 = points[i];
                Vector3 p2 = points[i + 1];
                Vector3 p3 = points[i + 2 < points.Count ? i + 2 : i + 1];
                for (int s = 1; s <= resolution; s++)
                {
                    float u = (float)s / resolution;
                    float u2 = u * u;
                    float u3 = u2 * u;
                    line.Add(0.5f * ((2f * p1) + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2 + (3f * p1 - p0 - 3f * p2 + p3) * u3));
                }
            }
            return line;
        }

        // The point at fraction k of the polyline's length.
        private static Vector3 PointAt(List<Vector3> line, List<float> lengths, float k)
        {
            int last = line.Count - 1;
            float total = lengths[last];
            if (k <= 0f || total <= 0f)
                return k <= 0f ? line[0] : line[last];
            if (k >= 1f)
                return line[last];
            float d = k * total;
            int i = lengths.BinarySearch(d);
            if (i >= 0)
                return line[i];
            i = ~i;
            float seg = lengths[i] - lengths[i - 1];
            float f = seg > 0f ? (d - lengths[i - 1]) / seg : 1f;
            return line[i - 1] + (line[i] - line[i - 1]) * f;
        }
    }
}
