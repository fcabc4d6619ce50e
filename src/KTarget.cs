/*
 * Places shooting targets at fixed spacing along the terrain and keeps the standing ones in a
 * static list, which TargetOnPath, Hit and both resets use. Deploy works out a position from the
 * index and registers the target, and OnDeactivate takes it off the list again.
 */
using UnityEngine;
using System.Collections.Generic;

public class KTarget : KJCameraSubject {
    // Unit.ShiftIndexInt's spacing.
    const float kTargetSpacing = 500f;
    const float kHalfWidth = 25f;
    const float kHalfHeight = 50f;

    public static int hitIndex;
    static List<KTarget> activeTargets = new List<KTarget>();

    int index;

    protected override void Awake() {
        base.Awake();
        KJRender.SetSprite(GetComponentInChildren<tk2dSprite>(), "KTarget", "Game");
    }

    // Forgets the targets of a previous scene.
    public static void Reset() {
        activeTargets = new List<KTarget>();
        hitIndex = 0;
    }

    // Takes down the standing targets for a new game.
    public static void SoftReset() {
        // Walks from the end, so entries removed from activeTargets during the loop shift no
        // unvisited one.
        for (int i = activeTargets.Count - 1; i > -1; i--) {
            activeTargets[i].Deactivate();
        }
        hitIndex = 0;
    }

    public static KTarget TargetOnPath(Vector2 from, Vector2 to) {
        Vector2 halfSize = new Vector2(kHalfWidth, kHalfHeight);
        foreach (KTarget target in activeTargets) {
            if (Arrow.CrossesBox(from, to, target.V2Position, halfSize)) {
                return target;
            }
        }
        return null;
    }

    public void Deploy(int index) {
        this.index = index;
        // Index 2 with a firstRangeOffset of 100 gives x = 1100; y then puts the centre
        // kHalfHeight above the ground there.
        x = kTargetSpacing * index + GameScene.Singleton.firstRangeOffset;
        y = KJSingleton<TerrainManager>.Singleton.YPointForX(x) + kHalfHeight;
        activeTargets.Add(this);
        Project();
    }

    // The player advances to this target: it and those before it go down.
    public void Hit() {
        hitIndex = index;
        for (int i = activeTargets.Count - 1; i > -1; i--) {
            if (activeTargets[i].index <= hitIndex) {
                activeTargets[i].Deactivate();
            }
        }
    }

    protected override void OnDeactivate() {
        activeTargets.Remove(this);
        base.OnDeactivate();
    }
}
