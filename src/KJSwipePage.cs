/*
 * Pages through data one page per swipe, reusing three objects for the previous, current and next
 * page. DeploySize takes the page size from the first object plus the gap and resets currentPage
 * to beginNode. On release, the drag decides whether to step one page, and ChangePage clamps the
 * page and sets the target. The base class then eases there while the objects and an optional
 * console refresh on each movement.
 */
using System.Collections;
using UnityEngine;

public class KJSwipePage : KJSwipe
{
    public int maxPage;

    public int currentPage;

    public float gapPerObject;

    /// <summary>
    /// Slot i shows page currentPage + i - 1, so slot 1 holds the current page.
    /// </summary>
    public KJSwipeObject[] swipeObjects = new KJSwipeObject[3];

    [SerializeField]
    private KJSwipeConsole kjConsole;
    
    private float gravity;

    private float pivotPercent = 0.3f;

    private float pageWidth = Screen.width;
    
    private float pageHeight = Screen.height;

    public void Deploy(int count, IList list)
    {
        maxPage = count;

        dataList = list;

        Deploy();
    }

    protected override void DeploySize()
    {
        currentPage = beginNode;

        pageWidth = swipeObjects[0].GetComponent<RectTransform>().rect.width + gapPerObject;
        pageHeight = swipeObjects[0].GetComponent<RectTransform>().rect.height + gapPerObject;

        scrollAreaWidth = pageWidth * maxPage;
        scrollAreaHeight = pageHeight * maxPage;
    }

    protected override void DeploySwipeObject()
    {
        for (int i = 0; i < swipeObjects.Length; i++)
        {
            swipeObjects[i].transform.parent = transform;
            swipeObjects[i].Initialize(dataList);
        }
            
        if (kjConsole != null)
            kjConsole.Initialize(dataList);
    }

	protected override void OnMove()
	{
		gameObject.transform.localPosition = CurrentPagePosition;
	}	

	protected Vector2 CurrentPagePosition
	{
		get
		{
			if (IsHorizon)
				return new Vector2(currentPage * pageWidth + beginOffset, originPosition.y);
			else
				return new Vector2(originPosition.x, -currentPage * pageHeight + beginOffset);
		}
	}

    protected override void OnSwipeEnd()
    {
        if (totalDirection == Vector2.zero)
            return;

        // A release within one second multiplies the drag by the whole content length, so nearly
        // any quick flick turns the page; slower drags must exceed pivotPercent of a page.
        if (pressTime <= 1)
            gravity = scrollAreaLength;
        else
            gravity = 1;

        float compare;

        // Example: a slow drag with totalDirection.x of 200 on 500-wide pages gives 0.4, above
        // 0.3, so currentPage rises by one; -200 lowers it.
        if (IsHorizon)
            compare = totalDirection.x * gravity / pageWidth;
        else
            compare = -totalDirection.y * gravity / pageHeight;

        if (compare > pivotPercent)
            currentPage++;
        if (compare < -pivotPercent)
            currentPage--;

        ChangePage();
    }

	public void ChangePage()
	{
		// Also reached from KJSwipeConsole's arrows, which change currentPage first.
		KJMath.Cap(ref currentPage, 0, maxPage - 1);

		holderTargetPosition = CurrentPagePosition;
	}

	protected override void CalibrateKJSwipeObjects(Vector2 position)
    {
        if (kjConsole != null)
            kjConsole.Deploy(currentPage);

        for (int i = 0; i < swipeObjects.Length; i++)
        {
            // Slot 0 is hidden on the first page, and any slot past the last page is hidden.
            if (currentPage == 0 && i == 0 || currentPage + i - 1 > maxPage - 1)
            {
                swipeObjects[i].CalibrateEmpty();
                continue;
            }

            swipeObjects[i].CalibratePosition(CalibrateVectorForSwipeObject(i, position));
            swipeObjects[i].CheckCalibrate(currentPage + i - 1);            
        }
    }

    protected Vector2 CalibrateVectorForSwipeObject(int index, Vector2 position)
	{
        // position is the negated holder position; each slot sits one page further than the one
        // before it.
        if(IsHorizon)
            return new Vector2(beginOffset + position.x + pageWidth * (index - 1), 0);

        return new Vector2(0, beginOffset + position.y - pageHeight * (index - 1));
	}
}
