// Stand-in for UnityEngine.Object: names, Instantiate, Destroy, DontDestroyOnLoad, FindObjectOfType,
// and Unity's null comparison of destroyed objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        private string _name = string.Empty;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            if(aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return (object)o != null && !o.destroyed; }

        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return base.GetHashCode(); }
        /// <summary>
        /// Unity's ToString adds the type in parentheses after the name; this stub returns the name
        /// alone.
        /// </summary>
        public override string ToString() { return name; }

        #region Instantiate

        public static Object Instantiate(Object original)
        {
            return Serialization.Clone(original);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object clone = Serialization.Clone(original);
            // The rotation argument is ignored; Unity sets the clone's rotation as well as its
            // position.
            GameObjectOf(clone).transform.position = position;
            return clone;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }

        internal static GameObject GameObjectOf(Object o)
        {
            return o is Component c ? c.gameObject : (GameObject)o;
        }

        #endregion

        #region Destroy

        // As Unity: the object goes at the end of the current frame.
        public static void Destroy(Object obj)
        {
            if(obj)
                Engine.pendingDestroy.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if(!obj)
                return;
            if(obj is GameObject go)
                Engine.DestroyGameObject(go);
            else if(obj is Component c)
            {
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else
                obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = GameObjectOf(target);
            go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        #endregion

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach(GameObject go in Engine.objects)
            {
                if(go.destroyed || !go.activeInHierarchy)
                    continue;
                if(type.IsInstanceOfType(go))
                    return go;
                Component c = go.GetComponent(type);
                if(c != null)
                    return c;
            }
            return null;
        }
    }
}
