/*
 * Loads a sprite from Resources by its dir/name path into the SpriteRenderer, keeping the path and
 * sprite for KJRender's atlas packing.
 */
using UnityEngine;

public class KJSpriteInfo : MonoBehaviour
{
  [HideInInspector]
  public string name;
  [HideInInspector]
  public Rect rect;
  [HideInInspector]
  public Sprite sprite;
  public SpriteRenderer spriteRenderer;

  public void Deploy(string name, string directory = "")
  {
    string dir = string.Empty;
    if(directory != string.Empty)
    {
      dir = directory + "/";
    }
    string fullName = dir + name;
    this.name = fullName;
    // A missing path loads null and leaves the renderer empty.
    sprite = Resources.Load<Sprite>(fullName);
    spriteRenderer.sprite = sprite;
  }
}
