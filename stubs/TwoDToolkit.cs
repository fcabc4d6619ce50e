// Stand-in for the 2D Toolkit plug-in (tk2dSprite, tk2dSpriteCollectionData, tk2dSpriteCollectionSize):
// a collection holds the sprite names and regions it was made from; a sprite keeps the collection and
// sprite it was set to. Nothing is drawn.
using UnityEngine;

public class tk2dSpriteCollectionSize
{
    public float pixelsPerMeter;

    public static tk2dSpriteCollectionSize PixelsPerMeter(float pixelsPerMeter)
    {
        tk2dSpriteCollectionSize size = new tk2dSpriteCollectionSize();
        size.pixelsPerMeter = pixelsPerMeter;
        return size;
    }
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
    public string spriteCollectionName;
    public Material material;
    public Texture2D texture;
    public string[] spriteNames;
    public Rect[] regions;
    public Vector2[] anchors;

    /// <summary>
    /// The size argument is ignored here, so pixelsPerMeter has no effect, whereas 2D Toolkit uses
    /// it to scale the sprites it builds.
    /// </summary>
    public static tk2dSpriteCollectionData CreateFromTexture(Texture2D texture, tk2dSpriteCollectionSize size,
        string[] names, Rect[] regions, Vector2[] anchors)
    {
        GameObject go = new GameObject("SpriteCollection");
        tk2dSpriteCollectionData data = go.AddComponent<tk2dSpriteCollectionData>();
        data.texture = texture;
        data.spriteNames = names;
        data.regions = regions;
        data.anchors = anchors;
        data.material = new Material();
        return data;
    }

    public int GetSpriteIdByName(string name)
    {
        return System.Array.IndexOf(spriteNames, name);
    }
}

public class tk2dSprite : MonoBehaviour
{
    [SerializeField]
    private tk2dSpriteCollectionData collection;
    [SerializeField]
    private int _spriteId;

    public Color color = Color.white;

    public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
    {
        int id = newCollection.GetSpriteIdByName(spriteName);
        if(id < 0)
            return false;
        collection = newCollection;
        _spriteId = id;
        return true;
    }
}
