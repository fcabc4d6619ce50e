using UnityEngine;

public class Aimer : MonoBehaviour {
    // A drag this long, as a share of the screen's height, is full power.
    const float kFullPowerDrag = 0.35f;
    /// <summary>
    /// Angles here run clockwise from up (x = sin, y = cos), while Unity's z rotation runs the
    /// other way, hence the negated factor.
    /// </summary>
    const float kRad2Euler = -Mathf.Rad2Deg;

    [SerializeField]
    AimerLine aimerLine;
    // The last shot's pull, shown faintly while aiming again.
    [SerializeField]
    AimerLine ghostLine;
    [SerializeField]
    Canvas canvas;

    bool isAiming;
    KJBarBase dragBar;

    /// <summary>
    /// On a 1000 px high screen full power is a 350 px drag, so 175 px gives 0.5; longer drags stay
    /// at 1.
    /// </summary>
    static float PowerForDrag(float distance) {
        return Mathf.Min(distance / (Screen.height * kFullPowerDrag), 1f);
    }

    public void Show(Vector2 point) {
        GameScene scene = GameScene.Singleton;
        scene.startPoint = point;
        isAiming = true;
        transform.localScale = Vector3.one;

        scene.DragBar.SetActive(true);
        dragBar = scene.DragBar.GetComponent<KJBarBase>();

        // This inverts PowerForDrag, so the ghost reaches as far back from the press point as the
        // last shot's pull.
        float ghostLength = scene.powerGhost * Screen.height * kFullPowerDrag;
        Vector2 ghostPoint = point - new Vector2(Mathf.Sin(scene.angleGhost), Mathf.Cos(scene.angleGhost)) * ghostLength;
        DrawLine(ghostLine, point, ghostPoint, scene.angleGhost);

        Aim(point);
    }

    // Aims from the press point to this point, slingshot-wise; returns the power.
    public float Aim(Vector2 point) {
        GameScene scene = GameScene.Singleton;
        scene.distanceLine = Vector2.Distance(scene.startPoint, point);
        scene.direction = KJMath.DirectionFromPosition(point, scene.startPoint);
        float power = PowerForDrag(scene.distanceLine);

        DrawLine(aimerLine, scene.startPoint, point, scene.direction);
        // dragBar is set only in Show, so Show must run before Aim.
        dragBar.SetValue(power, true);
        scene.player.doll.SetAim(scene.direction, power);
        return power;
    }

    void DrawLine(AimerLine line, Vector2 from, Vector2 to, float direction) {
        // Dividing by the scale factor turns screen pixels into canvas units.
        line.Set(Vector2.Distance(from, to) / canvas.scaleFactor);
        line.transform.eulerAngles = new Vector3(0, 0, direction * kRad2Euler);
        // Placed at the midpoint, the line spans from one point to the other.
        line.transform.position = Vector2.Lerp(from, to, 0.5f);
    }

    // Hidden by scale, so that the lines stay set up.
    public void Hide() {
        isAiming = false;
        transform.localScale = Vector3.zero;
        // Hide can run when no GameScene exists.
        if (GameScene.Singleton != null) {
            GameScene.Singleton.DragBar.SetActive(false);
        }
    }

    void Update() {
        if (isAiming) {
            // While aiming, the aim follows the pointer every frame.
            Aim(Input.mousePosition);
        }
    }
}
