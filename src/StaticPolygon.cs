/*
 * Draws a static obstacle from its PolygonCollider2D points as a closed black outline plus a
 * filled mesh in the scene skin's obstacle colour. Awake caches the components and Start builds
 * both, so the collider's shape must be set before Start runs.
 */
using System.Linq;

using UnityEngine;

[RequireComponent(typeof(PolygonCollider2D))]
[RequireComponent(typeof(LineRenderer))]
public class StaticPolygon : MonoBehaviour
{
    PolygonCollider2D collider;
    LineRenderer lineRenderer;

    private void Awake()
    {
        collider = GetComponent<PolygonCollider2D>();
        lineRenderer = GetComponent<LineRenderer>();
    }

    void Start()
    {
        lineRenderer.material = new Material(Shader.Find("Mobile/Particles/Alpha Blended"));
        // Collider points are local, and useWorldSpace false keeps the outline attached to the
        // object's transform.
        Vector3[] points = System.Array.ConvertAll(collider.points, x => (Vector3)x);
        lineRenderer.positionCount = points.Length;
        lineRenderer.SetPositions(points);
        lineRenderer.SetWidth(0.05f, 0.05f);
        lineRenderer.SetColors(Color.black, Color.black);
        lineRenderer.numCornerVertices = 2;
        lineRenderer.loop = true;
        lineRenderer.useWorldSpace = false;

        FillPolygon();
    }

    /**
     * 填充障碍物轮廓
     */ 
    private void FillPolygon()
    {
        // Vertices follow the same point order the triangulator indexes into, so the indices can
        // be used directly as triangles.
        Vector3[] vertices = System.Array.ConvertAll(collider.points, v => (Vector3)v);
        Triangulator tr = new Triangulator(collider.points);
        int[] indices = tr.Triangulate();
        
        Color fillColor = SceneSkinManager.Instance.GetColorByType(SceneSkinColorType.StaticObstacle);
        // One identical colour per vertex gives a uniform fill.
        Color[] colors = Enumerable.Range(0, vertices.Length).Select(i => fillColor).ToArray();

        Mesh mesh = new Mesh
        {
            vertices = vertices,
            triangles = indices,
            colors = colors
        };

        mesh.RecalculateNormals();
        mesh.RecalculateBounds();

        MeshRenderer renderer = gameObject.AddComponent<MeshRenderer>();
        // Sorts above order 0 but below the drawn lines at order 4.
        renderer.sortingOrder = 1;
        renderer.material = new Material(Shader.Find("Mobile/Particles/Alpha Blended"));
        MeshFilter filter = gameObject.AddComponent<MeshFilter>();
        filter.mesh = mesh;
    }
}
