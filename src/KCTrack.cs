/*
 * Wraps two AudioSources on one GameObject and alternates between them, so a new clip starts on
 * the idle source while the previous one keeps sounding until it is stopped or faded. Volume and
 * Pan are clamped and written to both sources. Fades register a per-frame step and a completion
 * callback with KJTime. Each SetVolumeTarget call replaces any pending target and callback.
 */
using UnityEngine;

public class KCTrack
{
  private AudioSource audioSource1;
  private AudioSource audioSource2;
  private AudioSource _currentAudioSource;
  public KJCanary.TrackType type;
 
  private float volumeTarget;
  private float volumeChangePerSecond;
  private KJ.VoidDelegate onChangeComplete;

  private float _Pan;
  private float _Volume = 1f;

  public KCTrack(KJCanary.TrackType type, GameObject gameObject)
  {
    this.type = type;
    this.audioSource1 = gameObject.AddComponent<AudioSource>();
    this.audioSource2 = gameObject.AddComponent<AudioSource>();
  }

  public AudioSource CurrentAudioSource
  {
    get
    {
      // Falls back to the first source. SwitchAudioSource already assigns the field on the first
      // SetClip, so this only covers reads before any clip is set.
      if(_currentAudioSource == null)
        _currentAudioSource = audioSource1;
      return _currentAudioSource;
    }
  }

  public float Volume 
  {
    get
    {
      return _Volume;
    }
    set
    {
      _Volume = value;
      // Clamped to 0..1, so setting 1.3 stores 1.
      if(_Volume > 1f)
        _Volume = 1f;
      if(_Volume < 0f)
        _Volume = 0f;
      audioSource1.volume = _Volume;
      audioSource2.volume = _Volume; 
    }
  }

  public float Pan
  {
    get
    {
      return _Pan;
    }
    set
    { 
      _Pan = value;
      if(_Pan > 1f)
        _Pan = 1f;
      if(_Pan < -1f)
        _Pan = -1f;
      audioSource1.panStereo = _Pan;
      audioSource2.panStereo = _Pan;
    }
  }

  public void SetAndPlayClip(AudioClip audioClip, bool loop = false, float delay = 0f)
  {
    SetClip(audioClip, loop);
    // A null clip is assigned but not played.
    if(CurrentAudioSource.clip != null)
    {
      if(delay == 0f)
        CurrentAudioSource.Play();
      else
        CurrentAudioSource.PlayDelayed(delay);
    }
  }

  public void SetClip(AudioClip audioClip, bool loop = false)
  {
    // Switches before stopping, so only the newly chosen source is stopped and the other keeps
    // playing. On the first call the field is null, which is not audioSource2, so audioSource2 is
    // picked.
    SwitchAudioSource();
    CurrentAudioSource.Stop();
    CurrentAudioSource.loop = loop;
    CurrentAudioSource.clip = audioClip;
  }

  public void Play()
  {
    if(CurrentAudioSource.clip != null)
      CurrentAudioSource.Play();
  }

  public void FadeIn(float time, float startVolume = 0f)
  {
    Volume = startVolume;
    SetVolumeTarget(1f, time);
  }

  public void FadeOut(float time = 3f)
  {
    // StopAll runs once the volume reaches zero.
    SetVolumeTarget(0f, time, StopAll);
  }

  public void StopAll()
  {
    audioSource1.Stop();
    audioSource2.Stop();
  }

  private void SwitchAudioSource()
  {
    _currentAudioSource = _currentAudioSource == audioSource2 ? audioSource1 : audioSource2;
  }
  
  private void RunVolumeChange()
  {
    // Takes a linear step scaled by frame time; the Volume setter clamps any overshoot.
    Volume += volumeChangePerSecond * Time.deltaTime;
  }

  private void EndVolumeChange()
  {
    // Snaps to the exact target to remove the drift left by the per-frame steps.
    Volume = volumeTarget;
    if(onChangeComplete != null)
      onChangeComplete();
    KJTime.Remove(RunVolumeChange);
  }

  public void SetVolumeTarget(float volumeTarget, float timeToChange = 5f, KJ.VoidDelegate onChangeComplete = null)
  {
    this.volumeTarget = volumeTarget;
    this.onChangeComplete = onChangeComplete;

    // A zero time applies the target at once and drops any fade still registered.
    if(timeToChange == 0f)
    {
      this.Volume = volumeTarget;
      KJTime.Remove(RunVolumeChange);
      KJTime.Remove(EndVolumeChange);
      if(onChangeComplete != null)
        onChangeComplete();
    }
    else
    {
      float volumeDifference = volumeTarget - Volume;
      // The rate is taken from the current volume: going from 0.2 to 1 over 4 seconds gives 0.2
      // per second.
      this.volumeChangePerSecond = volumeDifference / timeToChange; 
      KJTime.Add(KJTime.TimeSpaceType.System, RunVolumeChange, 0f, 0);
      KJTime.Add(KJTime.TimeSpaceType.System, EndVolumeChange, timeToChange, 1);
    }
  }

}
