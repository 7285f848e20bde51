/*
 * Lets the player draw a line by touch or mouse, storing each new distinct point as a LineRenderer
 * vertex and each segment as a disabled BoxCollider2D under a sleeping, gravity-free Rigidbody2D.
 * FixedUpdate follows a single finger or the mouse, StartPainting creates the line and the powder
 * particles when the start point is allowed, and HandleTouch appends points unless the new segment
 * would cross a solid collider. EndPainting finishes the stroke through WakeUp, which enables the
 * colliders, sets the mass and copies the ball's gravity scale. Ink is counted as one unit per 0.1
 * of segment length, and drawing is refused or cut short once the consumed total exceeds
 * LimitedInk. When a hint is shown, a stroke crossing a SensitiveZone is replaced by that zone's
 * path.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PhysicsLinePainter : MonoBehaviour
{
	LineRenderer line;
	LineRenderer tempLine;
	/// <summary>
	/// True from a successful StartPainting until WakeUp; HandleTouch only appends points while it
	/// is set.
	/// </summary>
	bool isPainting;
	/// <summary>
	/// World points of the current stroke with z zeroed, recreated on each StartPainting and kept
	/// after the stroke ends, which IsHasLines relies on.
	/// </summary>
	List<Vector3> pointsList;
	bool reportedFirstLine = false;
	bool reportedStartPainting = false;
	/// <summary>
	/// Sum of this line's segment lengths, used by WakeUp for the mass.
	/// </summary>
	float totalLineLength = 0.0f;
	/// <summary>
	/// Length not yet converted to ink, always kept below one 0.1 unit after each conversion.
	/// </summary>
	float linelengthToInk = 0.0f;
	/// <summary>
	/// Never reset in this class, so the ink limit covers all strokes drawn by this instance.
	/// </summary>
	float totalConsumedInk = 0.0f;
    ParticleSystem powderSystem = null;
	/// <summary>
	/// Counts consecutive calls that landed on an already stored point; after more than 10 the
	/// powder stops.
	/// </summary>
	int stayTimes = 0;
	/// <summary>
	/// int.MinValue means no finger is tracked; set when a touch starts a stroke and reset at the
	/// end of EndPainting.
	/// </summary>
	int fingerId = int.MinValue;

	public static PhysicsLinePainter Instance { get; private set; }
	public bool NoMorePens { get; set; }
	/// <summary>
	/// Zero or less disables the ink limit.
	/// </summary>
	public int LimitedInk { get; set; }

	void Awake()
    {
		Instance = this;
	}

	void OnDestroy()
    {
		Instance = null;
	}

	void FixedUpdate()
	{
		// With no touches, a held left mouse button acts as the pointer, and releasing it ends any
		// stroke.
		if (Input.touchCount == 0)
		{
			if (Input.GetMouseButton(0))
				HandleTouch(Input.mousePosition);
			else
				EndPainting();
			return;
		}

		Touch? phasedTouch = null;
		// While a finger is tracked, every other finger is ignored.
		if (fingerId > int.MinValue)
		{
			// locate touch
			foreach (var touch in Input.touches)
			{
				if (touch.fingerId == fingerId)
				{
					phasedTouch = touch;
					break;
				}
			}
		}
		else if (!isPainting)
		{
			// find a new touch
			foreach (var touch in Input.touches)
			{
				Vector3 position = Camera.main.ScreenToWorldPoint(touch.position);
				position.z = 0;
				if (!IsTouchEnded(touch) && StartPainting(position))
				{
					fingerId = touch.fingerId;
					phasedTouch = touch;
					break;
				}
			}
		}

		// The tracked finger has disappeared, or no touch could start a stroke.
		if (phasedTouch == null)
		{
			if (isPainting)
			{
				EndPainting();
			}
			return;
		}

		if (IsTouchEnded(phasedTouch.Value))
		{
			EndPainting();
			return;
		}

		HandleTouch(phasedTouch.Value.position);
	}

	static bool IsTouchEnded(Touch touch)
	{
		return touch.phase == TouchPhase.Ended
			|| touch.phase == TouchPhase.Canceled;
	}

	/// <summary>
	/// 开始画线拖拽操作
	/// </summary>
	void HandleTouch(Vector3 position)
    {
		// Receives a screen position; zeroing z keeps every point in the 2D plane so the Contains
		// check compares like with like.
		Vector3 pos = Camera.main.ScreenToWorldPoint(position);
		pos.z = 0;

		if (!isPainting)
        {
			// If the start is refused, isPainting stays false and the point is dropped.
			StartPainting(pos);
		}

		// distinct points
		if (isPainting)
        {
			// Any earlier point is checked, not only the last one, so a pointer held still adds
			// nothing.
			if (pointsList.Contains(pos))
            {
				++stayTimes;
				if (stayTimes > 10)
					StopEmitPowder();
				return;
			}
			stayTimes = 0;

			if (pointsList.Count > 0)
			{
				Vector3 lastPoint = pointsList.Last();

				// 线段间有碰撞体，未到尽头
				var hits = Physics2D.LinecastAll(lastPoint, pos);
				// Only enabled, non-trigger colliders block; the blocked segment is shown as a
				// translucent preview and the point is not stored, so the stroke cannot pass
				// through solids.
				if (CollectionHelper.Exists(hits, hit => hit.collider != null && hit.collider.enabled && !hit.collider.isTrigger))
                {
					if (tempLine == null)
                    {
						const float Alpha = 0.5f;
						Color color = new Color(22.0f / 255, 22.0f / 255, 22.0f / 255, Alpha);
						tempLine = new GameObject("TempLine").AddComponent<LineRenderer>();
						tempLine.material = new Material(Shader.Find("Mobile/Particles/Alpha Blended"));
						tempLine.positionCount = 2;
						tempLine.startWidth = 0.1f;
						tempLine.endWidth = 0.1f;
						tempLine.startColor = color;
						tempLine.endColor = color;
						tempLine.useWorldSpace = false;
						tempLine.sortingOrder = 4;
					}
					tempLine.SetPositions(new Vector3[] { lastPoint, pos });
					StopEmitPowder();
					return;
				}
			}

			if (powderSystem != null)
				powderSystem.transform.position = pos;
			StartEmitPowder();

            pointsList.Add(pos);

            // Once a point is accepted, the blocked-segment preview is no longer needed.
            if (tempLine != null)
            {
                Destroy(tempLine.material);
                Destroy(tempLine.gameObject);
                tempLine = null;
            }

            // The vertex count grows by one per accepted point and only the new vertex is written.
            line.positionCount = pointsList.Count;

			line.SetPosition(pointsList.Count - 1, pointsList[pointsList.Count - 1]);

			if (pointsList.Count > 1)
				AddColliderToLine(
					pointsList.ElementAt(pointsList.Count - 2),
					pointsList.ElementAt(pointsList.Count - 1));

		}
	}

	void StartEmitPowder()
    {
		if (powderSystem != null && !powderSystem.isPlaying)
			powderSystem.Play();
	}

	void StopEmitPowder()
    {
		if (powderSystem != null && !powderSystem.isStopped)
			powderSystem.Stop();
	}

	private bool IsPointInsideNavBar(Vector3 point)
	{
		return GameController.Instance.IsPointInsideNavbar(point);
	}

	private bool IsPointInsideCollider(Vector3 point)
    {
		var cols = Physics2D.OverlapPointAll(point);
		if (cols.Length > 0)
			// exists one non-"SensitiveZone" collider
			return CollectionHelper.Exists(cols, col => !col.CompareTag("SensitiveZone"));
		return false;
	}

	/// <summary>
	/// Checks run in this order and each refusal returns false before anything is created; the pen
	/// and ink refusals also raise their events on every refused attempt.
	/// </summary>
	bool StartPainting(Vector3 point)
    {
		// cancel painting
		if (IsPointInsideCollider(point))
			return false;

		if (IsPointInsideNavBar(point))
			return false;

		if (NoMorePens) {
			Reg.OnDrawWhenNoMorePens.Invoke();
			return false;
		}

		// Strictly greater: with LimitedInk 10, a start is still allowed at exactly 10 consumed.
		if (LimitedInk > 0 && totalConsumedInk > LimitedInk) {
			Reg.OnDrawWhenNoMoreInk.Invoke();
			return false;
		}

		Reg.EventDispatcher.DispatchEvent (new AppEvent ("show_magnify"));
		Reg.EventDispatcher.DispatchEvent (new AppEvent ("start_record"));

		Color color = InkColorManager.Instance.LineColor;

		line = new GameObject("Line").AddComponent<LineRenderer>();
        line.gameObject.transform.position = new Vector3(0, 0, 1);
        line.material = new Material(Shader.Find("Mobile/Particles/Alpha Blended"));
		line.numCornerVertices = 2;
		line.numCapVertices = 8;
		line.positionCount = 0;
		line.startWidth = 0.1f;
		line.endWidth = 0.1f;
		line.startColor = color;
		line.endColor = color;
		line.sortingOrder = 4;
		line.useWorldSpace = false;

		// A sleeping body with zero gravity holds the line in place until WakeUp.
		Rigidbody2D rb = line.gameObject.AddComponent<Rigidbody2D>();
		rb.gravityScale = 0;
		rb.Sleep();

        // The particle system is built once and reused, so its colour is read only when it is
        // first created.
        if (powderSystem == null)
        {
            ParticleSystem prefab = Resources.Load<ParticleSystem>("Prefabs/Powder/PowderParticleSystem");
            ParticleSystem.MainModule main = prefab.main;
            main.startColor = new ParticleSystem.MinMaxGradient(InkColorManager.Instance.LineColor);

            powderSystem = Instantiate<ParticleSystem>(prefab);
        }
        powderSystem.transform.position = point;
        StartEmitPowder();

        stayTimes = 0;
		pointsList = new List<Vector3>();
		isPainting = true;

		totalLineLength = 0.0f;
		linelengthToInk = 0.0f;

		// Reported at most once per instance.
		if (!reportedStartPainting) {
			Reg.OnLevelStartPainting.Invoke ();
			reportedStartPainting = true;
		}

		return true;
	}

	void EndPainting()
    {
		// Makes repeated calls harmless, since FixedUpdate can call this every step and
		// AddColliderToLine can call it mid-stroke.
		if (!isPainting)
			return;

		if (tempLine != null) {
			Destroy(tempLine.material);
			Destroy(tempLine.gameObject);
			tempLine = null;
		}

        if (powderSystem != null)
        {
            powderSystem.Stop();
        }

		Reg.EventDispatcher.DispatchEvent (new AppEvent ("hide_magnify"));

        if (line == null)
            return;
        

		// check valid hint use
		if (GameController.Instance.hasShownHint ()) {
			Vector3[] positions = new Vector3[line.positionCount];
			line.GetPositions (positions);
			for (int i = 0; i < positions.Length - 1; i++) {
				int sensitiveZoneMask = 1 << LayerMask.NameToLayer ("SensitiveZone");
				var hits = Physics2D.LinecastAll (positions [i], positions [i + 1], sensitiveZoneMask);
				if (!CollectionHelper.IsNullOrEmpty (hits)) {
					SensitiveZone zone = hits[0].collider.GetComponent<SensitiveZone> ();
					if (null != zone) {
						UseHint (zone, false);
						break;
					}
				}
			}

		}



        // Acts on whichever line is current, so a hint replacement is the one that gets activated.
        WakeUp();

        Reg.EventDispatcher.DispatchEventWith ("add_line", GetHeadRigidbody ());
        Reg.OnDrawEnded.Invoke ();

        fingerId = int.MinValue;
	}

	/// <summary>
	/// Does nothing for a null or destroyed zone; otherwise builds the zone's path as the line,
	/// then removes the zone.
	/// </summary>
	public void UseHint(SensitiveZone zone, bool wakeUp) {
		if (!zone) {
			return;
		}

        ReplaceCurrentLine(zone.PathCreator, wakeUp);
		zone.DestroySelf();
	}

	/// <summary>
	/// Adds a collider to line found between passed-in points.
	/// </summary>
	void AddColliderToLine(Vector3 startPos, Vector3 endPos, bool updateInk = true)
	{
		// Each segment is a child of the line and stays disabled until WakeUp, so it cannot
		// collide while still being drawn.
		BoxCollider2D col = new GameObject("Segment").AddComponent<BoxCollider2D>();
       
        col.transform.parent = line.transform;
        col.enabled = false;

		// calcualte distance between points
		float lineLength = Vector3.Distance(startPos, endPos);

		// length of BoxCollider2D
		col.size = new Vector3(lineLength, 0.1f, 0);

		// calculate middle point for positioning BoxCollider2D
		Vector3 midPoint = (startPos + endPos) / 2;
		col.transform.position = midPoint;

		// calculate angle between points, convert to degrees
		float angle = Mathf.Abs(startPos.y - endPos.y) / Mathf.Abs(startPos.x - endPos.x);
		if ((startPos.y < endPos.y && startPos.x > endPos.x) || (endPos.y < startPos.y && endPos.x > startPos.x))
			angle *= -1;
		angle = Mathf.Rad2Deg * Mathf.Atan(angle);

		// apply rotation
		col.transform.Rotate(0, 0, angle);

		totalLineLength += lineLength;
		linelengthToInk += lineLength;

		// ink consumed
		if (updateInk && linelengthToInk > 0.1f)
        {
			int consumedInk = (int)(linelengthToInk / 0.1f);
			GameController.Instance.OnInkConsumed(consumedInk);

			linelengthToInk -= consumedInk * 0.1f;
			totalConsumedInk += consumedInk;
		}

		// Running out mid-stroke ends the stroke at once.
		if (updateInk && LimitedInk > 0 && totalConsumedInk > LimitedInk) {
			EndPainting ();
		}
	}

	Rigidbody2D GetHeadRigidbody() {
		return line.gameObject.GetComponent<Rigidbody2D>();
	}

	/// <summary>
	/// Mass equals length with a floor of 0.5, so a length of 0.2 gives 0.5 and a length of 3 gives
	/// 3.
	/// </summary>
	float CalculateMass(float length) {
		float minAllowedLength = 0.5f;
		float mass = 0.0f;

		mass = length;

		if (length < minAllowedLength) {
			mass = minAllowedLength;
		}

		return mass;
	}

    void ReplaceCurrentLine(PathCreator path, bool autoWakeup)
    {
        Vector2[] points = path.pathInfo.CalculateEvenlySpacedPoints(0.2f, 2f);
        ReplaceCurrentLine(points, autoWakeup);
    }

    /// <summary>
    /// Fewer than two points leaves the current line untouched; segments are added with updateInk
    /// false, so a hint path spends no ink, while totalLineLength is rebuilt for WakeUp's mass.
    /// </summary>
    void ReplaceCurrentLine(Vector2[] points, bool autoWakeup = false)
    {
        if (points == null || points.Length < 2)
            return;

        if (!autoWakeup)
        {
            Destroy(line.material);
            Destroy(line.gameObject);
        }

        Color color = InkColorManager.Instance.LineColor;

        line = new GameObject("Line").AddComponent<LineRenderer>();
        line.gameObject.transform.position = new Vector3(0, 0, 1);
        line.material = new Material(Shader.Find("Mobile/Particles/Alpha Blended"));
        line.numCornerVertices = 2;
        line.numCapVertices = 8;
        line.positionCount = 0;
        line.startWidth = 0.1f;
        line.endWidth = 0.1f;
        
        line.startColor = color;
        line.endColor = color;
        line.sortingOrder = 4;
        line.useWorldSpace = false;

        totalLineLength = 0.0f;
        linelengthToInk = 0.0f;

        Rigidbody2D rb = line.gameObject.AddComponent<Rigidbody2D>();
        rb.gravityScale = 0;
        rb.Sleep();


        line.positionCount = points.Length;

        for (int i = 0; i < points.Length; ++i)
        {
            line.SetPosition(i, points[i]);

            if (i > 0)
            {
                AddColliderToLine(points[i - 1], points[i], false);
            }
        }

        if (autoWakeup)
            WakeUp();
    }

    /// <summary>
    /// Returns quietly when no line exists; the first call also wakes the ball, and the line takes
    /// on the ball's gravity scale.
    /// </summary>
    void WakeUp()
    {
        if (line == null)
            return;

        foreach (Transform t in line.gameObject.transform)
        {
            if (t == null)
                continue;
            BoxCollider2D collider = t.gameObject.GetComponent<BoxCollider2D>();
            if (collider)
                collider.enabled = true;
        }
        line.tag = "Line";

        // start dropping
        Rigidbody2D rigidbody = line.GetComponent<Rigidbody2D>();

        if (rigidbody)
        {
            rigidbody.mass = CalculateMass(totalLineLength);
        }

        isPainting = false;
        totalLineLength = 0.0f;
        linelengthToInk = 0.0f;

        if (!reportedFirstLine)
        {
            GameController.Instance.WakeUpBall();
            reportedFirstLine = true;
        }

       
        var headRig = GetHeadRigidbody();
        if (headRig && Ball.Instance.MyRigidBody)
        {
            headRig.gravityScale = Ball.Instance.MyRigidBody.gravityScale;
        }
        Reg.OnStickGuideStop.Invoke();
    }

    public bool IsHasLines()
    {
        return pointsList != null && pointsList.Count > 0;
    }
}
