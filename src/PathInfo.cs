using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A hint path (PathCreator.pathInfo): a chain of cubic Bezier segments in world space, kept as
/// anchor, control, control, anchor, control, control, anchor...
/// </summary>
[Serializable]
public class PathInfo
{
    public List<Vector2> points = new List<Vector2>();

    public PathInfo()
    {
    }

    // A single arc from two units left of the centre to two units right of it.
    public PathInfo(Vector2 centre)
    {
        points.Add(centre + new Vector2(-2f, 0f));
        points.Add(centre + new Vector2(-1f, 1f));
        points.Add(centre + new Vector2(1f, 1f));
        points.Add(centre + new Vector2(2f, 0f));
    }

    public int NumSegments
    {
        get { return points.Count < 4 ? 0 : (points.Count - 1) / 3; }
    }

    public Vector2 Evaluate(int segment, float t)
    {
        Vector2 p0 = points[segment * 3], p1 = points[segment * 3 + 1], p2 = points[segment * 3 + 2], p3 = points[segment * 3 + 3];
        float u = 1 - t;
        return p0 * (u * u * u) + p1 * (3 * u * u * t) + p2 * (3 * u * t * t) + p3 * (t * t * t);
    }

    /// <summary>
    /// Points along the path, spacing apart (measured along the curve), from its start to its end.
    /// Each segment is sampled in steps of about 1 / (10 * resolution) of its control net's length.
    /// </summary>
    public Vector2[] CalculateEvenlySpacedPoints(float spacing, float resolution = 1)
    {
        var result = new List<Vector2>();
        if (NumSegments == 0 || spacing <= 0)
        {
            return result.ToArray();
        }

        Vector2 previous = points[0];
        result.Add(previous);
        float sinceLast = 0;
        for (int s = 0; s < NumSegments; s++)
        {
            float net = (points[s * 3 + 1] - points[s * 3]).magnitude + (points[s * 3 + 2] - points[s * 3 + 1]).magnitude
                + (points[s * 3 + 3] - points[s * 3 + 2]).magnitude;
            int steps = Math.Max(1, (int)Math.Ceiling(net * resolution * 10));
            for (int i = 1; i <= steps; i++)
            {
                Vector2 point = Evaluate(s, (float)i / steps);
                sinceLast += (point - previous).magnitude;
                while (sinceLast >= spacing)
                {
                    // step back from the sample to where the spacing was reached
                    float over = sinceLast - spacing;
                    Vector2 placed = point + (previous - point).normalized * over;
                    result.Add(placed);
                    sinceLast = over;
                    previous = placed;
                }
                previous = point;
            }
        }

        Vector2 end = points[NumSegments * 3];
        if ((end - result[result.Count - 1]).magnitude > spacing * 0.5f)
        {
            result.Add(end);
        }
        return result.ToArray();
    }
}
