// Helpers of the start's scene builders: UI objects as the scenes and prefabs hold them, and
// Fill, which gives a component's empty public UI fields an object of their own, named after the
// field, as the scene's inspector fills them.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class SceneKit
{
    public static Transform Canvas()
    {
        GameObject canvas = EngineHost.NewUI("Canvas");
        canvas.AddComponent<Canvas>();
        canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(1280, 720);
        return canvas.transform;
    }

    public static GameObject UI(string name, Transform parent, float width = 100, float height = 100)
    {
        GameObject go = EngineHost.NewUI(name, parent);
        go.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
        return go;
    }

    public static Text Label(string name, Transform parent, string text = "")
    {
        Text label = UI(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    public static Button Button(string name, Transform parent, Action onClick = null, string label = "")
    {
        GameObject go = UI(name, parent);
        go.AddComponent<Image>();
        Button button = go.AddComponent<Button>();
        UI("Icon", go.transform).AddComponent<Image>();
        Label("Text", go.transform, label);
        if (onClick != null)
        {
            button.onClick.AddPersistentListener(() => onClick());
        }
        return button;
    }

    public static Sprite Sprite(string name)
    {
        return new Sprite { name = name };
    }

    // A new object for a field of this type, under parent; null for a type that is not made here.
    public static object Make(Type type, string name, Transform parent)
    {
        if (type == typeof(Sprite)) return Sprite(name);
        if (type == typeof(Button)) return Button(name, parent);
        if (type == typeof(Text)) return Label(name, parent);
        if (type == typeof(GameObject)) return UI(name, parent);
        if (type == typeof(Transform) || type == typeof(RectTransform)) return UI(name, parent).GetComponent<RectTransform>();
        if (type == typeof(Joystick)) return Joystick(name, parent);
        if (type == typeof(Switch)) return Switch(name, parent);
        if (type == typeof(Image) || type == typeof(RawImage) || type == typeof(CanvasGroup) || type == typeof(Canvas)
            || type == typeof(Seekbar) || type == typeof(checkBox) || type == typeof(UILineRenderer)
            || type == typeof(CustomDataClient) || type == typeof(RecordGroup))
        {
            GameObject go = UI(name, parent);
            if (type == typeof(Seekbar) || type == typeof(checkBox))
            {
                go.AddComponent<Image>();
            }
            Component c = go.AddComponent(type);
            Fill(c, go.transform);
            return c;
        }
        return null;
    }

    // Fills each empty public field of c that Make can make; prefab fields (named ...Obj or
    // ...Prefab) are left to the builder.
    public static void Fill(Component c, Transform parent, bool spritesOnly = false)
    {
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            string n = f.Name.ToLower();
            object value = f.GetValue(c);
            bool empty = value == null || (value is UnityEngine.Object o && o == null);
            if (!empty || n.EndsWith("obj") || n.EndsWith("prefab") || (spritesOnly && f.FieldType != typeof(Sprite)))
            {
                continue;
            }
            object made = Make(f.FieldType, f.Name, parent);
            if (made != null)
            {
                f.SetValue(c, made);
            }
        }
    }

    public static Joystick Joystick(string name, Transform parent)
    {
        GameObject pad = UI(name, parent, 200, 200);
        pad.AddComponent<Image>();
        GameObject knob = UI("JoystickKnob", pad.transform, 80, 80);
        knob.AddComponent<Image>();
        UI("Circle", knob.transform, 80, 80).AddComponent<Image>();
        return pad.AddComponent<Joystick>();
    }

    public static Switch Switch(string name, Transform parent)
    {
        GameObject go = UI(name, parent, 120, 60);
        go.AddComponent<Image>();
        Switch s = go.AddComponent<Switch>();
        s.knob = UI("Knob", go.transform, 60, 60).GetComponent<RectTransform>();
        s.onSprite = Sprite("switch_on");
        s.offSprite = Sprite("switch_off");
        return s;
    }

    // The toast prefab: a Toast with its Text.
    public static GameObject ToastPrefab()
    {
        GameObject toast = EngineHost.CreatePrefab("Toast");
        toast.AddComponent<Toast>();
        Label("Text", toast.transform);
        return toast;
    }
}
