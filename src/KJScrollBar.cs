/*
 * Sizes a scrollbar thumb to the visible share of the content and moves it along the bar. Init
 * must run before Deploy, because Init sets the travel length that Deploy uses to place the thumb.
 */
using UnityEngine;
using KJUtil;

[ExecuteInEditMode]
public class KJScrollBar : MonoBehaviour {
    public KJSwipe.SwipeType swipeType = KJSwipe.SwipeType.Vertical;

    public UnityEngine.UI.Image thumb;

    private float realBarLength;
    private float actualBarLength;
    private float thumbLength;

    private bool interactable;

    public void Init(float contentLength, float screenLength) {
        if(contentLength <= screenLength) {
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);

        realBarLength = GetComponent<RectTransform>().rect.height;
        // For example, screen 300, content 900 and bar 600 give a 200 thumb and 400 of travel.
        thumbLength = screenLength / contentLength * realBarLength;
        thumb.rectTransform.sizeDelta = new Vector2(thumb.rectTransform.sizeDelta.x, thumbLength);
        actualBarLength = realBarLength - thumbLength;
    }

    public void Deploy(float value) {
        // With 400 of travel, a value of 0 puts the thumb at +200 and a value of 1 puts it at
        // -200.
        thumb.transform.localPosition = new Vector2(thumb.transform.localPosition.x, -value * actualBarLength + actualBarLength * 0.5f);
    }
}
