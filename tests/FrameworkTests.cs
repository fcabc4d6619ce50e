/*
 * Exercises the KJUtil framework pieces one by one: timers and time spaces, the sequencer, tweens
 * and the tween manager, the object pool and its prewarm loader, the camera with its subjects,
 * particle emitters, input locks and buttons, colour hex conversion and the string reveal
 * sequence. Every class except TextTests derives from EngineTest and drives simulated time with
 * Frames and Seconds, so each assertion reads state after a known amount of stepping. State set
 * through singletons such as KJTime, KJInput, KJPool and KJCamera is read back through the same
 * static members.
 */
using System.Collections.Generic;
using KJUtil;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TimeTests : EngineTest
{
    [Fact]
    public void TimersFireOnTheirDelayRepeatStopWhenRemovedAndWaitWhileTheirSpaceIsPaused()
    {
        // Each delegate is kept in a variable so that Remove can later be handed the same
        // instance; a fresh lambda with the same body would be a different delegate.
        int once = 0, repeat = 0, ui = 0;
        KJ.VoidDelegate onceTimer = () => once++;
        KJ.VoidDelegate repeatTimer = () => repeat++;
        KJ.VoidDelegate uiTimer = () => ui++;
        // A 0.5 s delay with a count of 1 fires once; a count of 0, used by the next two timers,
        // keeps repeating until removed.
        KJTime.Add(onceTimer, 0.5f, 1);
        KJTime.Add(repeatTimer, 0.1f, 0);
        // This timer lives in the UI time space, so the Game pause below does not stop it.
        KJTime.Add(KJTime.TimeSpaceType.UI, uiTimer, 0.1f, 0);

        // At sixty frames a second, 25 frames is about 0.42 s, short of the 0.5 s delay, while 35
        // frames is about 0.58 s, past it, by which time the 0.1 s repeater has fired five or six
        // times.
        Frames(25);
        Assert.Equal(0, once);
        Frames(10);
        Assert.Equal(1, once);
        Assert.InRange(repeat, 5, 6);

        // Pausing the Game space freezes its repeater and makes DeltaTime read 0, while the UI
        // timer keeps counting through the same 30 frames.
        KJTime.Pause(KJTime.TimeSpaceType.Game);
        int paused = repeat, uiBefore = ui;
        Frames(30);
        Assert.Equal(paused, repeat);
        Assert.Equal(0f, KJTime.DeltaTime);
        Assert.True(ui >= uiBefore + 4);

        KJTime.Resume(KJTime.TimeSpaceType.Game);
        // After Resume the repeater would run again; removing it keeps the count at its paused
        // value, and the one-shot timer stays at one.
        KJTime.Remove(repeatTimer);
        Frames(30);
        Assert.Equal(paused, repeat);
        Assert.Equal(1, once);

        int owned = 0;
        GameObject owner = new GameObject("owner");
        // A timer tied to an owner object is dropped by RemoveFromObject before its first 0.1 s
        // tick, so its counter never moves.
        KJTime.Add(KJTime.TimeSpaceType.Game, () => owned++, owner, 0.1f, 0);
        KJTime.RemoveFromObject(owner);
        Frames(30);
        Assert.Equal(0, owned);
    }

    [Fact]
    public void FlashAlternatesTheGivenNumberOfTimesThenCompletesAndIsLeftOff()
    {
        List<string> calls = new List<string>();
        // The on action runs at once, then the two actions alternate every 0.1 s for two on-off
        // pairs; after that comes the completion callback, and a final off leaves the target
        // switched off.
        KJTime.Flash(() => calls.Add("on"), () => calls.Add("off"), 0.1f, 2, () => calls.Add("done"));
        Assert.Equal(new[] { "on" }, calls);
        Seconds(1f);
        Assert.Equal(new[] { "on", "off", "on", "off", "done", "off" }, calls);
    }
}

public class SequencerTests : EngineTest
{
    [Fact]
    public void CommandsRunAfterTheirDelaysInPriorityOrderAndALockHoldsTheRestUntilUnlocked()
    {
        // The locked command is captured from inside its own action so the test can release it
        // later.
        List<string> order = new List<string>();
        KJSequenceCommand locked = null;
        KJSequencer sequencer = new KJSequencer("test");
        // Priority, not insertion order, decides the run order: "first" (priority 0) runs before
        // the lock (1), which runs before "late" (2), even though "late" was added first.
        sequencer.Add(() => order.Add("late"), 0.2f, 2);
        sequencer.Add(() => order.Add("first"), 0.2f, 0);
        // Passing true makes this a locking command; nothing queued after it runs until Unlock is
        // called on the command it receives.
        sequencer.Add(command => { order.Add("lock"); locked = command; }, 0.2f, true, 1);

        // Six frames fall short of the 0.2 s delay, and fourteen frames in total pass it, so only
        // the highest-priority command has run by then.
        Frames(6);
        Assert.Empty(order);
        Frames(8);
        Assert.Equal(new[] { "first" }, order);
        // Two seconds is well past "late"'s own delay, yet it still waits behind the unlocked
        // lock.
        Seconds(2f);
        Assert.Equal(new[] { "first", "lock" }, order);

        locked.Unlock();
        Seconds(0.3f);
        Assert.Equal(new[] { "first", "lock", "late" }, order);

        // On an idle sequencer a zero-delay command runs inside Add itself, which is why the list
        // already ends with "last lock" before any frame passes.
        sequencer.Add(command => { order.Add("last lock"); locked = command; }, 0f, true);
        sequencer.Add(() => order.Add("after"), 0f);
        Assert.Equal("last lock", order[order.Count - 1]);
        // Unlock releases the queued zero-delay command at once, within the same call.
        locked.Unlock();
        Assert.Equal("after", order[order.Count - 1]);
    }
}

public class TweenTests : EngineTest
{
    [Fact]
    public void ValueTweenEasesFromZeroToOneAndCompletes()
    {
        List<float> values = new List<float>();
        bool done = false;
        // values.Add receives every eased sample; BackOut goes past 1 before settling, so some
        // sample exceeds 1 while the last one is exactly 1.
        KJTween.ValueTo(values.Add, 0.5f, () => done = true, KJ.EaseType.BackOut);
        Seconds(0.6f);
        Assert.True(done);
        Assert.Equal(1f, values[values.Count - 1]);
        Assert.True(values.Exists(v => v > 1f), "BackOut overshoots its end");
        // The first sample is already above zero and the samples rise, so the tween starts moving
        // on its first update.
        Assert.True(values[0] > 0f && values[0] < values[1]);
    }

    [Fact]
    public void MoveScaleAndColourTweensReachTheirTargetsOnObjectsAndKJObjects()
    {
        GameObject plain = new GameObject("plain");
        Image image = plain.AddComponent<Image>();
        // The same calls are tried on a plain GameObject and on a KJObject, whose own x field must
        // follow its transform.
        KJObject kj = new GameObject("kj").AddComponent<KJObject>();

        KJTween.MoveTo(plain, new Vector3(100f, 50f, 0f), 0.5f, null, KJ.EaseType.InOut);
        KJTween.MoveXTo(kj, -40f, 0.5f);
        KJTween.ScaleTo(plain, 2f, 0.5f, null, KJ.EaseType.In);
        // ColorTo reaches the Image added to the object, including the alpha of 0.5.
        KJTween.ColorTo(plain, new Color(1f, 0f, 0f, 0.5f), 0.5f);
        Seconds(0.25f);
        // Halfway through, the InOut move is strictly between start and target, so it is animating
        // rather than jumping.
        Assert.InRange(plain.transform.localPosition.x, 1f, 99f);
        Seconds(0.35f);

        Assert.Equal(new Vector3(100f, 50f, 0f), plain.transform.localPosition);
        Assert.Equal(-40f, kj.transform.localPosition.x);
        Assert.Equal(-40f, kj.x);
        Assert.Equal(Vector3.one * 2f, plain.transform.localScale);
        Assert.Equal(new Color(1f, 0f, 0f, 0.5f), image.color);
    }

    [Fact]
    public void ShakeOscillatesAroundItsAnchorAndSettlesBack()
    {
        GameObject go = new GameObject("shaken");
        go.transform.localPosition = new Vector3(10f, 0f, 0f);
        bool done = false;
        // The object starts at x 10, which the shake must swing around and return to once done.
        KJTween.Shake(go, 20f, 30f, 0.9f, KJ.Axis.X, () => done = true);
        // min and max start at the anchor and record the extremes over twenty single frames, each
        // of which must reach more than 5 units away on either side.
        float min = 10f, max = 10f;
        for(int i = 0; i < 20; i++)
        {
            Frames(1);
            min = Mathf.Min(min, go.transform.localPosition.x);
            max = Mathf.Max(max, go.transform.localPosition.x);
        }
        Assert.True(min < 5f && max > 15f);
        Seconds(2f);
        Assert.True(done);
        Assert.Equal(10f, go.transform.localPosition.x);
    }

    [Fact]
    public void LoopingTweenGoesBackAndForthWithoutCompleting()
    {
        List<float> values = new List<float>();
        bool done = false;
        // The trailing true makes the tween loop, so over three 0.25 s spans it goes up and back
        // down and never calls its completion.
        KJTween.ValueTo(values.Add, 0.25f, () => done = true, KJ.EaseType.Linear, KJTime.TimeSpaceType.Game, true);
        Seconds(0.75f);
        Assert.False(done);
        // After the first sample equal to 1, some later sample drops below 0.5, showing the value
        // turned back.
        int top = values.IndexOf(1f);
        Assert.True(top > 0 && values.GetRange(top, values.Count - top).Exists(v => v < 0.5f));
    }

    [Fact]
    public void TweenManagerStartsItsListOneAfterAnotherWithTheDelayBetween()
    {
        // Each object gets a 0.1 s move to y 100; the manager then runs the three tweens in order
        // with a 0.3 s gap between starts.
        GameObject[] objects = { new GameObject("a"), new GameObject("b"), new GameObject("c") };
        KJTween[] tweens = new KJTween[3];
        for(int i = 0; i < 3; i++)
            tweens[i] = KJTween.MoveTo(objects[i], new Vector3(0f, 100f, 0f), 0.1f);
        KJTweenManager manager = new KJTweenManager();
        manager.Run(tweens);
        manager.Start(0.3f);

        Seconds(0.5f);
        // At 0.5 s the first move is finished but the third has not started, so its y is still 0;
        // by 1.1 s it has arrived as well.
        Assert.Equal(100f, objects[0].transform.localPosition.y);
        Assert.Equal(0f, objects[2].transform.localPosition.y);
        Seconds(0.6f);
        Assert.Equal(100f, objects[2].transform.localPosition.y);
    }
}

public class PoolTests : EngineTest
{
    /// <summary>
    /// Builds an inactive model carrying KJObject, named after that type, with the given cap,
    /// hard-cap flag and per-frame prewarm count.
    /// </summary>
    private static KJPool.PoolEntry Entry(int max, bool hardCapped, int perFrame = 0)
    {
        GameObject model = new GameObject("KJObject");
        model.AddComponent<KJObject>();
        model.SetActive(false);
        return new KJPool.PoolEntry { modelPrefab = model, maxAmount = max, isHardCapped = hardCapped, loadPerFrame = perFrame };
    }

    [Fact]
    public void GetNewHandsOutFreeObjectsRecyclesTheOldestWhenHardCappedAndDeactivateAllFreesThem()
    {
        KJPool pool = KJSingleton<KJPool>.Singleton;
        // The pool is a shared singleton, so each test clears it before adding its own entry.
        pool.Clear();
        // With no per-frame load count, AddPoolList hands back no loader.
        Assert.Null(pool.AddPoolList(Entry(2, true)));

        KJObject first = KJPool.GetNew<KJObject>();
        KJObject second = KJPool.GetNew<KJObject>();
        Assert.NotSame(first, second);
        Assert.True(first.gameObject.activeSelf);
        // Both objects of the hard-capped entry are in use, so a third request recycles the
        // oldest, the first one.
        Assert.Same(first, KJPool.GetNew<KJObject>());

        pool.DeactivateAll();
        Assert.False(first.gameObject.activeSelf);
        Assert.False(second.gameObject.activeSelf);
        // A name with no entry yields null.
        Assert.Null(KJPool.GetNew("Unknown"));
    }

    [Fact]
    public void AnUncappedPoolGrowsAndAPrewarmLoaderCreatesItsObjectsFrameByFrame()
    {
        KJPool pool = KJSingleton<KJPool>.Singleton;
        pool.Clear();
        // A per-frame count of 2 makes AddPoolList return a loader that creates the four prewarmed
        // objects over several frames.
        KJLoader loader = pool.AddPoolList(Entry(4, false, 2));
        loader.Start();
        Frames(2);
        // Progress is the fraction of the four objects made so far: half after two frames, all
        // after four.
        Assert.Equal(0.5f, loader.Progress);
        Frames(2);
        Assert.Equal(1f, loader.Progress);

        // Six distinct objects from a pool capped at four without a hard cap shows that it grows
        // instead of recycling.
        HashSet<KJObject> objects = new HashSet<KJObject>();
        for(int i = 0; i < 6; i++)
            objects.Add(KJPool.GetNew<KJObject>());
        Assert.Equal(6, objects.Count);
    }
}

public class CameraTests : EngineTest
{
    [Fact]
    public void CameraSetsMovesShakesAndPunchesAndSubjectsProjectThroughIt()
    {
        // The core singleton is set up before the camera and its subjects are used.
        KJSingleton<KJCore>.Initialize();
        KJCameraSubject subject = new GameObject("subject").AddComponent<KJCameraSubject>();
        subject.V2Position = new Vector2(150f, 80f);

        KJCamera.SetCameraTo(new Vector3(100f, 50f, 0f));
        Frames(1);
        Assert.Equal(new Vector3(100f, 50f, 0f), KJCamera.Singleton.finalPosition);
        // The subject is placed relative to the camera: (150, 80) minus (100, 50) gives (50, 30).
        Assert.Equal(new Vector3(50f, 30f, 0f), subject.transform.localPosition);

        KJCamera.MoveCameraTo(new Vector2(300f, 50f));
        Frames(1);
        // One frame after MoveCameraTo the camera is part of the way there; three seconds later it
        // has arrived at x 300.
        Assert.InRange(KJCamera.Singleton.finalPosition.x, 101f, 299f);
        Seconds(3f);
        Assert.Equal(300f, KJCamera.Singleton.finalPosition.x, 1);

        KJCamera.Shake(30f);
        Frames(2);
        // The shake moves y off 50 within two frames and has settled back to 50 after two seconds.
        Assert.NotEqual(50f, KJCamera.Singleton.finalPosition.y);
        Seconds(2f);
        Assert.Equal(50f, KJCamera.Singleton.finalPosition.y, 2);

        // Punch drives the camera's z to 20, which changes how subjects are scaled.
        KJCamera.Punch(20f, 0.3f);
        Seconds(0.4f);
        Assert.Equal(20f, KJCamera.Singleton.finalPosition.z, 3);
        Frames(1);
        // With the camera at x 300, the subject at x 150 sits 150 to its left, and at camera depth
        // 20 that offset and the scale are both multiplied by 1.25.
        Assert.Equal(-150f * 1.25f, subject.transform.localPosition.x, 1);
        Assert.Equal(1.25f, subject.transform.localScale.x, 3);
        // Giving the subject the same depth of 20 as the camera brings its scale back to 1.
        subject.V3Position = new Vector3(150f, 80f, 20f);
        Frames(1);
        Assert.Equal(1f, subject.transform.localScale.x, 3);
    }
}

public class ParticleTests : EngineTest
{
    /// <summary>
    /// Exposes the system's protected active list so the tests can count particles and read the
    /// first one.
    /// </summary>
    private class CountedSystem : KJParticleSystem
    {
        public int Active { get { return activeList.Count; } }
        public KJParticle First { get { return activeList[0]; } }
    }

    /// <summary>
    /// Builds an emitter at (10, 20) with decay 0.5 s, power 100, direction pi/2, zero radius and
    /// burst data of 30 over 0.5 s.
    /// </summary>
    private static KJEmitter Emitter(CountedSystem system)
    {
        KJEmitterData data = new KJEmitterData();
        data.SetDecay(0.5f);
        data.SetPower(100f);
        data.SetDirection(Mathf.PI * 0.5f);
        data.SetRadius(0f);
        data.SetBurstData(30, 0.5f);
        KJEmitter emitter = system.GetNewEmitter();
        emitter.SetEmitterData(data);
        emitter.position = new Vector2(10f, 20f);
        return emitter;
    }

    [Fact]
    public void ExplodedParticlesMoveInTheirDirectionAndReturnWhenTheyDecay()
    {
        CountedSystem system = new CountedSystem();
        system.Initialize(50);
        // Explode puts all ten particles in the active list at once.
        Emitter(system).Explode(10);
        Assert.Equal(10, system.Active);
        Frames(6);
        // Direction pi/2 sends the particle along +x: after six frames x has grown past 11 while y
        // stays at 20.
        Assert.True(system.First.CalibratedPosition.x > 11f);
        Assert.Equal(20f, system.First.CalibratedPosition.y, 3);
        Seconds(0.5f);
        // After the 0.5 s decay every particle has gone back to the system.
        Assert.Equal(0, system.Active);

        // SpawnLine yields the 30 particles given by the burst data.
        Emitter(system).SpawnLine(Vector2.zero, new Vector2(150f, 0f));
        Assert.Equal(30, system.Active);
    }

    [Fact]
    public void BurstEmitsOverItsTimeThenStopsAndAStartedEmitterEmitsPerSecond()
    {
        CountedSystem system = new CountedSystem();
        system.Initialize(100);
        KJEmitter burst = Emitter(system);
        // Burst emits over its time and then stops, so a quarter second in only part of the
        // particles are active, and 1.5 s later the active list is empty.
        burst.Burst(0f, 5f);
        Seconds(0.25f);
        Assert.InRange(system.Active, 10, 20);
        Seconds(1.5f);
        Assert.Equal(0, system.Active);

        KJEmitter steady = Emitter(system);
        // A started emitter keeps emitting per second until Terminate, after which the rest decay
        // and the list empties.
        steady.Start();
        Seconds(0.4f);
        Assert.InRange(system.Active, 10, 15);
        steady.Terminate();
        Seconds(1f);
        Assert.Equal(0, system.Active);
    }
}

public class InputTests : EngineTest
{
    [Fact]
    public void LocksLetThroughOnlyWhatTheirModeAllows()
    {
        GameObject single = new GameObject("single"), other = new GameObject("other");
        // With no lock, any object is let through.
        Assert.True(KJInput.IsUnlockedLockedFor(other));

        // A pop-up lock lets through only callers that pass true.
        KJInput.LockForPopUp();
        Assert.True(KJInput.IsUnlockedLockedFor(other, true));
        Assert.False(KJInput.IsUnlockedLockedFor(other));
        Assert.False(KJInput.IsLockedForPopUp);

        // A single lock lets through only its own object, even for callers that pass true.
        KJInput.LockForSingle(single);
        Assert.True(KJInput.IsUnlockedLockedFor(single));
        Assert.False(KJInput.IsUnlockedLockedFor(other, true));

        // A full lock blocks even a caller passing true; Unlock then clears it.
        KJInput.Lock();
        Assert.False(KJInput.IsUnlockedLockedFor(single, true));
        Assert.True(KJInput.IsLockedForPopUp);
        KJInput.Unlock();
        Assert.False(KJInput.IsLocked);
    }

    [Fact]
    public void AButtonPressesAndCallsItsDelegateOnlyOnAnUnlockedReleaseInsideIt()
    {
        GameObject go = new GameObject("button");
        go.transform.position = new Vector3(300f, 200f, 0f);
        ((RectTransform)go.transform).sizeDelta = new Vector2(200f, 100f);
        go.AddComponent<Image>();
        // The animator on the button shrinks it while pressed and restores its scale and colour
        // afterwards.
        KJButtonAnimatorCore animator = go.AddComponent<KJButtonAnimatorCore>();
        int pressed = 0;
        go.AddComponent<KJButtonCore>().SetActionDelegate(() => pressed++);

        // The press at (320, 210) lies inside the 200 by 100 rect around (300, 200); the later
        // release at (600, 210) is outside it.
        Engine.SetMouse(320f, 210f, true);
        Frames(10);
        // Held for ten frames, the button has shrunk below 0.95 of its size.
        Assert.True(go.transform.localScale.x < 0.95f);
        Engine.SetMouse(320f, 210f, false);
        Frames(1);
        // Releasing inside the button calls its delegate exactly once; a second later scale and
        // colour are back where they started.
        Assert.Equal(1, pressed);
        Seconds(1f);
        Assert.Equal(1f, go.transform.localScale.x);
        Assert.Equal(animator.originalColor, animator.targetGraphic.color);

        // Pressing inside but releasing outside the rect must not call the delegate.
        Engine.SetMouse(320f, 210f, true);
        Frames(2);
        Engine.SetMouse(600f, 210f, false);
        Frames(2);
        Assert.Equal(1, pressed);

        // With input locked, a full press and release inside the button is ignored.
        KJInput.Lock();
        Engine.SetMouse(320f, 210f, true);
        Frames(2);
        Engine.SetMouse(320f, 210f, false);
        Frames(2);
        Assert.Equal(1, pressed);
    }
}

public class TextTests
{
    [Fact]
    public void ColoursConvertToHexAndBack()
    {
        // 255, 128 and 0 become FF, 80 and 00.
        Assert.Equal("FF8000", KJColor.ColorToHex(new Color32(255, 128, 0, 255)));
        Color color = KJColor.HexToColor("3366CC");
        // Hex to colour and back gives the same six digits, with alpha fully opaque.
        Assert.Equal(new Color32(0x33, 0x66, 0xCC, 255), (Color32)color);
        Assert.Equal("3366CC", KJColor.ColorToHex(color));
    }

    [Fact]
    public void StringSequenceRevealsItsCharactersPerStepThenEndsOnce()
    {
        KJStringSequence sequence = new KJStringSequence();
        int ended = 0;
        sequence.SetDelegate(() => ended++);
        // Four characters are revealed per step: "Arch" after one step, "Archer" after two.
        sequence.Set("Archer", 0f, 4);
        sequence.Step();
        Assert.Equal("Arch", sequence.CurrentText);
        sequence.Step();
        Assert.Equal("Archer", sequence.CurrentText);
        // The extra steps past the end must call the end delegate only once.
        sequence.Step();
        sequence.Step();
        Assert.True(sequence.isDone);
        Assert.Equal(1, ended);

        // Without a count one character is revealed per step, and End shows the whole text at
        // once.
        sequence.Set("Bow");
        sequence.Step();
        Assert.Equal("B", sequence.CurrentText);
        sequence.End();
        Assert.Equal("Bow", sequence.CurrentText);
    }
}
