/*
 * Plays the archery duel through simulated mouse drags and clicks, then checks units, arrows,
 * score, pop-ups, menus, the target mode, the tutorial flag, ads and what reaches the social
 * platform. Drag turns a power and an angle into a press, pull and release; ShootAt and
 * PowerToLand choose those values from the same flight model that LandingX steps through, with
 * speed 320 + 750 power and gravity 400, against the terrain singleton's height function. Until,
 * PlayerTurn and Seconds wait on game state, Part finds named children of a unit, and Buttons,
 * Label and Targets read pop-ups and the target pool. Installing the recording Platform as
 * Social.Active lets a test read the scores, achievements and UI calls reported.
 */
using System.Collections.Generic;
using System.Linq;
using KJUtil;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Xunit;

/// <summary>The archery duel, from the Game scene, played with the mouse as a player does.</summary>
public class GameTests : EngineTest
{
    /// <summary>
    /// Angles count from straight up, since sin gives the horizontal part: Elevation is 45 degrees
    /// and Steep, at 30 degrees from vertical, is the steeper of the two.
    /// </summary>
    private const float Elevation = Mathf.PI / 4f, Steep = Mathf.PI / 6f;

    // A signed-in platform that records what the game reports.
    private class Platform : ISocialPlatform, ILocalUser
    {
        /// <summary>
        /// Each report is kept as text, "score N" for scores and "id progress" for achievements, so
        /// the tests compare plain strings.
        /// </summary>
        public readonly List<string> reports = new List<string>();
        public ILocalUser localUser { get { return this; } }
        public bool authenticated { get { return true; } }
        /// <summary>
        /// Sign-in succeeds at once, which makes the game see a signed-in user.
        /// </summary>
        public void Authenticate(System.Action<bool> callback) { callback(true); }
        public void ReportScore(long score, string board, System.Action<bool> callback) { reports.Add("score " + score); callback(true); }
        public void ReportProgress(string id, double progress, System.Action<bool> callback) { reports.Add(id + " " + progress); callback(true); }
        public void ShowAchievementsUI() { reports.Add("achievements UI"); }
        public void ShowLeaderboardUI() { reports.Add("leaderboard UI"); }
    }

    /// <summary>
    /// Loads the Game scene and lets two frames pass before reading the scene singleton.
    /// </summary>
    private static GameScene Game()
    {
        Engine.LoadScene("Game");
        Frames(2);
        return GameScene.Singleton;
    }

    private static TerrainManager Ground { get { return KJSingleton<TerrainManager>.Singleton; } }

    // The slingshot: press, pull back against the shot's direction (full power is 0.35 of the screen's height), release.
    private static void Drag(float power, float angle)
    {
        // The press is fixed at (960, 540); the release is pulled back opposite the shot's
        // direction, so on a 1000-pixel-high screen power 0.2 at any angle is a 70-pixel pull.
        Vector2 press = new Vector2(960f, 540f);
        Vector2 release = press - new Vector2(Mathf.Sin(angle), Mathf.Cos(angle)) * power * Screen.height * 0.35f;
        Engine.SetMouse(press.x, press.y, true);
        Frames(1);
        Engine.SetMouse(release.x, release.y, true);
        // The pointer is held at the release point for two frames before letting go.
        Frames(2);
        Engine.SetMouse(release.x, release.y, false);
        Frames(1);
    }

    // Shoots through the point: at 45 degrees, or steeper by 5 degrees until the flight (320 + 750 power px/s,
    // gravity 400) clears the ground on the way.
    private static void ShootAt(Unit shooter, float x, float y)
    {
        // Each pass tries the angle 5 degrees (pi/36) steeper, stopping before 0.2 rad from
        // vertical.
        for(float angle = Elevation; angle > 0.2f; angle -= Mathf.PI / 36f)
        {
            // Flight is x = sin(a) v t and y = cos(a) v t - 200 t squared; putting in v t = range
            // / sin(a) gives 200 t squared = range / tan(a) - dy, so t is the root of that over
            // 200.
            float range = x - shooter.x, time = Mathf.Sqrt((range / Mathf.Tan(angle) - (y - shooter.y)) / 200f);
            // From the time, the needed speed is range / (sin(a) t), and power undoes speed = 320
            // + 750 power; a negative root gives NaN, which fails the check below.
            float power = (range / (Mathf.Sin(angle) * time) - 320f) / 750f;
            // A power above 1 cannot be dragged, and a flight that lands before x would hit the
            // ground instead of the point.
            if(power <= 1f && LandingX(shooter, power, angle) > x)
            {
                Drag(power, angle);
                return;
            }
        }
        Assert.Fail("no clear shot");
    }

    // Where that flight first meets the ground.
    private static float LandingX(Unit shooter, float power, float angle)
    {
        // Steps time from 0.05 s, so the shooter's own spot is not taken as the landing, and
        // advances 0.0005 s at a time until the arrow reaches the ground height at its x.
        float speed = 320f + 750f * power;
        for(float t = 0.05f; ; t += 0.0005f)
        {
            float x = shooter.x + Mathf.Sin(angle) * speed * t, y = shooter.y + Mathf.Cos(angle) * speed * t - 200f * t * t;
            if(y <= Ground.YPointForX(x))
                return x;
        }
    }

    private static float PowerToLand(Unit shooter, float x, float angle)
    {
        // Bisects power on the assumption that farther landings need more power; 30 halvings
        // narrow the range 0 to 1 to about one part in a billion.
        float low = 0f, high = 1f;
        for(int i = 0; i < 30; i++)
        {
            if(LandingX(shooter, (low + high) / 2f, angle) < x)
                low = (low + high) / 2f;
            else
                high = (low + high) / 2f;
        }
        return (low + high) / 2f;
    }

    private static void Until(System.Func<bool> done, float maxSeconds = 15f)
    {
        // Allows sixty frames for each second of budget and stops early once done holds; it never
        // fails on its own, so the asserts that follow catch a timeout.
        for(int i = 0; i < maxSeconds * 60f && !done(); i++)
            Frames(1);
    }

    private static GameObject Part(Unit unit, string name)
    {
        // The true argument includes inactive children, so poses that are switched off are still
        // found; First throws when no child has the name.
        return unit.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;
    }

    // Waits for the player's turn: arrow nocked again, and any dodge or run over.
    private static void PlayerTurn(GameScene game)
    {
        // Waits up to 20 s for the turn and the nocked arrow, then 1.5 s more.
        Until(() => game.isPlayerTurn && Part(game.player, "NockedArrow").activeInHierarchy, 20f);
        Seconds(1.5f);
    }

    private static void Click(GameObject button)
    {
        Vector3 p = button.transform.position;
        Engine.SetMouse(p.x, p.y, true);
        Frames(1);
        Engine.SetMouse(p.x, p.y, false);
        Frames(1);
    }

    private static KJMenuButton[] Buttons(KJPopUpContent popup)
    {
        return popup.GetComponentsInChildren<KJMenuButton>(true);
    }

    private static string Label(KJMenuButton button)
    {
        // An inactive button reads "-", so the expected label lists show which buttons are hidden.
        return button.gameObject.activeSelf ? button.GetComponentInChildren<Text>().text : "-";
    }

    private static KTarget[] Targets()
    {
        // Ordered by x, so index 0 is the nearest target.
        return GameObject.Find("KTarget Pool").GetComponentsInChildren<KTarget>().OrderBy(t => t.x).ToArray();
    }

    private static int Count(string line)
    {
        // Counts log lines that equal the text exactly.
        return Engine.Log.Count(l => l == line);
    }

    [Fact]
    public void DuelHitScoresAndAdvancesAMissPassesTheTurnTheEnemyKillsThePlayerAndPlayResets()
    {
        GameScene game = Game();
        Unit player = game.player, enemy = game.enemy;
        RangeBox rangeBox = game.rangeBoxEnemy.GetComponent<RangeBox>();
        Text score = GameObject.Find("Score").GetComponent<Text>();
        // The player starts on the peak nearest x 2880, standing 63 above the ground there.
        Assert.Equal(Ground.NearestPeakTo(2880f), player.x);
        Assert.Equal(Ground.YPointForX(player.x) + 63f, player.y);
        Assert.Equal(Ground.NearestPeakTo(enemy.x), enemy.x);
        // Neither unit's ground is lower than the ground 16 either side of it, so each stands on a
        // local top.
        foreach(float x in new[] { player.x, enemy.x })
            Assert.True(Ground.YPointForX(x - 16f) <= Ground.YPointForX(x) && Ground.YPointForX(x + 16f) <= Ground.YPointForX(x));
        Assert.InRange(enemy.x - player.x, 1200f - 300f, 2000f + 300f); // 1200 to 2000, then onto the nearest peak
        Assert.Equal(new Vector2(enemy.x, enemy.y), rangeBox.V2Position);
        Assert.True(rangeBox.gameObject.activeSelf);
        Assert.Equal("Score: 0", score.text);

        float oldEnemy = enemy.x;
        // A hit raises the score to 1, shows it in the Score text and switches the enemy to its
        // death pose.
        ShootAt(player, enemy.x, enemy.y);
        Assert.NotNull(player.lastArrow);
        Until(() => game.score == 1);
        Assert.Equal("Score: 1", score.text);
        Assert.True(Part(enemy, "PoseDie").activeSelf);
        PlayerTurn(game);
        // After a kill the player moves to the peak nearest the dead enemy's x plus 600, and the
        // range box follows the new enemy.
        Assert.Equal(Ground.NearestPeakTo(oldEnemy + 600f), player.x);
        Assert.InRange(enemy.x - player.x, 900f, 2300f);
        Assert.Equal(new Vector2(enemy.x, enemy.y), rangeBox.V2Position);
        Assert.True(Part(enemy, "PoseAim").activeSelf);

        // A 0.2 power shot at 45 degrees lands short, between the player and 200 before the enemy,
        // and passes the turn without scoring.
        Drag(0.2f, Elevation);
        Until(() => !game.isPlayerTurn);
        Assert.InRange(player.lastArrow.x, player.x, enemy.x - 200f);
        Assert.Equal(1, game.score);
        Until(() => enemy.lastArrow != null);
        // Once the enemy has fired, the range box is hidden.
        Assert.False(rangeBox.gameObject.activeSelf);

        game.isTestDie = true; // the AI's switch: its next shot does not miss on purpose
        PlayerTurn(game);
        Drag(0.2f, Elevation);
        KJTemplatePopup popup = null;
        Until(() => (popup = Object.FindObjectOfType<KJTemplatePopup>()) != null, 20f);
        Assert.True(Part(player, "PoseDie").activeSelf);
        // The death counts one play for the ad manager, and the pop-up shows "Gameover", the score
        // 1 and a single visible Play button.
        Assert.Equal(1, KJSingleton<AdManager>.Singleton.playCount);
        Seconds(0.5f);
        Assert.Equal(new[] { "Gameover", "1", "Play" }, popup.GetComponentsInChildren<Text>().Select(t => t.text));
        Assert.Equal(new[] { "Play", "-" }, Buttons(popup).Select(Label));

        // Play resets the game in place: the same Score text reads 0, it is the player's turn and
        // the player is back on the starting peak.
        Click(Buttons(popup)[0].gameObject);
        Seconds(0.5f);
        Assert.Equal(2, Count("Reset"));
        // A destroyed Unity object compares as false, so this checks that the pop-up has been
        // destroyed.
        Assert.False(popup);
        Assert.Equal("Score: 0", score.text);
        Assert.True(game.isPlayerTurn);
        Assert.Equal(Ground.NearestPeakTo(2880f), player.x);
        // The reset player can shoot again, so input is open.
        ShootAt(player, player.x + 500f, player.y);
        Assert.NotNull(player.lastArrow);

        player.y = enemy.y + 10f * game.TargetDistance; // too high for any of the AI's usual angles
        enemy.AIAutoFire();
        // The nocked arrow's position must come out as a number, not NaN, when the AI is given a
        // target above its usual reach.
        Assert.False(float.IsNaN(Part(enemy, "NockedArrow").transform.localPosition.x));
    }

    [Fact]
    public void ANearMissMakesTheUnitSpeakAndDodgeBeforeTheTurnPassesAndThePlayersCountsForTheAchievement()
    {
        // Installs the recording platform before the scene loads.
        Platform platform = new Platform();
        Social.Active = platform;
        GameScene game = Game();
        Unit player = game.player, enemy = game.enemy;
        // The steep shot's power is chosen to land 100 short of the enemy and is checked to land
        // between 150 and 50 short.
        float enemyX = enemy.x, power = PowerToLand(player, enemy.x - 100f, Steep);
        Assert.InRange(LandingX(player, power, Steep), enemy.x - 150f, enemy.x - 50f);
        Drag(power, Steep);
        bool spokeOnPlayersTurn = false;
        // Over up to 600 frames of the player's turn, the enemy's speech bubble must reach a scale
        // above 0.9 at some point.
        for(int i = 0; i < 600 && game.isPlayerTurn; i++)
        {
            Frames(1);
            spokeOnPlayersTurn |= enemy.UnitBubble.transform.localScale.x > 0.9f;
        }
        Assert.True(spokeOnPlayersTurn);
        Assert.InRange(player.lastArrow.x, enemyX - 150f, enemyX - 50f);
        Assert.Equal(0, game.score);
        Seconds(2f);
        Assert.InRange(enemy.x - enemyX, 110f, 190f); // away from the arrow
        // After the dodge the enemy stands 63 above the ground at its new x, as units do at the
        // start.
        Assert.Equal(Ground.YPointForX(enemy.x) + 63f, enemy.y);

        // the enemy's misses until one lands near the player
        float stood = player.x;
        // The player keeps firing short shots, recording where it stood before each enemy turn,
        // until the enemy's arrow lands near the player, for at most ten rounds.
        for(int round = 0; round < 10; round++)
        {
            PlayerTurn(game);
            if(game.nearMiss)
                break;
            Drag(0.2f, Elevation);
            stood = player.x;
            Until(() => !game.isPlayerTurn);
        }
        Assert.True(game.nearMiss);
        Assert.InRange(enemy.lastArrow.x - stood, -200f, 200f);
        // The enemy's near miss lands within 200 of that spot, and the player has dodged between
        // 110 and 190 away from it.
        Assert.InRange(Mathf.Abs(player.x - stood), 110f, 190f);
        // The near-miss achievement is not reported until the player gets a kill after being
        // near-missed.
        Assert.DoesNotContain("ACHIEVEMENT_NEAR_MISS_ID_PLACEHOLDER 100", platform.reports);
        ShootAt(player, enemy.x, enemy.y);
        Until(() => game.score == 1);
        Assert.Equal(0, game.consecKills); // not a first-shot kill
        Assert.Contains("ACHIEVEMENT_NEAR_MISS_ID_PLACEHOLDER 100", platform.reports);
    }

    [Fact]
    public void SecondaryModeTargetsStandAtGrowingDistancesAHitAdvancesToItAndSpawnsMoreAMissLoses()
    {
        Engine.LoadScene("Landing");
        Frames(2);
        // The Targets button on the landing scene opens the game in the secondary mode.
        Click(GameObject.Find("Targets"));
        Until(() => GameScene.Singleton != null);
        Frames(2);
        GameScene game = GameScene.Singleton;
        Unit player = game.player;
        // The first target range is measured from the player's starting x.
        Assert.Equal(player.x, game.firstRangeOffset);
        KTarget[] targets = Targets();
        // Nine targets stand at 500, 1000, up to 4500 past that offset, each 50 above the ground.
        Assert.Equal(Enumerable.Range(1, 9).Select(i => 500f * i + player.x), targets.Select(t => t.x));
        Assert.All(targets, t => Assert.Equal(Ground.YPointForX(t.x) + 50f, t.y));

        // Hitting the second target, at offset plus 1000, sets the hit index to 2.
        ShootAt(player, targets[1].x, targets[1].y);
        Until(() => game.score == 1);
        Assert.Equal(2, KTarget.hitIndex);
        PlayerTurn(game);
        Assert.Equal(2, player.index);
        // The player moves to the peak nearest that target, and the targets now run from offset
        // plus 1500 to offset plus 5500, Range(3, 9) being 3 to 11.
        Assert.Equal(Ground.NearestPeakTo(1000f + game.firstRangeOffset), player.x);
        Assert.Equal(Enumerable.Range(3, 9).Select(i => 500f * i + game.firstRangeOffset), Targets().Select(t => t.x));
        Assert.Equal("Score: 1", GameObject.Find("Score").GetComponent<Text>().text);

        // In this mode one short shot ends the game, leaving the score at 1.
        Drag(0.2f, Elevation);
        KJTemplatePopup popup = null;
        Until(() => (popup = Object.FindObjectOfType<KJTemplatePopup>()) != null);
        Seconds(0.5f);
        Assert.Equal(new[] { "Gameover", "1", "Play" }, popup.GetComponentsInChildren<Text>().Select(t => t.text));
        Assert.Equal(1, game.score);
        // Play puts the player's index and the hit index back to 0 and restores the first nine
        // targets.
        Click(Buttons(popup)[0].gameObject);
        Seconds(0.5f);
        Assert.Equal(0, player.index);
        Assert.Equal(0, KTarget.hitIndex);
        Assert.Equal(Enumerable.Range(1, 9).Select(i => 500f * i + player.x), Targets().Select(t => t.x));
    }

    [Fact]
    public void MenuShowsRestartAndExitAndTheSocialButtonsOnlyWhenSignedInRestartReloadsGameExitGoesToLanding()
    {
        GameScene game = Game();
        Click(GameObject.Find("Menu"));
        Seconds(0.5f);
        PopupMenu menu = Object.FindObjectOfType<PopupMenu>();
        // Without a signed-in platform the Highscores and Achievements buttons are hidden.
        Assert.Equal(new[] { "-", "-", "Restart", "Exit" }, Buttons(menu).Select(Label));
        // With the menu open a drag fires no arrow.
        Drag(0.5f, Elevation);
        Assert.Null(game.player.lastArrow);
        // Restart, the third button, reloads the scene, so a new GameScene replaces the old one.
        Click(Buttons(menu)[2].gameObject);
        Seconds(2f);
        Assert.True(GameScene.Singleton);
        Assert.NotSame(game, GameScene.Singleton);
        Assert.Equal(2, Count("Reset"));

        Platform platform = new Platform();
        Social.Active = platform;
        // Calls the menu handler directly to reopen the menu now that the platform is signed in.
        GameScene.Singleton.OnTapMenu();
        Seconds(0.5f);
        menu = Object.FindObjectOfType<PopupMenu>();
        Assert.Equal(new[] { "Highscores", "Achievements", "Restart", "Exit" }, Buttons(menu).Select(Label));
        // Highscores opens the leaderboard UI and Achievements the achievements UI, in that order.
        Click(Buttons(menu)[0].gameObject);
        Click(Buttons(menu)[1].gameObject);
        Assert.Equal(new[] { "leaderboard UI", "achievements UI" }, platform.reports);
        // Exit, the fourth button, removes the game scene and shows the object named Duel.
        Click(Buttons(menu)[3].gameObject);
        Seconds(2f);
        Assert.NotNull(GameObject.Find("Duel"));
        Assert.Null(Object.FindObjectOfType<GameScene>());
    }

    [Fact]
    public void FirstShotKillsAceArcherAndTheSavedScoreReachSocialWhenSignedIn()
    {
        Platform platform = new Platform();
        Social.Active = platform;
        GameScene game = Game();
        // Three kills, each with a single shot, build up consecutive kills one at a time.
        for(int kill = 1; kill <= 3; kill++)
        {
            Assert.DoesNotContain("ACHIEVEMENT_CONSEC_KILLS_ID_PLACEHOLDER 100", platform.reports);
            ShootAt(game.player, game.enemy.x, game.enemy.y);
            Until(() => game.score == kill);
            Assert.Equal(kill, game.consecKills);
            PlayerTurn(game);
        }
        // The AI's next shot kills, ending the game with a score of 3.
        game.isTestDie = true;
        Drag(0.2f, Elevation);
        Until(() => Object.FindObjectOfType<KJTemplatePopup>() != null, 20f);
        // The exact list also fixes the order of reports and shows that nothing else was sent.
        Assert.Equal(new[] { "ACHIEVEMENT_ID_PLACEHOLDER 100", "ACHIEVEMENT_CONSEC_KILLS_ID_PLACEHOLDER 100",
            "score 3", "ACHIEVEMENT_ACE_ARCHER_ID_PLACEHOLDER 30" }, platform.reports);
    }

    [Fact]
    public void TheTutorialShowsUntilThePlayerFirstAimsAndStaysHiddenOnTheNextStart()
    {
        // The data path is kept so that the reset engine below starts over the same saved data.
        string dataPath = Application.persistentDataPath;
        GameScene game = Game();
        GameObject tutorial = game.TutorialClass.gameObject;
        Seconds(3f);
        Assert.True(tutorial.activeSelf);
        Assert.False(KJSingleton<Profile>.Singleton.IsTutorialDone);
        // Pressing the pointer down hides the tutorial and saves it as done, before any release.
        Engine.SetMouse(960f, 540f, true);
        Frames(1);
        Assert.False(tutorial.activeSelf);
        Assert.True(KJSingleton<Profile>.Singleton.IsTutorialDone);
        Engine.SetMouse(960f, 540f, false);
        Frames(1);

        // After a reset and scene registration the profile is built again, and only what was saved
        // carries the done flag over.
        Engine.Reset(dataPath);
        Scenes.Register();
        game = Game();
        Assert.True(KJSingleton<Profile>.Singleton.IsTutorialDone);
        Assert.False(game.TutorialClass.gameObject.activeSelf);
    }

    [Fact]
    public void AnArrowFliesAlongItsParabolaPassesOverTheHeadToStickInTheGroundAndHitsTheBodyAtTheFeet()
    {
        GameScene game = Game();
        Unit player = game.player, enemy = game.enemy;
        // The aim point is 30 past the enemy and 8 above the 63 at which it stands, so the arrow
        // passes over the head and sticks in the ground without scoring.
        ShootAt(player, enemy.x + 30f, enemy.y + 63f + 8f);
        Arrow arrow = player.lastArrow;
        float power = game.powerGhost, angle = game.angleGhost, speed = 320f + 750f * power;
        Until(() => !game.isPlayerTurn);
        Assert.Equal(0, game.score);
        Assert.False(Part(enemy, "PoseDie").activeSelf);
        Assert.True(arrow.gameObject.activeSelf);
        // The arrow rests within 2 of the modelled landing x and at the ground height there.
        Assert.InRange(arrow.x - LandingX(player, power, angle), -2f, 2f);
        Assert.Equal(Ground.YPointForX(arrow.x), arrow.y, 1);
        // The flight time comes from x = sin(a) v t; the vertical speed then is cos(a) v minus 400
        // t, and the heading is measured from vertical like the shot angle.
        float time = (arrow.x - player.x) / (Mathf.Sin(angle) * speed);
        float heading = Mathf.Atan2(Mathf.Sin(angle) * speed, Mathf.Cos(angle) * speed - 400f * time);
        // The sprite's z rotation in degrees should equal 90 minus the heading; the difference is
        // folded into -180 to 180, so 359.5 becomes -0.5.
        float turn = arrow.transform.localEulerAngles.z - (Mathf.PI / 2f - heading) * Mathf.Rad2Deg;
        Assert.InRange(((turn % 360f) + 540f) % 360f - 180f, -1f, 1f); // the sprite, along x, points along the flight

        PlayerTurn(game);
        // Aiming 25 before the enemy and 55 below its stand point reaches the body at the feet and
        // kills.
        ShootAt(player, enemy.x - 25f, enemy.y - 55f);
        Until(() => game.score == 1);
        Assert.True(Part(enemy, "PoseDie").activeSelf);
    }

    [Fact]
    public void InputIgnoresShortDragsCapsThePowerFiresTheSlingshotWayAndIsLockedUntilThePlayersTurnReturns()
    {
        GameScene game = Game();
        Unit player = game.player;
        // A 10 by 10 pull shows the drag bar, but releasing it fires no arrow.
        Engine.SetMouse(960f, 540f, true);
        Frames(1);
        Engine.SetMouse(950f, 530f, true);
        Frames(1);
        Assert.True(game.DragBar.activeSelf);
        Engine.SetMouse(950f, 530f, false);
        Frames(1);
        Assert.False(game.DragBar.activeSelf);
        Assert.Null(player.lastArrow);

        // Power 2 is capped at 1, and the angle is kept as dragged.
        Drag(2f, Steep);
        Arrow first = player.lastArrow;
        Assert.NotNull(first);
        Assert.Equal(1f, game.powerGhost);
        Assert.Equal(Steep, game.angleGhost, 4);
        // While the first arrow is in flight, and again after the turn has passed, further drags
        // neither fire nor count a shot.
        Drag(0.5f, Elevation);
        Assert.Same(first, player.lastArrow);
        Until(() => !game.isPlayerTurn);
        Drag(0.5f, Elevation);
        Assert.Same(first, player.lastArrow);
        Assert.Equal(1, game.shotsForTarget);

        PlayerTurn(game);
        // On the next turn a new arrow fires with the dragged power and the shot count rises to 2.
        Drag(0.3f, Elevation);
        Assert.NotSame(first, player.lastArrow);
        Assert.Equal(2, game.shotsForTarget);
        Assert.Equal(0.3f, game.powerGhost, 4);
    }

    [Fact]
    public void PlayResetsAtOnceWhenOfflineEvenWithAnAdReadyAndAShownAdResetsTheGameWhenItEnds()
    {
        // The secondary mode is set in the profile before loading.
        KJSingleton<Profile>.Singleton.IsSecondaryMode = true; // where a miss loses at once
        GameScene game = Game();
        Drag(0.2f, Elevation);
        KJTemplatePopup popup = null;
        Until(() => (popup = Object.FindObjectOfType<KJTemplatePopup>()) != null);
        Seconds(0.5f);
        // An ad reports itself ready, yet Play resets at once and nothing starting with "Ads" is
        // logged.
        UnityEngine.Advertisements.Advertisement.StandInReady = true;
        Click(Buttons(popup)[0].gameObject);
        Seconds(0.5f);
        Assert.Equal(2, Count("Reset"));
        Assert.False(popup);
        Assert.DoesNotContain(Engine.Log, l => l.StartsWith("Ads"));

        // Showing an ad logs "Ads Finished" immediately followed by a third Reset.
        game.ShowAds();
        Assert.Equal("Reset", Engine.Log[Engine.Log.IndexOf("Ads Finished") + 1]);
        Assert.Equal(3, Count("Reset"));
    }
}
