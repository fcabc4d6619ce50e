/*
 * Shows a long list of nodes using a small pool of reused KJSwipeObject instances, one per visible
 * slot plus a spare. DeploySize derives node length from the prefab and content length from
 * nodeCount, and shifts the target to beginNode. DeploySwipeObject sizes the pool, which only
 * grows, and clears every object. On each movement, the first visible node is found from the
 * scroll position and pooled objects are placed at consecutive nodes. Release drops any overshoot
 * past the bounds.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

public class KJSwipeList : KJSwipe
{
    public KJSwipeObject prefab;

    protected float nodeLength = 0;

    public float gapPerObject;

    public int nodeCount = 10;

    private int _objectPerScreen;

    public int ObjectPerScreen
    {
        get { return _objectPerScreen; }
        set { _objectPerScreen = value; }
    }

    protected float beginNodeStartOffset;

	protected List<KJSwipeObject> swipeObjectList = new List<KJSwipeObject>();

    /// <summary>
    /// nodeCount and dataList must be set before the base Deploy, since DeploySize and
    /// DeploySwipeObject read them.
    /// </summary>
    public void Deploy(int count, IList list)
    {
        nodeCount = count;

        dataList = list;

        Deploy();
    }

    protected override void DeploySize()
    {
        if (IsHorizon)
        {
            nodeLength = prefab.GetComponent<RectTransform>().rect.width;
            // Content length counts a gap after every node, including the last: 10 nodes of 100
            // with a gap of 20 give 1200.
            scrollAreaWidth = (nodeCount * ActualNodeLength);
        }
        else 
        {
            nodeLength = prefab.GetComponent<RectTransform>().rect.height;
            scrollAreaHeight = (nodeCount * ActualNodeLength);
        }

        SetBeginPosition();
    }

    protected override void DeploySwipeObject()
    {
        SetObjectPerScreen();

        // Extra pooled objects stay hidden, since placement iterates only ObjectPerScreen slots.
        if (ObjectPerScreen > swipeObjectList.Count)
            InitObject();

        foreach (KJSwipeObject so in swipeObjectList)
        {
            so.CalibrateEmpty();

            so.Initialize(dataList);
        }
    }

	private void InitObject()
	{
        int temp = swipeObjectList.Count;

        // Adds only the shortfall: a pool of 4 and a need of 6 instantiates 2.
        for (int i = 0; i < ObjectPerScreen - temp; i++)
        {
            swipeObjectList.Add(Instantiate(prefab, Vector2.zero, Quaternion.identity));
        }
	}

    private void SetBeginPosition()
    {
        if (IsHorizon)
        {
            // Moves only the target, so the list eases from the origin to beginNode after Deploy.
            holderTargetPosition += new Vector2(beginNode * ActualNodeLength, 0);
            // Half the rect size, pulling node positions back to the rect's near edge.
            beginNodeStartOffset = -GetComponent<RectTransform>().rect.width * 0.5f;
        }
        else
        {
            holderTargetPosition += new Vector2(0, -beginNode * ActualNodeLength);
            beginNodeStartOffset = -GetComponent<RectTransform>().rect.height * 0.5f;
        }
    }

    /// <summary>
    /// On release the elastic overshoot is dropped: past the start, the target returns to
    /// originPosition, and past the end, to endBound.
    /// </summary>
    protected override void OnSwipeEnd()
    {
        if (IsHorizon)
        {
            if (holderTargetPosition.x < beginBound)
                holderTargetPosition = originPosition;

            if (holderTargetPosition.x > endBound)
                holderTargetPosition = new Vector2(endBound, originPosition.y);
        }
        else
        {
            if (holderTargetPosition.y > beginBound)
                holderTargetPosition = originPosition;

            if (holderTargetPosition.y < endBound)
                holderTargetPosition = new Vector2(originPosition.x, endBound);
        }
    }

	protected override void CalibrateKJSwipeObjects(Vector2 position)
	{
		CalibrateNodePosition(HolderPositionValue);
	}

	public virtual void CalibrateNodePosition(float position)
	{
        // Example: a scroll of 250 past beginOffset with ActualNodeLength 120 gives first node 2;
        // the vertical value is negated so scrolling down counts upward.
        position -= beginOffset;

        if (!IsHorizon)
            position = -position;

        int begin = Mathf.FloorToInt(position / ActualNodeLength);

        KJMath.Cap(ref begin, 0, nodeCount - 1);

		CalibrateNodeInScreen(begin);
	}

    public virtual void CalibrateNodeInScreen(int begin)
	{
        int a = begin;

        for (int i = 0; i < ObjectPerScreen; i++)
        {
            Vector2 tempResult;

            if (IsHorizon)
            {
                // Example: with ActualNodeLength 120, nodeLength 100, scroll 250 and start offset
                // -200, node 2 lands at 240 + 50 - 250 - 200 = -160.
                float lastPosition = a * ActualNodeLength + nodeLength * 0.5f - (HolderPositionValue - beginOffset) + beginNodeStartOffset;
                tempResult = new Vector2(lastPosition, 0);
            }
            else
            {
                float lastPosition = a * ActualNodeLength + nodeLength * 0.5f - (-HolderPositionValue + beginOffset) + beginNodeStartOffset;
                tempResult = new Vector2(0, -lastPosition);
            }

            if (swipeObjectList[i].transform.parent != transform)
                swipeObjectList[i].transform.parent = transform;

            swipeObjectList[i].CalibratePosition(tempResult);

            // Slots past the last node are hidden; CheckCalibrate rebinds data only when a slot's
            // node index changes.
            if (a < nodeCount)
                swipeObjectList[i].CheckCalibrate(a);
            else
                swipeObjectList[i].CalibrateEmpty();

            a++;
        }
	}

    /// <summary>
    /// Example: a view of 500 with ActualNodeLength 120 holds 4.17 nodes, rounded up to 5, plus one
    /// spare for partial scrolling, giving 6. Shorter content gets one object per node.
    /// </summary>
    public void SetObjectPerScreen()
    {
        if (scrollAreaLength < screenLength)
        {
            _objectPerScreen = nodeCount;
        }
        else
        {
            if (screenLength / (nodeLength + gapPerObject) % 1 > 0)
                _objectPerScreen = Mathf.FloorToInt(ViewLength / (nodeLength + gapPerObject)) + 1;
            else
                _objectPerScreen = Mathf.FloorToInt(ViewLength / (nodeLength + gapPerObject));

            _objectPerScreen = _objectPerScreen + 1;
        }
    }

    public float ViewLength
    {
        get
        { 
            if (screenLength < scrollAreaLength)
                return screenLength;
            return scrollAreaLength;
        }
    }

    public float ActualNodeLength
    {
        get
        {
            return nodeLength + gapPerObject;
        }
    }
}
