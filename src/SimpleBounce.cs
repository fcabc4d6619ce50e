/*
 * Each frame sets the object's y through KJMath.SetY to its Awake-time local y plus moveRange
 * times sin(Time.time × waveFactor); with the defaults it swings 3 units each way with a period of
 * about 3.14 s.
 */
using UnityEngine;

public class SimpleBounce : MonoBehaviour
{
    [SerializeField]
    private float waveFactor = 2f;

    [SerializeField]
    private float moveRange = 3f;

    private float currentWave = 0f;
    private float anchorY = 0f;
    private bool goingUp = true;

    private void Awake()
    {
        anchorY = transform.localPosition.y;
    }

    private void Update()
    {
        float wave = Mathf.Sin(Time.time * waveFactor);
        float newY = anchorY + wave * moveRange;
        KJMath.SetY(this, newY);
    }
}
