// Host: fills the leaf widgets a scene component's code only writes to (texts, images, buttons, plain objects) with blank children.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Widgets
{
    static readonly Assembly engine = typeof(GameObject).Assembly;

    public static GameObject Child(Transform parent, string name, params Type[] components)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<RectTransform>();
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        foreach (Type t in components)
        {
            go.AddComponent(t);
        }
        return go;
    }

    // A child carrying T (and the extra components), its own leaf widgets filled.
    public static T Child<T>(Component parent, string name, params Type[] extra) where T : Component
    {
        return Fill(Child(parent.transform, name, extra).AddComponent<T>());
    }

    // Every null serialized field of a leaf type gets a blank child named after it; empty lists of a leaf type get two.
    public static T Fill<T>(T c) where T : Component
    {
        for (Type t = c.GetType(); t != null && t.Assembly != engine; t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if ((!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || f.IsDefined(typeof(NonSerializedAttribute)))
                {
                    continue;
                }
                Type ft = f.FieldType;
                if (Leaf(ft) != null)
                {
                    if (f.GetValue(c) as UnityEngine.Object == null)
                    {
                        f.SetValue(c, Make(c.transform, f.Name, ft));
                    }
                }
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && Leaf(ft.GetGenericArguments()[0]) != null)
                {
                    IList list = (IList)f.GetValue(c) ?? (IList)Activator.CreateInstance(ft);
                    for (int i = list.Count; i < 2; i++)
                    {
                        list.Add(Make(c.transform, f.Name + i, ft.GetGenericArguments()[0]));
                    }
                    f.SetValue(c, list);
                }
            }
        }
        return c;
    }

    // The concrete type to create for a field type, or null if the host must supply it.
    static Type Leaf(Type t)
    {
        if (t == typeof(GameObject) || t == typeof(Transform) || t == typeof(RectTransform))
        {
            return t;
        }
        if (!typeof(Component).IsAssignableFrom(t) || t.Assembly != engine || t == typeof(Camera) || t == typeof(EventSystem))
        {
            return null;
        }
        if (t == typeof(TMP_Text))
        {
            return typeof(TextMeshProUGUI);
        }
        if (t == typeof(Graphic) || t == typeof(MaskableGraphic))
        {
            return typeof(Image);
        }
        return t.IsAbstract ? null : t;
    }

    static object Make(Transform parent, string name, Type t)
    {
        GameObject go = Child(parent, name);
        if (t == typeof(GameObject))
        {
            if (name.EndsWith("Button", StringComparison.OrdinalIgnoreCase))
            {
                go.AddComponent<UIButton>();
            }
            return go;
        }
        if (typeof(Transform).IsAssignableFrom(t))
        {
            return go.transform;
        }
        Component c = go.AddComponent(Leaf(t));
        if (c is UIElement element)
        {
            element.elementName = name;
            go.SetActive(false);
        }
        return c;
    }
}
