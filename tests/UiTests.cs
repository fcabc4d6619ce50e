/*
 * Tests for the UI pieces, each building its objects by hand under a canvas or a copied prefab.
 * Canvas() loads the Landing scene and places a 1920 by 1080 canvas at screen centre (960, 540),
 * so a mouse point maps to a canvas position relative to that centre. Drag() moves a held mouse
 * across two frames without releasing it. Each caller releases it afterwards with SetMouse(...,
 * false). Private fields are wired through Engine.SetField, and time is advanced with Frames or
 * Seconds, which count 60 frames per second.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Bars, swipe lists and pages, UI particles, the runtime atlas and the small UI behaviours.</summary>
public class UiTests : EngineTest
{
    /// <summary>
    /// Exposes the protected index, so a test can see which data slot a recycled node currently
    /// holds.
    /// </summary>
    private class Row : KJSwipeObject
    {
        public int Index { get { return index; } }
    }

    private static Transform Canvas()
    {
        Engine.LoadScene("Landing");
        // Two frames let the scene's own start-up finish before test objects are added.
        Frames(2);
        GameObject canvas = new GameObject("Canvas");
        canvas.transform.position = new Vector3(960f, 540f, 0f);
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1920f, 1080f);
        return canvas.transform;
    }

    private static T Ui<T>(string name, Transform parent, float width, float height) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        ((RectTransform)go.transform).sizeDelta = new Vector2(width, height);
        return go.AddComponent<T>();
    }

    private static void Drag(float fromX, float fromY, float toX, float toY)
    {
        // Presses at the start point and runs a frame, then moves while still held and runs
        // another frame.
        Engine.SetMouse(fromX, fromY, true);
        Frames(1);
        Engine.SetMouse(toX, toY, true);
        Frames(1);
    }

    // The loading bar of the KJTransitioner prefab, copied out and shown so that it wakes.
    private static KJBar Bar()
    {
        Engine.LoadScene("Landing");
        Frames(2);
        GameObject copy = Object.Instantiate(((KJDefaultTransitioner)KJSingleton<KJCore>.Singleton.Transitioner).bar.gameObject);
        copy.SetActive(true);
        return copy.GetComponent<KJBar>();
    }

    private static float Width(Graphic graphic)
    {
        return graphic.rectTransform.sizeDelta.x;
    }

    [Fact]
    public void ABarMovesSmoothlyToItsValueFlashesDownAfterItsDelayAndCallsOnComplete()
    {
        KJBar bar = Bar();
        // An immediate value of 0.2 gives a width of 36, so the full bar is 180 wide. The x of -72
        // equals -(180 - 36) / 2, so the left edge stays at -90.
        bar.SetValue(0.2f, true);
        Assert.Equal(36f, Width(bar.mainBar));
        Assert.Equal(-72f, bar.mainBar.transform.localPosition.x, 3);

        bool done = false;
        // In smooth mode the width moves over several frames, and the callback fires only once 144
        // (0.8 × 180) is reached.
        bar.SetValue(0.8f, () => done = true);
        Frames(3);
        Assert.InRange(Width(bar.mainBar), 40f, 140f);
        Assert.False(done);
        Seconds(1f);
        Assert.Equal(144f, Width(bar.mainBar), 3);
        Assert.True(done);

        // With effectDelay set, the main bar drops to 54 at once. The flash bar holds 144 for at
        // least 0.2 s, is shrinking by 0.4 s and ends at 54.
        bar.effectDelay = true;
        bar.SetValue(0.3f);
        Frames(2);
        Assert.Equal(54f, Width(bar.mainBar), 3);
        Assert.Equal(144f, Width(bar.flashBar), 3);
        Seconds(0.2f);
        Assert.Equal(144f, Width(bar.flashBar), 3);
        Seconds(0.2f);
        Assert.InRange(Width(bar.flashBar), 60f, 140f);
        Seconds(1.5f);
        Assert.Equal(54f, Width(bar.flashBar), 0);

        bar.isSmooth = false;
        done = false;
        // With isSmooth off, the value is applied and onComplete is called within SetValue, with
        // no frames run.
        bar.SetValue(0.5f, () => done = true);
        Assert.True(done);
    }

    [Fact]
    public void SegmentsSpreadOverTheBarAndEachColourSetsDistinctGradients()
    {
        KJBar bar = Bar();
        // Four segments need three dividers, at the quarter marks of the 180-wide bar: -90 + 45 =
        // -45, then 0 and 45.
        bar.SetSegments(4);
        Transform holder = bar.segmentHolder.transform;
        Assert.Equal(3, holder.childCount);
        Assert.Equal(new[] { -45f, 0f, 45f }, Enumerable.Range(0, 3).Select(i => holder.GetChild(i).localPosition.x));
        Assert.Equal(20f, ((RectTransform)holder.GetChild(0)).sizeDelta.y);
        bar.SetSegments(1);
        Assert.Equal(0, holder.childCount);

        // Marks the main gradient so the test can see that the Custom colour leaves it untouched.
        bar.mainBar.GetComponent<KJUIGradient>().topColor = new Color(0f, 0f, 0f, 0f);
        HashSet<Color> mains = new HashSet<Color>(), backs = new HashSet<Color>();
        foreach(KJBar.BColor colour in System.Enum.GetValues(typeof(KJBar.BColor)))
        {
            bar.barColor = colour;
            // Colours are read from a fresh copy, whose set-up applies the barColor assigned just
            // before copying.
            KJBar copy = Object.Instantiate(bar);
            Color main = copy.mainBar.GetComponent<KJUIGradient>().topColor, back = copy.backBar.GetComponent<KJUIGradient>().topColor;
            if(colour == KJBar.BColor.Custom)
            {
                Assert.Equal(new Color(0f, 0f, 0f, 0f), main);
                continue;
            }
            mains.Add(main);
            backs.Add(back);
            // Every colour listed before White must have a brighter main bar than back bar.
            if(colour < KJBar.BColor.White)
                Assert.True(main.r + main.g + main.b > back.r + back.g + back.b, colour + " back is darker");
        }
        Assert.Equal(7, mains.Count);
        Assert.Equal(7, backs.Count);
    }

    [Fact]
    public void ASwipeListScrollsUnderADragWithinElasticBoundsRecyclingItsNodesAndDrivesItsScrollBar()
    {
        Transform canvas = Canvas();
        Row model = Ui<Row>("Row", canvas, 400f, 100f);
        // The row template stays hidden, so only its clones show in the list.
        model.gameObject.SetActive(false);
        KJSwipeList list = Ui<KJSwipeList>("List", canvas, 400f, 600f);
        KJScrollBar scrollBar = Ui<KJScrollBar>("ScrollBar", canvas, 20f, 600f);
        scrollBar.thumb = Ui<Image>("Thumb", scrollBar.transform, 20f, 100f);
        list.prefab = model;
        Engine.SetField(list, "type", KJSwipe.SwipeType.Vertical);
        Engine.SetField(list, "canvasScaler", canvas.GetComponent<CanvasScaler>());
        Engine.SetField(list, "kjScrollBar", scrollBar);
        // Twenty items of height 100 in a 600-tall list use seven nodes, six visible plus one
        // spare. Row 0 rests at 300 - 50 = 250. The thumb is 600 × 600 / 2000 = 180 tall.
        list.Deploy(20, new int[20]);
        Frames(2);
        Row[] rows = list.GetComponentsInChildren<Row>();
        Assert.Equal(7, list.transform.childCount);
        Assert.Equal(Enumerable.Range(0, 7), rows.Select(r => r.Index));
        Assert.Equal(250f, rows[0].transform.localPosition.y);
        Assert.Equal(Vector3.one, rows[0].transform.localScale);
        Assert.Equal(180f, scrollBar.thumb.rectTransform.sizeDelta.y);

        // Dragging up 250 and releasing recycles nodes to items 2 to 8. Item 2 moves from 50 to
        // 300. The thumb drops from its top of (600 - 180) / 2 = 210 by 250 / 1400 × 420 = 75.
        Drag(960f, 400f, 960f, 650f);
        Engine.SetMouse(960f, 650f, false);
        Seconds(1f);
        Assert.Equal(7, list.transform.childCount);
        Assert.Equal(Enumerable.Range(2, 7), rows.Select(r => r.Index).OrderBy(i => i));
        Row third = rows.First(r => r.Index == 2);
        Assert.Equal(300f, third.transform.localPosition.y, 2);
        Assert.Equal(210f - 250f / 1400f * 420f, scrollBar.thumb.transform.localPosition.y, 2);

        // Dragging 500 down goes past the top. While held, row 0 stays between 50 and 200 instead
        // of following the full drag, and the thumb is clamped at 210. After release, row 0
        // settles back at 250.
        Drag(960f, 800f, 960f, 300f);
        Seconds(1f);
        Row top = rows.First(r => r.Index == 0);
        Assert.InRange(top.transform.localPosition.y, 50f, 200f);
        Assert.Equal(210f, scrollBar.thumb.transform.localPosition.y, 2);
        Engine.SetMouse(960f, 300f, false);
        Seconds(1f);
        Assert.Equal(250f, top.transform.localPosition.y, 2);

        // Setting beginNode before redeploying starts the list at item 2.
        Engine.SetField(list, "beginNode", 2);
        list.Deploy(20, new int[20]);
        Seconds(1f);
        Assert.Equal(Enumerable.Range(2, 7), rows.Select(r => r.Index).OrderBy(i => i));
    }

    [Fact]
    public void ASwipePageTurnsOnASwipeAndWithItsConsoleWhoseArrowsHideAtTheEnds()
    {
        Transform canvas = Canvas();
        KJSwipePage page = Ui<KJSwipePage>("Pages", canvas, 600f, 400f);
        // Three slots serve four pages, holding the pages before, at and after the current one.
        page.swipeObjects = new KJSwipeObject[] { Ui<Row>("Left", canvas, 600f, 400f), Ui<Row>("Mid", canvas, 600f, 400f), Ui<Row>("Right", canvas, 600f, 400f) };
        KJSwipeConsole console = Ui<KJSwipeConsole>("Console", canvas, 600f, 80f);
        console.transform.localPosition = new Vector3(0f, -300f, 0f);
        KJButtonCore left = Ui<KJButtonCore>("LeftArrow", console.transform, 80f, 80f), right = Ui<KJButtonCore>("RightArrow", console.transform, 80f, 80f);
        left.transform.localPosition = new Vector3(-260f, 0f, 0f);
        right.transform.localPosition = new Vector3(260f, 0f, 0f);
        Engine.SetField(console, "leftArrow", left);
        Engine.SetField(console, "rightArrow", right);
        Engine.SetField(console, "kjSwipePage", page);
        Engine.SetField(page, "kjConsole", console);
        Engine.SetField(page, "canvasScaler", canvas.GetComponent<CanvasScaler>());
        page.Deploy(4, new int[4]);
        Frames(2);
        // On page 0 there is no earlier page, so the left arrow and the left slot are hidden.
        Assert.False(left.gameObject.activeSelf);
        Assert.True(right.gameObject.activeSelf);
        Assert.False(page.swipeObjects[0].gameObject.activeSelf);

        // A 200-unit swipe to the left turns to page 1 and centres the middle slot on the canvas.
        Drag(1100f, 540f, 900f, 540f);
        Engine.SetMouse(900f, 540f, false);
        Seconds(1f);
        Assert.Equal(1, page.currentPage);
        Assert.Equal(new[] { 0, 1, 2 }, page.swipeObjects.Select(o => ((Row)o).Index));
        Assert.Equal(0f, page.swipeObjects[1].transform.position.x - canvas.position.x, 2);
        Assert.True(left.gameObject.activeSelf);

        // (1220, 240) is the right arrow's place: canvas centre (960, 540) plus console offset (0,
        // -300) plus arrow offset (260, 0). The tap turns to page 2, and Next then reaches page 3.
        Drag(1220f, 240f, 1220f, 240f);
        Engine.SetMouse(1220f, 240f, false);
        Frames(1);
        console.Next();
        Seconds(1f);
        Assert.Equal(3, page.currentPage);
        Assert.False(right.gameObject.activeSelf);
        Assert.False(page.swipeObjects[2].gameObject.activeSelf);
        // On the last page, Next leaves the page unchanged.
        console.Next();
        Assert.Equal(3, page.currentPage);
        console.Previous();
        Seconds(1f);
        Assert.True(right.gameObject.activeSelf);
        Assert.True(left.gameObject.activeSelf);
    }

    [Fact]
    public void ThePopUpEmitterExplodesParticlesThatMoveFadeAndReturnToTheFreeList()
    {
        Engine.LoadScene("Landing");
        Frames(2);
        // The emitter data has a 0.5 decay, a power of 300 and a zero radius, and fades from
        // opaque to clear white.
        KJEmitterData data = new KJEmitterData();
        data.SetDecay(0.5f);
        data.SetPower(300f);
        data.SetDirection(Mathf.PI * 0.5f);
        data.SetRadius(0f);
        data.SetGraphic(KJParticleGraphic.Type.Spark);
        data.SetColor(Color.white, new Color(1f, 1f, 1f, 0f));
        KJEmitter emitter = KJPopUp.Emitter;
        emitter.SetEmitterData(data);
        emitter.position = new Vector2(100f, 0f);
        emitter.Explode(12);
        // Inactive images are collected too, then filtered, so only particles currently in flight
        // are counted.
        System.Func<Image[]> live = () => KJPopUp.Singleton.GetComponentsInChildren<Image>(true)
            .Where(i => i.name == "UIParticle(Clone)" && i.gameObject.activeSelf).ToArray();
        Image particle = live()[0];
        Assert.Equal(12, live().Length);
        Assert.Equal("p_Twinkle", particle.sprite.name);

        // After 15 frames (a quarter second), a particle started at x 100 is at 175, with its
        // alpha and scale both near 0.5. After a further 0.3 s, none is still active.
        Frames(15);
        Assert.Equal(175f, particle.transform.localPosition.x, 0);
        Assert.Equal(0.5f, particle.color.a, 1);
        Assert.Equal(0.5f, particle.transform.localScale.x, 1);
        Seconds(0.3f);
        Assert.Empty(live());
    }

    [Fact]
    public void SetSpriteBuildsACollectionFromTheTextureOnceReusesItAndResetClearsIt()
    {
        Engine.LoadScene("Landing");
        Frames(2);
        tk2dSprite first = new GameObject("first").AddComponent<tk2dSprite>(), second = new GameObject("second").AddComponent<tk2dSprite>();
        KJRender.SetSprite(first, "Sample", "Textures");
        KJRender.SetSprite(second, "Sample", "Textures");
        Transform holder = GameObject.Find("KJ Render Holder").transform;
        // Both sprites use the same texture, so only one collection is built under the holder.
        Assert.Equal(1, holder.childCount);
        tk2dSpriteCollectionData collection = holder.GetChild(0).GetComponent<tk2dSpriteCollectionData>();
        Assert.Equal("SC: Textures/Sample", collection.name);
        Assert.Equal("Textures/Sample", collection.spriteCollectionName);
        // The region takes the texture's size of 64 by 32.
        Assert.Equal(64f, collection.regions[0].width);
        Assert.Equal(32f, collection.regions[0].height);

        KJRender.Reset();
        Frames(1);
        // The comparison is false once Reset has destroyed the collection and a frame has run.
        Assert.False(collection);
        KJRender.SetSprite(first, "Sample", "Textures");
        tk2dSpriteCollectionData again = GameObject.Find("SC: Textures/Sample").GetComponent<tk2dSpriteCollectionData>();
        Assert.NotSame(collection, again);
    }

    [Fact]
    public void BlinkerRotatorBounceAndAimerLineChangeTheirObjectsFrameByFrame()
    {
        AimerLine line = null;
        Image image = null;
        // The scene factory captures the image and the line, so the test can reach them after
        // loading.
        Engine.RegisterScene("Toys", () =>
        {
            GameObject blinker = new GameObject("Blinker");
            image = blinker.AddComponent<Image>();
            image.color = new Color(1f, 0f, 0f, 1f);
            Engine.SetField(blinker.AddComponent<KJAutoBlinker>(), "graphic", image);
            new GameObject("Rotator").AddComponent<KJAutoRotator>();
            GameObject bounce = new GameObject("Bounce");
            bounce.transform.localPosition = new Vector3(0f, 10f, 0f);
            bounce.AddComponent<SimpleBounce>();
            line = new GameObject("Line").AddComponent<AimerLine>();
            line.color = Color.white;
            Engine.SetField(line, "aimerArrowPrefab", Resources.Load<GameObject>("AimerArrow"));
        });
        Engine.LoadScene("Toys");
        Frames(1);
        Transform rotator = GameObject.Find("Rotator").transform, bounce = GameObject.Find("Bounce").transform;
        float angle = rotator.localEulerAngles.z, minAlpha = 1f, maxAlpha = 0f, minY = 10f, maxY = 10f;
        // 252 frames are 4.2 s. Over that time the alpha must swing fully between 0 and 1 with red
        // kept, the rotator turns -3.5 × 4.2 radians in degrees, and the bounce stays between 7
        // and 13 around its starting y of 10.
        for(int i = 0; i < 252; i++)
        {
            Frames(1);
            minAlpha = Mathf.Min(minAlpha, image.color.a);
            maxAlpha = Mathf.Max(maxAlpha, image.color.a);
            minY = Mathf.Min(minY, bounce.localPosition.y);
            maxY = Mathf.Max(maxY, bounce.localPosition.y);
        }
        Assert.True(minAlpha < 0.01f && maxAlpha > 0.99f);
        Assert.Equal(1f, image.color.r);
        Assert.Equal(-3.5f * 4.2f * Mathf.Rad2Deg, rotator.localEulerAngles.z - angle, 0);
        Assert.True(minY < 7.01f && minY >= 7f && maxY > 12.99f && maxY <= 13f);

        AimerArrow[] arrows = line.GetComponentsInChildren<AimerArrow>();
        // The line builds 50 arrows from the prefab.
        Assert.Equal(50, arrows.Length);
        // Between two calls one frame apart, arrow 25 moves up by 8 / 60 × 20 ≈ 2.67 units.
        line.Set(400f);
        float y = arrows[25].transform.localPosition.y;
        Frames(1);
        line.Set(400f);
        Assert.Equal(y + 8f / 60f * 20f, arrows[25].transform.localPosition.y, 2);
        // With a length of 400, arrows near the origin are opaque, while those beyond 200 are
        // fully transparent.
        Image near = arrows.First(a => Mathf.Abs(a.transform.localPosition.y) < 100f).GetComponent<Image>();
        Image far = arrows.First(a => a.transform.localPosition.y > 200f).GetComponent<Image>();
        Assert.Equal(1f, near.color.a);
        Assert.Equal(0f, far.color.a);
    }
}
