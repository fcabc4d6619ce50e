/*
 * Deploy places a puff and registers Puff with AddTimer; each call ages it by DeltaTime, lifts it
 * and updates scale and alpha until the half-second life ends.
 */
using UnityEngine;

public class Smoke : KJCameraSubject {
    const float kLifeTime = 0.5f;
    const float kRiseSpeed = 40f;
    const float kStartScale = 0.4f;
    const float kEndScale = 1.2f;

    tk2dSprite sprite;
    float time;

    protected override void Awake() {
        base.Awake();
        sprite = GetComponentInChildren<tk2dSprite>();
        KJRender.SetSprite(sprite, "Smoke", "Game");
    }

    public void Deploy(float x, float y) {
        this.x = x;
        this.y = y;
        time = 0;
        // Sets the start look first, so a reused puff begins small and opaque.
        SetLook(0);
        Project();
        AddTimer(Puff);
    }

    // Rises, grows and fades, then goes back to the pool.
    void Puff() {
        time += DeltaTime;
        // With DeltaTime 0.1, three calls give progress 0.6: scale 0.4 + 0.8 × 0.6 = 0.88 and
        // alpha 0.4.
        float progress = Mathf.Clamp01(time / kLifeTime);
        y += kRiseSpeed * DeltaTime;
        SetLook(progress);
        if (progress >= 1f) {
            Deactivate();
        }
    }

    void SetLook(float progress) {
        Scale = kStartScale + (kEndScale - kStartScale) * progress;
        Color color = sprite.color;
        color.a = 1f - progress;
        sprite.color = color;
    }
}
