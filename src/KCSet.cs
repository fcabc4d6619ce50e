/*
 * Holds one set's settings and its clips, each tagged with a track type, and picks one clip at
 * random from those whose track matches a requested type.
 */
using System.Collections.Generic;
using UnityEngine;

public class KCSet : MonoBehaviour
{

  [System.Serializable]
  public class KCMiniClip
  {
    public KJCanary.TrackType track;
    public AudioClip audioClip;
  }

  public string name;
  public KJCanary.SetType type;
  public KJCanary.SetType[] setsToGoTo;
  public bool canGoToAllSets;
  public float lengthInSeconds;
  public KCMiniClip[] clips;

  [HideInInspector]
  public KCMiniClip currentClip;

  /// <summary>
  /// Filters clips by track into a new list. When no clip matches, or clips is empty, it returns
  /// null rather than calling the dice helper.
  /// </summary>
  public KCMiniClip RandomClipForTrack(KJCanary.TrackType trackType)
  {
    // collect

    List<KCMiniClip> clipList = new List<KCMiniClip>();
    foreach(KCMiniClip clip in this.clips)
    {
      if(clip.track == trackType)
        clipList.Add(clip);
    }

    // pick

    if(clipList.Count > 0)
      return KJDice.TrueRandomMemberOf<KCMiniClip>(clipList);
    else
      return null;
  }

}
