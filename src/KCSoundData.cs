/*
 * Plays named sound effects through a fixed pool of 35 child AudioSources, handed out in turn.
 * Initialize must run first, because it indexes clips by name and builds the pool. Each named
 * effect plays at most once until ResetPlayStatus clears its flag, and its clip variants cycle in
 * order on each play.
 */
using System.Collections.Generic;

using UnityEngine;

public class KCSoundData : MonoBehaviour
{
  [System.Serializable]
  public class KCSoundEffectClip
  {
    public string name;
    public AudioClip[] audioClip;
    [HideInInspector]
    public int currentIndex;
    [HideInInspector]
    public bool hasBeenPlayed;
  }

  public KCSoundEffectClip[] clips;

  private Dictionary<string, KCSoundEffectClip> soundDictionary;
  
  private AudioSource[] audioSources;
  private int currentSourceIndex;

  public void Initialize()
  {
    // setup sound dictionary

    this.soundDictionary = new Dictionary<string, KCSoundEffectClip>();
    foreach(KCSoundEffectClip clip in this.clips)
    {
      // Dictionary.Add throws if two clips share a name, so names must be unique.
      this.soundDictionary.Add(clip.name, clip);
    }

    // setup audio sources

    int total = 35;
    this.audioSources = new AudioSource[total];

    for(int i = 0; i < total; i++)
    {
      GameObject sourceObject = new GameObject("Sound Effect Source " + i);
      this.audioSources[i] = sourceObject.AddComponent<AudioSource>();
      sourceObject.transform.parent = this.transform;

      AudioSource source = this.audioSources[i];
      source.dopplerLevel = 0f;
      source.maxDistance = 800f;
      source.spatialBlend = 0.5f;
      source.rolloffMode = AudioRolloffMode.Linear;
    }
  }

  private AudioSource CurrentAudioSource
  {
    get 
    {
      return this.audioSources[this.currentSourceIndex];
    }
  }

  public AudioSource PlaySoundById(string soundName, Vector2 position, bool randomPitch = false)
  {

    // An unknown name throws KeyNotFoundException here.
    KCSoundEffectClip clipStruct = soundDictionary[soundName];
    // A clip that has already played returns null and uses no source until ResetPlayStatus runs.
    if(clipStruct.hasBeenPlayed == true)
      return null;
    else
      clipStruct.hasBeenPlayed = true;
    
    AudioSource currentAudioSource = this.CurrentAudioSource; 
    currentAudioSource.volume = 1f;
    currentAudioSource.clip = clipStruct.audioClip[clipStruct.currentIndex];
    
    if(randomPitch)
      currentAudioSource.pitch = Random.value * 0.5f + 0.75f;
    else
      currentAudioSource.pitch = 1f;

    currentAudioSource.Play();   

    Transform sourceTransform = currentAudioSource.transform;
    // Z comes from the main camera, so only x and y of the given position matter.
    sourceTransform.position = new Vector3(position.x, position.y, Camera.main.transform.position.z);

    // Moves to the next variant and wraps: with three clips the index goes 0, 1, 2, 0.
    if(++clipStruct.currentIndex == clipStruct.audioClip.Length)
      clipStruct.currentIndex = 0;
    
    // The pool wraps the same way, so the 36th play reuses the first source and cuts off whatever
    // it was still playing.
    if(++this.currentSourceIndex == this.audioSources.Length)
      this.currentSourceIndex = 0;

    return currentAudioSource;
  }
  
  public void ResetPlayStatus()
  {
    foreach(KCSoundEffectClip clipStruct in clips)
    {
      clipStruct.hasBeenPlayed = false;
    }
  }
}
