/*
 * Shows a short impact burst at a point. Deploy activates the object, places it and then tweens
 * from 0 to 1 over 0.4 seconds with an ease-out. The tween grows the scale while fading the alpha,
 * and at the end the object is hidden again.
 */
using UnityEngine;

public class Impact : KJCameraSubject {
    const float kShowTime = 0.4f;
    const float kMaxScale = 1.5f;

    tk2dSprite sprite;
    KJTweenManager tweenManager;

    protected override void Awake() {
        base.Awake();
        tweenManager = new KJTweenManager();
        sprite = GetComponentInChildren<tk2dSprite>();
        KJRender.SetSprite(sprite, "Impact", "Game");
    }

    public void Deploy(float x, float y) {
        gameObject.SetActive(true);
        this.x = x;
        this.y = y;
        // Starting from progress 0 makes the burst's first frame zero-sized and fully opaque.
        OnImpactTween(0);
        Project();
        tweenManager.Run(KJTween.ValueTo(OnImpactTween, kShowTime, Hide, KJ.EaseType.Out));
    }

    // Bursts open and fades out.
    void OnImpactTween(float progress) {
        // For example, progress 0.5 gives a scale of 0.75 and an alpha of 0.5.
        Scale = kMaxScale * progress;
        Color color = sprite.color;
        color.a = 1f - progress;
        sprite.color = color;
    }

    void Hide() {
        gameObject.SetActive(false);
    }
}
