using UnityEngine;

namespace Utils
{
    /// <summary>
    /// Geometry helpers for the hint paths.
    /// </summary>
    public static class GeoUtil
    {
        // Half the width of the band around a hint path (world units).
        private const float HalfWidth = 0.4f;

        /// <summary>
        /// The outline of a band around a polyline: its left side forwards, then its right side
        /// backwards, as a polygon a collider can take.
        /// </summary>
        public static Vector2[] CalculateBounds(Vector2[] points)
        {
            int n = points.Length;
            if (n < 2)
            {
                return (Vector2[])points.Clone();
            }

            var outline = new Vector2[n * 2];
            for (int i = 0; i < n; i++)
            {
                Vector2 dir = (points[Mathf.Min(i + 1, n - 1)] - points[Mathf.Max(i - 1, 0)]).normalized;
                Vector2 normal = new Vector2(-dir.y, dir.x) * HalfWidth;
                outline[i] = points[i] + normal;
                outline[n * 2 - 1 - i] = points[i] - normal;
            }
            return outline;
        }
    }
}
