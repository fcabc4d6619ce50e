/*
 * Exercises KJCanary on the Landing scene. Each test loads the scene to reach the singleton,
 * drives sound effects, music sets, ambience and track fades over game time, and then reads the
 * AudioSources on the canary object to check clips, volumes and pitch. The last test restarts the
 * engine on the same data path to check that the music and sound toggles persist.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>KJCanary with the Canary prefab: sound effects, music sets, rendered and ambience tracks, toggles.</summary>
public class AudioTests : EngineTest
{
    private static KJCanary Canary()
    {
        Engine.LoadScene("Landing");
        Frames(1);
        return KJCanary.Singleton;
    }

    private static List<AudioSource> Playing(KJCanary canary, string clip)
    {
        // Only sources on the canary object itself are searched.
        return new List<AudioSource>(canary.GetComponents<AudioSource>()).FindAll(s => s.isPlaying && s.clip.name == clip);
    }

    [Fact]
    public void ASoundEffectPlaysThroughTheNextSourceOncePerFramePerNameWithRandomPitchOnRequest()
    {
        Canary();
        AudioSource first = KJCanary.PlaySoundEffect("BowRelease");
        Assert.Equal("BowRelease", first.clip.name);
        Assert.True(first.isPlaying);
        Assert.Equal(1f, first.pitch);
        // A second request for the same name in the same frame gives null.
        Assert.Null(KJCanary.PlaySoundEffect("BowRelease"));

        AudioSource second = KJCanary.PlaySoundEffect("Dash", true);
        Assert.NotSame(first, second);
        // A random pitch falls within 0.75 to 1.25 and is never exactly 1.
        Assert.InRange(second.pitch, 0.75f, 1.25f);
        Assert.NotEqual(1f, second.pitch);

        Frames(1);
        // In the next frame the same name plays again, through a source different from both
        // earlier ones.
        AudioSource third = KJCanary.PlaySoundEffect("BowRelease");
        Assert.NotSame(first, third);
        Assert.NotSame(second, third);
        Assert.True(KJCanary.PlaySoundEffect("Victory").isPlaying);
    }

    [Fact]
    public void MusicSetsPlayAClipPerTrackEachBarAndMoveToASetTheyLeadTo()
    {
        KJCanary canary = Canary();
        KCSet first = canary.currentSet;
        KCTrack ruby = canary.TrackOf(KJCanary.TrackType.Ruby), obsidian = canary.TrackOf(KJCanary.TrackType.Obsidian);
        // Clip names are the set's name followed by the track type. Topaz has no clip in this set.
        Assert.Equal(first.name + "Ruby", ruby.CurrentAudioSource.clip.name);
        Assert.True(ruby.CurrentAudioSource.isPlaying);
        Assert.True(obsidian.CurrentAudioSource.isPlaying);
        Assert.Null(canary.TrackOf(KJCanary.TrackType.Topaz).CurrentAudioSource.clip);

        // The 0.1 s margin makes sure the bar has ended before the set is read.
        Seconds(first.lengthInSeconds + 0.1f);
        KCSet second = canary.currentSet;
        Assert.Equal(first.setsToGoTo[0], second.type);
        Assert.Equal(second.name + "Obsidian", obsidian.CurrentAudioSource.clip.name);

        Seconds(second.lengthInSeconds);
        // The second set leads back to the first.
        Assert.Same(first, canary.currentSet);
        Assert.Equal(first.name + "Ruby", ruby.CurrentAudioSource.clip.name);

        // With canGoToAllSets, any set may follow, so the test checks only membership.
        first.canGoToAllSets = true;
        Seconds(first.lengthInSeconds * 5f);
        Assert.Contains(canary.currentSet, canary.Sets);
    }

    [Fact]
    public void AmbienceCrossfadesBetweenItsTwoTracksAndAnUnknownTrackLogsTheError()
    {
        KJCanary canary = Canary();
        KJCanary.PlayAmbience("AmbienceLoop", 2f, 2f);
        Seconds(1f);
        AudioSource old = Playing(canary, "AmbienceLoop")[0];
        Assert.True(old.loop);
        // Fading in over 2 s, the source is at about 0.5 after one second.
        Assert.Equal(0.5f, old.volume, 1);

        KJCanary.PlayAmbience("AmbienceLoop", 2f, 2f);
        Seconds(1f);
        List<AudioSource> both = Playing(canary, "AmbienceLoop");
        Assert.Equal(2, both.Count);
        AudioSource next = both.Find(s => s != old);
        // The old source was at 0.5 and is now at about 0.25, while the new one has risen to 0.5.
        Assert.Equal(0.25f, old.volume, 1);
        Assert.Equal(0.5f, next.volume, 1);

        Seconds(1.1f);
        Assert.False(old.isPlaying);
        Assert.Equal(1f, next.volume);

        // The debug flag must be on for the missing-track error to reach the log.
        KJDebug.IsActive = true;
        KJCanary.PlayRenderedMusic("Missing");
        Assert.Contains(Engine.Log, line => line.Contains("Track Missing is not found"));

        // With a zero fade time, only one ambience source is left playing. DisableMusic then mutes
        // it without stopping it.
        KJCanary.PlayAmbience("AmbienceLoop", 0f);
        Assert.Single(Playing(canary, "AmbienceLoop"));
        KJCanary.DisableMusic();
        Assert.Equal(0f, Playing(canary, "AmbienceLoop")[0].volume);
    }

    [Fact]
    public void CombatAndAmbienceFadeTheRubyAndObsidianTracksOverTheirTimes()
    {
        KJCanary canary = Canary();
        KCTrack ruby = canary.TrackOf(KJCanary.TrackType.Ruby), obsidian = canary.TrackOf(KJCanary.TrackType.Obsidian);
        canary.SwitchToCombat();
        Seconds(10f);
        // Halfway through a 20 s fade, ruby is at 0.15 of its 0.3 and obsidian at 0.5 of 1, so
        // both rose evenly from 0.
        Assert.Equal(0.15f, ruby.Volume, 2);
        Assert.Equal(0.5f, obsidian.Volume, 2);
        Seconds(10.1f);
        Assert.Equal(0.3f, ruby.Volume);
        Assert.Equal(1f, obsidian.Volume);

        canary.SwitchToAmbience();
        Seconds(4f);
        // Ruby climbs from 0.3 to 1 over about 8 s, reaching 0.65 at 4 s.
        Assert.Equal(0.65f, ruby.Volume, 2);
        Seconds(4.1f);
        Assert.Equal(1f, ruby.Volume);
        Assert.Equal(0f, obsidian.Volume);
        Assert.Equal(1f, ruby.CurrentAudioSource.volume);
    }

    [Fact]
    public void DisabledMusicAndSoundsStayOffAfterARestartUntilEnabledAgain()
    {
        KJCanary canary = Canary();
        KJCanary.DisableMusic();
        KJCanary.DisableSoundEffects();
        Assert.Null(KJCanary.PlaySoundEffect("Positive"));
        KJCanary.PlayAmbience("AmbienceLoop", 0f);
        canary.SwitchToCombat();
        Seconds(1f);
        Assert.Empty(Playing(canary, "AmbienceLoop"));
        Assert.Equal(0f, canary.TrackOf(KJCanary.TrackType.Obsidian).Volume);

        // Resetting on the same data path keeps saved settings. Scenes must be registered again
        // after each reset.
        string data = Application.persistentDataPath;
        Engine.Reset(data);
        Scenes.Register();
        canary = Canary();
        Assert.False(KJCanary.IsMusicEnabled);
        Assert.Null(KJCanary.PlaySoundEffect("Positive"));

        KJCanary.EnableMusic();
        KJCanary.EnableSoundEffects();
        Assert.NotNull(KJCanary.PlaySoundEffect("Positive"));
        // With music enabled again, ruby reaches full volume within 5.1 s.
        Seconds(5.1f);
        Assert.Equal(1f, canary.TrackOf(KJCanary.TrackType.Ruby).Volume);

        Engine.Reset(data);
        Scenes.Register();
        Canary();
        Assert.True(KJCanary.IsMusicEnabled);
        Assert.True(KJCanary.IsSoundEnabled);
    }
}
