/*
 * Shows a particle as a UI GameObject whose position, image colour, scale and rotation follow the
 * base state after each Run. The object is active only between Deploy and Terminate.
 */
using UnityEngine;
using UnityEngine.UI;

public class KJUIParticle : KJParticle
{
    public GameObject gameObject;
    private RectTransform rectTransform;
    private Image image;

    public void SetGameObject(GameObject gameObject)
    {
        this.gameObject = gameObject;
        rectTransform = gameObject.GetComponent<RectTransform>();
        image = gameObject.GetComponent<Image>();
    }

    public override void Deploy(Vector3 position)
    {
        gameObject.SetActive(true);
        base.Deploy(position);
        // Running for zero time syncs the visuals, so the first frame does not show the object's
        // previous state.
        Run(0f);
    }

    public override void Terminate()
    {
        gameObject.SetActive(false);
        base.Terminate();
    }

    public void SetGraphic(Sprite sprite)
    {
        image.sprite = sprite;
    }

    /// <summary>
    /// Converts radians to degrees with the sign flipped on z; for example, π/2 becomes -90°.
    /// </summary>
    private static Vector3 VectorRad2Eul = new Vector3(0, 0, -Mathf.Rad2Deg);
    public override bool Run(float DeltaTime)
    {
        bool returnValue = base.Run(DeltaTime);
        gameObject.transform.localPosition = CalibratedPosition;
        image.color = currentColor;
        rectTransform.localScale = Vector3.one * scale;
        rectTransform.localEulerAngles = VectorRad2Eul * rotation;
        return returnValue;
    }


}
