/*
 * A polygon collider zone shaped around a drawn path. SetPath samples the path into evenly spaced
 * points and wraps them in an outline with GeoUtil. It then installs that outline as collider path
 * 0. RenderPath either passes the zone to PhysicsLinePainter as a hint or draws the path through
 * its PathPlacer. Zones are chained with SetNext, so destroying one schedules rendering of the
 * next after 0.1 seconds.
 */
using UnityEngine;
using Utils;

[RequireComponent(typeof(PolygonCollider2D))]
public class SensitiveZone : MonoBehaviour {

    /// <summary>
    /// The path creator.
    /// </summary>
    public PathCreator PathCreator {
        get;
        private set;
    }

    /// <summary>
    /// The path placer.
    /// </summary>
    public PathPlacer PathPlacer {
        get;
        private set;
    }
    private SensitiveZone next;
    private bool useHint;

    /// <summary>
    /// Sets the path.
    /// </summary>
    /// <param name="path">Path.</param>
    /// <param name="pathPlacer">Path placer.</param>
    public void SetPath(PathCreator path, PathPlacer pathPlacer) {
        // SetPath must run before RenderPath, because RenderPath does nothing while PathPlacer is
        // null.
        this.PathCreator = path;
        this.PathPlacer = pathPlacer;

        Vector2[] points = this.PathCreator.pathInfo.CalculateEvenlySpacedPoints(0.2f, 2);
        Vector2[] outPoints = GeoUtil.CalculateBounds(points);
        PolygonCollider2D collider = GetComponent<PolygonCollider2D>();
        // Replaces only the collider's first path, and the outline points are in the collider's
        // local space.
        collider.SetPath(0, outPoints);
    }

    /// <summary>
    /// Renders the path.
    /// </summary>
    public void RenderPath() {
        if (null != PathPlacer) {
            // When hints may be used directly at the current level, the zone goes to
            // PhysicsLinePainter instead of being drawn here.
            if (UserStrategy.IsHintDirectlyUse()) {
                PhysicsLinePainter.Instance.UseHint(this, true);
            } else {
                PathPlacer.RenderPath(PathCreator, transform);
            }
            
        }
    }

    /// <summary>
    /// Sets the next.
    /// </summary>
    /// <param name="next">Next.</param>
    public void SetNext(SensitiveZone next) {
        this.next = next;
    }

    // 用于保留原来动态绘制path的方法
    public void DestroySelf() {
        if (null != next) {
            // The next zone is copied into a local because OnDestroy clears the field before the
            // timer fires. Unity's null check inside the callback skips a zone that was destroyed
            // in the meantime.
            SensitiveZone nextZone = next;
            Timer.Schedule(0.1f, () => {
                if (null != nextZone) {
                    nextZone.RenderPath();
                }
            }, PathPlacer);
        }

        // Destroy takes effect at the end of the frame, so the scheduled callback runs after this
        // object is gone.
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Drops the path, placer and chain references when the component is destroyed.
    /// </summary>
    private void OnDestroy() {
        PathCreator = null;
        PathPlacer = null;
        next = null;
    }
}
