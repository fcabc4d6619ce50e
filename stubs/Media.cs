// Stand-in for Unity's renderer and audio devices, kept plain: cameras, textures, sprites, materials
// and shaders hold their values and draw nothing; an AudioSource keeps its clip, volume and pitch and
// is playing from Play until Stop, silently. Texture sizes come from the placeholder files.

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float aspect = 1f;
        public RenderTexture targetTexture;

        /// <summary>The first live, active and enabled camera.</summary>
        public static Camera main
        {
            get
            {
                // Unity's Camera.main wants the MainCamera tag; this stub ignores tags and returns
                // the first enabled camera on an active object.
                foreach(GameObject go in Engine.objects)
                {
                    Camera c = go.GetComponent<Camera>();
                    if(c != null && c.enabled && go.activeInHierarchy)
                        return c;
                }
                return null;
            }
        }

        public void Render() { }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public enum TextureFormat { ARGB32, RGBA32 }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        public void ReadPixels(Rect source, int destX, int destY) { }

        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }
        public Texture2D texture { get; private set; }

        internal Sprite(Texture2D texture)
        {
            this.texture = texture;
            name = texture.name;
            rect = new Rect(0f, 0f, texture.width, texture.height);
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Unity returns null for a shader it cannot find; this stub always returns a new Shader
        /// carrying the name.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader shader = new Shader();
            shader.name = name;
            return shader;
        }
    }

    public class Material : Object
    {
        public Shader shader;
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
    }

    public static class Gizmos
    {
        // Editor-only drawing: nothing to draw here.
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public class AudioClip : Object { }

    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AudioSource : Behaviour
    {
        private float _volume = 1f;

        public AudioClip clip;
        public float pitch = 1f;
        public bool loop;
        public float time;
        public float panStereo;
        public float dopplerLevel = 1f;
        public float maxDistance = 500f;
        public float spatialBlend;
        public AudioRolloffMode rolloffMode;

        public bool isPlaying { get; private set; }

        public float volume
        {
            get { return _volume; }
            set { _volume = Mathf.Clamp01(value); }
        }

        public void Play() { PlayDelayed(0f); }

        /// <summary>
        /// The delay is ignored and nothing is scheduled; Unity starts the clip after the delay.
        /// </summary>
        public void PlayDelayed(float delay)
        {
            if(clip != null)
                isPlaying = true;
        }

        public void Stop() { isPlaying = false; }
    }
}
