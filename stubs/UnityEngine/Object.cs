// Plain stand-in of the Unity engine (not Unity's code): Object, with the destroyed-equals-null
// rule, Destroy at the end of the frame, DontDestroyOnLoad and Instantiate of a prefab hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Gives engine objects Unity's equality rules, where a destroyed object equals null and tests
    /// false. Destroy is scheduled through Engine. Instantiate copies a GameObject hierarchy member
    /// by member, then points fields, arrays, generic lists and events that referred into the
    /// source hierarchy at the matching copies, all inside an Engine.Loading scope.
    /// </summary>
    public class Object
    {
        private static int _nextInstanceId = 1;
        private readonly int _instanceId = _nextInstanceId++;
        private string _name = string.Empty;

        internal bool destroyed;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public int GetInstanceID()
        {
            return _instanceId;
        }

        /// <summary>
        /// This uses the short type name, giving "Cube (GameObject)", where Unity prints the full
        /// name, "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null && !(other is Object))
            {
                return false;
            }
            return this == o;
        }

        public override int GetHashCode()
        {
            return _instanceId;
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj))
            {
                return;
            }
            Engine.ScheduleDestroy(obj, Time.time + t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component)
            {
                go = ((Component)target).gameObject;
            }
            if (go != null)
            {
                go.transform.root.gameObject.keptOnLoad = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (go is T)
                {
                    return go as T;
                }
                T found = go.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Clone(original, position, rotation);
        }

        private static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject;
            if (source == null && original is Component)
            {
                source = ((Component)original).gameObject;
            }
            if (source == null)
            {
                Object copy = (Object)original.MemberwiseCloneObject();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone;
            using (Engine.Loading())
            {
                clone = CloneHierarchy(source, map);
                clone.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map)
                {
                    if (pair.Value is Component)
                    {
                        RemapFields(pair.Value, map);
                    }
                }
                if (position.HasValue)
                {
                    clone.transform.position = position.Value;
                }
                if (rotation.HasValue)
                {
                    clone.transform.rotation = rotation.Value;
                }
            }
            return map[original];
        }

        private object MemberwiseCloneObject()
        {
            Object copy = (Object)MemberwiseClone();
            typeof(Object).GetField("_instanceId", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(copy, _nextInstanceId++);
            return copy;
        }

        private static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject clone = new GameObject(source.name, source.transform.GetType() == typeof(RectTransform) ? new Type[] { typeof(RectTransform) } : new Type[0]);
            clone.tag = source.tag;
            clone.layer = source.layer;
            clone.SetActiveSilently(source.activeSelf);
            map[source] = clone;
            source.transform.CopyLocalTo(clone.transform);
            map[source.transform] = clone.transform;
            foreach (Component component in source.ComponentsWithoutTransform())
            {
                Component copy = (Component)component.MemberwiseCloneObject();
                copy.destroyed = false;
                clone.AttachClonedComponent(copy);
                map[component] = copy;
            }
            foreach (Transform child in source.transform.Children())
            {
                GameObject childClone = CloneHierarchy(child.gameObject, map);
                childClone.transform.SetParent(clone.transform, false);
            }
            return clone;
        }

        private static void RemapFields(Object target, Dictionary<Object, Object> map)
        {
            for (Type type = target.GetType(); type != null && type != typeof(Object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.FieldType.IsValueType || field.FieldType == typeof(string) || field.Name == "_gameObject")
                    {
                        continue;
                    }
                    object value = field.GetValue(target);
                    object mapped = RemapValue(value, map);
                    if (!ReferenceEquals(mapped, value))
                    {
                        field.SetValue(target, mapped);
                    }
                }
            }
        }

        internal static object RemapValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null)
            {
                return null;
            }
            Object asObject = value as Object;
            if (!ReferenceEquals(asObject, null))
            {
                Object mapped;
                return map.TryGetValue(asObject, out mapped) ? mapped : value;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(RemapValue(copy.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList && value.GetType().IsGenericType)
            {
                IList list = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in (IList)value)
                {
                    list.Add(RemapValue(item, map));
                }
                return list;
            }
            Events.UnityEventBase unityEvent = value as Events.UnityEventBase;
            if (unityEvent != null)
            {
                return unityEvent.CloneRemapped(map);
            }
            EventSystems.EventTrigger.Entry triggerEntry = value as EventSystems.EventTrigger.Entry;
            if (triggerEntry != null)
            {
                return triggerEntry.CloneRemapped(map);
            }
            return value;
        }
    }
}
