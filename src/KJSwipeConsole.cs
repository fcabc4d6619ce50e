/*
 * Shows left and right arrows that step a linked KJSwipePage, hiding each arrow at its end of the
 * range. Initialize records the item count and wires the arrows to Previous and Next. The page
 * then calls Deploy with its current page on each movement, and subclasses react through OnDeploy
 * and OnInitialize.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// KJ swipe console.
/// </summary>
public class KJSwipeConsole : MonoBehaviour 
{
    [SerializeField]
    private KJButtonCore leftArrow;

    [SerializeField]
    private KJButtonCore rightArrow;

    [SerializeField]
    protected Text displayText;
    
    [SerializeField]
    private KJSwipePage kjSwipePage;
    
    public int count = 0;

    private int index = -1;

    public void Deploy(int currentIndex)
    {
        // Skips unchanged pages, and does nothing before Initialize has set count.
        if (index == currentIndex || count == 0)
            return;

        index = currentIndex;

        if (index == 0)
            leftArrow.gameObject.SetActive(false);
        else
            leftArrow.gameObject.SetActive(true);

        // Example: with a count of 5, page 4 hides the right arrow and page 0 hides the left.
        if (index == count - 1)
            rightArrow.gameObject.SetActive(false);
        else
            rightArrow.gameObject.SetActive(true);


        OnDeploy(currentIndex);
    }
    
    public virtual void OnDeploy(int currentIndex) {}

    public virtual void Next()
    {
        // ChangePage clamps the page, so stepping past either end has no effect.
        kjSwipePage.currentPage++;

        kjSwipePage.ChangePage();
    }

    public virtual void Previous()
    {
        kjSwipePage.currentPage--;

        kjSwipePage.ChangePage();
    }

	public void Initialize(IList iList)
	{
        count = iList.Count;
        leftArrow.SetActionDelegate(Previous);
        rightArrow.SetActionDelegate(Next);
		OnInitialize(iList);
	}

    public virtual void OnInitialize(IList iList) {}

}
