/*
 * Builds and caches tk2d sprite collections from Resources so that sprites can be set by path.
 * SetSprite looks up a dir/name key and, on a miss, builds a one-sprite collection from the whole
 * texture. A second path packs many sprites into one atlas: BeginNewAtlas, then AddSprite for each
 * sprite, then RenderCollection. RenderCollection lays out the sprite objects in the scene,
 * renders them with a camera into a texture, and points every pending entry at the new collection.
 * All collections live under one holder object that survives scene loads until Reset.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

public class KJRender : KJSingleton<KJRender>
{
  private GameObject holder;
  private Dictionary<string, KJRenderInfo> renderDict;

  protected override void OnInitialize()
  {
    holder = new GameObject("KJ Render Holder"); 
    // Persisting the holder keeps the collections, and the renderDict entries that point at them,
    // valid across scene loads.
    UnityEngine.Object.DontDestroyOnLoad(holder);
    renderDict = new Dictionary<string, KJRenderInfo>();
    Reset();
    base.OnInitialize();
  }

  public void _Reset()
  {
    renderDict.Clear();
    // Destroy takes effect at the end of the frame, so the children still exist for the rest of
    // this frame.
    foreach (Transform trans in holder.transform)
    {
      GameObject.Destroy(trans.gameObject);
    }
  }

  public static void Reset()
  {
    KJRender.Singleton._Reset();
  }

  public static void SetSprite(tk2dSprite sprite, string name, string directory = "")
  {
    string dir = string.Empty;
    // An empty directory gives just the name; otherwise the key is dir/name, matching the keys the
    // other methods use.
    if(directory != string.Empty)
      dir += directory + "/";
    string fullName = dir + name;

    KJRenderInfo info = KJRender.Singleton.GetRenderInfo(fullName);
    if(info == null)
    {
      // This adds the entry to renderDict under the same fullName, so the second lookup finds it.
      CollectionFromTexture(name, directory);
      info = KJRender.Singleton.GetRenderInfo(fullName);
    } 
    // An entry from AddSprite still has a null collection until RenderCollection runs.
    sprite.SetSprite(info.collection, info.spriteId);
  }

  private KJRenderInfo GetRenderInfo(string name)
  {
    KJRenderInfo renderInfo;
    // A missing key leaves renderInfo null, which SetSprite treats as not built.
    renderDict.TryGetValue(name, out renderInfo);
    return renderInfo;
  }

  #region Proxy Support

  /*  This class provides functions used to create atlases from single textures at runtime.
   */

  public class KJRenderInfo
  {
    public tk2dSpriteCollectionData collection;
    public string spriteId;  
    public string name;
  }

  private class SpriteSorter : IComparer<KJSpriteInfo>
  {
    /// <summary>
    /// Orders sprites widest first, so the shelf packer places wide sprites before narrow ones fill
    /// the rows.
    /// </summary>
    public int Compare(KJSpriteInfo sprite1, KJSpriteInfo sprite2) 
    {
      if(sprite1.sprite.rect.width > sprite2.sprite.rect.width)
        return -1;
      else if(sprite1.sprite.rect.width < sprite2.sprite.rect.width)
        return 1;
      else
        return 0;
    }
  }

  private float defaultPixelSize = 1f;
  private string defaultShader = "KJ Lighten";

  private List<KJSpriteInfo> spriteInfoList = new List<KJSpriteInfo>();
  private List<KJRenderInfo> proxyRenderList = new List<KJRenderInfo>();
  private bool isEnabled;

  private string proxyAtlasName;

  private float camSize = 10.25f;
  private float textureSize = 2048f;

  private string[] names;
  private Rect[] regions;
  private Vector2[] anchors;
  private float regionFactor;

  private Camera renderCamera;

  public Texture2D CreateAtlasTexture(int textureSize)
  {
    // Uses a 24-bit depth buffer; the texture copies the color at full size with no mipmaps.
    RenderTexture renderTexture = new RenderTexture(textureSize, textureSize, 24);
    Texture2D texture = new Texture2D(textureSize, textureSize, TextureFormat.ARGB32, false);

    renderCamera = (UnityEngine.Object.Instantiate(Resources.Load("KJRenderCamera")) as GameObject).GetComponent<Camera>();
    renderCamera.orthographicSize = this.camSize;
    renderCamera.aspect = 1f;
    renderCamera.targetTexture = renderTexture;
    renderCamera.Render();
    // ReadPixels reads from the active render texture, so that texture must be made active first
    // and cleared afterwards.
    RenderTexture.active = renderTexture;
    texture.ReadPixels(new Rect(0f, 0f, textureSize, textureSize), 0, 0);
    texture.Apply();
    RenderTexture.active = null;
    // Only the render texture is destroyed here; the camera object stays until ClearAtlasSupport.
    renderCamera.targetTexture = null;
    UnityEngine.Object.Destroy(renderTexture);
    return texture;
  }

  public void SortSprites()
  {
    int spriteCount = spriteInfoList.Count;
    this.names = new string[spriteCount];
    this.regions = new Rect[spriteCount];
    this.anchors = new Vector2[spriteCount];

    SpriteSorter sorter = new SpriteSorter();
    spriteInfoList.Sort(sorter);
    
    // World units per pixel: 10.25 / 1024, about 0.01, so the 2048-pixel texture spans the
    // camera's 20.5-unit view.
    regionFactor = 1f / ((textureSize * 0.5f) / camSize);
    float halfTexSize = textureSize * 0.5f;

    float posY = 0f;
    float maxY = 0f;
    float posX = 0f;
    float availableWidth = textureSize;

    for(int i = 0; i < spriteCount; i++)
    {
      KJSpriteInfo spriteInfo = spriteInfoList[i];
      this.names[i] = spriteInfo.name;
      Rect rect = spriteInfo.sprite.rect;
      Vector2 pos = new Vector2();
      // Shelf packing: a sprite too wide for the rest of the row starts a new row at the lowest
      // bottom edge so far. With widths 1200, 900 and 800, the 900 starts row two at x 0 and the
      // 800 follows at x 900.
      if(rect.width > availableWidth)
      {
        posY = maxY;
        availableWidth = textureSize;
        posX = 0f;
      }
      pos.x = posX;
      pos.y = posY;
      
      posX += rect.width;
      availableWidth -= rect.width;

      float newMaxY = pos.y + rect.height;
      if(newMaxY > maxY)
        maxY = newMaxY;
      
      // Moves the pixel center to texture-centered coordinates with y pointing up, so the render
      // camera sees the sprite where its region says.
      Vector2 sceneAwarePos = new Vector2(pos.x + rect.width * 0.5f - halfTexSize, halfTexSize - (pos.y + rect.height * 0.5f));
      Vector3 localPos = sceneAwarePos * regionFactor;
      localPos.z = 10010f;
      spriteInfo.gameObject.transform.localPosition = localPos;

      this.anchors[i] = rect.center;
      // The region is in pixels, with pos.y counted from the top as in the layout above.
      this.regions[i] = new Rect(pos.x, pos.y, rect.width, rect.height);
    }
  }

  public void BeginNewAtlas(string atlasName = "New Atlas")
  {
    if(isEnabled == false)
      return;

    ClearAtlasSupport();
    proxyAtlasName = atlasName;
  }

  // do the work
  // add them to the internal data sorter
  public void AddSprite(string name, string directory = "")
  {
    if(isEnabled == false)
      return;

    string dir = string.Empty;
    if(directory != string.Empty)
      dir += directory + "/";
    string fullName = dir + name;

    // Sprites already known by fullName are skipped, so adding one twice packs it only once.
    if(renderDict.ContainsKey(fullName) == false)
    {
      GameObject spriteInfoObject = UnityEngine.Object.Instantiate(Resources.Load("KJSpriteInfo")) as GameObject;
      KJSpriteInfo spriteInfo = spriteInfoObject.GetComponent<KJSpriteInfo>();
      spriteInfo.Deploy(name, directory);
      spriteInfoList.Add(spriteInfo);
    
      KJRenderInfo newRenderInfo = new KJRenderInfo();
      newRenderInfo.name = fullName;
      // In the atlas each sprite is identified by its full path, which matches the names array
      // built from KJSpriteInfo.name in SortSprites.
      newRenderInfo.spriteId = fullName;
      renderDict.Add(fullName, newRenderInfo);
      proxyRenderList.Add(newRenderInfo);
    }
  } 

  // render atlas
  public void RenderCollection()
  {

    if(isEnabled == false)
      return;

    // SortSprites must run before rendering so that the sprite objects are in place when the
    // camera captures them.
    SortSprites();

    tk2dSpriteCollectionData newSpriteCollectionData = tk2dSpriteCollectionData.CreateFromTexture(
      CreateAtlasTexture((int)textureSize),
      tk2dSpriteCollectionSize.PixelsPerMeter(1f),
      names,
      regions,
      anchors);
    newSpriteCollectionData.material.shader = Shader.Find("Meldevia/" + defaultShader);
    newSpriteCollectionData.gameObject.transform.parent = holder.transform;
    newSpriteCollectionData.gameObject.name = proxyAtlasName;
    
    foreach(KJRenderInfo renderInfo in proxyRenderList)
    {
      // Only entries from this batch get the collection, because proxyRenderList is cleared
      // afterwards.
      renderInfo.collection = newSpriteCollectionData;
    }
    ClearAtlasSupport();
  }
  
  // clear any unneccesary info used to create the atlas
  private void ClearAtlasSupport()
  {
    // DestroyImmediate removes the sprite objects at once, so the next atlas render does not
    // capture them.
    for(int i = spriteInfoList.Count - 1; i > -1; i--)
    {
      KJSpriteInfo spriteInfo = spriteInfoList[i];
      UnityEngine.Object.DestroyImmediate(spriteInfo.gameObject);
    }

    if(this.renderCamera != null)
    {
      UnityEngine.Object.DestroyImmediate(renderCamera.gameObject);
      this.renderCamera = null;
    }

    proxyAtlasName = string.Empty;
    spriteInfoList.Clear();
    proxyRenderList.Clear();
  }

  #endregion

  public static tk2dSpriteCollectionData CollectionFromTexture(string textureName,
                                                               string directory = "",
                                                               float pixelSize = -1,
                                                               string shader = "KJ Lighten")
  {
    return KJRender.Singleton._CollectionFromTexture(textureName, directory, pixelSize, shader);
  }

  private tk2dSpriteCollectionData _CollectionFromTexture(string textureName,
                                                          string directory = "",
                                                          float pixelSize = -1,
                                                          string shader = "KJ Lighten")
  {

    string dir = string.Empty;
    if(directory != string.Empty)
      dir += directory + "/";
    string fullName = dir + textureName;
    
    tk2dSpriteCollectionData toReturn;

    // A missing texture loads as null, and the width read below then throws.
    Texture2D texture = Resources.Load<Texture2D>(fullName);

    Rect texRect = new Rect(0f, 0f, texture.width, texture.height);
    
    // -1 means use defaultPixelSize, which is 1.
    if(pixelSize == -1)
      pixelSize = defaultPixelSize;

    toReturn = tk2dSpriteCollectionData.CreateFromTexture(
      texture,
      tk2dSpriteCollectionSize.PixelsPerMeter(pixelSize),
      new string[] { "N" },
      new Rect[] { texRect },
      new Vector2[] { texRect.center }); 
    toReturn.spriteCollectionName = fullName;
    toReturn.transform.parent = holder.transform;
    toReturn.gameObject.name = "SC: " + fullName;

    toReturn.material.shader = Shader.Find("Meldevia/" + shader);

    KJRenderInfo newRenderInfo = new KJRenderInfo();
    newRenderInfo.name = fullName;
    newRenderInfo.collection = toReturn;
    // The whole texture becomes one sprite named N, so every single-texture entry uses that id.
    newRenderInfo.spriteId = "N";
    // Add throws on a duplicate key; SetSprite only calls this after a lookup miss.
    renderDict.Add(fullName, newRenderInfo);

    return toReturn;
  }

}
