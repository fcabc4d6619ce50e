/*
 * Plays a looping drag hint unless the profile marks the tutorial done. The hand and circle scale
 * in, the hand moves to a fixed target, both scale out, and after a short wait the loop restarts.
 * Each step starts the next through a tween or timer callback and returns early once haltTutorial
 * is set, which Stop does before saving the flag and hiding the object. Every frame, the aimer
 * line is stretched and rotated between the hand's start and current positions.
 */
using UnityEngine;
using UnityEngine.UI;

public class Tutorial : MonoBehaviour
{
    [SerializeField]
    private GameObject line;

    [SerializeField]
    private GameObject circle;

    [SerializeField]
    private GameObject hand;

    [SerializeField]
    private Canvas canvas;

    [SerializeField]
    private AimerLine aimerLine;

    private Vector3 targetPos;
    private Vector3 originalPos;

    private Vector3 currentPoint;

    private float direction;
    private float distanceLine;
    private float scaleFactor;

    private bool haltTutorial = false;

    // Use this for initialization
    void Start()
    {
        if (checkTutorial())
        {
            gameObject.SetActive(false);
            return;
        }

        // Dividing by the canvas scale factor turns distances between hand positions into unscaled
        // canvas units for AimerLine.
        scaleFactor = 1f / canvas.scaleFactor;
        originalPos = hand.transform.position;
        targetPos = new Vector2(-350, -250);

        hand.transform.localScale = Vector3.zero;
        circle.transform.localScale = Vector3.zero;

        Animate1();
    }

    private void Animate1()
    {
        if (haltTutorial)
        {
            return;
        }

        // Only the hand's tween carries the callback, so the chain advances once even though two
        // tweens run together.
        KJTween.ScaleTo(hand, 1, 0.25f, Animate2, KJ.EaseType.BackOut);
        KJTween.ScaleTo(circle, 1, 0.25f, null, KJ.EaseType.BackOut);
    }

    private void Animate2()
    {
        if (haltTutorial)
        {
            return;
        }

        KJTween.MoveTo(hand, targetPos, 1.5f, Animate3, KJ.EaseType.InOut);
    }

    private void Animate3()
    {
        if (haltTutorial)
        {
            return;
        }
        KJTween.ScaleTo(hand, 0, 0.25f, Animate4, KJ.EaseType.BackIn);
        KJTween.ScaleTo(circle, 0, 0.25f, null, KJ.EaseType.BackIn);
    }

    private void Animate4()
    {
        if (haltTutorial)
        {
            return;
        }

        // Animate1 is scheduled again after a 0.3 delay, and the hand snaps back to its start,
        // which closes the loop.
        KJTime.Add(Animate1, 0.3f, 1);
        hand.transform.position = originalPos;
    }

    private void RunHand()
    {
        circle.transform.localScale = new Vector2(2.2f, 2.2f);
        KJTween.ScaleTo(circle, 0.8f, 1f, null, KJ.EaseType.Out);
        KJTween.MoveTo(hand, targetPos, 1.2f, MoveBack, KJ.EaseType.Out);
    }

    private void MoveBack()
    {
        hand.transform.position = originalPos;
    }

    public void Stop()
    {
        haltTutorial = true;
        KJSingleton<Profile>.Singleton.IsTutorialDone = true;
        gameObject.SetActive(false);
    }

    private void DrawLine()
    {
        currentPoint = hand.transform.position;

        distanceLine = Vector3.Distance(originalPos, currentPoint);
        direction = KJMath.DirectionFromPosition(currentPoint, originalPos);
        
        aimerLine.Set(distanceLine * scaleFactor);

        // The radian direction becomes negated degrees for the Z rotation, and the line is
        // centered halfway between start and hand so its arrows span both.
        aimerLine.transform.eulerAngles = new Vector3(0, 0, direction * -Mathf.Rad2Deg);
        aimerLine.transform.position = Vector3.Lerp(originalPos, currentPoint, 0.5f);
    }

    // Update is called once per frame
    void Update()
    {
        DrawLine();
    }

    // UTIL
    private bool checkTutorial()
    {
        return KJSingleton<Profile>.Singleton.IsTutorialDone;
    }
}
