// Stand-in for UnityEngine (engine core): Instantiate's deep clone and the serializer's never-null guarantees. No renderer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

#pragma warning disable SYSLIB0050

namespace UnityEngine
{
    internal static class Serializer
    {
        internal const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        // Engine base classes whose fields are engine state, not user data.
        internal static bool IsCoreBase(Type t)
        {
            return t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(ScriptableObject);
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0 && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
        }

        internal static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        internal static bool IsPlainSerializable(Type t)
        {
            if (!t.IsClass || t.IsAbstract || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t) || t.IsArray)
            {
                return false;
            }
            if (!typeof(UnityEventBase).IsAssignableFrom(t))
            {
                if ((t.Attributes & TypeAttributes.Serializable) == 0 || (t.Namespace ?? "").StartsWith("System"))
                {
                    return false;
                }
            }
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        // Unity's serializer never leaves a serialized string, list, array, UnityEvent or [Serializable] class null.
        internal static void FillDefaults(object obj, int depth)
        {
            if (depth > 7)
            {
                return;
            }
            for (Type t = obj.GetType(); !IsCoreBase(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (!IsSerialized(f))
                    {
                        continue;
                    }
                    Type ft = f.FieldType;
                    object v = f.GetValue(obj);
                    if (v == null)
                    {
                        if (ft == typeof(string))
                        {
                            f.SetValue(obj, "");
                        }
                        else if (ft.IsArray && ft.GetArrayRank() == 1)
                        {
                            f.SetValue(obj, Array.CreateInstance(ft.GetElementType(), 0));
                        }
                        else if (IsList(ft))
                        {
                            f.SetValue(obj, Activator.CreateInstance(ft));
                        }
                        else if (IsPlainSerializable(ft))
                        {
                            object inst = Activator.CreateInstance(ft, true);
                            FillDefaults(inst, depth + 1);
                            f.SetValue(obj, inst);
                        }
                    }
                    else if (!(v is UnityEventBase) && IsPlainSerializable(v.GetType()))
                    {
                        FillDefaults(v, depth + 1);
                    }
                }
            }
        }
    }

    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent)
        {
            if (Object.IsNull(original))
            {
                // Any other Object type gets only a shallow member copy with "(Clone)" appended to
                // its name. Unity's Instantiate instead creates a new engine object and copies its
                // serialized data into it.
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (original is GameObject go)
            {
                return CloneGameObject(go, parent, out _);
            }
            if (original is Component c)
            {
                CloneGameObject(c.gameObject, parent, out Dictionary<object, object> map);
                return (Object)map[c];
            }
            if (original is ScriptableObject so)
            {
                ScriptableObject copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                CopyFields(so, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
                Serializer.FillDefaults(copy, 0);
                copy.name = so.name + "(Clone)";
                Engine.scriptables.Add(copy);
                return copy;
            }
            MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
            Object shallow = (Object)memberwise.Invoke(original, null);
            shallow.name = original.name + "(Clone)";
            return shallow;
        }

        private static GameObject CloneGameObject(GameObject original, Transform parent, out Dictionary<object, object> map)
        {
            map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            Engine.BeginDefer();
            try
            {
                GameObject root = CreateTree(original, map, pairs);
                foreach (KeyValuePair<Component, Component> pair in pairs)
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
                foreach (KeyValuePair<Component, Component> pair in pairs)
                {
                    Serializer.FillDefaults(pair.Value, 0);
                }
                root.name = original.name + "(Clone)";
                Transform rt = root.transformRef;
                Transform ot = original.transformRef;
                if (!Object.IsNull(parent))
                {
                    rt.SetParent(parent, false);
                }
                else
                {
                    // Of a RectTransform, only sizeDelta is carried over to the clone. Unity's
                    // clone copies every serialized layout value of the RectTransform.
                    rt.localPos = ot.position;
                    rt.localRot = ot.rotation;
                    rt.localEuler = rt.localRot.eulerAngles;
                }
                return root;
            }
            finally
            {
                Engine.EndDefer();
            }
        }

        private static GameObject CreateTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject g = new GameObject(src.name);
            g.tag = src.tag;
            g.activeSelfFlag = src.activeSelfFlag;
            map[src] = g;
            Transform st = src.transformRef;
            if (st is RectTransform srt)
            {
                g.AddComponent<RectTransform>();
                ((RectTransform)g.transformRef).sizeDelta = srt.sizeDelta;
            }
            Transform gt = g.transformRef;
            gt.localPos = st.localPos;
            gt.localRot = st.localRot;
            gt.localScl = st.localScl;
            gt.localEuler = st.localEuler;
            map[st] = gt;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                Engine.AttachComponent(g, cc);
                if (c is Behaviour b)
                {
                    ((Behaviour)cc).enabledFlag = b.enabledFlag;
                }
                map[c] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(c, cc));
            }
            foreach (Transform child in st.children)
            {
                GameObject cg = CreateTree(child.gameObject, map, pairs);
                cg.transformRef.parentRef = gt;
                gt.children.Add(cg.transformRef);
            }
            return g;
        }

        // Every field, any access level: object references into the clone are remapped, value types copied,
        // lists/arrays/serializable classes/UnityEvents deep copied; other reference types keep the clone's own value.
        private static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            // Value-type and Object fields are copied even when they are not serialized. Unity's
            // Instantiate copies only serialized fields and leaves the others at the values the
            // new instance starts with.
            for (Type t = src.GetType(); !Serializer.IsCoreBase(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Serializer.Declared))
                {
                    if (f.IsLiteral)
                    {
                        continue;
                    }
                    if (TryCopy(f.GetValue(src), f.FieldType, map, 0, false, out object copy))
                    {
                        f.SetValue(dst, copy);
                    }
                }
            }
        }

        private static bool TryCopy(object value, Type declared, Dictionary<object, object> map, int depth, bool inEvent, out object result)
        {
            result = null;
            if (value == null)
            {
                return typeof(Object).IsAssignableFrom(declared) || declared == typeof(string) || declared.IsArray
                    || Serializer.IsList(declared) || Serializer.IsPlainSerializable(declared);
            }
            Type vt = value.GetType();
            if (value is Object o)
            {
                result = map.TryGetValue(o, out object mapped) ? mapped : o;
                return true;
            }
            if (vt.IsValueType || value is string)
            {
                result = value;
                return true;
            }
            if (value is Delegate d)
            {
                if (!inEvent)
                {
                    return false;
                }
                result = RemapDelegate(d, map);
                return true;
            }
            if (depth > 10)
            {
                return false;
            }
            if (vt.IsArray && vt.GetArrayRank() == 1)
            {
                Array src = (Array)value;
                Array arr = Array.CreateInstance(vt.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++)
                {
                    object item = src.GetValue(i);
                    arr.SetValue(TryCopy(item, vt.GetElementType(), map, depth + 1, inEvent, out object ci) ? ci : item, i);
                }
                result = arr;
                return true;
            }
            if (Serializer.IsList(vt))
            {
                IList src = (IList)value;
                IList list = (IList)Activator.CreateInstance(vt);
                Type elem = vt.GetGenericArguments()[0];
                foreach (object item in src)
                {
                    list.Add(TryCopy(item, elem, map, depth + 1, inEvent, out object ci) ? ci : item);
                }
                result = list;
                return true;
            }
            bool isEvent = value is UnityEventBase;
            if (isEvent || Serializer.IsPlainSerializable(vt))
            {
                object copy = Activator.CreateInstance(vt, true);
                for (Type t = vt; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(Serializer.Declared))
                    {
                        // Every field of a UnityEvent is copied, serialized or not, and its
                        // delegate targets are remapped into the clone. Unity carries over only
                        // the persistent listeners, not those added at run time with AddListener.
                        if (f.IsLiteral || f.IsStatic || (!isEvent && !inEvent && !Serializer.IsSerialized(f)))
                        {
                            continue;
                        }
                        if (TryCopy(f.GetValue(value), f.FieldType, map, depth + 1, isEvent || inEvent, out object fc))
                        {
                            f.SetValue(copy, fc);
                        }
                    }
                }
                result = copy;
                return true;
            }
            return false;
        }

        private static Delegate RemapDelegate(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (Delegate part in d.GetInvocationList())
            {
                Delegate p = part;
                if (part.Target != null && map.TryGetValue(part.Target, out object target))
                {
                    p = Delegate.CreateDelegate(part.GetType(), target, part.Method);
                }
                result = Delegate.Combine(result, p);
            }
            return result;
        }
    }
}
