// Stand-in for Unity's UI (UnityEngine.UI): only what src/ and the example call.
using System;

namespace UnityEngine.UI;

/// <summary>
/// Nothing is drawn here, and Button clicks come only from Engine.tap or onClick.Invoke.
/// </summary>
public class Graphic : Behaviour { public Color color = Color.white; }

public class Image : Graphic
{
    public enum Type { Simple, Sliced }
    public Sprite sprite;
    public Type type;
}

public class Text : Graphic { public string text; }
public class RawImage : Graphic { public Texture texture; }

public class Button : Behaviour
{
    public class ButtonClickedEvent
    {
        event Action listeners;
        public void AddListener(Action call) => listeners += call;
        public void RemoveListener(Action call) => listeners -= call;
        public void Invoke() => listeners?.Invoke();
    }

    public ButtonClickedEvent onClick = new();
    public bool interactable = true;
}
