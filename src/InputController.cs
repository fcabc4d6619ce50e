/*
 * Turns a press and release into a shot. A press starts aiming only on the player's turn while
 * input is unlocked. The release reads the power from the aimer and fires the player's arrow, then
 * locks input until Unlock is called.
 */
using UnityEngine;

public class InputController : KJSingleton<InputController> {
    // A shorter drag is let go without a shot.
    const float kMinDrag = 20f;

    public Aimer aimer;

    bool isLocked;
    bool isAiming;

    public void Lock() {
        isLocked = true;
        // Locking in the middle of a drag cancels the aim and hides the aimer.
        if (isAiming) {
            isAiming = false;
            aimer.Hide();
        }
    }

    public void Unlock() {
        isLocked = false;
    }

    public void OnMouseDown() {
        GameScene scene = GameScene.Singleton;
        if (isLocked || isAiming || !scene.isPlayerTurn) {
            return;
        }
        if (!KJSingleton<Profile>.Singleton.IsTutorialDone) {
            scene.TutorialClass.Stop();
        }
        isAiming = true;
        aimer.Show(Input.mousePosition);
    }

    public void OnMouseUp() {
        if (!isAiming) {
            return;
        }
        isAiming = false;

        GameScene scene = GameScene.Singleton;
        // The power is read before Hide, while the aimer still holds the drag.
        float power = aimer.Aim(Input.mousePosition);
        aimer.Hide();
        // A drag shorter than 20 returns without locking input, so the player can aim again at
        // once.
        if (scene.distanceLine < kMinDrag) {
            return;
        }

        scene.powerGhost = power;
        scene.angleGhost = scene.direction;
        Lock();
        scene.player.FireArrow(power, scene.direction);
    }
}
