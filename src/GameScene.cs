/*
 * Runs one match of a turn-based archery duel and owns the shared match state that the units and
 * the AI read through the static Singleton. Start wires input, terrain and particles, then Reset
 * builds a round: in secondary mode it places the player and a run of pooled targets, otherwise it
 * places one enemy on the terrain ahead. Play then cycles through OnArrowHitGround, which flips
 * isPlayerTurn and pans the camera, and OnSwitchDone, which either schedules the enemy's shot or
 * unlocks input. Advance scores a kill and moves on, and Lose shows the game-over popup whose Play
 * button leads to Regame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class GameScene : MonoBehaviour {
    [SerializeField]
    Aimer aimer;
    public GameObject menu;
    [SerializeField]
    Text scoreText;
    [SerializeField]
    Environment environment;

    [SerializeField]
    GameObject gameHolder;
    [SerializeField]
    GameObject tutorial;
    public GameObject rangeBoxEnemy;
    public GameObject rangeBoxPlayer;

    public GameObject DragBar;

    /// <summary>
    /// Assigned in Start before Reset runs, because the Reset calls into Unit read
    /// GameScene.Singleton (for example isStartGame and score).
    /// </summary>
    public static GameScene Singleton { get; private set; }

    [SerializeField]
    Impact impact;
    KJTweenManager tweenManager;

    public Unit player;
    public Unit enemy;
    /// <summary>
    /// Besides being shown, this raises the AI's hit chance (50 + score) and decides whether a
    /// freshly reset unit gets 10 or 2 opening forced misses.
    /// </summary>
    public int score = 0;

    /// <summary>
    /// In secondary mode this holds the x of the player's starting peak; ShiftIndexInt places
    /// target index n at 500 * n past it.
    /// </summary>
    public float firstRangeOffset = 0;
    /// <summary>
    /// Counts consecutive enemies killed with the player's first shot; Unit.Hit reports the
    /// achievement when it reaches exactly 3.
    /// </summary>
    public int consecKills = 0;
    /// <summary>
    /// Player shots at the current enemy; Unit.FireArrow increments it and SpawnEnemy clears it.
    /// </summary>
    public int shotsForTarget = 0;
    /// <summary>
    /// Set by the player's Speech event and cleared whenever the enemy fires, so it stays true only
    /// until the enemy shoots again.
    /// </summary>
    public bool nearMiss = false;
    /// <summary>
    /// When true, the AI never takes a deliberate miss.
    /// </summary>
    public bool isTestDie = false;
    public bool isPlayerTurn = true;
    /// <summary>
    /// True for the duration of Reset, so ShiftIndex plays no dash sound and OnTurnStart leaves the
    /// range box alone during setup.
    /// </summary>
    public bool isStartGame = true;
    public Vector2 startPoint = Vector2.zero;
    public float direction = 0;
    public float distanceLine = 0;
    Vector2 startPos, endPos;
    bool moveBack;

    // Switch turn
    Vector3 switchStartPosition;
    Vector3 switchEndPosition;

    // Spawn Target
    int maxTargetIndex;
    /// <summary>
    /// Index of the next target to spawn and how many lie ahead of player.index; SpawnTargets keeps
    /// the gap at kMaxTarget.
    /// </summary>
    int numTargets;
    const int kMaxTarget = 10;

    // AimGhost
    public float powerGhost;
    public float angleGhost;

    /// <summary>
    /// The order matters: tweenManager must exist before Reset calls Stop, and the terrain needs
    /// its environment before Reset generates it.
    /// </summary>
    void Start() {
        if (KJAchievementManager.Singleton.IsAuthenticated) {
            Social.ReportProgress("ACHIEVEMENT_ID_PLACEHOLDER", 100.0f, (bool success) => {
            });
        }
        KJCanary.PlayAmbience("AmbienceLoop", 5f);
        KJCanary.Singleton.ExInit();
        tweenManager = new KJTweenManager();
        KJSingleton<InputController>.Singleton.aimer = aimer;
        aimer.Hide();
        Singleton = this;

        KJSingleton<TerrainManager>.Singleton.Reset();
        KJSingleton<TerrainManager>.Singleton.Set(environment);

        KJ2dParticleSystem.Singleton.Start();
        KTarget.Reset();
        Reset();
    }

    public void Reset() {
        Debug.Log("Reset");
        isStartGame = true;
        // Drops any enemy shot still scheduled from the previous round so it cannot fire into the
        // new one.
        KJTime.Remove(enemy.AIAutoFire);
        isPlayerTurn = true;
        KJCamera.Singleton.Deploy();
        KJSingleton<TerrainManager>.Singleton.Generate();

        KJCamera.SetCameraTo(Vector2.zero);
        KJSingleton<KJPool>.Singleton.Deactivate<Arrow>();

        player.index = maxTargetIndex = 0;
        score = 0;
        consecKills = 0;
        nearMiss = false;
        scoreText.text = "Score: " + 0;

        tweenManager.Stop();
        impact.gameObject.SetActive(false);
        direction = 0;
        distanceLine = 0;
        startPoint = Vector2.zero;


        // The player jumps at once to the peak nearest x = 2880; because isStartGame is still
        // true, no dash sound plays.
        KTarget.SoftReset();
        player.ShiftIndex(2880, true);

        if (KJSingleton<Profile>.Singleton.IsSecondaryMode) {
            firstRangeOffset = player.xTarget;
            SpawnTargets();
        } else {
            SpawnEnemy();
            // SpawnEnemy snaps to the nearest key point, 1200 to 1999 units past the player, and
            // this line then moves the enemy onto the nearest peak.
            enemy.x = KJSingleton<TerrainManager>.Singleton.NearestPeakTo(enemy.x);
			
            SetRangeBox();
            SetActiveRangeBox(true);
        }

        // Both units are reset after score is zeroed, so the enemy's minShoot becomes 10 and its
        // first ten shots miss on purpose.
        enemy.Reset();
        player.Reset();
        isStartGame = false;
    }

    void Update() {
        if (Input.GetMouseButtonDown(0)) {
            KJSingleton<InputController>.Singleton.OnMouseDown();
        }

        if (Input.GetMouseButtonUp(0)) {
            KJSingleton<InputController>.Singleton.OnMouseUp();
        }
    }

    /// <summary>
    /// In secondary mode any arrow reaching the ground ends the run; otherwise the turn passes to
    /// the other side.
    /// </summary>
    public void OnArrowHitGround() {
        if (KJSingleton<Profile>.Singleton.IsSecondaryMode) {
            Lose();
        } else {
            isPlayerTurn = !isPlayerTurn;
            SwitchTurnTo(OnSwitchDone);
        }
    }

    public void DeployImpact(Unit unit) {
        impact.Deploy(unit.x, unit.y);
    }

    /// <summary>
    /// Reads isPlayerTurn to choose where the camera goes, so callers must flip it first. The
    /// camera pans from its current target over 0.5 s and then calls switchDelegate.
    /// </summary>
    void SwitchTurnTo(KJ.VoidDelegate switchDelegate) {

        switchStartPosition = KJCamera.Singleton.targetPosition;
        if (!isPlayerTurn) {
            switchEndPosition = enemy.CameraPosition;
        } else {
            switchEndPosition = player.CameraPosition;
        }
        KJTween.ValueTo(OnSwitchTween, 0.5f, switchDelegate, KJ.EaseType.InOut);
    }

    void OnSwitchTween(float progress) {
        Vector3 position = Vector3.Lerp(switchStartPosition, switchEndPosition, progress);
        KJCamera.MoveCameraTo(position, 0f);
    }

    /// <summary>
    /// The enemy's turn is automatic: AIAutoFire runs once after 0.35 s. The player's turn only
    /// unlocks input.
    /// </summary>
    void OnSwitchDone() {
        if (!isPlayerTurn) {
            KJTime.Add(enemy.AIAutoFire, 0.35f, 1);
        } else {
            KJSingleton<InputController>.Singleton.Unlock();
            player.OnTurnStart();
        }
    }

    void SpawnEnemy() {
        shotsForTarget = 0;
        enemy.Reset();
        enemy.x = KJSingleton<TerrainManager>.Singleton.NearestKeyTo(player.xTarget + Random.Range(1200, 2000));

        // Linking the rivals lets each unit aim at, and deploy arrows toward, the other.
        player.rival = enemy;
        enemy.rival = player;
    }

    /// <summary>
    /// Spawns targets until maxTargetIndex - player.index reaches 10. From index 0, slot 0 is
    /// skipped and targets 1 to 9 spawn. Later, with player.index at 4, the gap is 10 - 4 = 6, so
    /// targets 10 to 13 spawn and maxTargetIndex ends at 14.
    /// </summary>
    void SpawnTargets() {
        numTargets = maxTargetIndex - player.index;
        while (numTargets < kMaxTarget) {
            if (maxTargetIndex != 0) {
                SpawnTarget(maxTargetIndex);
            }
            maxTargetIndex++;
            numTargets = maxTargetIndex - player.index;
        }
    }

    void SpawnTarget(int index) {
        KTarget target = KJPool.GetNew<KTarget>();
        target.Deploy(index);
        Debug.Log("SpawnTarget " + index);
    }

    // AIMER
    public float TargetDistance {
        get {
            return Mathf.Abs(Singleton.enemy.x - Singleton.player.x);
        }
    }

    /// <summary>
    /// Signed: positive when the player stands higher than the enemy. AIAutoFire branches on its
    /// sign.
    /// </summary>
    public float TargetHeight {
        get {
            return Singleton.player.y - Singleton.enemy.y;
        }
    }

    public void ResetAimGhost() {
        powerGhost = 0;
        angleGhost = 0;
        distanceLine = 0;
    }

    public void GetScore() {
        score++;
        scoreText.text = "Score: " + score;
    }

    /// <summary>
    /// Scores at once, while OnAdvance waits for the 0.5 s camera pan. isPlayerTurn is not changed,
    /// so the pan goes to the player, who keeps the turn.
    /// </summary>
    public void Advance() {
        SwitchTurnTo(OnAdvance);
        GetScore();
    }

    void OnAdvance() {
        if (KJSingleton<Profile>.Singleton.IsSecondaryMode) {
            player.ShiftIndexInt(KTarget.hitIndex);
            SpawnTargets();
        } else {
            // The player's move target is 600 past the enemy, snapped to a peak. SpawnEnemy reads
            // that target right away, before the dash tween ends.
            player.ShiftIndex(enemy.x + 600);
            SpawnEnemy();
        }
    }

    public void Regame() {
        KJCanary.PlaySoundEffect("Positive");
        // When an ad can be shown, Reset is not called here. The popup closes on either path.
        if (KJSingleton<AdManager>.Singleton.IsAdsReady
            && UnityAdsHelper.CheckConnection) {
            ShowAds();
        } else {
            Reset();
        }

        ClosePopup();
    }

    public void ShowAds() {
        KJSingleton<AdManager>.Singleton.ShowAdsUnity();
    }

    public void Lose() {
        KJAchievementManager.Singleton.SaveScore(score);
        // A zero score is saved but skips the AceArcher report.
        if (score != 0) {
            KJAchievementManager.Singleton.AceArcher(score);
        }
        KJCanary.PlaySoundEffect("Victory");
        KJTemplatePopup.Deploy("Gameover", score.ToString(), "Play", Regame, string.Empty, null);
    }

    public void OnTapMenu() {
        // Input stays locked until ClosePopup, which is reached through Restart or Exit.
        KJSingleton<InputController>.Singleton.Lock();
        if (KJAchievementManager.Singleton.IsAuthenticated) {
            // Highscores and Achievements are offered only when signed in; otherwise their slots
            // get empty labels and null actions.
            PopupMenu.Deploy("Menu", string.Empty,
                "Highscores", HighScore,
                "Achievements", Achievement,
                "Restart", ResetOnPopup,
                "Exit", ExitToMenu);
        } else {
            PopupMenu.Deploy("Menu", string.Empty,
                string.Empty, null,
                string.Empty, null,
                "Restart", ResetOnPopup,
                "Exit", ExitToMenu);
        }
    }

    void ExitToMenu() {
        KJCanary.PlaySoundEffect("Positive");
        Debug.Log("ExitToMenu");
        // Pooled objects are deactivated before the scene fade starts.
        KJSingleton<KJPool>.Singleton.DeactivateAll();
        KJSingleton<KJCore>.Singleton.FadeToScene("Landing");
        ClosePopup();
    }

    void ClosePopup() {
        KJPopUp.Close();
        KJSingleton<InputController>.Singleton.Unlock();
    }

    void HighScore() {
        KJCanary.PlaySoundEffect("Positive");
        Debug.Log("HighScore");
        KJAchievementManager.Singleton.ShowScore();
    }

    void Achievement() {
        Debug.Log("Achievement");
        KJCanary.PlaySoundEffect("Positive");
        KJAchievementManager.Singleton.ShowAch();
    }

    void ResetOnPopup() {
        KJCanary.PlaySoundEffect("Positive");
        ClosePopup();
        // Restart reloads the Game scene rather than calling Reset in place.
        KJSingleton<KJCore>.Singleton.FadeToScene("Game");
    }

    public void DeploySmoke(float x, float y) {
        Smoke smoke = KJPool.GetNew<Smoke>();
        smoke.Deploy(x, y);
    }

    /// <summary>
    /// Both range-box helpers act only on the enemy's box; rangeBoxPlayer is not touched here.
    /// </summary>
    public void SetRangeBox() {
        rangeBoxEnemy.GetComponent<RangeBox>().SetRangeBox();
    }

    public void SetActiveRangeBox(bool isActive) {
        rangeBoxEnemy.GetComponent<RangeBox>().SetActiveRangeBox(isActive);
    }

    /// <summary>
    /// Reaction kinds queued on a Unit with AddEvent and played back by RunEvent.
    /// </summary>
    public enum Event {
        Speech,
        Dodge
    }

    public Tutorial TutorialClass {
        get {
            return tutorial.GetComponent<Tutorial>();
        }
    }
}
