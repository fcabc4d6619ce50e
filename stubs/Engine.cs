// Stand-in for the Unity player loop, and the host API that plays Unity's part: the console host in
// example/ and the tests register scene builders, load scenes, run frames, move the mouse, reset the
// whole engine between plays and print the live hierarchy. Not part of Unity's API.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();

        private static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        private static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
        private static List<KeyValuePair<FieldInfo, object>> staticSnapshot;
        private static bool building;
        internal static int suspendAwake;
        private static string pendingScene;

        /// <summary>Everything the project logged through Debug since the last Reset.</summary>
        public static readonly List<string> Log = new List<string>();

        /// <summary>When true (tests), an exception thrown by the project's code is rethrown to the host;
        /// when false (the console host), it is logged and the frame goes on, as in Unity.</summary>
        public static bool StrictErrors = true;

        #region Scenes

        /// <summary>Registers a scene; its build index is the order of registration.</summary>
        public static void RegisterScene(string name, Action build)
        {
            scenes.RemoveAll(p => p.Key == name);
            scenes.Add(new KeyValuePair<string, Action>(name, build));
        }

        /// <summary>Loads the first scene, as the player does at launch.</summary>
        public static void LoadScene(string name)
        {
            Load(name, false);
        }

        internal static void RequestLoad(string name) { pendingScene = name; }

        internal static void RequestLoad(int index) { pendingScene = scenes[index].Key; }

        private static void Load(string name, bool notify)
        {
            int index = scenes.FindIndex(p => p.Key == name);
            if(index < 0)
                throw new ArgumentException("Scene '" + name + "' is not registered in the build.");
            foreach(GameObject go in objects.Where(o => o.transform.parent == null && !o.dontDestroyOnLoad).ToList())
                DestroyGameObject(go);
            FlushDestroy();

            building = true;
            try
            {
                scenes[index].Value();
            }
            finally
            {
                building = false;
            }
            foreach(GameObject go in objects.ToList())
                if(go.activeInHierarchy)
                    AwakeObject(go);

            if(notify)
                foreach(MonoBehaviour b in behaviours.ToList())
                    if(b && b.gameObject.activeInHierarchy)
                        Send(b, "OnLevelWasLoaded", index);
        }

        /// <summary>Sets a serialized field of a scene's component, as the scene file does in Unity.</summary>
        public static void SetField(object target, string field, object value)
        {
            FieldInfo info = Serialization.FindField(target.GetType(), field);
            if(info == null)
                throw new ArgumentException(target.GetType().Name + " has no field " + field);
            info.SetValue(target, value);
        }

        #endregion

        #region Frames

        public static void RunFrames(int count, float deltaTime = 1f / 60f)
        {
            for(int i = 0; i < count; i++)
                Step(deltaTime);
        }

        private static void Step(float deltaTime)
        {
            // smoothDeltaTime is the frame's given delta, with no smoothing as in Unity.
            Time.deltaTime = deltaTime;
            Time.smoothDeltaTime = deltaTime;
            Time.time += deltaTime;
            Input.BeginFrame();

            // Only Start and Update are sent per frame; Unity also sends FixedUpdate and
            // LateUpdate, which no behaviour gets here.
            MonoBehaviour[] snapshot = behaviours.ToArray();
            foreach(MonoBehaviour b in snapshot)
            {
                if(Runs(b) && !b.started)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            foreach(MonoBehaviour b in snapshot)
                if(Runs(b) && b.started)
                    Send(b, "Update");

            FlushDestroy();
            if(pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                Load(name, true);
            }
        }

        private static bool Runs(MonoBehaviour b)
        {
            return !b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy;
        }

        #endregion

        #region Input

        public static void SetMouse(float x, float y, bool pressed)
        {
            Input.mousePosition = new Vector3(x, y, 0f);
            Input.pressed = pressed;
        }

        #endregion

        #region Lifecycle

        internal static void Awake(MonoBehaviour b)
        {
            if(b.awoken || building || suspendAwake > 0)
                return;
            b.awoken = true;
            Send(b, "Awake");
        }

        internal static void AwakeTree(GameObject go)
        {
            if(building || suspendAwake > 0 || !go.activeInHierarchy)
                return;
            AwakeObject(go);
            foreach(Transform child in go.transform.children.ToList())
                if(child.gameObject.activeInHierarchy)
                    AwakeTree(child.gameObject);
        }

        private static void AwakeObject(GameObject go)
        {
            foreach(Component c in go.components.ToList())
                if(c is MonoBehaviour b && !b.destroyed)
                    Awake(b);
        }

        internal static void Send(MonoBehaviour b, string message, int level = 0)
        {
            MethodInfo method = MessageOf(b.GetType(), message);
            if(method == null)
                return;
            try
            {
                method.Invoke(b, method.GetParameters().Length == 1 ? new object[] { level } : null);
            }
            catch(TargetInvocationException e)
            {
                Debug.Log("Exception in " + b.GetType().Name + "." + message + ": " + e.InnerException);
                if(StrictErrors)
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        // The most derived declaration of the message, private ones too, as Unity finds it.
        private static MethodInfo MessageOf(Type type, string message)
        {
            string key = type.FullName + "." + message;
            MethodInfo found;
            if(messages.TryGetValue(key, out found))
                return found;
            for(Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == message && (m.GetParameters().Length == 0
                        || (m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(int))));
                if(found != null)
                    break;
            }
            messages[key] = found;
            return found;
        }

        /// <summary>
        /// Destroys at once and sends no OnDisable or OnDestroy, which Unity sends to an active
        /// behaviour being destroyed.
        /// </summary>
        internal static void DestroyGameObject(GameObject go)
        {
            if(go.destroyed)
                return;
            foreach(Transform child in go.transform.children.ToList())
                DestroyGameObject(child.gameObject);
            Transform parent = go.transform.parent;
            if(parent != null)
                parent.children.Remove(go.transform);
            foreach(Component c in go.components)
                c.destroyed = true;
            go.destroyed = true;
            objects.Remove(go);
            behaviours.RemoveAll(b => b.gameObject == go);
        }

        private static void FlushDestroy()
        {
            while(pendingDestroy.Count > 0)
            {
                Object o = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                Object.DestroyImmediate(o);
            }
        }

        #endregion

        #region Reset

        /// <summary>Destroys everything and clears the engine's state and the static fields of the
        /// project's classes, as Unity's domain reload does on each play. PlayerPrefs are read again
        /// from the file under dataPath (a fresh folder when none is given).</summary>
        public static void Reset(string dataPath = null, int seed = 0)
        {
            foreach(GameObject go in objects.ToList())
                DestroyGameObject(go);
            objects.Clear();
            behaviours.Clear();
            pendingDestroy.Clear();
            scenes.Clear(); // a new play registers its build's scenes again: none from the last play keeps its index
            pendingScene = null;
            building = false;
            Log.Clear();

            Time.Reset();
            Input.Reset();
            Screen.Reset();
            Resources.Reset();
            Application.Reset(dataPath ?? Path.Combine(Path.GetTempPath(), "kj-" + Guid.NewGuid().ToString("N")));
            PlayerPrefs.Reset();
            // Seeds Random with a fixed value, 0 unless given, so each play repeats one sequence,
            // where Unity seeds it differently on each start.
            Random.InitState(seed);
            Social.Reset();
            Advertisements.Advertisement.Reset();
            RestoreProjectStatics();
        }

        /// <summary>
        /// Restores each static field to the value read at the first Reset: a reference-typed field
        /// gets back that same object with its current contents, and readonly fields are left as
        /// they are, whereas a domain reload runs the initializers again.
        /// </summary>
        private static void RestoreProjectStatics()
        {
            if(staticSnapshot == null)
            {
                staticSnapshot = new List<KeyValuePair<FieldInfo, object>>();
                foreach(Type type in ProjectTypes())
                    foreach(FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if(!f.IsLiteral && !f.IsInitOnly)
                            staticSnapshot.Add(new KeyValuePair<FieldInfo, object>(f, f.GetValue(null)));
            }
            foreach(KeyValuePair<FieldInfo, object> pair in staticSnapshot)
                pair.Key.SetValue(null, pair.Value);
        }

        // The project's classes, and the closed generic bases they use (KJSingleton<KJCore>...).
        private static IEnumerable<Type> ProjectTypes()
        {
            Assembly project = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "Assembly-CSharp");
            if(project == null)
                yield break;
            HashSet<Type> seen = new HashSet<Type>();
            foreach(Type type in project.GetTypes())
            {
                if(type.ContainsGenericParameters)
                    continue;
                for(Type t = type; t != null && t.Assembly == project; t = t.BaseType)
                    if(!t.ContainsGenericParameters && seen.Add(t))
                        yield return t;
            }
        }

        #endregion

        #region Hierarchy

        /// <summary>The live hierarchy: names, active state, local positions and Text contents.</summary>
        public static string Hierarchy()
        {
            StringBuilder sb = new StringBuilder();
            foreach(GameObject go in objects)
                if(!go.destroyed && go.transform.parent == null)
                    Print(sb, go.transform, 0);
            return sb.ToString();
        }

        private static void Print(StringBuilder sb, Transform t, int depth)
        {
            GameObject go = t.gameObject;
            sb.Append(' ', depth * 2).Append(go.name);
            if(!go.activeSelf)
                sb.Append(" (inactive)");
            sb.Append(' ').Append(t.localPosition.ToString());
            UI.Text text = go.GetComponent<UI.Text>();
            if(text != null && !string.IsNullOrEmpty(text.text))
                sb.Append(" \"").Append(text.text).Append('"');
            sb.AppendLine();
            for(int i = 0; i < t.children.Count; i++)
            {
                // a run of like leaves (pooled particles...) prints as one line
                int same = 1;
                while(i + same < t.children.Count && t.children[i].children.Count == 0 && t.children[i + same].children.Count == 0
                    && t.children[i + same].gameObject.name == t.children[i].gameObject.name
                    && t.children[i + same].gameObject.activeSelf == t.children[i].gameObject.activeSelf)
                    same++;
                if(same > 2)
                {
                    sb.Append(' ', depth * 2 + 2).Append(t.children[i].gameObject.name).Append(" x").Append(same)
                        .AppendLine(t.children[i].gameObject.activeSelf ? string.Empty : " (inactive)");
                    i += same - 1;
                }
                else
                    Print(sb, t.children[i], depth + 1);
            }
        }

        #endregion
    }
}
