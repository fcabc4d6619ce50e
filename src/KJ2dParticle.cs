/*
 * Mirrors a KJParticle's simulated state onto a tk2dSprite GameObject. Deploy activates the object
 * and runs a zero-length step so it shows at its start state at once, and Terminate hides it. Each
 * Run copies position, color, scale and rotation onto the transform and sprite. SetGameObject must
 * come first, since it caches the sprite.
 */
using UnityEngine;

public class KJ2dParticle : KJParticle {
    public GameObject gameObject;
    private tk2dSprite sprite;

    public void SetGameObject(GameObject gameObject) {
        this.gameObject = gameObject;
        sprite = gameObject.GetComponent<tk2dSprite>();
    }

    public override void Deploy(Vector3 position) {
        gameObject.SetActive(true);
        base.Deploy(position);
        Run(0f);
    }

    public override void Terminate() {
        gameObject.SetActive(false);
        base.Terminate();
    }

    public void SetGraphic(string name, string directory) {
        KJRender.SetSprite(sprite, name, directory);
    }

    /// <summary>
    /// The rotation is in radians, and multiplying by -Rad2Deg on z gives Unity degrees with the
    /// sign flipped, so π/2 becomes -90.
    /// </summary>
    private static Vector3 VectorRad2Eul = new Vector3(0, 0, -Mathf.Rad2Deg);
    public override bool Run(float DeltaTime) {
        bool returnValue = base.Run(DeltaTime);
        gameObject.transform.localPosition = CalibratedPosition;
        sprite.color = currentColor;
        gameObject.transform.localScale = Vector3.one * scale;
        gameObject.transform.localEulerAngles = VectorRad2Eul * rotation;
        return returnValue;
    }
}
