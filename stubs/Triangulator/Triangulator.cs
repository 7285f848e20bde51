// Stand-in for the Triangulator helper (the community polygon-triangulation script the game uses to fill
// StaticPolygon obstacles), written for this port: ear clipping of a simple polygon into triangle indices.
using System.Collections.Generic;
using UnityEngine;

public class Triangulator
{
    readonly Vector2[] points;

    public Triangulator(Vector2[] points)
    {
        this.points = points ?? new Vector2[0];
    }

    // Indices into the points, three per triangle.
    public int[] Triangulate()
    {
        var triangles = new List<int>();
        var left = new List<int>();
        for (int i = 0; i < points.Length; i++)
            left.Add(i);
        if (left.Count < 3)
            return triangles.ToArray();
        if (Area() < 0)
            left.Reverse();   // work counter-clockwise

        while (left.Count > 3)
        {
            int ear = -1;
            for (int i = 0; i < left.Count && ear < 0; i++)
                if (IsEar(left, i))
                    ear = i;
            if (ear < 0)
                break;   // not a simple polygon: keep what was found
            triangles.Add(left[(ear + left.Count - 1) % left.Count]);
            triangles.Add(left[ear]);
            triangles.Add(left[(ear + 1) % left.Count]);
            left.RemoveAt(ear);
        }
        if (left.Count == 3)
            triangles.AddRange(left);
        return triangles.ToArray();
    }

    float Area()
    {
        float sum = 0;
        for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
            sum += points[j].x * points[i].y - points[i].x * points[j].y;
        return sum / 2;
    }

    static float Cross(Vector2 o, Vector2 a, Vector2 b)
    {
        return (a.x - o.x) * (b.y - o.y) - (a.y - o.y) * (b.x - o.x);
    }

    // A convex corner whose triangle holds none of the other corners left.
    bool IsEar(List<int> left, int i)
    {
        Vector2 a = points[left[(i + left.Count - 1) % left.Count]], b = points[left[i]], c = points[left[(i + 1) % left.Count]];
        if (Cross(a, b, c) <= 0)
            return false;
        for (int k = 0; k < left.Count; k++)
        {
            if (k == i || k == (i + 1) % left.Count || k == (i + left.Count - 1) % left.Count)
                continue;
            Vector2 p = points[left[k]];
            if (Cross(a, b, p) >= 0 && Cross(b, c, p) >= 0 && Cross(c, a, p) >= 0)
                return false;
        }
        return true;
    }
}
