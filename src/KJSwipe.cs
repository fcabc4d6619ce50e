/*
 * Turns pointer drags inside a rectangle into a smoothed scroll position along one axis, with
 * elastic resistance past either end. Deploy reads the start position and lets subclasses size the
 * content through DeploySize. It then derives the view length and the two bounds, lets subclasses
 * build their objects, computes the touch rectangle, and registers Run once with KJTime. On each
 * tick, Run reads input only when the content is longer than the view. It then eases
 * holderCurrentPosition toward holderTargetPosition and hands the result to subclasses through
 * CalibrateKJSwipeObjects and OnMove. Subclasses decide what happens on release through
 * OnSwipeEnd.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(RectTransform))]
public class KJSwipe : KJUIGizmo
{    
    public enum SwipeType
    {
        Horizon,
        Vertical
    }

    /// <summary>
    /// seconds, to judge hold swipe
    /// </summary>
    protected const float PIVOT_TIME = 1;
    /// <summary>
    /// the higher the faster
    /// </summary>
    private const float SWIPE_FACTOR = 1;
    /// <summary>
    /// Exponent below one applied to the overshoot past a bound, so the content moves less than the
    /// finger: 100 units of overshoot become about 50.
    /// </summary>
    private const float ELASTIC_FACTOR = 0.85f;
    /// <summary>
    /// Share of scrollAreaLength above which easing slows to 0.1 per tick instead of 0.5.
    /// </summary>
    private const float FACTOR_LERP_PIVOT_SPEED = 0.2f;
    /// <summary>
    /// Once current and target differ by less than this along the axis, the position snaps to the
    /// target.
    /// </summary>
    private const float TERMINATE_POINT = 1f;

    protected float pressTime;

    protected Vector2 direction;

    /// <summary>
    /// Running sum of the negated pointer deltas since the press began; subclasses read it on
    /// release to judge the swipe.
    /// </summary>
    protected Vector2 totalDirection = Vector2.zero;

    protected Vector2 originPosition;

    /// <summary>
    /// Holder position at the moment of the press; the drag target is this plus totalDirection.
    /// </summary>
    private Vector2 beginTouchPosition;

    private Vector2 mousePosition;

    /// <summary>
    /// True from the first tick of a press until its release, telling RunSwipe whether to begin or
    /// continue a drag.
    /// </summary>
    private bool isPressedFromLastUpdate = false;

    private Vector2 startPos = Vector2.zero;

    protected float scrollAreaLength;

    /// <summary>
    /// Horizontally endBound lies above beginBound; vertically it lies below, since vertical
    /// content scrolls toward negative y.
    /// </summary>
    protected float beginBound;

    protected float endBound;

    protected float screenLength;

    protected float scrollbarValue;

    protected float scrollAreaWidth;

    protected float scrollAreaHeight;

    /// <summary>
    /// Axis value of the holder when Deploy began; it anchors beginBound and the scroll bar
    /// fraction.
    /// </summary>
    protected float beginOffset;

    [SerializeField]
    private bool scrollAbleWholeScreen;

    [SerializeField]
    private SwipeType type;

    [SerializeField]
    private CanvasScaler canvasScaler;

    [SerializeField]
    protected int beginNode = 0;

    [SerializeField]
    private KJScrollBar kjScrollBar;

    protected Vector2 holderCurrentPosition;

    protected Vector2 holderTargetPosition;

    protected Vector2 actualTargetPosition;

    private float factorLerp = 0f;

    private KJ.VoidDelegate onHoldSwipe;

    private KJ.VoidDelegate onReleaseSwipe;

    protected IList dataList;

    [SerializeField]
    private KJTime.TimeSpaceType timeSpace = KJTime.TimeSpaceType.UI;

    /// <summary>
    /// Forces one RunMovement after each Deploy even when current and target already match, so
    /// objects get placed.
    /// </summary>
    private bool isFirstTime = true;

    /// <summary>
    /// Keeps Run from being registered with KJTime a second time on a later Deploy.
    /// </summary>
    private bool isRunning;

    private bool isPause;

    private float topY;

    private float botY;

    private float leftX;

    private float rightX;

    private RectTransform rt;

    protected bool IsHorizon
    {
        get { return type == SwipeType.Horizon; }
    }

    protected float HolderPositionValue
    {
        get
        {
            if (IsHorizon) 
                return holderCurrentPosition.x;
            else
                return holderCurrentPosition.y;
        }
    }

#region Deploy
    /// <summary>
    /// The order matters. DeploySize fills scrollAreaWidth or scrollAreaHeight before
    /// DeployMetaData reads them, and DeploySwipeObject runs once screenLength is known.
    /// </summary>
    public void Deploy()
    {
        isFirstTime = true;

        // get Meta Data
        originPosition = transform.localPosition;
        holderTargetPosition = originPosition;
        holderCurrentPosition = originPosition;

        // Runs before DeploySize, so beginOffset is the origin's axis value and excludes any start
        // shift a subclass adds to the target.
        SetBeginOffset();

        // Calibrate per begin/reset/touchscreen
        DeploySize();        
        DeployMetaData();
        DeploySwipeObject();
        SetScrollBound();

        if (kjScrollBar != null)
            kjScrollBar.Init(scrollAreaLength, screenLength);

        if (!isRunning)
        {
            isRunning = true;
                                                                                          
            KJTime.Add(timeSpace, Run, 0, 0);
        }
    }

    public void Deploy(IList list)
    {
        dataList = list;

        Deploy();
    }
#endregion

#region Calibration
    /// <summary>
    /// Example, horizontal: a view width of 400, content of 1000 and beginOffset 0 give beginBound
    /// 0 and endBound 600; vertically the same numbers give endBound -600.
    /// </summary>
    private void DeployMetaData()
    {
        rt = GetComponent<RectTransform>();

        Vector2 ratio = KJInput.SetRatioForCanvas(canvasScaler);

        if (IsHorizon)
            screenLength = rt.rect.width * ratio.x;
        else
            screenLength = rt.rect.height * ratio.y;

        if (IsHorizon)
            scrollAreaLength = scrollAreaWidth;
        else
            scrollAreaLength = scrollAreaHeight;

        // max and min value consider baseOffset
        beginBound = beginOffset;

        if (IsHorizon)
            endBound = beginBound + (scrollAreaLength - GetComponent<RectTransform>().rect.width);
        else
            endBound = beginBound - (scrollAreaLength - GetComponent<RectTransform>().rect.height);
    }

    protected virtual void DeploySwipeObject()
    {
    }

    protected virtual void DeploySize()
    {
    }

    public void CalibrateTouchArea()
    {
        SetScrollBound();
    }

    /// <summary>
    /// Builds the rectangle around the world position from the rect size times the gizmo ratio,
    /// then scales each edge by the canvas ratio to match pointer coordinates from KJInput.
    /// </summary>
    private void SetScrollBound()
    {
        FindRatio();

        rt = GetComponent<RectTransform>();

        Vector2 ratio = KJInput.SetRatioForCanvas(canvasScaler);

        topY = (transform.position.y + rt.rect.height * this.ratio * 0.5f) * ratio.y;
        botY = (transform.position.y - rt.rect.height * this.ratio * 0.5f) * ratio.y;
        leftX = (transform.position.x - rt.rect.width * this.ratio * 0.5f) * ratio.x;
        rightX = (transform.position.x + rt.rect.width * this.ratio * 0.5f) * ratio.x;
    }

    public void SetBeginOffset()
    {
        beginOffset = HolderPositionValue;
    }

#endregion

#region Run
    public void Run()
    {
        if (isPause)
            return;

        // When the content fits in the view, input is ignored and only pending movement runs.
        if (scrollAreaLength > screenLength)
            RunSwipe();

        if (holderCurrentPosition != holderTargetPosition || isFirstTime)
        {
            RunMovement();
            isFirstTime = false;
        }
    }

    private void Pause()
    {
        isPause = true;
    }

    private void Resume()
    {
        isPause = false;
    }

    #region Swipe

    public void RunSwipe()
    {
        if (KJInput.IsPressing())
        {
            mousePosition = KJInput.GetActualTouchPosition(KJInput.PointerPosition, canvasScaler);

            // A press outside the rectangle is dropped for that tick, so it neither begins, moves
            // nor ends a drag.
            if (!IsInAreaOfInterest(mousePosition))
                return;

            if (!isPressedFromLastUpdate)
                BeginPhase();
            else
                MovePhase();
        }
        else
            EndPhase();
    }

    private void BeginPhase()
    {
        startPos = mousePosition;

        beginTouchPosition = holderCurrentPosition;

        direction = Vector2.zero;

        totalDirection = Vector2.zero;

        isPressedFromLastUpdate = true;

        pressTime = 0;
    }

    private void MovePhase()
    {
        // Subtracting the pointer delta means dragging right by 30 lowers the target x by 30.
        direction = mousePosition - startPos;

        totalDirection -= direction * SWIPE_FACTOR;

        startPos = mousePosition;

        // Hold time counts only ticks spent dragging inside the area; past PIVOT_TIME the hold
        // callback fires on every further move tick.
        pressTime += Time.deltaTime;

        if (pressTime > PIVOT_TIME && onHoldSwipe != null)
            onHoldSwipe();

        actualTargetPosition = beginTouchPosition + totalDirection;

        holderTargetPosition = actualTargetPosition;

        SetElastic();
    }

    private void EndPhase()
    {
        if (isPressedFromLastUpdate)
        {
            // OnSwipeEnd runs before the press flag clears, so subclasses still see the final
            // totalDirection and pressTime.
            OnSwipeEnd();

            if (onReleaseSwipe != null)
                onReleaseSwipe();

            isPressedFromLastUpdate = false;
        }
    }

    protected virtual void SetElastic()
    {
        if (IsHorizon)
        {
            if (actualTargetPosition.x < beginBound)
                CalculateElastic(actualTargetPosition.x, beginBound, -1);
            else if (actualTargetPosition.x > endBound)
                CalculateElastic(actualTargetPosition.x, endBound, 1);
        }
        else
        {
            if (actualTargetPosition.y > beginBound)
                CalculateElastic(actualTargetPosition.y, beginBound, 1);
            else if (actualTargetPosition.y < endBound)
                CalculateElastic(actualTargetPosition.y, endBound, -1);
        }
    }

    /// <summary>
    /// Example: a bound of 600 and a raw target of 700 give an overshoot of 100 and an elastic
    /// offset of about 50, so with direction 1 the target becomes 650. The cross axis is reset to
    /// originPosition.
    /// </summary>
    protected void CalculateElastic(float actualPosition, float boundPosition, float direction = 1f)
    {
        float overMoveLength = actualPosition - boundPosition;

        float elasticValue = Mathf.Pow(Mathf.Abs(overMoveLength), ELASTIC_FACTOR);

        if (IsHorizon)
            holderTargetPosition  = new Vector2(boundPosition + elasticValue * direction, originPosition.y);
        else
            holderTargetPosition  = new Vector2(originPosition.x, boundPosition + elasticValue * direction);
    }

    protected virtual void OnSwipeEnd()
    {
    }

    #endregion

	private void OnDrawGizmos()
	{
		OnPreDrawGizmo();

		RectTransform rt = GetComponent<RectTransform>();

		DrawRect(transform.position, rt.rect.width * this.ratio, rt.rect.height * this.ratio);
	}

    private bool IsInAreaOfInterest(Vector2 point)
    {
        if (scrollAbleWholeScreen)
            return true;

        bool enable = true;

        if (point.y > topY)
            enable = false;
        if (point.y < botY)
            enable = false;
        if (point.x < leftX)
            enable = false;
        if (point.x > rightX)
            enable = false;

        return enable;
    }

    #region Movement

    private void RunMovement()
    {
        Move(ref holderCurrentPosition, holderTargetPosition);

        CalibrateKJSwipeObjects(-holderCurrentPosition);

        // Skips the scroll bar when the range is zero, which happens when the content length
        // equals the rect length.
        if (endBound - beginOffset == 0)
            return;
        
        // Because beginBound equals beginOffset, this is the fraction travelled. Horizontally, 300
        // between 0 and 600 gives 0.5; vertically, -300 over -600 also gives 0.5. Elastic
        // overshoot is capped at 0 or 1.
        scrollbarValue = (HolderPositionValue - beginBound) / (endBound - beginOffset);

        KJMath.Cap(ref scrollbarValue, 0f, 1f);

        if (kjScrollBar != null)
            kjScrollBar.Deploy(scrollbarValue);
    }

	private void Move(ref Vector2 currentPosition, Vector2 targetPosition)
    {
        // Each tick removes a fixed share of the remaining gap, leaving 90% or 50% of it.
        factorLerp = CalculateLerpFactor(currentPosition, targetPosition);

        currentPosition = Vector2.Lerp(currentPosition, targetPosition, factorLerp);

        SnapIfLerpComplete(ref currentPosition, targetPosition);

		OnMove();
    }

	/// <summary>
	/// The base pins the component at its original local position, leaving visible movement to the
	/// objects that subclasses place.
	/// </summary>
	protected virtual void OnMove()
	{
		gameObject.transform.localPosition = originPosition;
	}

    private float CalculateLerpFactor(Vector2 currentPosition, Vector2 targetPosition)
    {
        // Example: content of 1000 gives a pivot of 200, so a gap of 300 eases at 0.1 and a gap of
        // 150 at 0.5.
        if (CalculateDistance(currentPosition, targetPosition) > scrollAreaLength * FACTOR_LERP_PIVOT_SPEED)
            return 0.1f;

        return 0.5f;
    }

    private float CalculateDistance(Vector2 begin, Vector2 end)
    {
        if (IsHorizon)
            return Mathf.Abs(begin.x - end.x);

        return Mathf.Abs(begin.y - end.y);
    }

    protected virtual void CalibrateKJSwipeObjects(Vector2 position)
    {
    }

    private void SnapIfLerpComplete(ref Vector2 currentPosition, Vector2 targetPosition)
    {
        if (CalculateDistance(currentPosition, targetPosition) < TERMINATE_POINT)
            currentPosition = targetPosition;
    }

    #endregion

	#endregion

}
