/*
 * Drives one archer, the player or the enemy, on generated terrain: firing pooled arrows at its
 * rival, moving between peaks, reacting to misses and playing its death. Every x write goes
 * through SetX, which keeps the unit's feet on the terrain, so the Move and MoveDodge tweens only
 * have to change x. AIAutoFire is the enemy's turn: it chooses an angle, applies forced or random
 * misses, turns a ballistic launch speed into a power value, then schedules AIFire. Hit and
 * RunEvent feed results back into GameScene, updating the kill streak, near-miss flag and score,
 * and passing control on through callbacks.
 */
using UnityEngine;
using System.Collections.Generic;

public class Unit : KJCameraSubject {
    public int index;
    const float kBodyHeight = 63f;
    const float kCameraOffset = 180f;

    public float xStart;
    public float xTarget;
    public Unit rival;
    /// <summary>
    /// Sign used for the camera lead in CameraPosition: the camera sits 180 units ahead in this
    /// direction.
    /// </summary>
    public int dir = 1;
    /// <summary>
    /// Number of shots the AI misses on purpose before it may aim to hit; Reset sets it.
    /// </summary>
    public int minShoot = 2;
    public int percenHit = 50;

    public GameObject UnitBubble;
    [HideInInspector]
    public Doll doll;
    /// <summary>
    /// Built on first use by ExplodeEmitter and reused for each later death.
    /// </summary>
    KJEmitter emitter;
    public Arrow lastArrow;
    GameScene.Event eventType = GameScene.Event.Dodge;
    List<GameScene.Event> eventList = new List<GameScene.Event>();
    KJTweenManager tweenManager;
    public bool isPlayer = true;

    float aiPower;
    float aiAngle;

    float currentY;
    /// <summary>
    /// The turn continuation stored by RunEvent; Speech's bubble sequence hands it to Callback.
    /// </summary>
    KJ.VoidDelegate callback;
    float currentX;

    Arrow arrow;
    bool isEventRun;
    float distanceDodge;
    float distanceTarget;

    void Awake() {
        doll = GetComponent<Doll>();

        // The speech bubble starts at zero scale until Speech grows it.
        UnitBubble.transform.localScale = Vector2.zero;
        tweenManager = new KJTweenManager();
    }

    // Actions
    public void FireArrow(float power, float angle) {
        KJCanary.PlaySoundEffect("BowRelease");
        Arrow arrow = KJPool.GetNew<Arrow>();
        if (isPlayer) {
            // Non-player arrows get a mirrored sprite (x scale -1). A player shot counts toward
            // shotsForTarget, and an enemy shot clears nearMiss.
            arrow.GetComponentInChildren<tk2dSprite>().transform.localScale = new Vector2(1f, 1f);
            GameScene.Singleton.shotsForTarget++;
        } else {
            arrow.GetComponentInChildren<tk2dSprite>().transform.localScale = new Vector2(-1f, 1f);
            GameScene.Singleton.nearMiss = false;
        }
        arrow.Deploy(rival, new Vector2(x, y), power, angle);
        lastArrow = arrow;
        doll.ReleaseArrow(true);
    }

    /// <summary>
    /// minShoot becomes 10 when score is 0 and 2 otherwise. SpawnEnemy runs after Advance has
    /// already raised the score, so later enemies get 2.
    /// </summary>
    public void Reset() {
        ClearEventList();
        lastArrow = null;
        minShoot = 2;
        if (GameScene.Singleton.score == 0) {
            minShoot = 10;
        }      
        tweenManager.Stop();
        OnTurnStart();
        if (!isPlayer) {
            doll.SwitchSkin();
        }
    }

    public void AIFire() {
        FireArrow(aiPower, aiAngle);
    }

    public void AIAutoFire() {
        OnTurnStart();
        float power = 0;
        float range = 0;
        float arrowSpeed = 400;
        float terrainHeight = 0;
        float initialVelocity = 0;
        float howTargetFar = 0;
        int angle;
        bool isShootOut = false;
        bool enemyParching = false;
        bool enemyOnHigh = false;
        enemyOnHigh = CheckHighTerrain();
        enemyParching = CheckEnemyTerrain();
        // Each point of score adds one to the value given to KJDice.Roll; at score 30 it passes
        // 80.
        percenHit = 50 + GameScene.Singleton.score;
        range = GameScene.Singleton.TargetDistance;
        terrainHeight = Mathf.Abs(GameScene.Singleton.TargetHeight);
        // int Random.Range excludes its upper bound, so this gives 20 to 74.
        angle = Random.Range(20, 75);
        isShootOut = false;
        // Each forced miss uses up one minShoot. After that, a failed roll also shoots out.
        if (minShoot > 0) {
            isShootOut = true;
            minShoot--;
        } else {
            if (KJDice.Roll(percenHit)) {
                if (lastArrow != null) {
                    // True when the previous arrow landed past the midpoint between the rival and
                    // this unit, on this unit's side. Such a shot gets a steep angle: 80 from high
                    // ground, otherwise 50 to 69.
                    if (lastArrow.x - rival.x > x - lastArrow.x) {

                        if (enemyOnHigh) {
                            angle = 80;
                        } else {
                            angle = Random.Range(50, 70);
                        }
                    }
                }
            } else {
                isShootOut = true;

                if (lastArrow != null) {
                    if (lastArrow.x - rival.x > x - lastArrow.x) {

                        if (enemyOnHigh) {
                            angle = 80;
                        } else {
                            angle = Random.Range(50, 70);
                        }
                    }
                }
            }
        }
        
        // On raised ground behind the unit, shallow angles are lifted (25 becomes 55, 40 becomes
        // 55). Otherwise any angle other than 80 is redrawn as 20 to 59, replacing an earlier
        // pick.
        if (enemyParching) {
            if (angle < 30) {
                angle += 30;
            } else if (angle < 45) {
                angle += 15;
            }
        } else {
            if (angle != 80) {
                angle = Random.Range(20, 60);
            }
        }

        if (GameScene.Singleton.isTestDie) {
            isShootOut = false;
        }
        
        // A negative TargetHeight means the rival is lower, so the drop is added. Example: range
        // 1500, angle 45, drop 100 gives sqrt(2) * sqrt(1600) / sqrt(400) ≈ 2.83.
        if (GameScene.Singleton.TargetHeight < 0) {
            initialVelocity = Mathf.Sqrt(2) * Mathf.Sqrt(range * Mathf.Tan(Mathf.Deg2Rad * angle)
                + terrainHeight) / Mathf.Sqrt(arrowSpeed);
        } else {
            // too shallow to rise that high: the angle that reaches it with the least power
            if (range * Mathf.Tan(Mathf.Deg2Rad * angle) <= terrainHeight) {
                // Example: range 1000, height 1000, angle 30. Since 577 <= 1000, atan2 gives 45°,
                // half of that truncates to 22, and the new angle is 67.
                angle = 45 + (int)(Mathf.Atan2(terrainHeight, range) * Mathf.Rad2Deg / 2);
            }
            initialVelocity = Mathf.Sqrt(2 * range * Mathf.Tan(Mathf.Deg2Rad * angle)
                - 2 * terrainHeight) / Mathf.Sqrt(arrowSpeed);
        }
        // Continuing the 45° example: 1500 / (0.707 * 2.83) ≈ 750, so power = (750 - 320) / 750 ≈
        // 0.57.
        howTargetFar = (range / (Mathf.Cos(Mathf.Deg2Rad * angle) * initialVelocity));

        power = (howTargetFar - 320) / 750;
        // A deliberate miss nudges the angle by a band-dependent amount. Power is scaled down when
        // the nudge crosses below 50 or 30, or ends above 45.
        if (isShootOut) {
            if (angle >= 65) {
                angle -= Random.Range(4, 10);
            } else if (angle >= 50) {
                angle += KJDice.Roll(50) ? Random.Range(5, 10) : -Random.Range(5, 10);
                if (angle < 50) {
                    power *= 0.85f;
                }
            } else if (angle >= 30) {
                angle += KJDice.Roll(50) ? Random.Range(10, 15) : -Random.Range(20, 25);
                if (angle < 30) {
                    power *= 0.7f;
                }
                if (angle > 45) {
                    power *= 0.8f;
                }
            } else {
                angle += KJDice.Roll(50) ? Random.Range(5, 7) : -Random.Range(5, 7);
            }
        }
        // Converts an angle measured from the horizontal into one measured from the vertical,
        // stored as negative radians; 30° becomes -1.047.
        angle = 90 - angle;
        aiPower = power;
        aiAngle = -Mathf.Deg2Rad * angle;
        doll.SetAim(-aiAngle, aiPower);
        // The aim pose is shown first and the arrow leaves 0.5 s later.
        KJTime.Add(AIFire, 0.5f, 1);
    }

    /// <summary>
    /// Samples the terrain at x, x-30, up to x-150 (six points). It is true if any point rises more
    /// than 150 above this unit's y.
    /// </summary>
    bool CheckHighTerrain() {
        float posY = 0;
        for(int range = 0, max = 150; range <= max; range += 30) {
            posY = KJSingleton<TerrainManager>.Singleton.YPointForX(x - range);
            if (posY > y + 75 * 2) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Like CheckHighTerrain but samples 11 points out to x-300, with a threshold of 50 above y.
    /// </summary>
    bool CheckEnemyTerrain() {
        float posY = 0;
        for (int range = 0, max = 300; range <= max; range += 30) {
            posY = KJSingleton<TerrainManager>.Singleton.YPointForX(x - range);
            if (posY > y + 50) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Each branch returns -b / 2a, either as the mean of two real roots or as the shared real
    /// part. With a of 0, double division gives an infinity or NaN.
    /// </summary>
    public double SolveQuadratic(double a, double b, double c) {
        double root1, root2, determinant, realPart, imaginaryPart;
        determinant = (b * b) - (4 * a * c);
        if (determinant > 0) {
            root1 = (-b + System.Math.Sqrt(determinant)) / (2 * a);
            root2 = (-b - System.Math.Sqrt(determinant)) / (2 * a);
            Debug.LogFormat("Two Real Solutions: {0,8:f4} or  {1,8:f4}", root1, root2);
            return (root1+root2)/2;
        } else if (determinant < 0) {
            determinant = -determinant;
            realPart = -b / (2 * a);
            imaginaryPart = System.Math.Sqrt(determinant) / (2 * a);
            Debug.LogFormat("Two Imaginary Solutions: {0,8:f4} + {1,8:f4} i or {2,8:f4} + {3,8:f4} i", realPart, imaginaryPart, realPart, imaginaryPart);
            return realPart;
        } else {
            realPart = (-b + System.Math.Sqrt(determinant)) / (2 * a);
            Debug.LogFormat("One Real Solution: {0,8:f4}", realPart);
            return realPart;
        }
    }

    public void ShiftIndexInt(int newIndex) {
        index = newIndex;
        // Example: index 3 with offset 2880 gives 4380, which ShiftIndex then snaps to a peak.
        float x = 500 * index + GameScene.Singleton.firstRangeOffset;
        ShiftIndex(x);
    }

    public void ShiftIndex(float newPositionX, bool instant = false) {
        if (!GameScene.Singleton.isStartGame) {
            KJCanary.PlaySoundEffect("Dash");
        }
        doll.PoseRun();
        // The destination is always a terrain peak, not the raw x passed in.
        xTarget = KJSingleton<TerrainManager>.Singleton.NearestPeakTo(newPositionX);
        xStart = x;
        if (instant) {
            x = xTarget;
            KJCamera.SetCameraTo(CameraPosition);
            OnMoveDone();
        } else {
            // Smoke is registered with KJTime and removed in OnMoveDone. The instant path never
            // adds it.
            KJTime.Add(SpawnSmoke, 0.05f, 0);
            float time = 0;
            float distance = Mathf.Abs(xTarget - xStart);
            float speed = 1200f;
            
            // Dashes at 1200 units per second, so 600 units take 0.5 s. Gaps under 10 units finish
            // at once.
            time = distance / speed;
            if (distance < 10f) {
                OnMoveDone();
            } else {
                tweenManager.Run(KJTween.ValueTo(Move, time, OnMoveDone, KJ.EaseType.Linear));
            }
        }
    }

    void SpawnSmoke() {
        float posX = x - 20;
        float posY = y - 40;
        Vector2 random = Random.insideUnitCircle * 20;
        posX += random.x * 2;
        posY += random.y;
        GameScene.Singleton.DeploySmoke(posX, posY);
    }

    /// <summary>
    /// Rises 125 units over 125 / 250 = 0.5 s, then DownDie drops 300 over 0.5 s. After the drop
    /// the player triggers Lose and the enemy explodes a second time through Die.
    /// </summary>
    public void AnimeDie() {
        Die();

        float time = 0;
        float speed = 250f;
        time = 125 / speed;

        currentY = y;
        tweenManager.Run(KJTween.ValueTo(RunUpDie, time, DownDie, KJ.EaseType.BounceOut));
    }

    void RunUpDie(float progress) {
        y = currentY + (currentY + 125 - currentY) * progress;
        KJCamera.MoveCameraTo(CameraPosition);
    }

    void DownDie() {
        float time = 0;
        float speed = 600f;
        time = 300 / speed;

        KJ.VoidDelegate callback = null;
        if (isPlayer) {
            callback = GameScene.Singleton.Lose;
        } else {
            callback = Die;
        }

        currentY = y;
        tweenManager.Run(KJTween.ValueTo(RunDownDie, time, callback, KJ.EaseType.ElasticIn));
    }

    void RunDownDie(float progress) {
        y = currentY - (currentY + 300 - currentY) * progress;
        KJCamera.MoveCameraTo(CameraPosition);
    }

    // Events
    public void Hit() {
        KJCanary.PlaySoundEffect("ArrowHitFlesh");

        if (isPlayer) {
            // Clearing the stored callback stops a speech bubble that is still running from
            // resuming the turn after death.
            callback = null;
            KJCanary.PlaySoundEffect("PlayerDie");
            KJSingleton<AdManager>.Singleton.playCount++;
            Debug.Log(KJSingleton<AdManager>.Singleton.playCount);
            AnimeDie();

        } else {
            KJCanary.PlaySoundEffect("EnemyDie");
            // Only a kill with the player's first shot extends the streak; a kill taking any other
            // number of shots resets it to 0.
            if (GameScene.Singleton.shotsForTarget == 1) {
                GameScene.Singleton.consecKills++;
                if (GameScene.Singleton.consecKills == 3) {
                    KJAchievementManager.Singleton.ConsecKills();
                }
            } else {
                GameScene.Singleton.consecKills = 0;
            }
            if (GameScene.Singleton.nearMiss) {
                KJAchievementManager.Singleton.NearMiss();
            }
            doll.PoseDie();
            AnimeDie();
            GameScene.Singleton.ResetAimGhost();
            // Clearing the aim ghost and advancing 0.5 s later moves the player and brings in the
            // next enemy or targets.
            KJTime.Add(GameScene.Singleton.Advance, 0.5f, 1);
        }
    }

    public void AddEvent(GameScene.Event e) {
        eventList.Add(e);
    }

    public void ClearEventList() {
        if (eventList != null) {
            eventList.Clear();
        }
    }

    public void RunEvent(KJ.VoidDelegate callback, GameObject arrow, bool isEventRun = false) {
        // With nothing queued, the turn continues immediately. Otherwise the callback is held and
        // resumed through Speech.
        if (eventList.Count == 0) {
            callback();
            return;
        }
        this.callback = callback;
        this.arrow = arrow.GetComponent<Arrow>();
        this.isEventRun = isEventRun;
        // Random.Range(1, 10) gives 1 to 9, so the dodge covers 110 to 190 units.
        distanceDodge = 100 + (Random.Range(1, 10) * 10);
        distanceTarget = GameScene.Singleton.TargetDistance;
        // The HashSet makes each event kind run once, even if it was queued several times.
        HashSet<GameScene.Event> newList = new HashSet<GameScene.Event>(eventList);
        if (isPlayer) {
            KJCanary.PlaySoundEffect("PlayerMiss");
        } else {
            KJCanary.PlaySoundEffect("EnemyMiss");
        }
        foreach (GameScene.Event ev in newList) {
            switch (ev) {
                case GameScene.Event.Speech:
                    Speech();
                    break;
                case GameScene.Event.Dodge:
                    Dodge();
                    break;
            }
        }
        ClearEventList();
    }

    void TestDodge() {
        distanceDodge = 100 + (Random.Range(1, 10) * 10);
        Dodge();
    }

    /// <summary>
    /// Moves at 70 units per second, so a 150-unit dodge takes about 2.1 s. Its tween has no
    /// completion callback.
    /// </summary>
    void Dodge() {
        float time = 0;
        float speed = 70f;
        time = distanceDodge / speed;
        currentX = x;
        tweenManager.Run(KJTween.ValueTo(MoveDodge, time, null, KJ.EaseType.InOut));
    }

    void MoveDodge(float progress) {
        if (arrow == null) {
            x = currentX + (currentX + distanceDodge - currentX) * progress;
            return;
        } else {
            // Steps away from an arrow that has passed beyond currentX. Otherwise the direction
            // depends on the rival's distance: toward lower x beyond 2500, toward higher x at 2500
            // or less.
            if (arrow.x > currentX) {
                x = currentX - (currentX + distanceDodge - currentX) * progress;
            } else {
                if (distanceTarget > 2500) {
                    x = currentX - (currentX + distanceDodge - currentX) * progress;
                } else {
                    x = currentX + (currentX + distanceDodge - currentX) * progress;
                }
            }
        }
        KJCamera.MoveCameraTo(CameraPosition);
    }

    void Speech() {

        if (isPlayer) {
            GameScene.Singleton.nearMiss = true;
        }
        // The bubble grows over 0.35 s, then SpeechIn shrinks it over 0.35 s, then Callback runs.
        KJTween.ScaleTo(UnitBubble, 1, 0.35f, SpeechIn, KJ.EaseType.BackOut);
    }

    void SpeechIn() {
        KJTween.ScaleTo(UnitBubble, 0, 0.35f, Callback, KJ.EaseType.BackIn);
    }

    void Callback() {
        if (callback != null) {
            if (isPlayer) {
                // The stored callback runs after 0.3 s for the player and 0.75 s for the enemy.
                KJTime.Add(callback, 0.3f, 1);
            } else {
                KJTime.Add(callback, 0.75f, 1);
            }
        }
    }

    public void OnTurnStart() {
        doll.PoseAim();
        doll.SetArrow();
        // Skipped during setup. After that, the range box shows on the player's turn and hides on
        // the enemy's.
        if (!GameScene.Singleton.isStartGame) {
            if (isPlayer) {
                GameScene.Singleton.SetActiveRangeBox(true);
            } else {
                GameScene.Singleton.SetActiveRangeBox(false);
            }
        }
    }

    // Collapse
    void Die() {
        ExplodeEmitter();
        GameScene.Singleton.DeployImpact(this);
        doll.PoseDie();
    }

    void ExplodeEmitter() {
        if (emitter == null) {
            Debug.Log("Explode");
            KJEmitterData data = new KJEmitterData();
            data.SetSize(1f, 0);
            data.SetColor(new Color(1f, 0.15f, 0f, 1), new Color(1f, 0f, 0f, 1));
            data.SetGraphic(KJParticleGraphic.Type.Star);
            data.SetDecay(0.3f, 1.2f);

            data.SetRotation(KJEmitterData.RotationType.Random);
            data.SetRadius(2f);
            data.SetBurstData(100, 0.3f, 1f, 1f);
            data.SetPower(500, 1800);
            data.SetDecceleration(0.9f, 1f);
            data.SetDirection(0, Mathf.Deg2Rad * 360f);

            emitter = new KJEmitter();
            emitter.Initialize(KJ2dParticleSystem.Singleton);
            emitter.SetEmitterData(data);
        }
        emitter.position = new Vector2(x, y);
        // Moves the shared emitter to the unit and bursts 70 particles.
        emitter.Explode(70);
    }

    void Move(float progress) {
        x = xStart + (xTarget - xStart) * progress;
        KJCamera.MoveCameraTo(CameraPosition);
    }

    void OnMoveDone() {
        KJSingleton<InputController>.Singleton.Unlock();
        KJCamera.MoveCameraTo(CameraPosition);
        doll.PoseAim();
        OnTurnStart();
        KJTime.Remove(SpawnSmoke);
    }

    public Vector2 CameraPosition {
        get {
            float x = this.x + kCameraOffset * dir;
            // The camera follows only 30% of the terrain height (terrain at 200 gives y 60), which
            // damps vertical panning.
            float y = KJSingleton<TerrainManager>.Singleton.YPointForX(this.x) * 0.3f;
            return new Vector2(x, y);
        }
    }

    protected override void SetX(float value) {
        base.SetX(value);
        // Every x change puts y back at terrain height plus 63, so horizontal tweens keep the unit
        // grounded.
        y = KJSingleton<TerrainManager>.Singleton.YPointForX(x) + kBodyHeight;
    }
}
