// Stand-in for UnityEngine.Resources: loads from the Resources folder beside the program the prefabs
// written as <path>.json (format in DESIGN.md), placeholder art (<path>.png -> Texture2D / Sprite, its
// size read from the file) and sounds (<path>.wav -> AudioClip).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static string Folder = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type type)
        {
            string file = Path.Combine(Folder, path);
            string key = path + ":" + type.Name;
            Object asset;
            if(cache.TryGetValue(key, out asset))
                return asset;

            if(File.Exists(file + ".json") && (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)))
            {
                GameObject prefab = (GameObject)(cache.TryGetValue(path + ":GameObject", out asset) ? asset : Prefab.Load(file + ".json"));
                cache[path + ":GameObject"] = prefab;
                asset = typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : prefab;
            }
            else if(File.Exists(file + ".png"))
            {
                byte[] png = File.ReadAllBytes(file + ".png");
                Texture2D texture = new Texture2D(BigEndian(png, 16), BigEndian(png, 20));
                texture.name = Path.GetFileName(path);
                // Any PNG loads as a Sprite spanning the whole texture; in Unity, Resources.Load
                // gives a Sprite only for a texture imported as one.
                asset = type == typeof(Sprite) ? new Sprite(texture) : texture;
            }
            else if(File.Exists(file + ".wav"))
            {
                asset = new AudioClip();
                asset.name = Path.GetFileName(path);
            }
            if(asset != null)
                cache[key] = asset;
            return asset;
        }

        internal static void Reset() { cache.Clear(); }

        private static int BigEndian(byte[] data, int offset)
        {
            return (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
        }
    }

    /// <summary>Builds a prefab asset from its JSON description: objects, components and their fields.</summary>
    internal static class Prefab
    {
        private static Dictionary<string, Type> types;

        internal static GameObject Load(string file)
        {
            using(JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
            {
                List<GameObject> all = new List<GameObject>();
                List<KeyValuePair<Component, JsonElement>> pending = new List<KeyValuePair<Component, JsonElement>>();
                GameObject root = Build(doc.RootElement, null, all, pending);
                // the first "type" key names the component's class; a later one is its field named type (KCSet.type)
                foreach(KeyValuePair<Component, JsonElement> pair in pending)
                {
                    bool named = false;
                    foreach(JsonProperty property in pair.Value.EnumerateObject())
                        if(named || property.Name != "type")
                            Assign(pair.Key, property.Name, property.Value, all);
                        else
                            named = true;
                }
                return root;
            }
        }

        private static GameObject Build(JsonElement e, Transform parent, List<GameObject> all, List<KeyValuePair<Component, JsonElement>> pending)
        {
            GameObject go = new GameObject(e.GetProperty("name").GetString(), true);
            all.Add(go);
            JsonElement value;
            if(e.TryGetProperty("active", out value) && !value.GetBoolean())
                go.SetActive(false);
            if(parent != null)
                go.transform.SetParent(parent, false);
            if(e.TryGetProperty("position", out value))
                go.transform.localPosition = (Vector3)Convert(value, typeof(Vector3), all);
            if(e.TryGetProperty("size", out value))
                ((RectTransform)go.transform).sizeDelta = (Vector2)Convert(value, typeof(Vector2), all);
            if(e.TryGetProperty("components", out value))
                foreach(JsonElement c in value.EnumerateArray())
                {
                    Component component = go.AddComponent(TypeOf(c.EnumerateObject().First(p => p.Name == "type").Value.GetString()));
                    pending.Add(new KeyValuePair<Component, JsonElement>(component, c));
                }
            if(e.TryGetProperty("children", out value))
                foreach(JsonElement child in value.EnumerateArray())
                    Build(child, go.transform, all, pending);
            return go;
        }

        private static Type TypeOf(string name)
        {
            if(types == null)
            {
                types = new Dictionary<string, Type>();
                foreach(Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                    foreach(Type t in assembly.GetTypes())
                        if(typeof(Component).IsAssignableFrom(t) && !types.ContainsKey(t.Name))
                            types[t.Name] = t;
            }
            Type type;
            if(!types.TryGetValue(name, out type))
                throw new ArgumentException("Prefab component type not found: " + name);
            return type;
        }

        // A serialized field by name, else a settable property (Graphic.color, Text.text, Behaviour.enabled).
        private static void Assign(object target, string name, JsonElement value, List<GameObject> all)
        {
            FieldInfo field = Serialization.FindField(target.GetType(), name);
            if(field != null)
            {
                field.SetValue(target, Convert(value, field.FieldType, all));
                return;
            }
            PropertyInfo property = target.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if(property == null || !property.CanWrite)
                throw new ArgumentException(target.GetType().Name + " has no field " + name);
            property.SetValue(target, Convert(value, property.PropertyType, all));
        }

        private static object Convert(JsonElement v, Type t, List<GameObject> all)
        {
            if(v.ValueKind == JsonValueKind.Null)
                return null;
            if(t == typeof(string))
                return v.GetString();
            if(t == typeof(bool))
                return v.GetBoolean();
            if(t.IsEnum)
                return Enum.Parse(t, v.GetString());
            if(t.IsPrimitive)
                return System.Convert.ChangeType(v.GetDouble(), t);
            if(t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Color) || t == typeof(Color32))
            {
                float[] n = v.EnumerateArray().Select(x => (float)x.GetDouble()).ToArray();
                float At(int i, float d) { return i < n.Length ? n[i] : d; }
                if(t == typeof(Vector2))
                    return new Vector2(At(0, 0f), At(1, 0f));
                if(t == typeof(Vector3))
                    return new Vector3(At(0, 0f), At(1, 0f), At(2, 0f));
                Color color = new Color(At(0, 0f), At(1, 0f), At(2, 0f), At(3, 1f));
                return t == typeof(Color) ? (object)color : (Color32)color;
            }
            if(typeof(Object).IsAssignableFrom(t))
                return Reference(v.GetString(), t, all);
            if(t.IsArray)
            {
                JsonElement[] items = v.EnumerateArray().ToArray();
                Array array = Array.CreateInstance(t.GetElementType(), items.Length);
                for(int i = 0; i < items.Length; i++)
                    array.SetValue(Convert(items[i], t.GetElementType(), all), i);
                return array;
            }
            object instance = Activator.CreateInstance(t, true);
            foreach(JsonProperty property in v.EnumerateObject())
                Assign(instance, property.Name, property.Value, all);
            Serialization.ApplyDefaults(instance);
            return instance;
        }

        // "#Name": that object of this prefab (or its component of the field's type); else a Resources path.
        private static Object Reference(string reference, Type t, List<GameObject> all)
        {
            GameObject go;
            if(reference.StartsWith("#"))
            {
                go = all.FirstOrDefault(o => o.name == reference.Substring(1));
                if(go == null)
                    throw new ArgumentException("Prefab has no object named " + reference);
            }
            else
            {
                Object asset = Resources.Load(reference, t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) ? typeof(GameObject) : t);
                if(asset == null)
                    throw new ArgumentException("Resource not found: " + reference);
                go = asset as GameObject;
                if(go == null)
                    return asset;
            }
            if(t == typeof(GameObject) || t == typeof(Object))
                return go;
            Component component = go.GetComponent(t);
            if(component == null)
                throw new ArgumentException(go.name + " has no " + t.Name);
            return component;
        }
    }
}
