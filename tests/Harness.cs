using UnityEngine;
using Xunit;

// The engine stand-in is global: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts a fresh play: a reset engine with the project's scenes registered.</summary>
public abstract class EngineTest
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts from a reset engine.
    /// </summary>
    protected EngineTest()
    {
        Engine.Reset();
        Scenes.Register();
    }

    protected static void Frames(int count)
    {
        Engine.RunFrames(count);
    }

    protected static void Seconds(float seconds)
    {
        // At 60 frames per second, rounded: 0.3 s is 18 frames.
        Engine.RunFrames((int)System.Math.Round(seconds * 60f));
    }
}
