/*
 * Exercises app start-up, scene fades and popups through the console engine. Each test either
 * boots its own "Boot" scene with KJAppStart or loads Landing. It then advances game time by
 * frames or seconds (60 frames a second) and checks the transitioner, the pool, the input lock and
 * which time spaces are paused. Clicks are a press frame followed by a release frame at fixed
 * screen points.
 */
using KJUtil;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>App start, scene transitions and the popup layer, from the Landing scene (KJAppStart + camera).</summary>
public class AppTests : EngineTest
{
    // A first scene as a game sets one up: camera and KJAppStart with the debug flag and a pool prewarmed per frame.
    private static void RegisterBoot(int loadPerFrame)
    {
        // loadPerFrame sets how fast the 60-coin pool fills: the start-up test uses 1 coin a
        // frame, the fade test 2.
        Engine.RegisterScene("Boot", () =>
        {
            new GameObject("Main Camera").AddComponent<Camera>();
            GameObject coin = new GameObject("Coin");
            coin.SetActive(false);
            KJAppStart start = new GameObject("AppStart").AddComponent<KJAppStart>();
            Engine.SetField(start, "debugMode", true);
            start.poolObjects = new[] { new KJPool.PoolEntry { modelPrefab = coin, maxAmount = 60, loadPerFrame = loadPerFrame } };
        });
    }

    /// <summary>
    /// The cast throws InvalidCastException if KJCore holds any other transitioner type.
    /// </summary>
    private static KJDefaultTransitioner Transitioner
    {
        get { return (KJDefaultTransitioner)KJSingleton<KJCore>.Singleton.Transitioner; }
    }

    private static void Landing()
    {
        Engine.LoadScene("Landing");
        Frames(2);
    }

    /// <summary>
    /// Pressing and releasing at the same point lets KJButtonCore see the press begin and end
    /// inside its rect, which is what activates it.
    /// </summary>
    private static void Click(float x, float y)
    {
        Engine.SetMouse(x, y, true);
        Frames(1);
        Engine.SetMouse(x, y, false);
        Frames(1);
    }

    [Fact]
    public void AppStartStartsTheCoreLayersAndPrewarmsThePoolBehindTheLoadingBarThenFadesIn()
    {
        RegisterBoot(1);
        Engine.LoadScene("Boot");
        Frames(1);
        Assert.True(KJSingleton<KJCore>.HasBeenInitialized);
        Assert.True(KJDebug.IsActive);
        Assert.NotNull(GameObject.Find("KJ Pop Up").GetComponent<KJPopUp>());
        KJDefaultTransitioner transitioner = Transitioner;
        Assert.Equal("Transitioner", transitioner.name);
        Assert.Equal(KJTransitioner.FadeType.Out, transitioner.fadeState);
        Assert.Equal(1f, transitioner.blackOut.color.a);

        // 0.6 s is about 36 frames, so at one coin a frame the pool lands within 20 to 50 while
        // the loading bar is still up.
        Seconds(0.6f);
        Transform pool = GameObject.Find("Coin Pool").transform;
        Assert.InRange(pool.childCount, 20, 50);
        Assert.True(transitioner.bar.gameObject.activeInHierarchy);
        Assert.Equal(0f, transitioner.bar.transform.localPosition.y);
        Assert.InRange(transitioner.bar.mainBar.rectTransform.sizeDelta.x, 30f, 170f);

        Seconds(2f);
        // By 2.6 s the pool stops at its maxAmount of 60 and the fade-in has finished.
        Assert.Equal(60, pool.childCount);
        Assert.Equal(KJTransitioner.FadeType.In, transitioner.fadeState);
        Assert.False(transitioner.gameObject.activeSelf);
        Assert.Equal(0f, transitioner.blackOut.color.a);
        Assert.True(KJPool.GetNew("Coin").activeSelf);
    }

    [Fact]
    public void FadeToSceneFadesOutClearsPoolsAndGameAndUITimersLoadsAndFadesInOnceLoaded()
    {
        RegisterBoot(2);
        Engine.RegisterScene("Empty", () => new GameObject("Main Camera").AddComponent<Camera>());
        Engine.LoadScene("Boot");
        Seconds(2.5f);
        const int boot = 3; // registered after Scenes' Landing, Terrain and Game
        KJDefaultTransitioner transitioner = Transitioner;
        int game = 0, ui = 0, system = 0;
        KJTime.Add(KJTime.TimeSpaceType.Game, () => game++);
        KJTime.Add(KJTime.TimeSpaceType.UI, () => ui++);
        KJTime.Add(KJTime.TimeSpaceType.System, () => system++);
        KJSingleton<KJCore>.Singleton.FadeToScene("Empty");
        // Ten frames in, the fade-out is partway, and the old scene still stands.
        Frames(10);
        Assert.InRange(transitioner.blackOut.color.a, 0.5f, 0.95f);
        Assert.NotNull(GameObject.Find("AppStart"));

        Seconds(0.5f);
        Assert.Null(GameObject.Find("AppStart"));
        Assert.Null(KJPool.GetNew("Coin"));
        // During the load, the Game and UI callbacks no longer fire, while the System one fires
        // once a frame: five frames add 5 to system only.
        int gameThen = game, uiThen = ui, systemThen = system;
        Frames(5);
        Assert.Equal(gameThen, game);
        Assert.Equal(uiThen, ui);
        Assert.Equal(systemThen + 5, system);
        Seconds(0.6f);
        Assert.False(transitioner.gameObject.activeSelf);

        // Fading back by index rebuilds AppStart and refills the pool, while the same transitioner
        // instance stays in use.
        KJSingleton<KJCore>.Singleton.FadeToScene(boot);
        Seconds(1f);
        Assert.NotNull(GameObject.Find("AppStart"));
        Assert.Equal(KJTransitioner.FadeType.Out, transitioner.fadeState);
        Assert.True(transitioner.bar.gameObject.activeInHierarchy);
        Seconds(2f);
        Assert.False(transitioner.gameObject.activeSelf);
        Assert.NotNull(KJPool.GetNew("Coin"));
        Assert.Same(transitioner, KJSingleton<KJCore>.Singleton.Transitioner);
    }

    [Fact]
    public void TemplatePopupAnimatesInLocksInputForItselfCallsTheButtonDelegateAndCloseUnlocks()
    {
        Landing();
        int pressed = 0;
        KJTemplatePopup popup = KJTemplatePopup.Deploy("Round over", "You win", "Again", () => pressed++);
        GameObject panel = GameObject.Find("ContentPanel"), holder = GameObject.Find("ContentHolder");
        Frames(2);
        // Two frames in, the content is still scaling up and input is locked for everything. Once
        // loaded, the lock narrows to popups and game time is paused.
        Assert.InRange(holder.transform.localScale.x, 0.1f, 0.9f);
        Assert.Equal(KJInput.LockMode.All, KJInput.Singleton.lockMode);
        Seconds(0.2f);
        Assert.Equal(1f, holder.transform.localScale.x);
        Assert.Equal(0.7f, GameObject.Find("ContentBlacker").GetComponent<Image>().color.a, 3);
        Assert.Equal(KJInput.LockMode.PopUp, KJInput.Singleton.lockMode);
        Assert.True(KJTime.IsPausedFor(KJTime.TimeSpaceType.Game));

        Text[] texts = popup.GetComponentsInChildren<Text>();
        Assert.Equal(new[] { "Round over", "You win", "Again" }, System.Array.ConvertAll(texts, t => t.text));
        // Passing true includes inactive children, so index 1 still finds the hidden second
        // button.
        Assert.False(popup.GetComponentsInChildren<KJMenuButton>(true)[1].gameObject.activeSelf);
        // At this layout, x 800 hits the first button and x 1120 the second, as the next test's
        // counts (+1 and +10) show.
        Click(800f, 390f);
        Assert.Equal(1, pressed);

        KJPopUp.Close();
        Seconds(0.3f);
        Assert.False(panel.activeSelf);
        // Unity's bool conversion on an Object is false once it has been destroyed.
        Assert.False(popup);
        Assert.False(KJInput.IsLocked);
        Assert.False(KJTime.IsPausedFor(KJTime.TimeSpaceType.Game));
    }

    [Fact]
    public void PopUpButtonsIgnorePressesUntilTheContentHasLoadedThenEachCallsItsOwnDelegate()
    {
        Landing();
        int pressed = 0;
        KJTemplatePopup.Deploy("Quit?", "", "Yes", () => pressed++, "No", () => pressed += 10);
        // A click while the content is still animating in is ignored, so pressed stays 0.
        Click(1120f, 390f);
        Assert.Equal(0, pressed);
        Seconds(0.3f);
        Click(1120f, 390f);
        Assert.Equal(10, pressed);
        Click(800f, 390f);
        Assert.Equal(11, pressed);
    }

    [Fact]
    public void BackReturnsToTheAnchoredContentDropsTheOneAfterItAndClosesWhenNoneIsLeft()
    {
        Landing();
        KJTemplatePopup menu = KJTemplatePopup.Deploy("Menu", "", "Play");
        // isAnchor marks the menu as the content that Back returns to.
        menu.isAnchor = true;
        Seconds(0.3f);
        KJTemplatePopup confirm = KJTemplatePopup.Deploy("Sure?", "", "Yes");
        Seconds(0.5f);
        // The confirm replaces the menu on screen. The menu is deactivated, not destroyed.
        Assert.False(menu.gameObject.activeSelf);
        Assert.True(confirm.gameObject.activeSelf);

        KJPopUp.Back();
        Seconds(0.5f);
        Assert.True(menu.gameObject.activeSelf);
        Assert.False(confirm);
        // One content is still open, so the lock stays on PopUp.
        Assert.Equal(KJInput.LockMode.PopUp, KJInput.Singleton.lockMode);

        KJPopUp.Back();
        Seconds(0.3f);
        Assert.False(menu);
        Assert.False(KJInput.IsLocked);
    }

    [Fact]
    public void AWaitCallsItsDelegateAndClosesWhenItTimesOutAndCloseWaitBeforeThatCancelsIt()
    {
        Landing();
        int timedOut = 0;
        KJPopUp.DeployWait(1f, () => timedOut++);
        GameObject wait = GameObject.Find("WaitPanel");
        // At 0.9 s of a 1 s wait, nothing has fired yet. By 1.3 s the delegate has run exactly
        // once.
        Seconds(0.9f);
        Assert.Equal(0, timedOut);
        Assert.True(KJInput.IsLocked);
        Assert.True(KJTime.IsPausedFor(KJTime.TimeSpaceType.Game));
        Seconds(0.4f);
        Assert.Equal(1, timedOut);
        Assert.False(wait.activeSelf);
        Assert.False(KJInput.IsLocked);
        Assert.False(KJTime.IsPausedFor(KJTime.TimeSpaceType.Game));

        KJPopUp.DeployWait(1f, () => timedOut++);
        Seconds(0.5f);
        // Closing at 0.5 s cancels the timeout, so after 2 s the count is still 1.
        KJPopUp.CloseWait();
        Seconds(1.5f);
        Assert.Equal(1, timedOut);
        Assert.False(wait.activeSelf);
        Assert.False(KJInput.IsLocked);
    }
}
