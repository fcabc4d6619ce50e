/*
 * Flies an arrow from a shot's position, power and angle along a parabola under constant gravity,
 * while the camera follows it. Each frame it tests the path since the last frame against the
 * rival's body box or, in the secondary mode, against the targets. If the path crosses nothing and
 * reaches the ground, it lands there: it tells the scene directly, or through the rival after the
 * rival reacts to a near miss. Stop ends the flight timer and the camera follow only once, however
 * many exits reach it.
 */
using UnityEngine;

public class Arrow : KJCameraSubject {
    const float kBaseSpeed = 320f;
    const float kPowerSpeed = 750f;
    const float kGravity = 400f;
    // A unit's body around its position (Unit stands kBodyHeight above the ground).
    const float kBodyHalfWidth = 30f;
    const float kBodyHalfHeight = 63f;
    // Landing closer than this to the rival is a near miss.
    const float kNearMissDistance = 200f;

    Unit rival;
    tk2dSprite sprite;
    Vector2 startPosition;
    Vector2 startVelocity;
    float flightTime;
    bool isFlying;

    protected override void Awake() {
        base.Awake();
        sprite = GetComponentInChildren<tk2dSprite>();
        KJRender.SetSprite(sprite, "Arrow", "Game");
    }

    public void Deploy(Unit rival, Vector2 position, float power, float angle) {
        // In the secondary mode the arrow is shot at the targets, not at a rival.
        this.rival = KJSingleton<Profile>.Singleton.IsSecondaryMode ? null : rival;

        // The speed grows linearly with power, from 320 at power 0 to 1070 at power 1.
        float speed = kBaseSpeed + kPowerSpeed * power;
        startPosition = position;
        // The angle is measured from straight up, with x taken from sin and y from cos: 0 shoots
        // vertically and π/2 shoots level along +x.
        startVelocity = new Vector2(Mathf.Sin(angle) * speed, Mathf.Cos(angle) * speed);
        flightTime = 0;

        V2Position = position;
        TurnTo(startVelocity);
        Project();

        isFlying = true;
        AddTimer(Fly);
        KJCamera.StartFollow(this);
    }

    void Fly() {
        // The previous position is kept so that hits and landings are tested along the segment
        // flown this frame.
        Vector2 previous = V2Position;
        flightTime += DeltaTime;

        Vector2 velocity = startVelocity;
        velocity.y -= kGravity * flightTime;
        // The position comes from the closed form p = p0 + v0·t − ½·g·t² rather than from stepping
        // the velocity, so the path does not drift with frame length.
        Vector2 current = startPosition + startVelocity * flightTime;
        current.y -= 0.5f * kGravity * flightTime * flightTime;

        V2Position = current;
        TurnTo(velocity);

        if (rival != null) {
            Vector2 body = new Vector2(rival.x, rival.y);
            if (CrossesBox(previous, current, body, new Vector2(kBodyHalfWidth, kBodyHalfHeight))) {
                HitRival();
                return;
            }
        } else if (KJSingleton<Profile>.Singleton.IsSecondaryMode) {
            KTarget target = KTarget.TargetOnPath(previous, current);
            if (target != null) {
                HitTarget(target);
                return;
            }
        }

        float heightAboveGround = current.y - GroundY(current.x);
        // Suppose the previous height was 10 and the current one is -30. Then progress is 10 / (10
        // + 30) = 0.25, and the arrow is set a quarter of the way along the segment and snapped
        // onto the ground. If the previous point was already at or below the ground, the current
        // point is used.
        if (heightAboveGround <= 0) {
            float previousHeight = previous.y - GroundY(previous.x);
            float progress = previousHeight > 0 ? previousHeight / (previousHeight - heightAboveGround) : 1f;
            Vector2 landing = Vector2.Lerp(previous, current, progress);
            landing.y = GroundY(landing.x);
            V2Position = landing;
            Land();
        }
    }

    void HitRival() {
        Stop();
        rival.Hit();
        Deactivate();
    }

    void HitTarget(KTarget target) {
        Stop();
        target.Hit();
        GameScene.Singleton.Advance();
        Deactivate();
    }

    // Sticks in the ground where it fell.
    void Land() {
        Stop();
        Project();

        if (rival == null) {
            GameScene.Singleton.OnArrowHitGround();
            return;
        }

        // A landing within 200 units of the rival along x, on either side, queues a dodge and a
        // speech on the rival before its events run.
        if (Mathf.Abs(x - rival.x) < kNearMissDistance) {
            rival.AddEvent(GameScene.Event.Dodge);
            rival.AddEvent(GameScene.Event.Speech);
        }
        // The scene's OnArrowHitGround is passed to the rival's RunEvent, so it is called from
        // there, not straight away as in the secondary mode.
        rival.RunEvent(GameScene.Singleton.OnArrowHitGround, gameObject);
    }

    void Stop() {
        // isFlying guards the step, so a hit followed by OnDeactivate removes the timer and ends
        // the follow only once.
        if (isFlying) {
            isFlying = false;
            RemoveTimerOrFlash(Fly);
            KJCamera.EndFollow();
        }
    }

    protected override void OnDeactivate() {
        Stop();
        base.OnDeactivate();
    }

    // The sprite points along x, backwards when Unit flips it.
    void TurnTo(Vector2 velocity) {
        // If the sprite points along +x, its rotation is the velocity angle minus π/2; if its x
        // scale is negative, the rotation is that angle plus π/2.
        float spriteDirection = sprite.transform.localScale.x < 0 ? -Mathf.PI * 0.5f : Mathf.PI * 0.5f;
        RotationByRadians = Mathf.Atan2(velocity.x, velocity.y) - spriteDirection;
    }

    float GroundY(float xPoint) {
        // Negative x is clamped to 0, so the ground height left of the origin is the height at x =
        // 0.
        return KJSingleton<TerrainManager>.Singleton.YPointForX(Mathf.Max(xPoint, 0));
    }

    // Whether the path from one point to the next passes through the box.
    public static bool CrossesBox(Vector2 from, Vector2 to, Vector2 center, Vector2 halfSize) {
        // This is a slab test. Each axis narrows the span [enter, exit] of the segment's 0..1
        // parameter that lies inside the box, and the path crosses the box only if that span is
        // still non-empty after both axes.
        float enter = 0;
        float exit = 1;
        return ClipAxis(from.x, to.x - from.x, center.x - halfSize.x, center.x + halfSize.x, ref enter, ref exit)
            && ClipAxis(from.y, to.y - from.y, center.y - halfSize.y, center.y + halfSize.y, ref enter, ref exit);
    }

    static bool ClipAxis(float start, float delta, float min, float max, ref float enter, ref float exit) {
        // A segment nearly parallel to this axis never enters or leaves the slab, so it counts
        // only if its start already lies between min and max.
        if (Mathf.Abs(delta) < 0.0001f) {
            return start >= min && start <= max;
        }
        float t0 = (min - start) / delta;
        float t1 = (max - start) / delta;
        if (t0 > t1) {
            float swap = t0;
            t0 = t1;
            t1 = swap;
        }
        enter = Mathf.Max(enter, t0);
        exit = Mathf.Min(exit, t1);
        return enter <= exit;
    }
}
