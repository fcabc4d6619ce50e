/*
 * Puts a box sprite on GameScene's enemy: SetRangeBox takes the enemy as target, and each Project
 * copies its x and y before the base call.
 */
using UnityEngine;

public class RangeBox : KJCameraSubject {
    Unit target;

    protected override void Awake() {
        base.Awake();
        KJRender.SetSprite(GetComponentInChildren<tk2dSprite>(), "RangeBox", "Game");
    }

    public void SetRangeBox() {
        target = GameScene.Singleton.enemy;
        Project();
    }

    public void SetActiveRangeBox(bool isActive) {
        gameObject.SetActive(isActive);
    }

    // Stays on the enemy as it moves.
    public override void Project() {
        // Without a target, the last position stays.
        if (target != null) {
            x = target.x;
            y = target.y;
        }
        base.Project();
    }
}
