/*
 * Tests for the terrain singleton, each starting from a freshly reset engine. Ground() builds an
 * environment from bare holder objects and hands it to the manager. It then resets, sets and
 * generates the terrain, so every test begins with a single piece. Later pieces appear only when a
 * query or display call reaches past the end of terrainList. The tests check the shape, peak
 * search, visibility window and camera-relative placement that follow.
 */
using UnityEngine;
using Xunit;

public class TerrainTests : EngineTest
{
    private static TerrainManager Manager
    {
        get { return KJSingleton<TerrainManager>.Singleton; }
    }

    // As GameScene.Start hands the environment to the manager.
    private static Environment Ground()
    {
        Environment environment = new GameObject("Environment").AddComponent<Environment>();
        Engine.SetField(environment, "groundHolder", new GameObject("GroundHolder"));
        Engine.SetField(environment, "bgHolder", new GameObject("BGHolder"));
        // Reset comes before Set and Generate so that no pieces from an earlier use of the
        // singleton remain in terrainList.
        Manager.Reset();
        Manager.Set(environment);
        Manager.Generate();
        return environment;
    }

    [Fact]
    public void TheTerrainSceneStartsTheManager()
    {
        Engine.LoadScene("Terrain");
        Assert.False(KJSingleton<TerrainManager>.HasBeenInitialized);
        Frames(1);
        Assert.True(KJSingleton<TerrainManager>.HasBeenInitialized);
    }

    [Fact]
    public void PiecesAreAddedOnDemandAndJoinWithoutAStep()
    {
        Ground();
        Assert.Single(Manager.terrainList);
        // Asking for x 4000 grows the list to three pieces, so every piece up to the one holding x
        // is filled in, not only that one.
        Assert.Equal(2, Manager.TerrainAtX(4000f).xStart / TerrainManager.kTerrainSize);
        Assert.Equal(3, Manager.terrainList.Count);

        float highest = float.MinValue, lowest = float.MaxValue, steepest = 0f;
        // Samples every unit across the three pieces, with steepest being the largest rise or fall
        // between neighbouring samples.
        for(float x = 0f; x < 3f * TerrainManager.kTerrainSize; x += 1f)
        {
            float y = Manager.YPointForX(x);
            highest = Mathf.Max(highest, y);
            lowest = Mathf.Min(lowest, y);
            steepest = Mathf.Max(steepest, Mathf.Abs(Manager.YPointForX(x + 1f) - y));
        }
        Assert.True(steepest < 10f, "the steepest step is " + steepest);
        // The limits subtract kTerrainDisplayOffset, so YPointForX returns heights already shifted
        // by that offset.
        Assert.True(highest <= TerrainManager.kPeakY + TerrainManager.kPeakVariance - TerrainManager.kTerrainDisplayOffset);
        Assert.True(lowest >= TerrainManager.kPeakMin - TerrainManager.kTerrainDisplayOffset);
        for(int i = 1; i < 3; i++)
            Assert.Equal(Manager.terrainList[i - 1].xEnd, Manager.terrainList[i].xStart);
    }

    [Fact]
    public void PeaksAndKeysAreFoundNearAnyPointOfTheGround()
    {
        Ground();
        // The start of the ground counts as a peak, so the nearest peak to x 0 is 0 itself.
        float previousPeak = Manager.NearestPeakTo(0f);
        Assert.Equal(0f, previousPeak);
        for(float x = 100f; x < 3f * TerrainManager.kTerrainSize; x += 150f)
        {
            float peak = Manager.NearestPeakTo(x);
            float key = Manager.NearestKeyTo(x);
            float top = Manager.YPointForX(peak);
            // A peak must be no lower than the ground 16 units either side, with the left sample
            // clamped at 0.
            Assert.True(Manager.YPointForX(Mathf.Max(peak - 16f, 0f)) <= top && Manager.YPointForX(peak + 16f) <= top, "a peak at " + peak);
            // A key point is never farther from x than the nearest peak.
            Assert.True(Mathf.Abs(key - x) <= Mathf.Abs(peak - x));
            Assert.True(Mathf.Abs(peak - x) <= (TerrainManager.kPeakIntervalMin + TerrainManager.kPeakIntervalVariance) * TerrainManager.kSegmentSize);
            if(peak != previousPeak)
                Assert.True(peak - previousPeak >= TerrainManager.kPeakIntervalMin * TerrainManager.kSegmentSize);
            previousPeak = peak;
        }
    }

    [Fact]
    public void DisplayShowsThePiecesAroundAnIndexAndHidesTheRest()
    {
        Ground();
        // Asking to show index 3 extends the list to five pieces, then only indices 2 to 4 stay
        // active.
        Manager.DisplayTerrain(3);
        Assert.Equal(5, Manager.terrainList.Count);
        for(int i = 0; i < 5; i++)
            Assert.Equal(i >= 2, Manager.terrainList[i].gameObject.activeSelf);
        // At index 0 the window is cut off at the start, so only pieces 0 and 1 remain shown.
        Manager.DisplayTerrain(0);
        for(int i = 0; i < 5; i++)
            Assert.Equal(i <= 1, Manager.terrainList[i].gameObject.activeSelf);
    }

    [Fact]
    public void TheEnvironmentPlacesEachPieceAndMovesGroundAndBackgroundWithTheCamera()
    {
        KJSingleton<KJCore>.Initialize();
        Environment environment = Ground();
        Terrain first = Manager.terrainList[0];
        // A piece sits at its own x start inside the ground holder, lowered by 400.
        Assert.Equal(new Vector3(0f, -400f, 0f), first.transform.localPosition);

        KJCamera.SetCameraTo(new Vector3(4000f, 100f, 0f));
        Frames(2);
        Transform ground = first.transform.parent;
        // After two frames the ground holder is offset by the negated camera position (4000, 100).
        Assert.Equal(new Vector3(-4000f, -100f, 0f), ground.localPosition);
        Assert.Equal(new Vector3(2f * TerrainManager.kTerrainSize, -400f, 0f), Manager.terrainList[2].transform.localPosition);

        GameObject background = GameObject.Find("BGHolder");
        Assert.Equal(2, background.transform.childCount);
        // The expected x is -(2000 % 1920) = -80, which wraps 2000 (half of the camera's 4000) by
        // 1920. The expected y is 62.
        Assert.Equal(new Vector3(-(2000f % 1920f), 70f - 8f, 0f), background.transform.localPosition);
    }
}
